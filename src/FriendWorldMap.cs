/*
 * Builds a blocking grid for the world map. Awake fills a 51×42 `map` with 1, clears the cells
 * listed in the Stage/map text asset to 0, then copies `map` into `charmap` at double resolution.
 * SetTile stamps a square footprint of `index` into both grids.
 */
using UnityEngine;
public class FriendWorldMap : MonoBehaviour {
	public FriendMapManager menuMng;
	[HideInInspector]
	public GameObject prefab_deleteresult;
	[HideInInspector]
	public int[,] map;
	[HideInInspector]
	public int[,] charmap;
	int tempRow;
	int tempCol;
	int size_row, size_col;

	// Use this for initialization
	void Awake () {
		prefab_deleteresult = Resources.Load("UI/treeDeleteResult") as GameObject;
		tempRow = 51;
		tempCol = 42;
		map = new int[tempRow,tempCol];
		charmap = new int[tempRow * 2,tempCol * 2];
		for(int i=0;i<tempRow;i++){
			for(int j=0;j<tempCol;j++){
				map[i,j] = 1;
			}
		}

		TextAsset ta = Resources.Load("Stage/map") as TextAsset;
		System.IO.StringReader sr = new System.IO.StringReader (ta.text);
		while (true) {
			string line = sr.ReadLine();
			if(line == null)break;
			string[] split = null;
			split = line.Split('_');
			// Each line holds "row_col"; subtracting 22 and 19 turns it into an array index, so
			// "30_25" clears map[8,6].
			map[int.Parse(split[0])-22,int.Parse(split[1])-19] = 0;
		}
		for(int i=0;i < tempRow * 2;i++){
			for(int j=0;j < tempCol * 2;j++){
				// Integer halving gives each map cell a 2×2 block, so charmap[5,3] reads map[2,1].
				charmap[i,j] = map[i/2,j/2];
			}
		}
	}
	public void SetTile(int row, int col, int tiletype, int index){
		switch(tiletype){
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
		// Only tiletype 1–5 sets the side length; any other value reuses the previous size.
		row -= 22;
		col -= 19;

		for(int i=row;i<row+size_row;i++){
			for(int j=col;j<col+size_col;j++){
				map[i,j] = index;
			}
		}
		
		for(int i=(row*2);i<(row+size_row)*2;i++){
			for(int j=(col*2);j<(col+size_col)*2;j++){
				// The outer ring of the doubled footprint stays 0 and only the interior gets
				// `index`, so a size-1 tile leaves its 2×2 block all 0.
				if(i==(row*2) || i==((row+size_row)*2)-1){
					charmap[i,j] = 0;
				}else if(j==(col*2) || j==((col+size_col)*2)-1){
					charmap[i,j]=0;
				}else{
					charmap[i,j] = index;
				}
			}
		}
	}
}
