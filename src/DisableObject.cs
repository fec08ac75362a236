using UnityEngine;

/// <summary>
/// Hides its object a given time after Init; a new Init starts the time again.
/// </summary>
public class DisableObject : MonoBehaviour
{
	public void Init(float time)
	{
		CancelInvoke("Disable");
		Invoke("Disable", time);
	}

	void Disable()
	{
		gameObject.SetActive(false);
	}
}
