/*
 * Shows a building preview on a grid of 34 by 28 unit cells and lets the player drag it into
 * place. Init snaps it to the cell under the world camera, or to a preset tutorial cell, and sizes
 * the footprint from the tile type. It then tints the tile red or green by testing every covered
 * cell against worldmap.map. While down is true, Update moves the preview cell by cell and runs
 * the same test again. Create spends resources or opens a popup, and Close and RemoteClose tear
 * the preview down; all three clear the fixed-position flags, stop the bobbing coroutine and hide
 * the object.
 */
using UnityEngine;
using System.Collections;

public class CreateBuilding : MonoBehaviour
{
	public tk2dSprite tile;
	public tk2dSprite tower;

	public GameObject btn_x, btn_o,
			  backInfo;

	public Camera uicamera;
	public WorldMap worldmap;

	Transform trans;

	int size_row;
	int size_col;

	public bool down;
	Ray ray;

	string buildkind;
	int tiletype;
	string spritename;

	public MenuManager menuMng;

	Vector3 towerBeforePos;

	bool isDeco = false;

	int gold;

	/// <summary>
	/// SetCreatePos or SetCreatePosNotFix must be called before Init, because Init reads their
	/// flags and tutopos to pick the starting cell.
	/// </summary>
	public void Init(string _buildkind, int _tiletype, string _name, int _level,bool _deco)
	{
		menuMng.gridRoot.gameObject.SetActive(true);
		menuMng.buildMng.DisableTile();
		menuMng.BuildInfo_O();
		menuMng.Real_BuildInfo_X();

		isDeco = _deco;

		buildkind = _buildkind;
		tiletype = _tiletype;
		spritename = _name;

		trans = transform;

		trans.localPosition = menuMng.worldcamera.transform.localPosition;

		// tempx and tempy hold the unsnapped position that dragging adds to, while res holds the
		// snapped cell corner.
		tempx = trans.localPosition.x;
		tempy = trans.localPosition.y;
		
		tile.GetComponent<tk2dUIItem>().registerPressFromChildren = true;
		tile.GetComponent<tk2dUIItem>().isHoverEnabled = true;

		if(isFixPos || isFixPosNot)
		{
			col = (int)tutopos.x;
			row = (int)tutopos.y;
			
			// For example, tutopos col 5 and row 3 give tempx 170 and tempy -84.
			tempx = col * 34;
			tempy = -row * 28;
			
			menuMng.dragMng.StartCoroutine(menuMng.dragMng.LerpMove(new Vector3(34 * col,28 * (-row),0)));
		}	
		else
		{
			// The cast happens before the integer division. For example, tempy -90 gives -90/28 =
			// -3, so row is 3 and res.y is -84.
			col = (int)tempx / 34;
			row = -((int)tempy / 28);
		}
		
		res.y = -row * 28;
		res.x = col * 34 ;

		trans.localPosition = res;

		// Tile types outside 2 to 5 leave size_row and size_col unchanged from the previous Init,
		// or 0 on the first call, which makes the footprint empty.
		switch (_tiletype)
		{
			case 2:
				size_row = 2;
				size_col = 2;
				tile.SetSprite("ground_1");
				break;
			case 3:
				size_row = 3;
				size_col = 3;
				tile.SetSprite("ground_2");
				break;
			case 4:
				size_row = 4;
				size_col = 4;
				tile.SetSprite("ground_3");
				break;
			case 5:
				size_row = 5;
				size_col = 5;
				tile.SetSprite("ground_4");
				break;
		}

		// Level 0 is treated as level 1 when building the sprite name.
		if(_level == 0)
		{
			_level = 1;
		}

		if (buildkind == "deco")
		{
			if (_name == "statueaibattle")
			{
				tower.SetSprite("state_aibattle_hark");
			}
			else if (_name == "statueinfinity")
			{
				tower.SetSprite("state_infinity_hark");
			}
			else
			{
				tower.SetSprite(_name);
			}
		}
		else
		{
			tower.SetSprite(_name + "_" + _level + "_default");
		}

		// The per-building offset is kept in towerBeforePos, which TowerAnimation uses as the base
		// of its bobbing.
		tower.transform.localPosition = new Vector3(DataBase.Instance.buildinfoList[_name].x, DataBase.Instance.buildinfoList[_name].y, 0);

		towerBeforePos = tower.transform.localPosition;

		btn_x.transform.localPosition = new Vector3(0, 50, 0);
        btn_o.transform.localPosition = new Vector3(34 * size_col - 45, 50, 0);

		// The collider covers the whole footprint and extends right and down from the origin. For
		// example, 3x3 gives size 102x84 with center (51, -42).
		tile.GetComponent<BoxCollider>().size = new Vector3(34 * size_col, 28 * size_row, 1);
		tile.GetComponent<BoxCollider>().center = new Vector3(34*size_col/2, -(28 * size_row / 2), 1);

		tile.SortingOrder = 3000;
		tower.SortingOrder = 3001;

		isNot = false;

		// Each covered cell maps to map[row+i-22, col+j-19]. A cell counts as blocked if that row
		// index is outside 0 to 50, the column index is outside 0 to 41, or the entry is nonzero.
		// For example, row 22 and col 19 map to [0,0].
		for (int i = 0; i < size_row; i++)
		{
			for (int j = 0; j < size_col; j++)
			{
				if ((row + i - 22) > 50
				    || (col + j - 19) > 41
				    || (row + i - 22) < 0
				    || (col + j - 19) < 0)
				{
					isNot = true;
				}
				else
				{
					if(worldmap.map[row + i - 22,col + j - 19] != 0)
					{
						isNot = true;
					}
				}
			}
		}

		if(isNot)
		{
			tile.color = Constants.BUILDCOLOR_RED;
		}
		else
		{
			tile.color = Constants.BUILDCOLOR_GREEN;			
		}

		// backInfo sits centered 50 units below the footprint, with the two buttons 50 units to
		// either side of it.
		backInfo.transform.localPosition = new Vector3(size_col*34 / 2, -size_row*28 - 50, 0);
		btn_o.transform.localPosition = backInfo.transform.localPosition + new Vector3(-50, -6, 0);
		btn_x.transform.localPosition = backInfo.transform.localPosition + new Vector3(50, -6, 0);

		isTowerAning = false;
		menuMng.gridRoot.gameObject.SetActive(true);

		// The coroutine is started by name so that StopCoroutine("TowerAnimation") in the other
		// methods can stop it.
		StartCoroutine("TowerAnimation");
	}

