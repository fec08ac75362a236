// Stand-in for 2D Toolkit: a sprite collection. No art is loaded here, so every collection is a
// placeholder: a name it hasn't seen gets the next id, and its one material starts without a texture.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	readonly List<string> mNames = new List<string>();
	Material[] mMaterials;

	public Material material { get { return materials[0]; } }

	public Material[] materials
	{
		get
		{
			if (mMaterials == null) mMaterials = new Material[] { new Material(Shader.Find("tk2d/BlendVertexColor")) };
			return mMaterials;
		}
	}

	public int GetSpriteIdByName(string name)
	{
		int id = mNames.IndexOf(name);
		if (id >= 0) return id;
		mNames.Add(name);
		return mNames.Count - 1;
	}
}
