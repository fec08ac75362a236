/*
 * Plays the orc charging-effect frames 0 to 6 at 0.1 s each, then hides itself. BaseInit must
 * cache the sprite before Init, and Stop ends the effect early when the hero releases or shoots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Orc_SkillEffect : MonoBehaviour
{
    tk2dSprite sprite;

    string state;

    int num;

    int maxnum = 6;

    public void BaseInit()
    {
        sprite = this.gameObject.GetComponent<tk2dSprite>();
    }

    public void Init()
    {
        num = 0;
        sprite.SetSprite("orc_effect_" + num);

        StartCoroutine("AnimationLoop");
    }

    public void Stop()
    {
        StopCoroutine("AnimationLoop");
        gameObject.SetActive(false);
    }

    IEnumerator AnimationLoop()
    {
        while (true)
        {
            if (GameManager.Instance.GetGameFinish())
            {
                break;
            }
            yield return new WaitForSeconds(0.1f);

            num++;
            if (num > maxnum)
            {
                num = 0;
                Stop();
                break;
            }
            sprite.SetSprite("orc_effect_" + num);
        }
    }
}
