/*
 * Keeps six pools of bullet objects placed in the scene ahead of time, one pool per bullet type,
 * and fills them in Start from the children of each root transform. A caller asks ActiveBullet for
 * a type, gets back the index of a bullet that has just been switched on, and then passes that
 * index to the matching Get method to reach the bullet's script. DeleteBullet returns a bullet to
 * its pool by deactivating it. Whether a GameObject is active is the only record of whether it is
 * in use.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools bullet objects by type and hands out inactive ones.
/// </summary>
public class BulletManager : MonoBehaviour
{
    /// <summary>
    /// The children of each root make up its pool, so bullets must already sit under these
    /// transforms in the scene; no bullet is instantiated here.
    /// </summary>
    public Transform root_straight;
    public Transform root_boom;
    public Transform root_circle;
    public Transform root_object;
    public Transform root_meteo;
    public Transform root_totem;

    private Bullet_Base tempBase;
    private GameObject temp;
    private List<GameObject> tempList;
    private List<GameObject> list_straight = new List<GameObject>();
    private List<GameObject> list_boom = new List<GameObject>();
    private List<GameObject> list_circle = new List<GameObject>();
    private List<GameObject> list_object = new List<GameObject>();
    private List<GameObject> list_meteo = new List<GameObject>();
    private List<GameObject> list_totem = new List<GameObject>();

    /// <summary>
    /// List position follows child order under the root, so the index that ActiveBullet returns is
    /// also the child index.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < root_straight.childCount; i++)
            list_straight.Add(root_straight.GetChild(i).gameObject);
        for (int i = 0; i < root_boom.childCount; i++)
            list_boom.Add(root_boom.GetChild(i).gameObject);
        for (int i = 0; i < root_circle.childCount; i++)
            list_circle.Add(root_circle.GetChild(i).gameObject);
        for (int i = 0; i < root_object.childCount; i++)
            list_object.Add(root_object.GetChild(i).gameObject);
        for (int i = 0; i < root_meteo.childCount; i++)
            list_meteo.Add(root_meteo.GetChild(i).gameObject);
        for (int i = 0; i < root_totem.childCount; i++)
            list_totem.Add(root_totem.GetChild(i).gameObject);
    }

    /// <summary>
    /// Only deactivates the object, which makes it free again for the next ActiveBullet search of
    /// its pool.
    /// </summary>
    public void DeleteBullet(int bullet, Bullet_Base script)
    {
        script.gameObject.SetActive(false);
    }

    /// <summary>
    /// Activates the first free bullet of the given type and returns its index, or -1 if none is free.
    /// </summary>
    public int ActiveBullet(string type)
    {
        // Any string not listed below, null included, falls to the default and uses the object
        // pool.
        switch (type)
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
            default:
                tempList = list_object;
                break;
        }
        // Scans from the start, so the lowest-index inactive bullet is reused first. For example,
        // with children 0 and 1 active and child 2 inactive, child 2 is activated and 2 is
        // returned.
        for (int i = 0; i < tempList.Count; i++)
        {
            if (!tempList[i].activeSelf)
            {
                tempList[i].SetActive(true);
                tempList[i].name = i.ToString();
                return i;
            }
        }
        // Every bullet of this type is in use; passing -1 on to a Get method would make the list
        // indexer throw ArgumentOutOfRangeException.
        return -1;
    }

    /// <summary>
    /// The index must come from ActiveBullet for the same type. GetComponent returns null if that
    /// object carries no Bullet_Straight.
    /// </summary>
    public Bullet_Straight GetBulletStraight(int index)
    {
        return list_straight[index].GetComponent<Bullet_Straight>();
    }

    /// <summary>
    /// The "boom" type string and list_boom back Bomb bullets.
    /// </summary>
    public Bullet_Bomb GetBulletBomb(int index)
    {
        return list_boom[index].GetComponent<Bullet_Bomb>();
    }

    public Bullet_Circle GetBulletCircle(int index)
    {
        return list_circle[index].GetComponent<Bullet_Circle>();
    }

    public Bullet_Meteo GetBulletMeteo(int index)
    {
        return list_meteo[index].GetComponent<Bullet_Meteo>();
    }

    public Bullet_Totem GetBulletTotem(int index)
    {
        return list_totem[index].GetComponent<Bullet_Totem>();
    }

    public Bullet_Object GetBulletObject(int index)
    {
        return list_object[index].GetComponent<Bullet_Object>();
    }
}
