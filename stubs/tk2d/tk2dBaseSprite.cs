// Stand-in for 2D Toolkit: the base of its sprites. Nothing is drawn; a sprite keeps its collection,
// the id of the sprite it shows, its colour, scale and sorting order. A sprite whose collection no
// prefab set has a blank placeholder collection.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	tk2dSpriteCollectionData collection;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int SortingOrder;

	public tk2dSpriteCollectionData Collection
	{
		get
		{
			if (collection == null) collection = new GameObject("collection", true).AddComponent<tk2dSpriteCollectionData>();
			return collection;
		}
		set { collection = value; }
	}

	public int spriteId { get; private set; }

	public void SetSprite(string spriteName)
	{
		spriteId = Collection.GetSpriteIdByName(spriteName);
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		SetSprite(spriteName);
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		spriteId = newSpriteId;
	}

	// Scales the sprite to one texel a pixel: nothing is drawn here.
	public void MakePixelPerfect() { }
}
