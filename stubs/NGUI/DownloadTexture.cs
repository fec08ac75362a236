// Stand-in for NGUI: downloads the image at url and shows it in its object's UITexture.
using System.Collections;
using UnityEngine;

public class DownloadTexture : MonoBehaviour
{
	public string url;
	public bool pixelPerfect = true;

	void Start()
	{
		if (!string.IsNullOrEmpty(url)) StartCoroutine(Load());
	}

	IEnumerator Load()
	{
		using (WWW www = new WWW(url))
		{
			yield return www;
			UITexture ut = GetComponent<UITexture>();
			if (!string.IsNullOrEmpty(www.error) || ut == null) yield break;
			ut.mainTexture = www.texture;
			if (pixelPerfect) ut.MakePixelPerfect();
		}
	}
}
