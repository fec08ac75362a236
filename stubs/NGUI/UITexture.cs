// Stand-in for NGUI: a widget showing a whole texture. Nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;

	public override void MakePixelPerfect()
	{
		if (mainTexture == null) return;
		width = mainTexture.width;
		height = mainTexture.height;
	}
}
