/*
 * Builds a tile grid from a text resource and keeps three grids in step: map and rematchmap at
 * tile scale, and charmap at double scale. Awake fills the tile grids with 1, sets each listed
 * cell to 0, then copies map into charmap so each tile becomes a 2x2 block. GetTile picks the
 * footprint size that SetTile and SetRematchTile then stamp.
 */
using UnityEngine;
using System.IO;


public class WorldMap : MonoBehaviour
{
    public MenuManager menuMng;
    [HideInInspector]public GameObject prefab_deleteresult;
    
	// 맵 타일은 0과 1로 설정된다 (1은 갈수 없는 영역)
	[HideInInspector]public int[,] map;
	// 리매치 맵은 스킬트리에서 리셋해도 설정 유지 (새로운 트리 셋팅 완료 마다 갱신)
	[HideInInspector]public int[,] rematchmap;
	[HideInInspector]public int[,] charmap;
	/// <summary>
	/// The size fields are written by GetTile and read straight after by the setter that called it.
	/// </summary>
	[HideInInspector]int tempRow,tempCol,size_row,size_col,rematch_size_row,rematch_size_col;
	string[] str;

	void Awake()
	{
	    prefab_deleteresult = Resources.Load("UI/treeDeleteResult") as GameObject;

        // Input coordinates are shifted by 22 and 19, so a resource line "22_19" lands on cell
        // [0,0].
        tempRow = 51;
        tempCol = 42;
        map = new int[tempRow, tempCol];
        rematchmap = new int[tempRow, tempCol];
		charmap = new int[tempRow*2,tempCol*2];
		for (int i = 0; i < tempRow; i++)
		{
			for (int j = 0; j < tempCol; j++)
			{
				map[i, j] = 1;
				rematchmap[i, j] = 1;
			}
		}

        TextAsset s = Resources.Load("Stage/map") as TextAsset;
        StringReader reader = new StringReader(s.text);

		while(true)
		{
	        string line= reader.ReadLine();
			if(line==null)
				break;
			string[] newString;
			newString = line.Split('_');
 			// Each line is "row_col", so "30_25" clears map[8,6]; values outside the grid throw.
 			map[int.Parse(newString[0])-22,int.Parse(newString[1])-19] = 0;
			rematchmap[int.Parse(newString[0])-22,int.Parse(newString[1])-19] = 0;
		}

		for (int i = 0; i < tempRow*2; i++)
		{
			for (int j = 0; j < tempCol*2; j++)
			{
				// Integer halving maps each charmap cell to its tile, for example charmap[5,3]
				// reads map[2,1].
				charmap[i, j] = map[i / 2, j / 2];
			}
		}
	}

	/// <summary>
	/// Tiletypes 1 to 5 give an n by n footprint; any other value keeps the last size.
	/// </summary>
	void GetTile(int tiletype, bool isrematch)
	{
		switch(tiletype)
		{
		case 1:
			if(isrematch)
			{
				rematch_size_row = 1;
				rematch_size_col = 1;
			}
			else
			{
				size_row = 1;
				size_col = 1;
			}
			break;
		case 2:
			if(isrematch)
			{
				rematch_size_row = 2;
				rematch_size_col = 2;				
			}
			else
			{
				size_row = 2;
				size_col = 2;
			}
			break;
		case 3:
			if(isrematch)
			{
				rematch_size_row = 3;
				rematch_size_col = 3;				
			}
			else
			{
				size_row = 3;
				size_col = 3;
			}
			break;
		case 4:
			if(isrematch)
			{
				rematch_size_row = 4;
				rematch_size_col = 4;				
			}
			else
			{
				size_row = 4;
				size_col = 4;
			}
			break;
		case 5:
			if(isrematch)
			{
				rematch_size_row = 5;
				rematch_size_col = 5;				
			}
			else
			{
				size_row = 5;
				size_col = 5;
			}
			break;
		}
	}

	public void SetTile (int row, int col, int tiletype, int index)
	{
		GetTile(tiletype, false);
		row -= 22;
		col -= 19;

		// 충돌맵 체크
		menuMng.npcMng.Escape(row* 2, (row + size_row) * 2, col * 2, (col + size_col) * 2);

		for (int i = row; i < row+size_row; i++)
		{
			for (int j = col; j < col+size_col; j++)
			{
				map[i, j] = index;
			}
		}		

		// Border cells of the doubled footprint get 0 and inner cells get index, so a 1x1 tile's
		// four cells are all 0.
		for (int i = row * 2; i < (row + size_row) * 2; i++)
		{
			for (int j = col * 2; j <( col + size_col) * 2; j++)
			{
				if (i == row * 2 || i == ((row + size_row) * 2) - 1)//상,하 충돌영역
				{
					charmap[i, j] = 0;
				}
				else if (j == col * 2 || j == ((col + size_col) * 2) - 1)//좌우 충돌영역
				{
					charmap[i, j] = 0;
				}
				else
				{
					charmap[i, j] = index;
				}
			}
		}
	}

	public void SetRematchTile (int row, int col, int tiletype, int index)
	{
		// Only rematchmap changes here; charmap and the npc manager are left as they are.
		GetTile(tiletype, true);
		row -= 22;
		col -= 19;
		for (int i = row; i < row + rematch_size_row; i++)
		{
			for (int j = col; j < col + rematch_size_col; j++)
			{
				rematchmap[i, j] = index;
			}
		}
	}

	public void SetClearTile()
	{

	}
}
