/*
 * Drives a cannon that belongs to a Boss_Doctor boss and uses the boss's sprite set. The boss
 * links itself through SetCannonParent and sets the firing mode with SetAttackType. IDLE0 and
 * IDLE1 pick the straight or arcing barrel and play a switch animation only when the barrel
 * changes. SKILL0 and SKILL1 fire on frame 5, repeating up to maxfast shots in fast mode before
 * the cannon rests in BREATH. Damage comes from the parent's GetFinalPower, and damage taken is
 * reported to GameManager scaled by 0.3.
 */
using UnityEngine;
using System.Collections;

public class Monster_Cannon : BaseMonster
{
    int attack1num;
    int attack2num;
    /// <summary>
    /// Owning boss; its final power sets the damage of both shots, so it must be set before a skill
    /// reaches its firing frame.
    /// </summary>
    public Boss_Doctor parentscript;

    /// <summary>
    /// Shots fired in the current fast series, compared with maxfast after each shot.
    /// </summary>
    public int fast;
    public int maxfast = 3;
    public bool isfast;
    /// <summary>
    /// Barrel currently raised, "straight" or "circle"; decides whether IDLE0 or IDLE1 must play
    /// the switch animation.
    /// </summary>
    string attstate;

    Bullet_Straight bulletStraight;
    Bullet_Circle bulletCircle;
    Bullet_Bomb bulletBomb;

    Vector3 searchAttackPos;

    /// <summary>
    /// HP just before a hit, used by Hit to work out the damage taken.
    /// </summary>
    float nowHP;


    public Monster_Cannon()
    {
    }
    public override void OnceInit()
    {


        base.OnceInit();
        callCheckEnemy = false;
        airType = "short";

        // define animator collection from atlas
        tribeType = UnitTribe.OTHER;

        attackLength = "short"; //short, long, wide
        monNameStr = "cannon";
        // Uses the boss doctor's collection, switched to the vertex-colour blend shader.
        for(var i = 0 ; i < DataBase.Instance.gameCollect["monster_bossdoctor"].materials.Length ; i++){
            DataBase.Instance.gameCollect["monster_bossdoctor"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_bossdoctor"];
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_bossdoctor"];
        
        
        knockNextState = MonState.WALK;

        // Frame 5 fires; the attack animations run to frame 9 or 10 and the barrel switch runs to
        // frame 6.
        attackCheckFrame = 5;
        attack1num = 9;
        attack2num = 10;
        idlenum = 6;
        width = 207;   //cannon's width
        height = 169;   //cannon's height

        gameObject.SetActive(false);
    }   


public void SetCannonParent(Boss_Doctor _parentscript)
{
    parentscript = _parentscript;
}

    public override void Init()
    {

        base.Init();        // get & set basic component, assign track number and track color

        initspeed = 1f;
        beforespeed = 1f;
        speed = 1f;
        initloopTime = 0.05f;
        initSkillHit = false;
        
        egnore_statebad = true;
        isHitDead = false;
        attstate = "straight";

        thisSprite.gameObject.SetActive(true);
        thisSprite.color = Color.white;

        // Starts resting in BREATH on the attack sprite, with its own HP bar hidden.
        nextState = MonState.BREATH;
        stateStr="boom_attack";

        hpguage.gameObject.SetActive(false);
        hpback.gameObject.SetActive(false);

        bodyCollider.enabled = true;

    }


    protected override IEnumerator AnimationLoop()
    {
        while(true)
        {
            yield return new WaitForSeconds(loopTime);
            num += 1;
            
            // Wake holds frame 5 until the root is back at its origin.
            if(state == MonState.WAKE)
            {
                if(num >5)
                {
                    if(moveRootTrans.localPosition != Vector3.zero)
                    {
                        num = 5;
                    }
                }
            }

            // Straight shot: a muzzle explosion for show only (power 0, zero-size collider), then
            // a projectile fired left along this track from the lower barrel, exploding on impact
            // with a 40x40 collider.
            if(state == MonState.SKILL0)
            {
                if(num == attackCheckFrame)
                {
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                if (bulletNum != -1)
                {
                    searchAttackPos = trans.localPosition+new Vector3(-116f, 160f, 0f);
                    bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);

                    bulletBomb.Init(elemental, attackType, this,searchAttackPos, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"),
                                    "explosion2_", 11, 0.05f, true, false, false);
                    bulletBomb.SetDepth( thisSprite.SortingOrder + 1);
                    bulletBomb.SetMoveRange(attackrange);

                    bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonster",false,0f, string.Empty ,0f, 0f);
                    bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
                    bulletBomb.SetEgnoreGate();
                }
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                if (bulletNum != -1)
                {
                    searchAttackPos = trans.localPosition+new Vector3(-164f, 100f, 0f);
                    bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);

                    bulletStraight.Init(elemental, attackType, this, searchAttackPos, searchAttackPos + Vector3.left, GameManager.Instance.GetAtlas("common_effect"),
                                        "bighook_", 3, 0f, false, false, true);
                    bulletStraight.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "explosion2_", 11, 0.05f, -1, true);
                    bulletStraight.SetAniRotate(true);
                    bulletStraight.SetMoveRange(attackrange);
                    bulletStraight.SetBoomPos(new Vector3(0,32,0));
                    bulletStraight.SetTargetTrack(track);
                    bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, parentscript.GetFinalPower(), string.Empty ,0f, 0f);
                    bulletStraight.SetCollider(Vector3.zero, new Vector3(40, 40, 1));
                    bulletStraight.SetEgnoreGate();
                }

                    // Fast mode repeats the skill until fast equals maxfast: with 3, shots one and
                    // two lead back to SKILL0 and the third to BREATH. This replaces the BREATH
                    // that ChangeSkill0 set.
                    if(isfast)
                    {
                        fast += 1;
                        if(fast == maxfast)
                        {
                            nextState = MonState.BREATH;
                        }
                        else
                        {
                            nextState = MonState.SKILL0;
                        }
                    }
                    else
                    {
                        nextState = MonState.BREATH;
                    }
                    
                    nextAttack = -1;
                    nextAttackComplete = false;
                }
                    



            }

