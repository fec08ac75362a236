/*
 * Builds a 90 by 76 grid, marks 2 by 2 blocks with 1 via SetTile, places yellow start and black
 * end markers, then runs Astar on the grid and sets each returned point's tile to "point_ok".
 */
using UnityEngine;
using System.Collections.Generic;

public class tempmap : MonoBehaviour 
{
	[HideInInspector]
	public int[,] map;

	public NPC_Character tempChar;

	GameObject prefab;

	/// <summary>
	/// These persist between SetTile calls, so a tiletype outside 1 to 5 reuses the previous size.
	/// </summary>
	int size_row = 0,size_col = 0;

	// Use this for initialization
	void Start () 
	{
		prefab = Resources.Load("UI/tile_ani2") as GameObject;

		map = new int[90,76];
		
		for(int i = 0; i < 90; i++)
		{
			for(int j = 0; j < 76; j++)
			{
				map[i,j] = 0;
			}
		}

		SetTile(44,28,2,1);

		SetTile(38,27,2,1);
		SetTile(41,32,2,1);
		SetTile(43,24,2,1);
		SetTile(41,27,2,1);
		SetTile(45,24,2,1);
		SetTile(47,27,2,1);
		SetTile(44,31,2,1);

		int[] start = {34,41};
		int[] end = {23,46};



		GameObject pom;
		pom = Instantiate(prefab) as GameObject;
		pom.transform.parent = transform;
		// Each cell is 34 units per first index and minus 28 per second, so {34,41} lands at
		// (1156, -1148).
		pom.transform.localPosition = new Vector3(start[0]*34,-start[1]*28,0);
		pom.GetComponent<tk2dSprite>().SetSprite("point_normal");
		pom.GetComponent<tk2dSprite>().color = Color.yellow;

		pom = Instantiate(prefab) as GameObject;
		pom.transform.parent = transform;
		pom.transform.localPosition = new Vector3(end[0]*34,-end[1]*28,0);
		pom.GetComponent<tk2dSprite>().SetSprite("point_normal");
		pom.GetComponent<tk2dSprite>().color = Color.black;

		Astar a = new Astar(map,start,end, "DiagonalFree");
		List<Vector2> list = a.result;
		for(int i = 0; i < list.Count;i++)
		{
			// The child name is the point's y, an underscore, then x.
			transform.Find((list[i].y)+"_"+(list[i].x)).GetComponent<tk2dSprite>().SetSprite("point_ok");
		}
	}

	public void SetTile(int row,int col,int tiletype, int index)
	{
		switch(tiletype)
		{
		case 1:
			size_row = 1;
			size_col = 1;
			break;
		case 2:
			size_row = 2;
			size_col = 2;
			break;
		case 3:
			size_row = 3;
			size_col = 3;
			break;
		case 4:
			size_row = 4;
			size_col = 4;
			break;
		case 5:
			size_row = 5;
			size_col = 5;
			break;
		}

		// A block reaching past index 89 or 75 throws IndexOutOfRangeException.
		for(int i = row; i < row + size_row;i++)
		{
			for(int j = col; j < col + size_col;j++)
			{
				map[i,j] = index;
			}
		}
	}
}
