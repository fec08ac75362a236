/*
 * Drives a goblin unit that walks toward its enemies, waits out a short countdown once it makes
 * contact, and then explodes. Its explosion damages an area and kills the goblin. OnceInit must
 * run first to bind the sprite collection, and Init then resets stats for each spawn.
 * AnimationLoop advances frames and moves to nextState when an animation ends. Update moves the
 * unit and starts the countdown on contact. The Change* overrides refuse most new states while a
 * control effect is active. ChangeAttack spawns the explosion bullets and then forces DEAD, and
 * ChangeDead destroys the unit only if an explosion actually spawned.
 */
using UnityEngine;
using System.Collections;

public class Solidier_GoblinBomber : BaseSolidier
{
    /// <summary>
    /// The child sprite found under moveRoot; Init makes it the active thisSprite.
    /// </summary>
    tk2dSprite sprite;
    /// <summary>
    /// Set only when the visible explosion bullet was taken from the pool; ChangeDead calls Destroy
    /// only when it is true.
    /// </summary>
    bool isCompleteAttack;
    float hitMove;
    /// <summary>
    /// Seconds between entering IDLE0 and the Invoke of SetAttack that makes the goblin explode.
    /// </summary>
    int attackDelay = 3;
    /// <summary>
    /// Holds whichever pooled bomb ChangeAttack configured last, so after an attack it refers to
    /// the area bullet.
    /// </summary>
    Bullet_Bomb bulletBomb;

    public Solidier_GoblinBomber()
    {
    }

    public override void OnceInit()
    {
        base.OnceInit();
        callCheckEnemy = true;
        searchXvalue = 105;
        airType = "short";
        tribeType = UnitTribe.GOBLIN;

        attackLength = "short";

        monNameStr = "goblinbomber";

        // Switches every material of the shared monster collection to the tk2d/BlendVertexColor
        // shader, which affects every user of that collection.
        for (int i=0; i<DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; ++i)
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

        knockNextState = MonState.WALK;
        attackCheckFrame = 5;
        walknum = 16; idlenum = 14; spriteWidth = 96; spriteHeight = 116;
        sprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
        width = 185; height = 152; deadPos = new Vector3(-7, 56, 0);
        gameObject.SetActive(false);
    }

    public override void Init() // 생성자에서 초기화 할 값
    {
        base.Init();

        initloopTime = 0.05f;
        initSkillHit = false;		egnore_buff = true;
        inithp = 1;
        maxhp = inithp;			hp = maxhp;
        hpguage.ClipRect = new Rect(0, 0, 1.0f, 1.0f);
        initspeed = 180;
        beforespeed = initspeed;		speed = beforespeed;

        // Power comes from the goblinwarrior stat row for the saved level, raised by a rune
        // fraction; with power 100 and attrivalue[0] 0.2 the result is 100 + 20 = 120.
        float _power = DataBase.Instance.solidierStatList["goblinwarrior_" +
            SaveLoadManager.Instance.GetSolidierLevel("goblinwarrior")].power;
        initpower = _power + _power * DataBase.Instance.runeInfoList[RUNELIST.GW_CALL.ToString()].attrivalue[0];
		beforepower = initpower;		power = beforepower;
        def = 0;        mdef = 0;
        attackTerm = 0;
        beforeAttackTerm = attackTerm;		initAttackTerm = attackTerm;
        attackrange = 0;
        beforeAttackRange = attackrange;		initAttackRange = attackrange;
        attackType = "m"; // "m" : melee, "r" : range, "s" : syoukan, 's' : special(skill)
        elemental = typeElemental.NONE;
        hpguage.SetSprite("hp_gray");
        thisSprite = sprite;
        thisSprite.gameObject.SetActive(true);
        thisSprite.color = Color.white;

        isCompleteAttack = false;
		bodyCollider.enabled = true;

        AudioManager.Instance.Play(24, false, "voice");
    }

