// Stand-in for NGUI: a sprite of an atlas. Nothing is drawn; it keeps the sprite's name, atlas and fill.
// A sprite whose atlas no prefab set has a blank placeholder atlas.
using UnityEngine;

public class UISprite : UIWidget
{
	public string spriteName;
	float mFill = 1f;
	UIAtlas mAtlas;

	public UIAtlas atlas
	{
		get
		{
			if (mAtlas == null) mAtlas = new GameObject("atlas", true).AddComponent<UIAtlas>();
			return mAtlas;
		}
		set { mAtlas = value; }
	}

	public float fillAmount
	{
		get { return mFill; }
		set { mFill = Mathf.Clamp01(value); }
	}
}
