/*
 * Builds a 54x48 tile grid and a grid at twice the resolution for characters, records building
 * footprints by id, and answers whether a fine cell lies inside a footprint. Awake fills the
 * coarse grid from a text resource. SetTile writes a building index into both grids, with zeroed
 * outlines in the fine grid. isBuildGround looks up rectangles stored by SetTile, so the id must
 * be registered first.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldBattle_WorldMap : MonoBehaviour
{
  public WorldBattle_Manager menuMng;
	[HideInInspector]
	public GameObject prefab_deleteresult;
	[HideInInspector]
	public int[,] map;
  [HideInInspector]
  public int[,] charmap;
  [HideInInspector]
  public int charmap_maxrow;
  [HideInInspector]
  public int charmap_maxcol;
  [HideInInspector]
  public int map_maxrow;
  [HideInInspector]
  public int map_maxcol;
	int tempRow;
	int tempCol;
	int size_row;
	int size_col;

  public struct _tagBuildGround
  {
    public int lt_row;
    public int lt_col;
    public int rb_row;
    public int rb_col;
    public _tagBuildGround(int _ltrow, int _ltcol, int _rbrow, int _rbcol)
    {
      lt_row = _ltrow;
      lt_col = _ltcol;
      rb_row = _rbrow;
      rb_col = _rbcol;
    }
  }
  public Dictionary<string, _tagBuildGround> buildRectList = new Dictionary<string, _tagBuildGround>();

  void Awake()
  {
    prefab_deleteresult = Resources.Load("UI/treeDeleteResult") as GameObject;

    tempRow = 54;
    tempCol = 48;
    map = new int[tempRow,tempCol];
    map_maxrow = tempRow;
    map_maxcol = tempCol;
    charmap_maxrow = tempRow*2;
    charmap_maxcol = tempCol*2;
    charmap = new int[tempRow * 2, tempCol * 2];
    // Every tile starts at 1; only cells listed in the resource become 0.
    for (int r=0;r<tempRow;r++)
    {
      for (int c=0;c<tempCol;c++)
      {
        map[r, c] = 1;
      }
    }

    TextAsset mapcsv = Resources.Load("Stage/battlemap") as TextAsset;
    System.IO.StringReader reader = new System.IO.StringReader(mapcsv.text);
    while (true)
    {
      string line = reader.ReadLine();
      if (line == null) break;
      string[] strerr = null;
      strerr = line.Split('_');
      // Each line is "row_col" in outer coordinates, shifted by the same 22/16 offsets that
      // SetTile uses.
      map[int.Parse(strerr[0])-22, int.Parse(strerr[1])-16] = 0;
    }

    for (int r=0;r<tempRow*2;r++)
    {
      for (int c=0;c<tempCol*2;c++)
      {
        // Only the 2x2 block at charmap rows 96–97 and columns 20–21 is copied from map; every
        // other charmap cell keeps the default 0.
        if (r/2 == 48 && c/2 == 10) //48,10
        {
          charmap[r, c] = map[r / 2, c / 2];
        }
      }
    }

  }

  public void SetTile(int row, int col, int tiletype, int index, string buildindex)
  {
    // For any other tiletype, size_row/size_col keep the values from the previous call.
    switch (tiletype)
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
    row -= 22;
    col -=16;
    for (int r=row;r<row+size_row;r++)
    {
      for (int c=col;c<col+size_col;c++)
      {
        map[r, c] = index;
      }
    }
    // Size 2 at (0,0) covers charmap rows and columns 0–3: the outer ring is 0 and the inner 2x2
    // gets the index. Size 1 is all ring, so it is all 0.
    for (int r = row*2; r < (row + size_row) * 2; r++)
    {
      for (int c = col*2; c < (col + size_col) * 2; c++)
      {
        if (r == row * 2 || r == (row + size_row) * 2 - 1)
        {
          charmap[r, c] = 0;
        }
        else if (c == col * 2 || c == (col + size_col) * 2 - 1)
        {
          charmap[r, c] = 0;
        }
        else
        {
          charmap[r, c] = index;
        }
       
      }
    }

    // Dictionary.Add throws if buildindex is already present.
    buildRectList.Add(buildindex, new _tagBuildGround(row * 2, col * 2, (row + size_row) * 2 - 1, (col + size_col) * 2 - 1));
  }

  public bool isBuildGround(string index, int _row, int _col)
  {
    // Inclusive bounds in charmap coordinates; an unknown index throws KeyNotFoundException.
    if (buildRectList[index].lt_row <= _row &&
        buildRectList[index].lt_col <= _col &&
        buildRectList[index].rb_row >= _row &&
        buildRectList[index].rb_col >= _col)
    {
      return true;
    }
    else
    {
      return false;
    }
  }
}