    protected override IEnumerator AnimationLoop()
    {
        while (true)
        {
            // loopTime is set by each Change* method, so the same coroutine plays every state at
            // its own frame rate.
            yield return new WaitForSeconds(loopTime);

            ++num;
            // Control effects pin the frame: airborne holds frame 0, and the others hold frame 5
            // until the effect ends elsewhere.
            if (state == MonState.AIRBORNE)
                num = 0;
            else if ((state == MonState.KNOCKBACK) && num > 5)
                num = 5;
            else if ((state == MonState.STUN) && num > 5)
                num = 5;
            else if ((state == MonState.ICICLE) && num > 5)
                num = 5;
            else if ((state == MonState.WATERBALL) && num > 5)
                num = 5;
            else if ((state == MonState.WAKE) && num > 5 && (moveRootTrans.localPosition != Vector3.zero))
                num = 5;
        
            // The frame counter runs from 0 to maxnum inclusive; idle with maxnum 14 shows 15
            // frames and then switches to nextState on the sixteenth tick.
            if (num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();
                ChangeState(nextState);
            }

            sprite.SetSprite(stateStr + "_" + num.ToString());
        }
    }

    // 이하 일반 Monster 들의 상태변경(초기화) 내용
    public override bool ChangeIdle0()
    {
        // Idle cannot interrupt airborne, wake, knockback, waterball, stun or icicle; returning
        // false tells the caller the state was refused.
        if ((state == MonState.AIRBORNE) || (state == MonState.WAKE) || (state == MonState.KNOCKBACK) || (state == MonState.WATERBALL) ||
            (state == MonState.STUN) || (state == MonState.ICICLE))
            return false;

        ChangeStateInit();
        loopTime = 0.02f;						stateStr = "idle";				maxnum = idlenum;
        colorchange = false;                    nextState = MonState.IDLE0;

        // The countdown starts again on every entry into idle, so the goblin explodes attackDelay
        // seconds after its latest entry into idle.
        CancelInvoke("SetAttack");
        Invoke("SetAttack", attackDelay);
        return true;
    }

    public override bool ChangeWalk()
    {
        ChangeStateInit();
        loopTime = 0.02f;						stateStr = "walk";				maxnum = walknum;
        // nextAttack -1 clears any attack that CheckAttack queued.
        thisSprite.color = Color.white;			colorchange = true;				        nextAttack = -1;
        initColor = Color.white;
        nextState = MonState.WALK;
        return true;
    }

    /// <summary>
    /// Plays the walk frames during knockback, and when the animation finishes the unit goes to
    /// WAKE rather than back to walking.
    /// </summary>
    public override bool ChangeKnockBack() // KnockBack, Physical을 겸한 상태변화
    {
        if ((state == MonState.AIRBORNE) || (state == MonState.WAKE) || (state == MonState.KNOCKBACK) || (state == MonState.WATERBALL) ||
            (state == MonState.STUN) || (state == MonState.ICICLE))
            return false;

        ChangeStateInit();
        base.ChangeKnockBack();
        stateStr = "walk";			        maxnum = walknum;
        thisSprite.color = new Color(1, 1, 1);
        nextState = MonState.WAKE;
        return true;
    }

    public override void HitSound()
    {
        AudioManager.Instance.Play(26, false, "voice");
    }

    /// <summary>
    /// Keeps the current animation; it only makes WALK the state that follows when the animation
    /// ends.
    /// </summary>
    public override bool ChangeHit()
    {
        if ((state == MonState.AIRBORNE) || (state == MonState.WAKE) || (state == MonState.KNOCKBACK) || (state == MonState.WATERBALL) ||
            (state == MonState.STUN) || (state == MonState.ICICLE))
            return false;

        ChangeStateInit();
        nextState = MonState.WALK;

        return true;
    }

    public override bool ChangeDead()
    {
        ChangeStateInit();
        base.ChangeDead();
        thisSprite.gameObject.SetActive(false);
        thisSprite.color = new Color(1, 1, 1);
        // Stops the health gauge animation, and disabling the collider keeps the dead goblin from
        // being hit again.
        StopCoroutine("HPAnimation");
        bodyCollider.enabled = false;
        // If the pool had no explosion bullet, the goblin is not destroyed here.
        if (isCompleteAttack)
            Destroy();

        return true;
    }