            // Arcing shot: a flash higher up, then a bullet lobbed from (-86, 202) toward the
            // nearest soldier with a shadow under it, exploding over a 98x112 collider; the
            // fast-mode count works as for SKILL0.
            if(state == MonState.SKILL1)
            {
                if(num == attackCheckFrame)
                {

                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                    if (bulletNum != -1)
                    {
                        searchAttackPos = trans.localPosition+new Vector3(-126f, 242f, 0f);
                        bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);

                        bulletBomb.Init(elemental, attackType, this,searchAttackPos, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"),
                                        "explosion2_", 11, 0.05f, true, false, false);
                        bulletBomb.SetDepth( thisSprite.SortingOrder + 1);

                        bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonster",false,0f, string.Empty ,0f, 0f);
                        bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
                        bulletBomb.SetEgnoreGate();
                    }

                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
                    if (bulletNum != -1)
                    {
                        searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition,-1, 0f);
                        bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);

                        bulletCircle.Init(elemental, attackType, this, trans.localPosition+new Vector3(-86f, 202f, 0f), searchAttackPos, GameManager.Instance.GetAtlas("common_effect"),
                                            "bighook_", 3, 0.05f, false, false, false);
                        bulletCircle.SetUnder(GameManager.Instance.GetAtlas("common_effect"),"under_meteo_", 12, 0.1f, 2  ,true);
                        bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "boom_effect_", 5, 0.1f, -1,false);
                        bulletCircle.SetBoomPos(Vector3.up*32);
                        bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, parentscript.GetFinalPower(), string.Empty ,0f, 0f);
                        bulletCircle.SetCircle(null, 0.5f, 200, 0);
                        bulletCircle.SetCollider(Vector3.zero, new Vector3(98,112,1));
                        bulletCircle.SetEgnoreGate();
                    }

                    if(isfast)
                    {
                        fast += 1;
                        if(fast == maxfast)
                        {
                            nextState = MonState.BREATH;
                        }
                        else
                        {
                            nextState = MonState.SKILL1;
                        }
                    }
                    else
                    {
                        nextState = MonState.BREATH;
                    }
                    
                    nextAttack = -1;
                    nextAttackComplete = false;
                }
            }

            if(num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();
                ChangeState(nextState, false);
            }
            // A negative frame is also reset and the state moves on, but without
            // SetAttackPossibleInit.
            if(num < 0)
            {
                num = 0;
                ChangeState(nextState, false);
            }
            thisSprite.SetSprite(stateStr+"_"+num);
        }
    }

    /// <summary>
    /// Types 0 and 2 turn on fast mode; types 1 and 3, and any other value, fire once. The shot
    /// count restarts with each call.
    /// </summary>
    public void SetAttackType(int type, Vector3 targetPos)
    {
        isfast = false;
        fast = 0;
        searchAttackPos = targetPos;
        switch(type)
        {
            case 0:
            fast = 0;
            isfast = true;
            break;
            case 1:
            break;
            case 2:
            isfast = true;
            fast = 0;
            break;
            case 3:
            break;
        }
    }
    /// <summary>
    /// With maxnum 0 every tick rewinds and re-enters BREATH, so the cannon waits on frame 0 until
    /// another state is requested.
    /// </summary>
    public override bool ChangeBreath()
    {
        ChangeStateInit();

        maxnum = 0;
        nextState = MonState.BREATH;
        return true;
    }
    /// <summary>
    /// Picks the straight barrel. If it is already up this goes directly to SKILL0 and returns
    /// false; otherwise it plays boom_changedown and then SKILL0. Because Init sets "straight", the
    /// first IDLE0 fires without switching.
    /// </summary>
    public override bool ChangeIdle0()
    {
        ChangeStateInit();
        if(attstate == "straight")
        {
            ChangeState(MonState.SKILL0, false);
            return false;
        }

        attstate = "straight";
        
        stateStr = "boom_changedown";
        maxnum = idlenum;
        nextState = MonState.SKILL0;
        return true;
    }
    /// <summary>
    /// Same for the arcing barrel, with boom_changeup leading to SKILL1.
    /// </summary>
    public override bool ChangeIdle1()
    {
        ChangeStateInit();
        if(attstate == "circle")
        {
            ChangeState(MonState.SKILL1, false);
            return false;
        }
        attstate = "circle";
        
        stateStr = "boom_changeup";
        maxnum = idlenum;
        nextState = MonState.SKILL1;
        return true;
    }

    public override bool ChangeSkill0()
    {
        ChangeStateInit();

        stateStr = "boom_attack";
        maxnum = attack1num;
        nextState = MonState.BREATH;

        return true;
    }
    public override bool ChangeSkill1()
    {
        ChangeStateInit();

        stateStr = "boom_attack2";
        maxnum = attack2num;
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
    // Update is called once per frame
    void Update ()
    {
        // Only BaseUpdate runs; the cannon never moves on its own.
        BaseUpdate();
        switch(state)
        {
            case MonState.WALK:
            
            break;
        }
    }

    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker,
                         float _tempReduce , bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
        // Passes "no" as the attacker name and true for the last flag, then reports 30% of the HP
        // lost; going from 1000 to 900 reports 30.
        nowHP = hp;
        base.Hit(elem, _damage, "no", _attackLength, _attackType, attacker,
                         _tempReduce , _egnoredef, _egnoremdef, true);
        GameManager.Instance.EnemyHit((nowHP - hp) * 0.3f);
    }

    public override void SetPositionNow(int _row, int _col)
    {
        pos = Vector3.zero;

        // Same grid as the bomb, with column 0 at x 640 and 55 units left per column; unlike
        // SetPosition it rescales for the track even when airborne.
        pos.x = 640 - _col * 55;
        pos.y = GameManager.Instance.monTrackY[_row];

        row = _row;
        
        trans.localPosition = pos;
        SetSpriteDepth();
        SetTrack(row);
        SetTrackScale(pos);
    }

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
