/*
 * Holds four public integer flower counts, and its Start method is empty.
 */
using UnityEngine;


public class FlowerManager : MonoBehaviour
{
    public int flowerCount0;
    public int flowerCount1;
    public int flowerCount2;
    public int flowerCount3;

    // Use this for initialization
    void Start()
    {
    }    
}
