// Stand-in for 2D Toolkit: a sprite that shows only its clip rectangle (0 to 1 across the sprite).
// Nothing is drawn.
using UnityEngine;

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Rect ClipRect = new Rect(0f, 0f, 1f, 1f);
}
