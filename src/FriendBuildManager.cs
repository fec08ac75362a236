/*
 * Rebuilds a friend's town from saved data. Start loads four prefabs from Resources, replacing any
 * values set in the inspector. It then creates one FriendBuilding for each saved building marked
 * as viewable, places it on the grid, initializes it and marks its cell on the world map. The NPC
 * manager is switched on only after every building is placed. DisableTile and EnableTile switch
 * the colliders in tileList off and on together.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendBuildManager : MonoBehaviour
{
		public FriendMapManager menuMng;

		public GameObject prefab_normal;
		public GameObject prefab_tileani;
		public GameObject prefab_tilefriend;
		public GameObject prefab_emptytk2d;

		[HideInInspector]
	public List<BoxCollider> tileList = new List<BoxCollider> ();

		private GameObject g;
		private GameObject tileani;
		private FriendBuilding build;

		private bool isUpgrade;

		void Start ()
		{
				@prefab_normal = Resources.Load ("UI/tile_friendnormal") as GameObject;
				@prefab_tileani = Resources.Load ("UI/tile_ani") as GameObject;
				@prefab_tilefriend = Resources.Load ("UI/tile_friendface") as GameObject;
				@prefab_emptytk2d = Resources.Load ("UI/empty_tk2d") as GameObject;

				SaveLoadManager._tagBuilding buildPos;
				string[] temp;
				int level;
				string buildingdepth;

				foreach (KeyValuePair<string, SaveLoadManager._tagBuilding> each in SaveLoadManager.Instance.buildingList) {
						//건설되지 않은건 만들지 않는다.
						if (!each.Value.view)
						continue;

						// Each key must contain at least one '_': the first part looks up
						// buildinfoList, and the second becomes the object name and depth.
						temp = each.Key.Split ('_');
						g = Instantiate (prefab_normal) as GameObject;
						build = g.GetComponent<FriendBuilding> ();

						g.transform.parent = transform;

						// 기록된 이름으로 정보를 불러온다.
						level = each.Value.level;
						temp = each.Key.Split ('_');
						buildingdepth = temp [1];

						g.name = buildingdepth;
						buildPos = SaveLoadManager.Instance.GetBuildingPos (each.Key);
						// Grid cells are 34 wide and 28 high, with rows going down; for example,
						// col 2 and row 3 give (68, -84, 0).
						g.transform.localPosition = new Vector3 (buildPos.col * 34, buildPos.row * -28, 0f);
						g.transform.localScale = Vector3.one;
						// Any building whose key appears in the upgrade list is flagged as
						// upgrading.
						if (SaveLoadManager.Instance.FriendBuildingUpgradeList.ContainsKey (each.Key)) {
								isUpgrade = true;
						} else {
								isUpgrade = false;
						}

						build.BaseInit (menuMng);

						build.BeforePosInit (buildPos.row, buildPos.col);
						build.Init (DataBase.Instance.buildinfoList [temp [0]].type, DataBase.Instance.buildinfoList [temp [0]].tiletype, temp [0], buildingdepth, level, isUpgrade);

						// Marks this cell as taken by a building, using the building's tile type.
						menuMng.worldmap.SetTile (buildPos.row, buildPos.col, DataBase.Instance.buildinfoList [temp [0]].tiletype, (int)WorldMapManager.tileSort.build);

				}//for

				menuMng.npcMng.gameObject.SetActive(true);

		}//Start()

		//타일을 끈다.
		public void DisableTile ()
		{
				for (int i = 0; i < tileList.Count; i++) {
						tileList [i].enabled = false;
				}

		}//DisableTile()

		//타일을 다시 켠다.
		public void EnableTile ()
		{
				for (int i = 0; i < tileList.Count; i++) {
						tileList [i].enabled = true;
				}
		}//EnableTile()      

		
}//class
