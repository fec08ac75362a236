/*
 * Forwards tree commands to one island, where index 1 selects islandList[0]. Every child transform
 * of that island must carry an IslandTree.
 */
using UnityEngine;

public class Island : MonoBehaviour
{
    public GameObject[] islandList;
    void Start()
    {

    }

    public void StartTreeEffect(int index)
    {
        foreach (Transform t in islandList[index - 1].transform)
        {
            t.gameObject.SetActive(true);
            t.GetComponent<IslandTree>().StartTreeEffect();
        }
    }

    public void ZeroTree(int index)
    {
        foreach (Transform t in islandList[index - 1].transform)
            t.GetComponent<IslandTree>().ZeroTree();
    }

}
