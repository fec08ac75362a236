/// <summary>
/// Tile values of the village maps. WorldMap, FriendWorldMap and WorldBattle_WorldMap mark a
/// building's cells with 1 and free cells with 0; FriendBuildManager names the first.
/// </summary>
public class WorldMapManager
{
	public enum tileSort
	{
		build = 1,
	}
}