    // 이하 죽으면서 상태를 변경 할 내용
    public override bool ChangeAttack()
    {
		// Each side spawns two pooled bullets: a visible explosion with a zero-size collider, and
		// an invisible area hit 302.5 by 70 at the goblin's position.
		ChangeStateInit();

        if (isAI)
        {
            // 폭발
            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
            // ActiveBullet returns -1 when no "boom" bullet is free, and that bullet is then
            // skipped.
            if (bulletNum != -1)
            {
                isCompleteAttack = true;
                bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                bulletBomb.Init(elemental, attackType, this, trans.localPosition + new Vector3(-12, 91, 0),
                    Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "explosion2_", 11, 0.1f,
                    true, false, false);
                bulletBomb.SetOpenCollider();
                bulletBomb.SetAI(isAI);
                bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
            }

            // 범위
            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
            if (bulletNum != -1)
            {
                bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                bulletBomb.Init(elemental, attackType, this, trans.localPosition,
                    Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f,
                    true, false, false);
                // When isAI is set the area hit uses the Monster and NotMonsterShadow tags; the
                // other branch uses Solidier and MonsterShadow.
                bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterShadow", true, GetFinalPower(0f));
                // The rune value is cast to int, so 2.9 becomes 2 hits.
                bulletBomb.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.GW_CALL.ToString()].attrivalue[1]);
                bulletBomb.SetOpenCollider();
                bulletBomb.SetAI(isAI);
                bulletBomb.SetCollider(Vector3.zero, new Vector3(302.5f, 70, 1));
            }
        }
        else
        {
            // 폭발
            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
            if (bulletNum != -1)
            {
                isCompleteAttack = true;
                bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                bulletBomb.Init(elemental, attackType, this, trans.localPosition + new Vector3(-12, 91, 0),
                    Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "explosion2_", 11, 0.1f, 
                    true, false, false);
                bulletBomb.SetOpenCollider();
                // Power 0 here means the visible explosion deals no damage; the area bullet below
                // carries the real damage.
                bulletBomb.SetTargetInfo(bulletNum, "Solidier", "Monster", true, 0);
                bulletBomb.SetAI(isAI);
                bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
            }

            // 범위
            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
            if (bulletNum != -1)
            {
                bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                bulletBomb.Init(elemental, attackType, this, trans.localPosition,
                    Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f,
                    true, false, false);
                bulletBomb.SetTargetInfo(bulletNum, "Solidier", "MonsterShadow", true, GetFinalPower(0f));
                bulletBomb.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.GW_CALL.ToString()].attrivalue[1]);
                bulletBomb.SetOpenCollider();
                bulletBomb.SetAI(isAI);
                bulletBomb.SetCollider(Vector3.zero, new Vector3(302.5f, 70, 1));
            }
        }

        // The goblin is killed by its own attack, whether or not either bullet spawned.
        ChangeState(MonState.DEAD);
        return true;
    }

    /// <summary>
    /// Breath is always refused for this unit.
    /// </summary>
    public override bool ChangeBreath()
    {
        return false;
    }

    public override bool ChangeAirborne() // AirBorne
    {
        if ((state == MonState.AIRBORNE) || (state == MonState.WAKE) || (state == MonState.KNOCKBACK) || (state == MonState.WATERBALL) ||
            (state == MonState.STUN) || (state == MonState.ICICLE))
            return false;

        ChangeStateInit();
        stateStr = "idle";			maxnum = idlenum;
        nextState = MonState.WALK;

        // The coroutine is started by name, so it can only be stopped by that same name.
        StartCoroutine("AirboneMove");
        return true;
    }

    public override bool ChangeStun() // Stun
    {
        if ((state == MonState.AIRBORNE) || (state == MonState.WAKE) || (state == MonState.KNOCKBACK) || (state == MonState.WATERBALL) ||
            (state == MonState.STUN) || (state == MonState.ICICLE))
            return false;

        ChangeStateInit();
        // AnimationLoop caps num at 5 during stun, and walknum is 16, so the loop alone never
        // reaches nextState; the stun has to end elsewhere.
        stateStr = "walk";			        maxnum = walknum;
        nextState = MonState.WAKE;
        return true;
    }

    public override bool ChangeIcicle() // Icicle
    {
        if ((state == MonState.AIRBORNE) || (state == MonState.WAKE) || (state == MonState.KNOCKBACK) || (state == MonState.WATERBALL) ||
            (state == MonState.STUN) || (state == MonState.ICICLE))
            return false;

        ChangeStateInit();
        stateStr = "walk";			        maxnum = walknum;
        nextState = MonState.WAKE;
        return true;
    }

    public override bool ChangeWaterBall() // WaterBall
    {
        if ((state == MonState.AIRBORNE) || (state == MonState.WAKE) || (state == MonState.KNOCKBACK) || (state == MonState.WATERBALL) ||
            (state == MonState.STUN) || (state == MonState.ICICLE))
            return false;

        ChangeStateInit();
        stateStr = "walk";			        maxnum = walknum;
        nextState = MonState.WAKE;
        return true;
    }

    /// <summary>
    /// Refused only if the unit is already waking. While moveRootTrans is away from the origin,
    /// frame 5 is held so that the wake does not finish early.
    /// </summary>
    public override bool ChangeWake()
    {
        if (state == MonState.WAKE)
            return false;

        ChangeStateInit();
        base.ChangeWake();
        thisSprite.color = new Color(1, 1, 1);
        nextState = MonState.WAKE;
        return true;
    }

    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType,
        BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa=true)
    {
        // Invincible units skip the base damage handling entirely.
        if (isInvincible)
            return;
        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);

    }

    /// <summary>
    /// Called through Invoke from ChangeIdle0 after attackDelay seconds.
    /// </summary>
    void SetAttack()
    {
        ChangeState(MonState.ATTACK);
    }

    public override void ChangeState(MonState _state, bool isSurely = false)
    {
        base.ChangeState(_state, isSurely);

    }

	void Update()
	{
        BaseUpdate();

        // Contact with a player, gate or AI target restarts idle whenever an attack is possible.
        if (helloPlayer || helloGate || helloAi)
            if (attackPossible)
                ChangeState(MonState.IDLE0);

		switch(state)
		{
		case MonState.WALK:
			pos = trans.localPosition;
            if (isAI)
			    pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
            else
                pos.x += Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
			trans.localPosition = pos;
			break;
        case MonState.IDLE0: // 공격 가능 타이머
            // Green and blue fall as the idle frames advance, so at num 7 of 14 the tint is (1,
            // 0.5, 0.5), reddening before each wrap.
            thisSprite.color = new Color(1, 1 - (float)num / maxnum, 1 - (float)num / maxnum);
            // With no enemy and no contact the goblin walks again, but the SetAttack already
            // invoked stays pending.
            if ((enemy == null) && !helloPlayer && !helloGate && !helloAi)
                ChangeState(MonState.WALK);
            break;
		}
	}

    protected override void CheckAttack()
    {
        // Every attack check only starts the idle countdown; the explosion itself comes from
        // SetAttack.
        nextAttack = 0;
        ChangeState(MonState.IDLE0);
    }

    protected override void CheckAttack_AIGate()
    {
        nextAttack = 0;
        ChangeState(MonState.IDLE0);
    }

    protected override void CheckAttack_Gate()
    {
        nextAttack = 0;
        ChangeState(MonState.IDLE0);
    }

    protected override void CheckAttack_Player()
    {
        nextAttack = 0;
        ChangeState(MonState.IDLE0);
    }

    protected override void CheckAttack_AIPlayer()
    {
        nextAttack = 0;
        ChangeState(MonState.IDLE0);
    }

    public override void SetPositionNow(Vector3 _pos, int _row, bool _reserv)
    {
        // Integer division by 3 picks the gate for the row, so row 4 uses gateXpos[1], placed 60
        // units before that gate.
        pos.x = GameManager.Instance.gateXpos[_row / 3] - 60f;
        pos.y = _pos.y;
        row = _row;
        SetTrack();
        // Player-side goblins are turned 180 degrees around y so they face the other way.
        if (isAI == false)
            trans.localEulerAngles = Vector3.up * 180;

        trans.localPosition = pos;
        SetSpriteDepth(-1);
        SetTrackScale(pos);
    }

    public override void SetPosition(int _row ,int _col)
    {
        pos = Vector3.zero;
        pos = GetSetPos(_row, _col);
		if (isAI == false)
			trans.localEulerAngles = Vector3.up * 180;
        // Grid row 2 becomes track row 7, which SetPositionNow maps back to gate index 2.
        row = _row * 3 + 1;
        trans.localPosition = pos;

        SetTrack();
        SetSpriteDepth(-1);
        // Track scaling is skipped while airborne, presumably so it does not interfere with the
        // airborne movement.
        if (state != MonState.AIRBORNE)
            SetTrackScale(pos);
    }
}
