/// <summary>
/// The world battle's path search: the same A* as Astar, over WorldBattle_WorldMap.charmap.
/// </summary>
public class WorldBattle_AStar : Astar
{
	public WorldBattle_AStar(int[,] map, int[] start, int[] end, string mode) : base(map, start, end, mode)
	{
	}
}
