/*
 * Drives a bomb that drops from above onto its grid cell, sits idle, and explodes three seconds
 * after landing. SetPositionNow places it with its root 900 units up, and Init puts it in SHOW.
 * Update lowers the root until it lands, then schedules Pong and switches to BREATH. Pong spawns
 * an explosion bullet with this monster's power and then removes the bomb.
 */
using UnityEngine;
using System.Collections;

public class Monster_Bomb : BaseMonster
{

    Bullet_Bomb bulletBomb;

    public Monster_Bomb()
    {}

    public override void OnceInit()
    {
        base.OnceInit();
        callCheckEnemy = false;

        attackLength = "short"; //short, long, wide
        tribeType = UnitTribe.OTHER;
        monNameStr = "bomb";

        // Knockback returns to BREATH, which plays frames 0 to 3.
        knockNextState = MonState.BREATH;
        breathnum = 3;

        width = 150;   
        height = 151;

        gameObject.SetActive(false);

    }   
    public override void Init()
    {

        base.Init();        // get & set basic component, assign track number and track color

        initloopTime = 0.05f;
        initSkillHit = false;
        
        egnore_statebad = true;
        airType = "short";
        state = MonState.SHOW;
        // Starts already in SHOW, so Update begins the drop as soon as the bomb is active.
        stateStr = "bighook";

        thisSprite.gameObject.SetActive(true);
        thisSprite.color = Color.white;
        bodyCollider.enabled = true;
          


    }   

    /// <summary>
    /// No frame holds here: each time num passes maxnum it rewinds and re-enters nextState, which
    /// ChangeBreath keeps at BREATH.
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        while(true)
        {
            yield return new WaitForSeconds(loopTime);
            num += 1;

            if(num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();
                ChangeState(nextState, false);
            }

        
            thisSprite.SetSprite(stateStr+"_"+num);
        }
    }


    public override bool ChangeBreath()
    {
        ChangeStateInit();

        stateStr = "bighook";
        maxnum = breathnum;

        nextState = MonState.BREATH;
        return true;
    }

    public override bool ChangeDead()
    {
        ChangeStateInit();
        base.ChangeDead();
        thisSprite.gameObject.SetActive(false);
        bodyCollider.enabled = false;
        return true;
    }

    /// <summary>
    /// The explosion uses a 110x110 collider, the "NotMonsterFoot" filter and GetFinalPower.
    /// NowDeathSet is called even when no bullet was available.
    /// </summary>
    void Pong()
    {
        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
        if (bulletNum != -1)
        {
            bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);

            bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"),
                            "explosion_", 9, 0.05f, true,false,false);
            bulletBomb.SetColNumber(1);
            bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(), string.Empty ,0f, 0f);
            bulletBomb.SetCollider(Vector3.zero, new Vector3(110,110,0));
            bulletBomb.SetEgnoreGate();
        }


        NowDeathSet("nowdeath", string.Empty);
    }

    // Update is called once per frame
    void Update ()
    {
        BaseUpdate();
        switch(state)
        {
            case MonState.SHOW:
            {
                pos = moveRootTrans.localPosition;
                // Drops 2000 units per second of scaled time, so a 900-unit drop takes about 0.45
                // s at 1x; on landing it also clears GameManager.dontTouch.
                pos.y -= 2000f * Time.deltaTime * GameManager.Instance.gameTimeScale;
                if(pos.y <= 0)
                {
                    pos.y = 0;
                    GameManager.Instance.dontTouch = false;
                    Invoke("Pong",3f);
                    ChangeState(MonState.BREATH, false);
                }
                moveRootTrans.localPosition = pos;
                break;
            }
        }
    }
    public override void SetPositionNow(int _row, int _col)
    {
        pos = Vector3.zero;

        // Column 0 is at x 640 and each column is 55 units further left, so column 2 gives 530.
        pos.x = 640 - 55 * _col;
        pos.y = GameManager.Instance.monTrackY[_row];
        moveRootTrans.localPosition = Vector3.up * 900f;

        row = _row;
        
        SetTrack(row);

        trans.localPosition = pos;
        SetSpriteDepth();        

        SetTrackScale(pos);
    }
    /// <summary>
    /// Unlike SetPositionNow, this leaves the root height alone, so no drop is staged.
    /// </summary>
    public override void SetPosition(int _row, int _col)
    {
        pos = GetSetPos( _row,  _col);
        row = _row;

        SetTrack(row);
        trans.localPosition = pos;
        SetSpriteDepth();
        if(state != MonState.AIRBORNE)
        {
            SetTrackScale(pos);
        }
    }
}
