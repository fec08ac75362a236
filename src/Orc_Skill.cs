/*
 * A fast horizontal sweep launched on the orc's SHOOT frame. Init resets its x, shakes the screen
 * and at once launches the opposing side's units whose airType is short. Update then slides it
 * right until it passes x 1694 and deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Orc_Skill : MonoBehaviour
{
    Transform trans;
    Vector3 pos;

    typeElemental elemental;

    void Start()
    {
        trans = transform;
        // Caches trans, which Init reads, and starts hidden until the hero activates it.
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void Init(bool _isAI, int power)
    {
        pos = trans.localPosition;
        pos.x = -866; // 이 포지션은 공유하는 바라서 켜질때 지정
        trans.localPosition = pos;

        GameManager.Instance.Shake_Game.SetOption(30f, 2000f);
        GameManager.Instance.Shake_Game.StartLTopRBottomShake(1.3f);

        // The element comes from the hark character info; any value other than the four listed
        // leaves elemental unchanged.
        switch (DataBase.Instance.charInfoList["hark"].elemental)
        {
            case "fire":
                elemental = typeElemental.FIRE;
                break;

            case "earth":
                elemental = typeElemental.EARTH;
                break;

            case "water":
                elemental = typeElemental.WATER;
                break;

            case "air":
                elemental = typeElemental.AIR;
                break;
        }

        // 몬스터 공격

        if (_isAI == false)
        {

            // The player's sweep hits monsters and AI soldiers, and the AI's sweep hits player
            // soldiers. Each list is copied first, so the loop is not disturbed if a hit changes
            // it. Only short units are launched, each taking 30% of power, so power 200 deals 60.
            BaseUnit[] tempUnitScript = new BaseUnit[MonsterManager.Instance.AliveMonsterScriptList.Count];
            MonsterManager.Instance.AliveMonsterScriptList.CopyTo(tempUnitScript);
            for (int i = 0; i < tempUnitScript.Length; i++)
            {
                if (tempUnitScript[i].airType == "short")
                {
                    tempUnitScript[i].OutChangeState(BaseUnit.MonState.AIRBORNE);
                    tempUnitScript[i].Hit(elemental, power * 0.3f, "Player", "long", "p", null, 0);
                }
            }


            BaseUnit[] tempSoliScript = new BaseUnit[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];
            GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo(tempSoliScript);
            for (int i = 0; i < tempSoliScript.Length; i++)
            {
                if (tempSoliScript[i].airType == "short")
                {
                    tempSoliScript[i].OutChangeState(BaseUnit.MonState.AIRBORNE);
                    tempSoliScript[i].Hit(elemental, power * 0.3f, "Player", "long", "p", null, 0);
                }
            }
        }
        else
        {
            BaseUnit[] tempSoliScript2 = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
            GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(tempSoliScript2);
            for (int i = 0; i < tempSoliScript2.Length; i++)
            {
                if (tempSoliScript2[i].airType == "short")
                {
                    tempSoliScript2[i].OutChangeState(BaseUnit.MonState.AIRBORNE);
                    tempSoliScript2[i].Hit(elemental, power * 0.3f, "Player", "long", "p", null, 0);
                }
            }
        }




    }

    void Update()
    {
        pos = trans.localPosition;
        // Moves 20000 units per second scaled by gameTimeScale. From -866 to 1694 is 2560 units,
        // about 0.13 s at scale 1. Deactivating also stops its coroutines through OnDisable.
        pos.x += 20000 * Time.deltaTime * GameManager.Instance.gameTimeScale;
        trans.localPosition = pos;
        if (pos.x > 1694)
        {
            gameObject.SetActive(false);
        }
    }
}
