// Stand-in for 2D Toolkit: a sprite. Nothing is drawn.
public class tk2dSprite : tk2dBaseSprite
{
}
