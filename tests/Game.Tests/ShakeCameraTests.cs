using UnityEngine;
using Xunit;

public class ShakeCameraTests
{
	// The rest position a shake ends at: where the object stood when the shake began, kept by a shake
	// started during another, else the one SetBeforePos named; a paused game still ends the shake.
	[Fact]
	public void ShakeEndsAtItsRestPosition()
	{
		Player.Reset();
		GameObject cam = new GameObject("camera");
		cam.transform.localPosition = new Vector3(5f, 5f, 0f);
		ShakeCamera shake = cam.AddComponent<ShakeCamera>();
		shake.SetOption(10f, 1500f);

		shake.StartLTopRBottomShake(0.3f);
		Player.Frames(2);
		Assert.NotEqual(new Vector3(5f, 5f, 0f), cam.transform.localPosition);
		shake.StartLTopRBottomShake(0.3f);
		Time.timeScale = 0f;
		Player.Frames(12);
		Assert.Equal(new Vector3(5f, 5f, 0f), cam.transform.localPosition);

		shake.SetBeforePos(Vector3.zero);
		shake.StartLTopRBottomShake(0.3f);
		Player.Frames(12);
		Assert.Equal(Vector3.zero, cam.transform.localPosition);

		cam.transform.localPosition = new Vector3(1f, 2f, 0f);
		shake.StartLTopRBottomShake(0.3f);
		Player.Frames(12);
		Assert.Equal(new Vector3(1f, 2f, 0f), cam.transform.localPosition);
	}
}