	bool isNot = false;
	Vector3 pos;
	/// <summary>
	/// Stores the pointer's world position as the starting point for the drag deltas in Update.
	/// </summary>
	void Down()
	{
		isNot = false;
		pos = uicamera.ScreenToWorldPoint(Input.mousePosition);

		down = true;
	}


	Vector3 temp, res;
	float tempx;
	float tempy;

	int row;
	int col;

	/// <summary>
	/// Every stat lookup here uses the "_1" entry. If the constructions in progress plus this
	/// building's charcount would exceed the owned count, a popup opens and the preview closes.
	/// </summary>
	public void Create()
	{
		if(menuMng.GetNowConstructCount() + DataBase.Instance.buildStatList[spritename + "_1"].charcount > SaveLoadManager.Instance.GetCharCount())
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(337), "char", DataBase.Instance.buildStatList[spritename + "_1"].charcount, "chargacha");
			RemoteClose();
			return;
		}
		// Decorations skip both the footprint test and the gold check.
		if(isDeco)
		{
			menuMng.buildMng.DecoEnable(buildkind, row, col, tiletype, spritename, 0, DataBase.Instance.buildStatList[spritename + "_1"].time);	

			down = false;
			StopCoroutine("TowerAnimation");
			gameObject.SetActive(false);

			isFixPos = false;
			isFixPosNot = false;

		}
		else
		{
			// If any cell is blocked, the method returns and the preview stays open.
			isNot = false;

			for (int i = 0; i < size_row; i++)
			{
				for (int j = 0; j < size_col; j++)
				{
					if ((row + i - 22) > 50
					    || (col + j - 19) > 41
					    || (row + i - 22) < 0
					    || (col + j - 19) < 0)
					{
						isNot = true;
					}
					else
					{
						if(worldmap.map[row + i - 22,col + j - 19] != 0)
						{
							isNot = true;
						}
					}
				}
			}
			
			if(!isNot)
			{
				gold = DataBase.Instance.buildStatList[spritename + "_1"].price_gold;

				// Placement costs no gold during the tutorial.
				if(menuMng.isTutoing)
				{
					gold = 0;
				}

				if(gold <= SaveLoadManager.Instance.GetProperty("gold"))
				{
					menuMng.buildMng.Create(buildkind, row, col, tiletype, spritename, 0, DataBase.Instance.buildStatList[spritename + "_1"].time);
				}
				else
				{
					// The preview is still hidden below even when gold is short.
					menuMng.OpenGoGold();
				}	

				down = false;
				StopCoroutine("TowerAnimation");
				gameObject.SetActive(false);

				isFixPos = false;
				isFixPosNot = false;
			}
		}
	}

	bool isTowerAning = false;
	Vector3 tempTowerPos;
	float towerMove;
	float towerSpeed;

	/// <summary>
	/// isTowerAning stops a second loop from starting. StopCoroutine does not reset it, so Init
	/// clears it first.
	/// </summary>
	IEnumerator TowerAnimation()
	{
		if(isTowerAning)
		{
			yield break;
		}
		else
		{
			isTowerAning = true;
		}

		tempTowerPos = towerBeforePos;
		tempTowerPos.y += 10f;

		towerMove = 10f;

		tower.transform.localPosition = tempTowerPos;

		towerSpeed = .5f;

		yield return new WaitForSeconds(.3f);

		// towerMove starts at 10 and changes by 0.5 every 0.02 seconds. It reverses above 10 and
		// below 3, so the tower moves between about 2.5 and 10.5 units above its base.
		while (true)
		{
			towerMove += towerSpeed;
			tempTowerPos.y += towerSpeed;

			if (towerSpeed > 0 && towerMove > 10f)
			{
				towerSpeed *= -1;
			}
			if (towerSpeed < 0 && towerMove < 3f)
			{
				towerSpeed *= -1;
			}

			tower.transform.localPosition = tempTowerPos;
			yield return new WaitForSeconds(.02f);
		}
	}

	bool isFixPos = false;
	bool isFixPosNot = false;
	Vector2 tutopos;

	/// <summary>
	/// Fixes the start cell and makes Update ignore dragging. SetCreatePosNotFix sets the same cell
	/// but still allows dragging.
	/// </summary>
	public void SetCreatePos(int _row, int _col)
	{
		isFixPos = true;

		tutopos.x = _col;
		tutopos.y = _row;
	}

	public void SetCreatePosNotFix(int _row, int _col)
	{
		isFixPosNot = true;

		tutopos.x = _col;
		tutopos.y = _row;
	}

	public void Close()
	{
		// The call is ignored when any collider under the pointer is tagged UI or DontTouch.
		ray = menuMng.uicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hits = Physics.RaycastAll(ray);
		
		for (int i = 0; i < hits.Length; i++)
		{
			if (hits[i].collider.CompareTag("UI") || hits[i].collider.CompareTag("DontTouch"))
			{
				return;
			}
		}

		isFixPos = false;
		isFixPosNot = false;

		// Only Close plays this sound; RemoteClose is silent.
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);

		menuMng.buildMng.EnableTile();
		menuMng.gridRoot.gameObject.SetActive(false);

		down = false;
		StopCoroutine("TowerAnimation");

		menuMng.gridRoot.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public void RemoteClose()
	{
		isFixPos = false;
		isFixPosNot = false;

		menuMng.gridRoot.gameObject.SetActive(false);
		menuMng.buildMng.EnableTile();

		down = false;
		StopCoroutine("TowerAnimation");

		menuMng.gridRoot.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	void Update()
	{
		// Dragging stops entirely while a tutorial is running.
		if (this.down && !menuMng.isTutoing)
		{
			if(isFixPos)
			{
				return;
			}
			if (Input.GetMouseButton(0))
			{
				// Each frame's pointer delta is added to the unsnapped position, which is then
				// snapped to a cell. pos is reset at the end so the next delta is incremental. For
				// example, tempy -90 gives row 3.
				temp = uicamera.ScreenToWorldPoint(Input.mousePosition) - pos;

				tempy += temp.y;
				tempx += temp.x;

				row = (int)(-tempy / 28);
				col = (int)(tempx / 34);

				res.y = -row * 28;
				res.x = col * 34;

				isNot = false;
				
				for (int i = 0; i < size_row; i++)
				{
					for (int j = 0; j < size_col; j++)
					{
						if ((row + i - 22) > 50
						    || (col + j - 19) > 41
						    || (row + i - 22) < 0
						    || (col + j - 19) < 0)
						{
							isNot = true;
						}
						else
						{
							if(worldmap.map[row + i - 22,col + j - 19] != 0)
							{
								isNot = true;
							}
						}
					}
				}

				if(isNot)
				{
					tile.color = Constants.BUILDCOLOR_RED;
				}
				else
				{
					tile.color = Constants.BUILDCOLOR_GREEN;			
				}

				trans.localPosition = res;

				backInfo.transform.localPosition = new Vector3(size_col*34 / 2, -size_row*28 - 50, 0);
				btn_o.transform.localPosition = backInfo.transform.localPosition + new Vector3(-50, -6, 0);
				btn_x.transform.localPosition = backInfo.transform.localPosition + new Vector3(50, -6, 0);

				pos = uicamera.ScreenToWorldPoint(Input.mousePosition);

			}

			// Releasing the button ends the drag until down is set again.
			if (Input.GetMouseButtonUp(0))
			{
				down = false;

				tile.GetComponent<tk2dUIItem>().registerPressFromChildren = true;
				tile.GetComponent<tk2dUIItem>().isHoverEnabled = true;
			}
		}
	}
}
