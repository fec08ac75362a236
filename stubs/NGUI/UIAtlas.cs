// Stand-in for NGUI: a sprite atlas. With no art, its material starts without a texture, which the
// game assigns once downloaded.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	Material mMaterial;

	public Material spriteMaterial
	{
		get
		{
			if (mMaterial == null) mMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
			return mMaterial;
		}
	}
}
