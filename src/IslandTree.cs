/*
 * Shows, hides and animates one tree made of "tile" and "tower" child sprites. Awake caches both
 * and hides the tree (zero scale) when mytema equals CommonValue's nextStarOpenTema, exceeds the
 * saved max tema, or is above 5; otherwise it shows the tree. StartTreeEffect runs the TreeEffect
 * coroutine, which drops and fades in the tile and then bounces the tower's scale over 20 timed
 * steps. ZeroTree hides the tree again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IslandTree : MonoBehaviour
{
    private Transform trans;
    private tk2dSprite tile;
    private tk2dSprite tower;
    public int mytema;
    void Awake()
    {
        trans = transform;
        tile = trans.Find("tile").GetComponent<tk2dSprite>();
        tower = trans.Find("tower").GetComponent<tk2dSprite>();
        if (CommonValue.Instance.nextStarOpenTema == mytema || SaveLoadManager.Instance.GetMaxTema() < mytema)
            trans.localScale = Vector3.zero;
        else
            trans.localScale = Vector3.one;

        // This runs after the branch above, so it overrides that result: a tree with mytema 6
        // stays hidden even when the saved max tema is higher.
        if (mytema > 5)
            trans.localScale = Vector3.zero;
    }

    public void StartTreeEffect()
    {
        StartCoroutine("TreeEffect");
    }

    public void ZeroTree()
    {
        transform.localScale = Vector3.zero;
    }
    public IEnumerator TreeEffect()
    {
        trans.localScale = (Vector3.one);
        tile.transform.localScale = Vector3.one;
        tower.transform.localScale = Vector3.zero;

        Vector2 v = Vector2.zero;
        float time = 0.03f;
        for (int i = 0; i < 20; i++)
        {
            if (i == 0)
            {
                tile.color = new Color(1f, 1f, 1f, 0.5f);
                tile.transform.localPosition = new Vector2(0, 2f);
                v.x = 0.01f;
                v.y = v.x;
            }
            else if (i == 1)
            {
                tile.color = new Color(1f, 1f, 1f, 0.8f);
                v.x = 0.05f;
                v.y = v.x;
                tile.transform.localPosition = new Vector2(0, 1f);
            }
            else if (i == 2)
            {
                v.x = 0.3f;
                v.y = v.x;
                tile.color = new Color(1f, 1f, 1f, 1f);
                tile.transform.localPosition = Vector2.zero;
            }
            else if (i > 3 && i < 5)
            {
                // The condition i > 3 && i < 5 matches only i == 4, so both sounds play once and v
                // grows from 0.3 to 0.4.
                AudioManager.Instance.Play(14, false, "effect", 3);
                AudioManager.Instance.Play(12, false, "effect", 3);
                v.x += 0.1f;
                v.y = v.x;
            }
            else if (i == 6)
            {
                v.x = 1.1f;
                v.y = 1.1f;
                time = 0.04f;
            }
            else if (i == 8)
            {
                v.x = 0.8f;
                v.y = v.x;
            }
            else if (i == 10)
            {
                v.x = 0.9f;
                v.y = v.x;
            }
            else if (i > 11 && i < 19)
            {
                // Steps 12 to 18 each subtract 0.0318 from 0.9, ending near 0.677. Step 19 then
                // sets 0.69.
                time = 0.03f;
                v.x -= 0.0318f;
                v.y = v.x;
            }
            else if (i == 19)
            {
                v.x = 0.69f;
                v.y = 0.69f;
            }

            // The scale is applied after the wait, so each step's v appears one delay later. Steps
            // with no branch (3, 5, 7, 9, 11) reapply the previous v.
            yield return new WaitForSeconds(time);
            tower.transform.localScale = v;
        }
    }
}
