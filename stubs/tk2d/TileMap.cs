// Stand-in for 2D Toolkit: its tile map namespace, which src/ names only in `using` lines
// (GameManager.Result.cs, Monster_SkeletonHead.cs, Monster_SkeletonWarrior.cs) and calls nothing of.
namespace tk2dRuntime.TileMap
{
	internal static class NamespaceMarker { }
}
