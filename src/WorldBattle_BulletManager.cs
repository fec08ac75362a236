/*
 * Pools bullet objects by kind. Start gathers the existing children of five root transforms into
 * per-kind lists and gives each bullet the manager reference. ActiveBullet lends out the first
 * inactive bullet of a kind by activating it and returning its index, the matching Get method
 * turns that index into the typed component, and DeleteBullet takes it back by deactivating it.
 * The pool does not grow: each kind holds as many bullets as its root has children.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldBattle_BulletManager : MonoBehaviour 
{
	
	public Transform root_straight;
	public Transform root_boom;
	public Transform root_circle;
	public Transform root_meteo;
	public Transform root_totem;
	
	/// <summary>
	/// An index into these lists is the handle that ActiveBullet returns; the order follows child
	/// order under each root.
	/// </summary>
	private List<GameObject> list_straight = new List<GameObject>();
	private List<GameObject> list_boom  = new List<GameObject>();
	private List<GameObject> list_circle  = new List<GameObject>();
	private List<GameObject> list_meteo  = new List<GameObject>();
	private List<GameObject> list_totem  = new List<GameObject>();
	
	public WorldBattle_Manager menuMng;
	
	private GameObject temp;
	private List<GameObject> tempList;
	
	void Start () 
	{
		for(int i = 0;i<root_straight.childCount;i++)
		{
			list_straight.Add(root_straight.GetChild(i).gameObject);
			root_straight.GetChild(i).GetComponent<WorldBattle_Bullet_Base>().SetMenuMng(menuMng);
		}
		for(int i = 0;i<root_boom.childCount;i++)
		{
			list_boom.Add(root_boom.GetChild(i).gameObject);
			root_boom.GetChild(i).GetComponent<WorldBattle_Bullet_Base>().SetMenuMng(menuMng);
		}
		for(int i = 0;i<root_circle.childCount;i++)
		{
			list_circle.Add(root_circle.GetChild(i).gameObject);
			root_circle.GetChild(i).GetComponent<WorldBattle_Bullet_Base>().SetMenuMng(menuMng);
		}
		for(int i = 0;i<root_meteo.childCount;i++)
		{
			list_meteo.Add(root_meteo.GetChild(i).gameObject);
			root_meteo.GetChild(i).GetComponent<WorldBattle_Bullet_Base>().SetMenuMng(menuMng);
		}
		for(int i = 0;i<root_totem.childCount;i++)
		{
			list_totem.Add(root_totem.GetChild(i).gameObject);
			root_totem.GetChild(i).GetComponent<WorldBattle_Bullet_Base>().SetMenuMng(menuMng);
		}
	}

	/// <summary>
	/// Deactivating the object is enough to return it, because ActiveBullet picks inactive objects.
	/// </summary>
	public void DeleteBullet(int bullet,WorldBattle_Bullet_Base script)
	{
		script.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Scans the chosen pool for the first inactive object, activates it and names it after its
	/// index, so slot 2 becomes "2"; returns -1 when every bullet of that kind is in use.
	/// </summary>
	public int ActiveBullet(string type)
	{
		
		switch(type)
		{
		case "straight":
			tempList = list_straight;
			break;
		case "circle":
			tempList = list_circle;
			break;
		case "boom":
			tempList = list_boom;
			break;
		case "meteo":
			tempList = list_meteo;
			break;
		case "totem":
			tempList = list_totem;
			break;
		}
		
		for(int i = 0;i<tempList.Count;i++)
		{
			if(tempList[i].activeSelf == false)
			{
				tempList[i].SetActive(true);
				tempList[i].name = i.ToString();
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Each Get method expects an index that ActiveBullet returned for the same kind; passing -1
	/// throws.
	/// </summary>
	public WorldBattle_Bullet_Straight GetBulletStraight(int index)
	{
		return list_straight[index].GetComponent<WorldBattle_Bullet_Straight>();
	}
	
	public WorldBattle_Bullet_Bomb GetBulletBomb(int index)
	{
		return list_boom[index].GetComponent<WorldBattle_Bullet_Bomb>();
	}
	
	public WorldBattle_Bullet_Circle GetBulletCircle(int index)
	{
		return list_circle[index].GetComponent<WorldBattle_Bullet_Circle>();
	}
	
	public WorldBattle_Bullet_Meteo GetBulletMeteo(int index)
	{
		return list_meteo[index].GetComponent<WorldBattle_Bullet_Meteo>();
	}
	
	public WorldBattle_Bullet_Totem GetBulletTotem(int index)
	{
		return list_totem[index].GetComponent<WorldBattle_Bullet_Totem>();
	}
}
