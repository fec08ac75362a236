using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A* path search over a scene's tile grid. map is indexed [row, col] and a cell is walkable when
/// it holds 0. start and end are {col, row}, as the callers keep them. result holds the cells to
/// walk, each as (col, row), from the first step after start up to end; it stays empty when start
/// equals end, a point lies off the grid, end is not walkable or no path exists.
/// The mode names the heuristic: "Diagonal..." the octile distance, "Euclidean..." the straight
/// distance. The "Free" modes that the callers use step to all eight neighbours, a diagonal step
/// costing the square root of two.
/// </summary>
public class Astar
{
	public List<Vector2> result = new List<Vector2>();

	static readonly int[] stepCol = { 1, -1, 0, 0, 1, 1, -1, -1 };
	static readonly int[] stepRow = { 0, 0, 1, -1, 1, -1, 1, -1 };
	const float DIAGONAL = 1.41421356f;

	private bool euclidean;

	public Astar(int[,] map, int[] start, int[] end, string mode)
	{
		euclidean = mode.StartsWith("Euclidean");

		int maxrow = map.GetLength(0);
		int maxcol = map.GetLength(1);
		int sc = start[0], sr = start[1];
		int ec = end[0], er = end[1];

		if (sr < 0 || sc < 0 || sr >= maxrow || sc >= maxcol) return;
		if (er < 0 || ec < 0 || er >= maxrow || ec >= maxcol) return;
		if (sr == er && sc == ec) return;
		if (map[er, ec] != 0) return;

		float[,] cost = new float[maxrow, maxcol];
		int[,] from = new int[maxrow, maxcol];
		bool[,] closed = new bool[maxrow, maxcol];
		for (int r = 0; r < maxrow; r++)
		{
			for (int c = 0; c < maxcol; c++)
			{
				cost[r, c] = float.MaxValue;
				from[r, c] = -1;
			}
		}

		PriorityQueue<int, float> open = new PriorityQueue<int, float>();
		cost[sr, sc] = 0;
		open.Enqueue(sr * maxcol + sc, Heuristic(sc, sr, ec, er));

		while (open.Count > 0)
		{
			int cell = open.Dequeue();
			int row = cell / maxcol;
			int col = cell % maxcol;
			if (closed[row, col]) continue;
			closed[row, col] = true;

			if (row == er && col == ec)
			{
				// Walks back from the end; the start itself is left out of the path.
				while (cell != sr * maxcol + sc)
				{
					result.Insert(0, new Vector2(cell % maxcol, cell / maxcol));
					cell = from[cell / maxcol, cell % maxcol];
				}
				return;
			}

			for (int i = 0; i < 8; i++)
			{
				int nr = row + stepRow[i];
				int nc = col + stepCol[i];
				if (nr < 0 || nc < 0 || nr >= maxrow || nc >= maxcol) continue;
				if (closed[nr, nc] || map[nr, nc] != 0) continue;

				float next = cost[row, col] + (i < 4 ? 1f : DIAGONAL);
				if (next < cost[nr, nc])
				{
					cost[nr, nc] = next;
					from[nr, nc] = cell;
					open.Enqueue(nr * maxcol + nc, next + Heuristic(nc, nr, ec, er));
				}
			}
		}
	}

	float Heuristic(int col, int row, int endcol, int endrow)
	{
		int dc = Mathf.Abs(endcol - col);
		int dr = Mathf.Abs(endrow - row);
		if (euclidean)
			return Mathf.Sqrt(dc * dc + dr * dr);
		return Mathf.Max(dc, dr) + (DIAGONAL - 1f) * Mathf.Min(dc, dr);
	}
}
