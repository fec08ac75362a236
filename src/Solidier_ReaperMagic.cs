/*
 * Runs a long-range flying skeleton unit that can fight for either side. Update drives a state
 * machine of walk, breath, idle, attack, skill and crowd-control states, while the AnimationLoop
 * coroutine advances sprite frames and fires the actual attacks on fixed frames. The chosen attack
 * travels in nextAttack: Update picks the state that leads to it, the coroutine consumes it at the
 * firing frame, and it is reset to -1. Rune skills reach nextAttack either through
 * SelectAttackType during IDLE1 or through self-rescheduling Invoke timers that Init starts. Every
 * bullet is mirrored in position, direction and target tags by isAI, and the stage mode decides
 * which managers and track heights are used.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Each Change override only picks an animation (stateStr, maxnum) and a nextState; AnimationLoop
/// switches to that nextState when the frame counter passes maxnum, and Update decides the state
/// from outside.
/// </summary>
public class Solidier_ReaperMagic : BaseSolidier {
    /// <summary>
    /// Values stored in nextAttack, where -1 means no attack is chosen. ATTACK_NORMAL lies outside
    /// the rune ids, and AnimationLoop sends every id from 1 to 53 to LongRuneAttack instead of
    /// giving it its own case.
    /// </summary>
    private const int ATTACK_NORMAL = 1000;
    private const int ATTACK_RP_LUCKY = 54;
    private const int ATTACK_RP_POISON = 138;
    private const int ATTACK_RP_STORM = 139;
    private const int ATTACK_RP_ICESTORM = 140;
    private const int ATTACK_RP_WEAKNESS = 141;
    private const int ATTACK_RP_ELECTRICSHOCK = 142;
    private const int ATTACK_RP_SEAL = 143;
    private const int ATTACK_RP_ICECHARMER = 144;
    private const int ATTACK_RP_MARIONETTE = 145;
    private const int ATTACK_RP_DEATHANGEL = 146;

	private int targetRow;
	/// <summary>
	/// Column computed from the current x position when marionette skulls are spawned.
	/// </summary>
	private int targetCol;
    private Vector3 dirPos;

    /// <summary>
    /// Last frame index of the attackidle animation, shared by IDLE0, IDLE2 and SHOW.
    /// </summary>
    private int attackidlenum;
    private float targetX, targetY;
    /// <summary>
    /// Last frame index of attackloop, which SKILL1 repeats while the ice charmer channel runs.
    /// </summary>
    private int attackloopnum;
    private GameObject tempEnemy;
    private int temp1, temp2;
    /// <summary>
    /// Handle reused by the ICESTORM and ELECTRICSHOCK meteo attacks.
    /// </summary>
    private Bullet_Meteo bulletMeteo;

    /// <summary>
    /// True while the ice charmer channel is running; AnimationLoop then skips the state change at
    /// the end of each cycle, so SKILL1 keeps looping.
    /// </summary>
    private bool isIceMagician;
    /// <summary>
    /// Number of IceMagician_Damage calls already made in the current channel.
    /// </summary>
    private int iceMagicianCount;
    /// <summary>
    /// Looping visual of the channel, kept so that ChangeInit and StopIceMagician can end it.
    /// </summary>
    private Bullet_Bomb buneiceBomb;
    /// <summary>
    /// Damage bomb of one channel tick; it is replaced on every tick.
    /// </summary>
    private Bullet_Bomb bulletBomb;

    /// <summary>
    /// Landing point of the poison flask.
    /// </summary>
    private Vector3 poisonPos;

    private string tempStr;

    /// <summary>
    /// Distances that WALK uses to choose the nearest of an enemy unit, the enemy character and a
    /// gate; the start value 10000 means nothing was found.
    /// </summary>
    private float direnemytemp;
    private float dirgatetemp;
    private float dirchartemp;

    /// <summary>
    /// Up to three units that CheckWeakness picks and the ATTACK_RP_WEAKNESS shot buffs; slots that
    /// were not filled stay null.
    /// </summary>
    private GameObject[] weakunit = new GameObject[3];
    /// <summary>
    /// Number of weakunit slots filled during a CheckWeakness pass.
    /// </summary>
    private int weakindex;
	#region

	/// <summary>
	/// One-time setup for a pooled unit: it binds the sprite collection, the frame counts per
	/// animation and the sizes, then leaves the object inactive.
	/// </summary>
	public override void OnceInit() {
		base.OnceInit();
        callCheckEnemy = false;
		airType = "air";
		tribeType = UnitTribe.SKELETON;
        attackLength = "long";

		monNameStr = "reapermagic";
        for (int a = 0; a < DataBase.Instance.gameCollect["solidier_" + monNameStr].materials.Length; a++)
        {
            DataBase.Instance.gameCollect["solidier_" + monNameStr].materials[a].shader = Shader.Find("tk2d/BlendVertexColor");
        }

		thisSprite.Collection = DataBase.Instance.gameCollect["solidier_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["solidier_" + monNameStr];
        
		knockNextState = MonState.WALK;
		
		// Frame of the 22-frame ATTACK animation on which AnimationLoop fires the chosen attack.
		attackCheckFrame = 10;
		
		walknum = 19;
		hitnum = 10;
		attacknum = 22;
		idlenum = 29;
        attackloopnum = 14;
        attackidlenum = 15;
        breathnum = 29;

		spriteWidth = 85;
		spriteHeight = 161;

		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();

        deadPos = new Vector3(0, 107, 0);

        width = 240;
        height = 190;

        SetSolidierNum();

        gameObject.SetActive(false);
	}

	/// <summary>
	/// Per-spawn reset: clears the weakness targets and the ice charmer channel, loads the rune
	/// stats, clamps each rune percentage into a band around zero, enforces stat floors and starts
	/// the rune timers.
	/// </summary>
	public override void Init() {
		base.Init();

        for (int a = 0; a < weakunit.Length; a++)
        {
            weakunit[a] = null;
        }
        isIceMagician = false;
        iceMagicianCount = 0;

        nextAttack = -1;
        nextAttackComplete = false;

        initloopTime = 0.05f;
        initSkillHit = false;

        // RuneStatCheck fills the rune_* percentages that the clamps below bound.
        RuneStatCheck();

        // Each pair of checks keeps a percentage within plus or minus its limit; for example
        // runepower_per 0.8 becomes 0.6 and -0.9 becomes -0.6.
        if (runepower_per > 0.6f)
        {
            runepower_per = 0.6f;
        }

        if (runepower_per < -0.6f)
        {
            runepower_per = -0.6f;
        }

        if (rune_hp_per > 0.45f)
        {
            rune_hp_per = 0.45f;
        }
        if (rune_hp_per < -0.45f)
        {
            rune_hp_per = -0.45f;
        }

        if (rune_def_per > 0.50f)
        {
            rune_def_per = 0.50f;
        }
        if (rune_def_per < -0.50f)
        {
            rune_def_per = -0.50f;
        }

        if (rune_mdef_per > 0.50f)
        {
            rune_mdef_per = 0.50f;
        }
        if (rune_mdef_per < -0.50f)
        {
            rune_mdef_per = -0.50f;
        }

        if (rune_movespeed_per > 0.60f)
        {
            rune_movespeed_per = 0.60f;
        }
        if (rune_movespeed_per < -0.60f)
        {
            rune_movespeed_per = -0.60f;
        }

        if (rune_attackterm_per > 0.40f)
        {
            rune_attackterm_per = 0.40f;
        }
        if (rune_attackterm_per < -0.40f)
        {
            rune_attackterm_per = -0.40f;
        }

        if (rune_ppass_per > 0.50f)
        {
            rune_ppass_per = 0.50f;
        }
        if (rune_ppass_per < -0.50f)
        {
            rune_ppass_per = -0.50f;
        }

        if (rune_mpass_per > 0.50f)
        {
            rune_mpass_per = 0.50f;
        }
        if (rune_mpass_per < -0.50f)
        {
            rune_mpass_per = -0.50f;
        }

        if (elemental_damage_add_per > 0.70f)
        {
            elemental_damage_add_per = 0.70f;
        }
        if (elemental_damage_add_per < -0.70f)
        {
            elemental_damage_add_per = -0.70f;
        }

        if (elemental_damage_minus_per > 0.55f)
        {
            elemental_damage_minus_per = 0.55f;
        }
        if (elemental_damage_minus_per < -0.55f)
        {
            elemental_damage_minus_per = -0.55f;
        }

        if (rune_socket_doubleattack_per > 0.6f)
        {
            rune_socket_doubleattack_per = 0.6f;
        }
        if (rune_socket_doubleattack_per < -0.6f)
        {
            rune_socket_doubleattack_per = -0.6f;
        }

        if (rune_socket_doublecall_per > 0.2f)
        {
            rune_socket_doublecall_per = 0.2f;
        }
        if (rune_socket_doublecall_per < -0.2f)
        {
            rune_socket_doublecall_per = -0.2f;
        }

        if (rune_socket_bansa_per > 0.25f)
        {
            rune_socket_bansa_per = 0.25f;
        }
        if (rune_socket_bansa_per < -0.25f)
        {
            rune_socket_bansa_per = -0.25f;
        }

        if (rune_socket_blood_per > 0.6f)
        {
            rune_socket_blood_per = 0.6f;
        }
        if (rune_socket_blood_per < -0.6f)
        {
            rune_socket_blood_per = -0.6f;
        }

        if (rune_socket_heal_per > 0.10f)
        {
            rune_socket_heal_per = 0.10f;
        }
        if (rune_socket_heal_per < -0.10f)
        {
            rune_socket_heal_per = -0.10f;
        }

        // The heal socket ticks every 3 seconds, starting 3 seconds after spawn; a zero or
        // negative value schedules nothing.
        if (rune_socket_heal_per > 0)
        {
            InvokeRepeating("RuneSocketHeal", 3.0f, 3.0f);
        }

        // Floors keep stats usable after negative rune percentages: hp and power stay at least 1,
        // speed at least 10 and the attack interval at least 0.5. The current value is reset only
        // when a floor applies.
        if (maxhp < 1.0f)
        {
            maxhp = 1.0f;
            hp = maxhp;
        }

        if (beforepower < 1.0f)
        {
            beforepower = 1.0f;
            power = beforepower;
        }

        if (beforespeed < 10.0f)
        {
            beforespeed = 10.0f;
            speed = 10.0f;
        }

        if (beforeAttackTerm < 0.5000f)
        {
            beforeAttackTerm = 0.5000f;
            attackTerm = 0.5000f;
        }

        helloGate = false;

        // With the ice charmer rune, attrivalue[2] becomes a fixed attack range, and the rune and
        // buff range bonuses are set to zero.
        if (IsEquipRune(RUNELIST.RP_ICECHARMER.ToString()))
        {
            initAttackRange = (int)DataBase.Instance.runeInfoList[RUNELIST.RP_ICECHARMER.ToString()].attrivalue[2];
            beforeAttackRange = initAttackRange;
            attackrange = initAttackRange;

            rune_attackrange_per = 0;

            buff_scope_ab = 0;
            buff_scope_per = 0; 
        }

        // Each timed rune starts its Check loop after one cooldown, and from then on the loop
        // reschedules itself.
        if (IsEquipRune(RUNELIST.RP_WEAKNESS.ToString()))
        {
            Invoke("CheckWeakness", DataBase.Instance.runeInfoList[RUNELIST.RP_WEAKNESS.ToString()].cooltime);
        }

        if (IsEquipRune(RUNELIST.RP_SEAL.ToString()))
        {
            Invoke("CheckSeal", DataBase.Instance.runeInfoList[RUNELIST.RP_SEAL.ToString()].cooltime);
        }

        if (IsEquipRune(RUNELIST.RP_MARIONETTE.ToString()))
        {
            Invoke("CheckMarionette", DataBase.Instance.runeInfoList[RUNELIST.RP_MARIONETTE.ToString()].cooltime);
        }
	}

	/// <summary>
	/// Puts the unit directly on a column with x = 640 - col*55, so column 4 gives x 420. Unlike
	/// SetPosition, row is stored as given.
	/// </summary>
	public override void SetPositionNow(int _row, int _col) {
		pos = Vector3.zero;

        // In aibattle and infinity the height is one of the three AI tracks, picked at random, and
        // _row plays no part in y.
        if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
        {
            pos.x = 640 - (_col * 55);
            pos.y = GameManager.Instance.aisolidierTrack[Random.Range(0, 3)];
        }
        else
        {
            pos.x = 640 - (_col * 55);
            pos.y = GameManager.Instance.monTrackY[_row];
        }

        // AI units are turned 180 degrees about y so they face the other way.
        if (isAI)
        {
            trans.localEulerAngles = Vector3.up * 180;
        }
		row = _row;
		trans.localPosition = pos;
		SetTrack();
        SetSpriteDepth(-1);
        SetTrackScale(pos);
	}

	/// <summary>
	/// Places the unit at the GetSetPos result and stores row as the middle sub-row of a three-row
	/// track, so _row 2 gives row 7.
	/// </summary>
	public override void SetPosition(int _row, int _col) {
		pos = Vector3.zero;
		
		pos = GetSetPos(_row , _col);
		
        if (isAI)
        {
            trans.localEulerAngles = Vector3.up * 180;
        }
		row = (_row*3)+1;
		trans.localPosition = pos;
		SetTrack();
        SetSpriteDepth(-1);
        // An airborne unit keeps its current scale.
        if (state != MonState.AIRBORNE)
        {
		    SetTrackScale(pos);
        }

        // The doublecall flag is raised before the roll, so the extra spawn is rolled at most once
        // while the flag stays set. With rune_socket_doublecall_per at its limit of 0.2, about one
        // placement in five schedules DoubleCall 0.3 seconds later.
        if (!doublecall && rune_socket_doublecall_per > 0)
        {
            doublecall = true;
            float randtemp = Random.Range(0, 1.0f);

            if (randtemp < rune_socket_doublecall_per)
            {
                Invoke("DoubleCall", 0.3f);
            }
        }
	}

    /// <summary>
    /// Spawns one more unit of the same kind on the same side, through the AI or the player spawn
    /// path; both paths get false as the second argument.
    /// </summary>
    private void DoubleCall()
    {
        if (isAI)
            GameManager.Instance.solidierMng.AICreateSolidier(monNameStr, false);
        else
            GameManager.Instance.solidierMng.CreateSolidier(monNameStr, false, track);
    }

	/// <summary>
	/// Wind-up before a shot: plays attackidle, then ATTACK. Rune attacks, meaning anything other
	/// than ATTACK_NORMAL and -1, also enlarge the bash sprite.
	/// </summary>
	public override bool ChangeIdle0() {
        ChangeInit();
        stateStr = "attackidle";
        maxnum = attackidlenum;

        if (nextAttack != ATTACK_NORMAL && nextAttack != -1)
        {
            BashScaleUp();
        }

        nextState = MonState.ATTACK;

        return true;
	}

    /// <summary>
    /// A breath cycle that throws away any chosen attack and restarts the attack timer, so IDLE1 in
    /// Update picks a new attack once attackPossible holds again.
    /// </summary>
    public override bool ChangeIdle1()
    {
        ChangeInit();
        stateStr = "breath";
        maxnum = breathnum;
        nextState = MonState.IDLE1;

        nextAttack = -1;
        nextAttackComplete = false;
        SetAttackPossibleInit();

        return true;
    }

    /// <summary>
    /// Wind-up for the ice charmer channel, which leads into SKILL1.
    /// </summary>
    public override bool ChangeIdle2()
    {
        ChangeInit();
        stateStr = "attackidle";
        maxnum = attackidlenum;
        nextState = MonState.SKILL1;

        return true;
    }

    public override bool ChangeShow()
    {
        ChangeInit();
        stateStr = "attackidle";
        maxnum = attackidlenum;
        nextState = MonState.IDLE1;

        return true;
    }

	public override bool ChangeBreath() {
        ChangeInit();
        stateStr = "breath";
        maxnum = breathnum;
        nextState = MonState.BREATH;

        return true;
	}

	public override bool ChangeWalk() {
        ChangeInit();
        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WALK;

        return true;
	}

	/// <summary>
	/// Crowd-control entries return false while any of the six control states is already active, so
	/// a control effect is never restarted or stacked. Knockback also drops the current target and
	/// recovers through WAKE.
	/// </summary>
	public override bool ChangeKnockBack() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}

        base.ChangeKnockBack();

        ChangeInit();

        ClearEnemy();

        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WAKE;

		return true;
	}
	
	/// <summary>
	/// The hit flinch ends in BREATH, so Update checks the targets again right after it.
	/// </summary>
	public override bool ChangeHit() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}

        ChangeInit();

		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.BREATH;

		return true;
	}

	/// <summary>
	/// Hides the sprite and turns off the body collider. With the FAIR rune the manager's
	/// DeadInsteadDelete is called for this unit.
	/// </summary>
	public override bool ChangeDead() {
        ChangeInit();

		base.ChangeDead();

        thisSprite.gameObject.SetActive(false);

        if (IsEquipRune(RUNELIST.FAIR.ToString()))
        {
            GameManager.Instance.solidierMng.DeadInsteadDelete(this);
        }

        bodyCollider.enabled = false;

		return true;
	}

	/// <summary>
	/// The attack animation steps every 0.02 seconds, faster than other states; the shot itself
	/// fires on attackCheckFrame inside AnimationLoop.
	/// </summary>
	public override bool ChangeAttack() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}

        ChangeInit();

        loopTime = 0.02f;
		stateStr = "attack";
		maxnum = attacknum;
		nextState = MonState.BREATH;

        return true;
    }

    /// <summary>
    /// Cast animation for LUCKY and MARIONETTE, which AnimationLoop fires on frame 15 of the
    /// 29-frame idle animation.
    /// </summary>
    public override bool ChangeSkill0()
    {
        ChangeInit();
        stateStr = "idle";
        maxnum = idlenum;
        BashScaleUp();
        nextState = MonState.BREATH;
        
        return true;
    }

    /// <summary>
    /// Channel loop for the ice charmer. nextState SKILL1 repeats it, and the channel itself starts
    /// in AnimationLoop on the first SKILL1 frame.
    /// </summary>
    public override bool ChangeSkill1()
    {
        ChangeInit();
        stateStr = "attackloop";
        maxnum = attackloopnum;
        BashScaleUp();
        nextState = MonState.SKILL1;

        return true;
    }

    /// <summary>
    /// Starts the AirboneMove coroutine together with the hit animation; AnimationLoop holds frames
    /// while the unit is airborne.
    /// </summary>
    public override bool ChangeAirborne()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeInit();
        ClearEnemy();

        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        StartCoroutine("AirboneMove");

        return true;
    }

    public override bool ChangeStun()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeInit();
        ClearEnemy();

        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        return true;
    }

    public override bool ChangeWaterBall()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeInit();
        ClearEnemy();

        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        return true;
    }

    public override bool ChangeIcicle()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeInit();
        ClearEnemy();

        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        return true;
    }

    /// <summary>
    /// Only WAKE itself is refused, so a wake can cut into any other state, the control states
    /// included.
    /// </summary>
    public override bool ChangeWake()
    {
        if (state == MonState.WAKE)
        {
            return false;
        }

        base.ChangeWake();

        ChangeInit();

        return true;
    }

    /// <summary>
    /// Common reset for every state change. A running ice charmer channel is cancelled, its pending
    /// damage tick removed and its looping visual destroyed, so leaving SKILL1 through a hit or a
    /// stun leaves no effect behind.
    /// </summary>
    private void ChangeInit()
    {
        ChangeStateInit();

        if (isIceMagician)
        {
            CancelInvoke("IceMagician_Damage");
            isIceMagician = false;
            if (buneiceBomb != null)
            {
                buneiceBomb.Destroy();
                buneiceBomb = null;
            }
        }
    }
	
	/// <summary>
	/// Advances one frame every loopTime seconds for as long as the coroutine runs, holds frames in
	/// control states and fires attacks on set frames. When num passes maxnum it wraps to 0 and
	/// switches to nextState, which is how the nextState of every Change method takes effect.
	/// </summary>
	protected override IEnumerator AnimationLoop() {
		thisSprite.SetSprite(stateStr + "_" + num);
        thisSprite.gameObject.SetActive(true);

		while(true) {
			yield return new WaitForSeconds(loopTime);
			num++;

            // While airborne, frame 5 is held as the unit rises (airboneState 0), and the last hit
            // frame is held once airboneState is 1.
            if (state == MonState.AIRBORNE)
            {
                if (num >= 5 && airboneState == 0)
                {
                    num = 5;
                }
                if (num >= hitnum && airboneState == 1)
                {
                    num = hitnum;
                }
            }

            // Control states freeze on frame 5 of the hit animation until something outside
            // changes the state.
            if (state == MonState.KNOCKBACK && num > 5)
            {
                num = 5;
            }

            if (state == MonState.STUN && num > 5)
            {
                num = 5;
            }
            
            if (state == MonState.ICICLE && num > 5)
            {
                num = 5;
            }

            if (state == MonState.WATERBALL && num > 5)
            {
                num = 5;
            }

            // Wake holds frame 5 until the moving root is back at the origin, and only then plays
            // the hit animation to its end.
            if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
            {
                num = 5;
            }

            // Footstep sound on frame 12 of each walk cycle.
            if (state == MonState.WALK && num == 12)
            {
                AudioManager.Instance.Play((int)AudioManager._soundEffect.reaperMagic_Walk, false, "effect", 3, -1, false, 0.0f);
            }

            // On any SKILL1 frame with the ice charmer chosen, the channel starts once, and
            // isIceMagician blocks a restart on later frames. StopIceMagician resets nextAttack,
            // so this case no longer matches after the channel ends.
            if (state == MonState.SKILL1)
            {
                switch (nextAttack)
                {
                    case ATTACK_RP_ICECHARMER:
                        if (!isIceMagician)
                        {
                            AudioManager.Instance.Play((int)AudioManager._soundEffect.attackEffect_B, false, "effect", 4, -1, false, 0.0f);
                            PlayRuneSound();
                            IceMagicianAni();
                        }
                        break;
                }
            }

            // SKILL0 skills fire on frame 15; then the chosen attack is cleared and the attack
            // timer restarted.
            if (num == 15 && state == MonState.SKILL0)
            {
                PlayRuneSound();
                switch (nextAttack)
                {
                    case ATTACK_RP_LUCKY:
                        LongRuneAttack(nextAttack);
                        break;

                    case ATTACK_RP_MARIONETTE:
                        SetDamageLabel(RUNELIST.RP_MARIONETTE.ToString(), true);

                        if (isAI)
                        {
                            // This inverts the x = 640 - col*55 placement, so x 420 gives column
                            // 4; the int cast drops the fraction.
                            targetCol = (int)((640.0f - trans.localPosition.x) / 55.0f);
                            GameManager.Instance.solidierMng.AICreateSolidierChild("skeletonhead", 0, targetCol);
                            GameManager.Instance.solidierMng.AICreateSolidierChild("skeletonhead", 2, targetCol);
                            
                        }
                        else if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                        {
                            targetCol = (int)((640.0f - trans.localPosition.x) / 55.0f);
                            GameManager.Instance.solidierMng.CreateSolidierChild("skeletonhead", 0, targetCol);
                            GameManager.Instance.solidierMng.CreateSolidierChild("skeletonhead", 2, targetCol);
                        }
                        else
                        {
                            // On player stages the column is one higher, raised to at least the
                            // gate column minus one and then capped at 17. Because the cap runs
                            // last, it wins when the two conflict. Rows track*3 and track*3+2 lie
                            // on both sides of the unit's own sub-row track*3+1; x 420 on track 1
                            // gives column 5 and rows 3 and 5.
                            targetCol = (int)((640.0f - trans.localPosition.x) / 55.0f) + 1;

                            if (targetCol < GameManager.Instance.gateCol[track] - 1)
                            {
                                targetCol = GameManager.Instance.gateCol[track] - 1;
                            }
                            if (targetCol > 17)
                            {
                                targetCol = 17;
                            }
                            GameManager.Instance.solidierMng.CreateSolidierChild("skeletonhead", track * 3, targetCol);
                            GameManager.Instance.solidierMng.CreateSolidierChild("skeletonhead", (track * 3) + 2, targetCol);
                        }
                        break;
                }
                nextAttack = -1;
                nextAttackComplete = false;
                attackPossible = false;
                SetAttackPossibleInit();
            }

			// The ATTACK animation fires the chosen attack on attackCheckFrame.
			if(num == attackCheckFrame && state == MonState.ATTACK) {
                AudioManager.Instance.Play((int)AudioManager._soundEffect.reaperMagic_Attack, false, "effect", 3, -1, false, 0.0f);
                switch (nextAttack) {
                    // Rune ids 1 through 53 share the generic long-range rune handler.
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                    case 42:
                    case 43:
                    case 44:
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                        PlayRuneSound();
                        LongRuneAttack(nextAttack);
                        break;
                    // Straight projectile that starts 100 units in front of the caster at
                    // track-centre height. attrivalue[0] is its hit power, [1] its scope count and
                    // [2] the power passed with the BuffOverDue effect. For AI casters it spawns
                    // to the left; for player casters it spawns to the right with the sprite
                    // turned 180 degrees.
                    case ATTACK_RP_DEATHANGEL:
                        PlayRuneSound();
                        SetDamageLabel(RUNELIST.RP_DEATHANGEL.ToString(), true);
                        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                        if (bulletNum != -1)
                        {
                            tempPower = GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_DEATHANGEL.ToString()].attrivalue[0]);

                            searchAttackPos = trans.localPosition;

                            if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                            {
                                searchAttackPos.y = GameManager.Instance.aiTrackCenter;
                            }
                            else
                            {
                                searchAttackPos.y = GameManager.Instance.solidierTrackY[track];
                            }

                            bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);

                            if (isAI)
                            {
                                bulletStraight.Init(typeElemental.NONE, "m", this, searchAttackPos + new Vector3(-100.0f, 0, 0), searchAttackPos + new Vector3(-150.0f, 0, 0),
                                        GameManager.Instance.GetAtlas("reaperdeathside"), "attack_", 27, 0.05f, false, false, false);
                            }
                            else
                            {
                                bulletStraight.Init(typeElemental.NONE, "m", this, searchAttackPos + new Vector3(100.0f, 0, 0), searchAttackPos + new Vector3(150.0f, 0, 0),
                                        GameManager.Instance.GetAtlas("reaperdeathside"), "attack_", 27, 0.05f, false, false, false);

                                bulletStraight.SetRotate("sprite", Vector3.up * 180);
                            }

                            bulletStraight.SetWaitAniStart(11, true);
                            bulletStraight.SetSpeed(1000.0f);
                            bulletStraight.SetAI(isAI);
                            bulletStraight.SetAlpha(0.7f);
                            bulletStraight.SetSpritePos(Vector3.up * 85);
                            bulletStraight.SetCloseCollider();
                            bulletStraight.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.RP_DEATHANGEL.ToString()].attrivalue[1]);
                            // The caster's attack range bounds how far it moves.
                            bulletStraight.SetMoveRange(attackrange);

                            if (isAI)
                            {
                                bulletStraight.SetTargetInfo(bulletNum, "Monster", "SolidierFootCollider", true, tempPower, "BuffOverDue",
                                GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_DEATHANGEL.ToString()].attrivalue[2]), 0.0f);
                            }
                            else
                            {
                                bulletStraight.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, tempPower, "BuffOverDue",
                                GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_DEATHANGEL.ToString()].attrivalue[2]), 0.0f);
                            }

                            if (DataBase.Instance.selectstage != "aibattle" && DataBase.Instance.selectstage != "infinity")
                            {
                                bulletStraight.SetEgnoreGate();
                            }
                            bulletStraight.SetAngleRotate(false);
                            bulletStraight.SetDeathless();
                            bulletStraight.SetAlphaDead();
                            bulletStraight.SetTargetTrack(track);
                            bulletStraight.SetGateTrack(track);
                            bulletStraight.SetEgnoreGate();
                            bulletStraight.SetGateMeetDestroy(true);
                            bulletStraight.SetCollider(Vector3.zero, new Vector3(130.0f, 110.0f, 1.0f));
                        }
                        break;
                    // Puts NOSKILL on every opposing unit on the caster's track: player units for
                    // an AI caster, AI units in aibattle, monsters otherwise. The AI branch passes
                    // attrivalue[1] as the third AddBuff argument, the other branches
                    // attrivalue[0].
                    case ATTACK_RP_SEAL:
                        PlayRuneSound();
                        SetDamageLabel(RUNELIST.RP_SEAL.ToString(), true);
                        if (isAI)
                        {
                            for (int a = 0; a < GameManager.Instance.solidierMng.aliveSolidierScriptList.Count; a++)
                            {
                                if (GameManager.Instance.solidierMng.aliveSolidierScriptList[a].track == track)
                                {
                                    GameManager.Instance.solidierMng.aliveSolidierScriptList[a].AddBuff(UnitBuffType.NOSKILL, 0, DataBase.Instance.runeInfoList[RUNELIST.RP_SEAL.ToString()].attrivalue[1],
                                         true);
                                }
                            }
                        }
                        else if (DataBase.Instance.selectstage == "aibattle")
                        {
                            // The loop runs over a copied array and not over the live list.
                            BaseUnit[] solidierTempScriptList = new BaseUnit[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];
                            GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo(solidierTempScriptList);
                            for (int a = 0; a < solidierTempScriptList.Length; a++)
                            {
                                if (solidierTempScriptList[a].track == track)
                                {
                                    solidierTempScriptList[a].AddBuff(UnitBuffType.NOSKILL, 0, DataBase.Instance.runeInfoList[RUNELIST.RP_SEAL.ToString()].attrivalue[0], true);
                                }
                            }
                        }
                        else
                        {
                            BaseUnit[] monsterTempScriptList = new BaseUnit[MonsterManager.Instance.AliveMonsterScriptList.Count];
                            MonsterManager.Instance.AliveMonsterScriptList.CopyTo(monsterTempScriptList);
                            for (int a = 0; a < monsterTempScriptList.Length; a++)
                            {
                                if (monsterTempScriptList[a].track == track)
                                {
                                    monsterTempScriptList[a].AddBuff(UnitBuffType.NOSKILL, 0, DataBase.Instance.runeInfoList[RUNELIST.RP_SEAL.ToString()].attrivalue[0], false);
                                }
                            }
                        }
                        break;
                    // Tornado whose start and end points differ only by 50 units in x, mirrored
                    // for AI; attrivalue[0] gives power and attrivalue[1] goes to SetPass.
                    case ATTACK_RP_STORM:
                        PlayRuneSound();
                        SetDamageLabel(RUNELIST.RP_STORM.ToString(), true);
                        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                        if (bulletNum != -1)
                        {
                            tempPower = GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_STORM.ToString()].attrivalue[0]);

                            searchAttackPos = trans.localPosition;

                            if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                            {
                                searchAttackPos.y = GameManager.Instance.aiTrackCenter;
                            }
                            else
                            {
                                searchAttackPos.y = GameManager.Instance.solidierTrackY[track];
                            }

                            bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                            if (isAI)
                            {
                                bulletStraight.Init(typeElemental.NONE, "m", this, searchAttackPos, searchAttackPos + new Vector3(-50.0f, 0, 0),
                                    GameManager.Instance.GetAtlas("common_effect"), "tornado_", 20, 0.05f, false, false, false);
                            }
                            else
                            {
                                bulletStraight.Init(typeElemental.NONE, "m", this, searchAttackPos, searchAttackPos + new Vector3(50.0f, 0, 0),
                                    GameManager.Instance.GetAtlas("common_effect"), "tornado_", 20, 0.05f, false, false, false);
                            }
                            bulletStraight.SetAI(isAI);
                            bulletStraight.SetOpenCollider();
                            bulletStraight.SetPass((int)DataBase.Instance.runeInfoList[RUNELIST.RP_STORM.ToString()].attrivalue[1]);
                            bulletStraight.SetMoveRange(attackrange);
                            if (isAI)
                            {
                                bulletStraight.SetTargetInfo(bulletNum, "Monster", "SolidierFootCollider", false, tempPower, "OverDue", 0, 0);    
                            }
                            else
                            {
                                bulletStraight.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", false, tempPower, "OverDue", 0, 0);
                            }
                            if (DataBase.Instance.selectstage != "aibattle" && DataBase.Instance.selectstage != "infinity") {
                                bulletStraight.SetEgnoreGate();
                            }
                            bulletStraight.SetGateMeetDestroy(true);
                            bulletStraight.SetAngleRotate(false);
                            bulletStraight.SetTargetTrack(track);
                            bulletStraight.SetGateTrack(track);     
                            bulletStraight.SetCollider(Vector3.zero, new Vector3(130.0f, 110.0f, 1.0f));
                        }
                        break;
                    // Buffs the units stored by CheckWeakness and skips null slots, so with fewer
                    // than three candidates only those found are affected.
                    case ATTACK_RP_WEAKNESS:
                        PlayRuneSound();
                        for (int a = 0; a < weakunit.Length; a++)
                        {
                            if (weakunit[a] != null)
                            {
                                weakunit[a].GetComponent<BaseUnit>().AddBuff(UnitBuffType.WEAK, DataBase.Instance.runeInfoList[RUNELIST.RP_WEAKNESS.ToString()].attrivalue[1],
                                    DataBase.Instance.runeInfoList[RUNELIST.RP_WEAKNESS.ToString()].attrivalue[0], true);
                            }
                        }
                        SetDamageLabel(RUNELIST.RP_WEAKNESS.ToString(), true);
                        break;
                    // Meteo aimed at the current enemy's x, with the y of that enemy's track;
                    // aibattle and infinity replace y with the shared AI track centre. Without an
                    // enemy, the searchAttackPos left from the IDLE1 aiming is used.
                    case ATTACK_RP_ICESTORM:
                        PlayRuneSound();
                        SetDamageLabel(RUNELIST.RP_ICESTORM.ToString(), true);
                        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("meteo");
                        if (enemyScript != null)
                        {
                            searchAttackPos = enemyTrans.localPosition;

                            searchAttackPos.y = GameManager.Instance.solidierTrackY[enemyScript.track];
                        }
                        
                        if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                        {
                            searchAttackPos.y = GameManager.Instance.aiTrackCenter;
                        }
                        
                        if (bulletNum != -1)
                        {
                            // attrivalue[0] is power, [1] the value passed with CreateIceEarth and
                            // [2] the scope count.
                            tempPower = GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_ICESTORM.ToString()].attrivalue[0]);
                            bulletMeteo = GameManager.Instance.bulletMng.GetBulletMeteo(bulletNum);
                            bulletMeteo.Init(typeElemental.NONE, "m", this, searchAttackPos, pos, GameManager.Instance.GetAtlas("common_effect"), "iceelectric_", 12, 0.05f, true, false, false);
                            bulletMeteo.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_iceelectric_", 11, 0.05f, 0, true);
                            bulletMeteo.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "boom_ice_", 5, 0.10f, 0, false);
                            bulletMeteo.SetBoomPos(Vector3.up * 35);
                            bulletMeteo.SetMeteo("ice", 0);
                            bulletMeteo.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.RP_ICESTORM.ToString()].attrivalue[2]);
                            if (isAI)
                            {
                                bulletMeteo.SetTargetInfo(bulletNum, "Monster", "SolidierShadow", true, tempPower, "CreateIceEarth", 0, 
                                    DataBase.Instance.runeInfoList[RUNELIST.RP_ICESTORM.ToString()].attrivalue[1]);
                            }
                            else
                            {
                                bulletMeteo.SetTargetInfo(bulletNum, "Solidier", "MonsterShadow", true, tempPower, "CreateIceEarth", 0,
                                    DataBase.Instance.runeInfoList[RUNELIST.RP_ICESTORM.ToString()].attrivalue[1]);
                            }
                            bulletMeteo.SetAI(isAI);
                            bulletMeteo.SetTargetTrack(track);
                            bulletMeteo.SetCollider(new Vector3(0, 0, 0), new Vector3(150, 73, 1.0f));
                            bulletMeteo.SetGateTrack(track);     
                        }
                        break;
                    // Same aiming as ICESTORM; attrivalue[1] goes with the Shock effect and
                    // attrivalue[3] is the scope count.
                    case ATTACK_RP_ELECTRICSHOCK:
                        PlayRuneSound();
                        SetDamageLabel(RUNELIST.RP_ELECTRICSHOCK.ToString(), true);
                        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("meteo");

                        if (enemyScript != null)
                        {
                            searchAttackPos = enemyTrans.localPosition;

                            searchAttackPos.y = GameManager.Instance.solidierTrackY[enemyScript.track];
                        }
                        
                        if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                        {
                            searchAttackPos.y = GameManager.Instance.aiTrackCenter;
                        }
                        
                        if (bulletNum != -1)
                        {
                            tempPower = GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_ELECTRICSHOCK.ToString()].attrivalue[0]);
                            bulletMeteo = GameManager.Instance.bulletMng.GetBulletMeteo(bulletNum);
                            bulletMeteo.Init(typeElemental.NONE, "m", this, searchAttackPos, pos, GameManager.Instance.GetAtlas("common_effect"), "electric_", 13, 0.05f, true, false, false);
                            bulletMeteo.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_electric_", 10, 0.05f, 0, true);
                            bulletMeteo.SetScale("under", 1.5f);
                            bulletMeteo.SetMeteo("electric", 0);
                            bulletMeteo.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.RP_ELECTRICSHOCK.ToString()].attrivalue[3]);
                            if (isAI)
                            {
                                bulletMeteo.SetTargetInfo(bulletNum, "Monster", "SolidierShadow", true, tempPower, "Shock", 0, 
                                    DataBase.Instance.runeInfoList[RUNELIST.RP_ELECTRICSHOCK.ToString()].attrivalue[1]);
                            }
                            else
                            {
                                bulletMeteo.SetTargetInfo(bulletNum, "Solidier", "MonsterShadow", true, tempPower, "Shock", 0,
                                    DataBase.Instance.runeInfoList[RUNELIST.RP_ELECTRICSHOCK.ToString()].attrivalue[1]);
                            }
                            bulletMeteo.SetAI(isAI);
                            bulletMeteo.SetTargetTrack(track);
                            bulletMeteo.SetCollider(new Vector3(0, 0, 0), new Vector3(150, 73, 1.0f));
                            bulletMeteo.SetGateTrack(track);   

                        }
                        break;
                    // A flask thrown from the hand point to the enemy's position, or to the last
                    // searchAttackPos when no enemy is set. On impact it leaves a puddle worth
                    // power times attrivalue[1], with attrivalue[2] as the second puddle argument.
                    case ATTACK_RP_POISON:
                        PlayRuneSound();
                        SetDamageLabel(RUNELIST.RP_POISON.ToString(), true);
                        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
                        // poisonPos is read before searchAttackPos is overwritten with the launch
                        // point below.
                        poisonPos = searchAttackPos;
                        if (enemyScript != null)
                        {
                            poisonPos = enemyTrans.localPosition;
                        }
                        if (bulletNum != -1)
                        {
                            if (isAI)
                            {
                                // The hand point is 45 units forward and 65 up, mirrored in x for
                                // AI, plus the parent's position.
                                searchAttackPos = trans.localPosition + trans.parent.localPosition - new Vector3(45.0f, -65.0f, 0.0f);
                            }
                            else
                            {
                                searchAttackPos = trans.localPosition + trans.parent.localPosition + new Vector3(45.0f, 65.0f, 0.0f);
                            }

                            Bullet_Circle tempbullet = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);

                            tempbullet.Init(typeElemental.NONE, attackType, null, searchAttackPos, poisonPos, GameManager.Instance.GetAtlas("common_effect"), "potion_poison", -1, 0.0f, false, false, false);
                            tempbullet.SetAI(isAI);
                            tempbullet.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "poisonboom_", 8, 0.05f, 0, true);
                            tempbullet.SetBoomPos(Vector3.up * 40);                         
                            if (isAI)
                            {
                                tempbullet.SetTargetInfo(bulletNum, "Monster", "NotMonster",
                                    false, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_POISON.ToString()].attrivalue[0]), string.Empty, 0, 0);
                            }
                            else
                            {
                                tempbullet.SetTargetInfo(bulletNum, "Solidier", "Monster",
                                    false, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_POISON.ToString()].attrivalue[0]), string.Empty, 0, 0);
                            }
                            tempbullet.SetDamagePuddle(power * DataBase.Instance.runeInfoList[RUNELIST.RP_POISON.ToString()].attrivalue[1], DataBase.Instance.runeInfoList[RUNELIST.RP_POISON.ToString()].attrivalue[2]);
                            tempbullet.SetSpeed(1200);
                            tempbullet.SetCircle(null, 0.5f, 200, 0.0f);
                            // Depth falls as y rises: y 100 gives 260 and y 200 gives 160.
                            tempbullet.SetDepth(360 - (int)trans.localPosition.y);
                            tempbullet.SetCollider(new Vector3(0, 0, 0), new Vector3(50, 50, 1.0f));
                        }
                        break;
                    // fastattack is forced to false after NormalAttackSkill, so a normal attack
                    // always clears nextAttack below.
                    case ATTACK_NORMAL:
                        NormalAttackSkill();
                        fastattack = false;
                        NormalAttack(elemental, attackType, 0, normalAtkAddSkill_name, 0, normalAtkAddSkill_value, normalAtkAddSkill_time);
                        break;
                }

                // While fastattack stays true the chosen attack is kept and the state change at
                // cycle end is skipped, so the attack animation repeats and fires the same attack
                // again on frame 10.
                if (fastattack == false)
                {
                    nextAttack = -1;
                    nextAttackComplete = false;
                    attackPossible = false;
                    SetAttackPossibleInit();
                }
			}

            // At cycle end the frame wraps to 0 and the unit moves to nextState, unless the ice
            // charmer channel is running or fastattack holds a state other than WALK.
            if (num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();

                if (!isIceMagician)
                {
                    if (state == MonState.WALK || fastattack == false)
                    {
                        ChangeState(nextState);
                    }
                }
			}

            // When alive, the bash sprite shows the same frame as the main sprite.
            thisSprite.SetSprite(stateStr + "_" + num);
            if (bashSpriteLife)
            {
                bashSprite.SetSprite(stateStr + "_" + num);
            }
		}
	}

    /// <summary>
    /// Starts the channel: marks it active, schedules the first damage tick 0.1 seconds later and
    /// spawns a looping water visual 520 units in front, to the left and turned for AI. The visual
    /// has zero power and a zero-size collider; damage comes only from IceMagician_Damage.
    /// </summary>
    private void IceMagicianAni()
    {
        isIceMagician = true;
        iceMagicianCount = 0;

        Invoke("IceMagician_Damage", 0.1f);

        buneiceBomb = null;
        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
        if (bulletNum != -1)
        {
            SetTrack();

            buneiceBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
            if (isAI)
            {
                buneiceBomb.Init(elemental, attackType, this, (trans.localPosition + (Vector3.left * 520)), Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "burnbullet_water_", 18, 0.02f, true, false, false);
                buneiceBomb.SetTurn("", 180);
            }
            else
            {
                buneiceBomb.Init(elemental, attackType, this, (trans.localPosition + (Vector3.right * 520)), Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "burnbullet_water_", 18, 0.02f, true, false, false);
            }
            buneiceBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, 0, string.Empty, 0, 0);

            buneiceBomb.SetCloseCollider();
            buneiceBomb.SetLooping(3, 10);
            buneiceBomb.SetSpritePos(new Vector3(14, 138, 0));
            buneiceBomb.SetTargetTrack(track);
            buneiceBomb.SetEgnoreGate();
            buneiceBomb.SetCollider(Vector3.zero, Vector3.zero);
        }
    }

    /// <summary>
    /// One tick per call, with ticks 0.5 seconds apart; once attrivalue[1] ticks have been made,
    /// the next call stops the channel. With attrivalue[1] = 4, ticks land at 0.1, 0.6, 1.1 and 1.6
    /// seconds and the stop comes at 2.1. Each tick spawns an invisible bomb 520 units in front
    /// with a 490 by 150 box shifted 300 units back toward the caster. It carries attrivalue[0]
    /// power, an atkspeed_down effect and attrivalue[3] as its scope count.
    /// </summary>
    private void IceMagician_Damage()
    {
        if (iceMagicianCount < DataBase.Instance.runeInfoList[RUNELIST.RP_ICECHARMER.ToString()].attrivalue[1])
        {
            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
            tempPower = GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_ICECHARMER.ToString()].attrivalue[0]);
            if (bulletNum != -1)
            {
                SetTrack();
                bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);

                if (isAI)
                {
                    bulletBomb.Init(elemental, attackType, this, trans.localPosition + (Vector3.left * 520), Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0, true, false, false);
                    bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, tempPower, "atkspeed_down", 0.3f, 8f);
                    bulletBomb.SetCollider(new Vector3(300, 0, 0), new Vector3(490, 150, 1.0f));
                }
                else
                {
                    bulletBomb.Init(elemental, attackType, this, trans.localPosition + (Vector3.right * 520), Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0, true, false, false);
                    bulletBomb.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, tempPower, "atkspeed_down", 0.3f, 8f);
                    bulletBomb.SetCollider(new Vector3(-300, 0, 0), new Vector3(490, 150, 1.0f));
                }
                bulletBomb.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.RP_ICECHARMER.ToString()].attrivalue[3]);
                bulletBomb.SetOpenCollider();
                bulletBomb.SetTargetTrack(track);
                bulletBomb.SetEgnoreGate();
            }
            // The next tick is scheduled and the count raised even when the pool had no free bomb,
            // so a missed tick still counts toward the total.
            Invoke("IceMagician_Damage", 0.5f);
        }
        else
        {
            StopIceMagician();
        }
        iceMagicianCount++;
    }

    /// <summary>
    /// Ends the channel: the visual is told to close its loop, the chosen attack is cleared and
    /// nextState points to BREATH, so the next end of a SKILL1 cycle leaves the loop.
    /// </summary>
    private void StopIceMagician()
    {
        if (buneiceBomb != null)
        {
            buneiceBomb.SetCloseLooping();
            buneiceBomb = null;
        }
        isIceMagician = false;

        nextAttack = -1;
        nextAttackComplete = false;
        nextState = MonState.BREATH;
    }

    /// <summary>
    /// Fires the basic ice ball from the hand point. An AddHitCurse effect becomes flat extra
    /// power: its continue value is added to _addpower and no effect is attached, so _addpower 0
    /// with _continuepower 30 fires at GetFinalPower(30).
    /// </summary>
    protected override void NormalAttack(typeElemental elem, string _attackType, float _addpower, string _effectstate, float _addbloodper, float _continuepower, float _continuetime)
    {
        
        if (_effectstate == "AddHitCurse")
        {
            _addpower += _continuepower;
            _effectstate = string.Empty;
        }
        if (isAI)
        {
            // Both branches lift the start 65 units; the AI branch subtracts (45,-65,0), which is
            // -45 in x and +65 in y.
            searchAttackPos = trans.localPosition + trans.parent.localPosition - new Vector3(45.0f, -65.0f, 0.0f);
        }
        else
        {
            searchAttackPos = trans.localPosition + trans.parent.localPosition + new Vector3(45.0f, 65.0f, 0.0f);
        }
        
        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
        if (bulletNum != -1)
        {
            bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
            bulletStraight.Init(elem, _attackType, this, searchAttackPos, isAI ? searchAttackPos + new Vector3(-50.0f, 0, 0) :
                        searchAttackPos + new Vector3(50.0f,0,0), GameManager.Instance.GetAtlas("common_effect"), "iceball_", 9, 0.05f, false, false, false);  
            bulletStraight.SetDoubleAttack(rune_socket_doubleattack_per);
            bulletStraight.SetBloodPer(rune_socket_blood_per + _addbloodper);
            bulletStraight.SetAI(isAI);
            if (isAI)
            {
                bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(_addpower), _effectstate, _continuepower, _continuetime);

                bulletStraight.SetCollider(new Vector3(-15.0f, 0, 0), new Vector3(65, 32, 1.0f));
            }
            else
            {
                bulletStraight.SetTargetInfo(bulletNum, "Solidier", "Monster", false, GetFinalPower(_addpower), _effectstate, _continuepower, _continuetime);

                bulletStraight.SetCollider(new Vector3(15.0f, 0, 0), new Vector3(65, 32, 1.0f));
            }

            // Each ignore-defence charge is used up by a single shot.
            if (count_attack_egnoredef > 0)
            {
                count_attack_egnoredef--;
                bulletStraight.SetEgnoreDef();
            }

            if (count_attack_egnoremdef > 0)
            {
                count_attack_egnoremdef--;
                bulletStraight.SetEgnoreMdef();
            }

            bulletStraight.SetTurn("", 180);
            bulletStraight.SetAI(isAI);
            bulletStraight.SetTargetTrack(track);
            bulletStraight.SetScale(0.6f);
            bulletStraight.SetGateTrack(track);
        }
    }

    /// <summary>
    /// An invincible unit takes nothing. On a direct hit (_isBansa true), with an attacker present,
    /// the bansa socket sends a share back to the attacker; 200 damage at 0.25 returns 50. That
    /// return uses _isBansa false, so it is not bounced again. Then Rune_Link sets the damage,
    /// GetInsteadUnit may pass it on when FAIR is not equipped, and DefenceRune adds to the
    /// reduction before base handles the rest.
    /// </summary>
    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
        if (isInvincible)
        {
            return;
        }

        if (_isBansa)
        {
            if (rune_socket_bansa_per > 0 && attacker)
            {
                attacker.Hit(elem, _damage * rune_socket_bansa_per, "Solidier", "long", attackType, null, 0, false, false, false);
            }
            
            Rune_Fair();

            _damage = Rune_Link(_damage, _who, _attackLength, _attackType, attacker);

            if (!IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.FAIR]))
            {
                _damage = GameManager.Instance.solidierMng.GetInsteadUnit(isAI, track, elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef);
            }

            _tempReduce += DefenceRune(attacker, _damage, _attackType);
        }

        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
    }
	#endregion

	#region
	/// <summary>
	/// Decision side of the state machine, run every frame after BaseUpdate. BREATH chooses
	/// walking, engaging or the wind-up for the chosen attack; WALK searches for targets and moves;
	/// IDLE1 fixes an aim point and picks the attack.
	/// </summary>
	private void Update() {
        BaseUpdate();

		switch (state) {
            case MonState.BREATH:
                {
                    // With no attack chosen, the unit stays engaged with a live target (player, AI
                    // character, gate or unit) and otherwise walks.
                    if (nextAttack == -1)
                    {
                        if (helloPlayer || helloAi)
                        {
                            ChangeState(MonState.IDLE1);
                        }
                        else if (helloGate)
                        {
                            if (DataBase.Instance.selectstage == "aibattle"  || DataBase.Instance.selectstage == "infinity")
                            {
                                if (isAI)
                                {
                                    // In aibattle and infinity a gate whose hp is at or above its
                                    // max ends the gate engagement; otherwise the unit keeps
                                    // attacking it.
                                    if (GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                                    {
                                        helloGate = false;
                                    }
                                    else
                                    {
                                        ChangeState(MonState.IDLE1);
                                    }
                                }
                                else
                                {
                                    if (GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                                    {
                                        helloGate = false;
                                    }
                                    else
                                    {
                                        ChangeState(MonState.IDLE1);
                                    }
                                }
                            }
                            else
                            {
                                if (!GameManager.Instance.gatelife[track])
                                {
                                    helloGate = false;
                                }
                                else
                                {
                                    ChangeState(MonState.IDLE1);
                                }
                            }
                        }
                        else if (enemy)
                        {
                            // A target that was deactivated or died is dropped and the unit walks
                            // again.
                            if(enemy.activeSelf == false || enemyScript.state == MonState.DEAD)
                            {
                                ClearEnemy();
                                ChangeState(MonState.WALK);
                            }
                            else
                            {
                                ChangeState(MonState.IDLE1);
                            }
                        }
                        else
                        {
                            ChangeState(MonState.WALK);
                        }
                    }
                    else if(attackPossible == true)
                    {
                        if (nextAttack == ATTACK_NORMAL)
                        {
                            ChangeState(MonState.IDLE0);
                        }
                        else if (nextAttack == ATTACK_RP_LUCKY)
                        {
                            if (bashping == false)
                            {
                                ChangeState(MonState.SKILL0);
                            }
                        }
                        else if (nextAttack == ATTACK_RP_MARIONETTE)
                        {
                            if (bashping == false)
                            {
                                ChangeState(MonState.SKILL0);
                            }
                        }
                        else if (nextAttack == ATTACK_RP_ICECHARMER)
                        {
                            if (bashping == false)
                            {
                                ChangeState(MonState.IDLE2);
                            }
                        }
                        else
                        {
                            if (bashping == false)
                            {
                                ChangeState(MonState.IDLE0);
                            }
                        }
                    }
                    break;
                }
            case MonState.WALK:
                {
                    // A chosen attack or any target stops the walk, going through BREATH.
                    if (nextAttack != -1 || helloPlayer || helloAi || enemy)
                    {
                        ChangeState(MonState.BREATH);
                    }
                    else
                    {
                        // An engaged gate either ends, at full hp or when destroyed, or is
                        // attacked; the break skips movement for this frame.
                        if (helloGate)
                        {
                            if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                            {
                                if (isAI)
                                {
                                    if (GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                                    {
                                        helloGate = false;
                                    }
                                    else
                                    {
                                        if (attackPossible)
                                        {
                                            ChangeState(MonState.IDLE1);
                                        }
                                        else
                                        {
                                            ChangeState(MonState.BREATH);
                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    if (GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                                    {
                                        helloGate = false;
                                    }
                                    else
                                    {
                                        if (attackPossible)
                                        {
                                            ChangeState(MonState.IDLE1);
                                        }
                                        else
                                        {
                                            ChangeState(MonState.BREATH);
                                        }
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                if (!GameManager.Instance.gatelife[track])
                                {
                                    helloGate = false;
                                }
                                else
                                {
                                    if (attackPossible)
                                    {
                                        ChangeState(MonState.IDLE1);
                                    }
                                    else
                                    {
                                        ChangeState(MonState.BREATH);
                                    }
                                    break;
                                }
                            }
                        }

                        pos = trans.localPosition;

                        // The search runs only when nothing is engaged, and its path depends on
                        // the side and the stage mode.
                        if (!enemy && helloGate == false && helloPlayer == false && helloAi == false)
                        {
                            if (!isAI)
                            {
                                // Stage and daily: a monster that SearchTrackMonster finds within
                                // range, and otherwise the live gate when the distance to gateXpos
                                // is below attackrange.
                                if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily")
                                {
                                    ClearEnemy();
                                    if (MonsterManager.Instance.SearchTrackMonster(trans.localPosition, track, true, attackrange, out enemyScript))
                                    {
                                        SetEnemy(enemyScript);
                                        ChangeState(MonState.IDLE1);
                                    }
                                    else
                                    {
                                        if (GameManager.Instance.gatelife[track])
                                        {
                                            if (GameManager.Instance.gateXpos[track] - trans.localPosition.x < attackrange)
                                            {
                                                helloGate = true;
                                                ChangeState(MonState.IDLE1);
                                            }
                                        }
                                    }
                                }
                                else if (DataBase.Instance.selectstage == "infinity")
                                {
                                    ClearEnemy();
                                    if (MonsterManager.Instance.SearchTrackMonster(trans.localPosition, track, true, attackrange, out enemyScript))
                                    {
                                        SetEnemy(enemyScript);
                                        ChangeState(MonState.IDLE1);
                                    }
                                    else
                                    {
                                        // Infinity: the first gate, in index order, that is below
                                        // its max hp, lies ahead in +x and is within range.
                                        for (int a = 0; a < 3; a++)
                                        {
                                            if (GameManager.Instance.aigatehp_me[a] >= GameManager.Instance.aigateMaxhp[a])
                                            {
                                                continue;
                                            }
                                            if (GameManager.Instance.aigateObj[a].transform.localPosition.x > trans.localPosition.x)
                                            {
                                                dirgatetemp = GameManager.Instance.aigateObj[a].transform.localPosition.x - trans.localPosition.x;
                                                if (dirgatetemp < attackrange)
                                                {
                                                    ClearEnemy();
                                                    helloAi = false;
                                                    enemyGate = a;
                                                    helloGate = true;
                                                    ChangeState(MonState.IDLE1);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Other player modes weigh an AI unit, the AI character and
                                    // the gates. Each later candidate wins only if it is in range
                                    // and closer than the ones before, with 10000 standing for
                                    // none found. With range 200, a unit at 150, the character at
                                    // 120 and a gate at 180, the character wins.
                                    direnemytemp = 10000;
                                    dirchartemp = 10000;
                                    dirgatetemp = 10000;
                                    ClearEnemy(); 
                                    if (GameManager.Instance.solidierMng.SearchAISolidier(trans.localPosition, track, attackrange, out enemyScript))
                                    {
                                        SetEnemy(enemyScript);
                                        if (enemyTrans)
                                        {
                                            direnemytemp = Vector2.Distance(trans.localPosition, enemyTrans.localPosition);
                                        }
                                    }

                                    dirchartemp = Vector2.Distance(trans.localPosition, GameManager.Instance.aicharPoint);

                                    if (dirchartemp < attackrange && dirchartemp < direnemytemp)
                                    {
                                        ClearEnemy();
                                        helloAi = true;
                                    }
                                    
                                    for (int a = 0; a < 3; a++)
                                    {
                                        if (GameManager.Instance.aigatehp_me[a] >= GameManager.Instance.aigateMaxhp[a])
                                        {
                                            continue;
                                        }
                                        if (GameManager.Instance.aigateObj[a].transform.localPosition.x > trans.localPosition.x)
                                        {
                                            dirgatetemp = GameManager.Instance.aigateObj[a].transform.localPosition.x - trans.localPosition.x;

                                            if (dirgatetemp < attackrange && dirgatetemp < direnemytemp && dirgatetemp < dirchartemp)
                                            {
                                                ClearEnemy();
                                                helloAi = false;
                                                enemyGate = a;
                                                helloGate = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (helloGate || helloAi || enemy)
                                    {
                                        ChangeState(MonState.IDLE1);
                                    }
                                }
                            }
                            else
                            {
                                // The AI side does the same against player units, the player
                                // character and gates that lie in -x.
                                direnemytemp = 10000;
                                dirchartemp = 10000;
                                dirgatetemp = 10000;
                                ClearEnemy();
                                if (GameManager.Instance.solidierMng.SearchSolidier(trans.localPosition, track, attackrange, out enemyScript))
                                {
                                    SetEnemy(enemyScript);
                                    if (enemyTrans)
                                    {
                                        direnemytemp = Vector2.Distance(trans.localPosition, enemyTrans.localPosition);
                                    }
                                }

                                dirchartemp = Vector2.Distance(trans.localPosition, GameManager.Instance.charPoint);

                                if (dirchartemp < attackrange && dirchartemp < direnemytemp)
                                {
                                    ClearEnemy();
                                    helloPlayer = true;
                                }

                                for (int a = 0; a < 3; a++)
                                {
                                    if (GameManager.Instance.aigatehp_enemy[a] >= GameManager.Instance.aigateMaxhp[a])
                                    {
                                        continue;
                                    }
                                    if (GameManager.Instance.aigateObj[a].transform.localPosition.x < trans.localPosition.x)
                                    {
                                        dirgatetemp = trans.localPosition.x - GameManager.Instance.aigateObj[a].transform.localPosition.x;

                                        if (dirgatetemp < attackrange && dirgatetemp < direnemytemp && dirgatetemp < dirchartemp)
                                        {
                                            ClearEnemy();
                                            helloPlayer = false;
                                            enemyGate = a;
                                            helloGate = true;
                                            break;
                                        }
                                    }
                                }
                                if (helloGate || helloPlayer || enemy)
                                {
                                    ChangeState(MonState.IDLE1);
                                }
                            }
                        }
                        // Movement scales with frame time and the game time scale: speed 60 at
                        // 0.02 seconds and scale 1 moves 1.2 units, leftward for AI. It also runs
                        // on the frame a target was just found.
                        if(isAI)
                        {
                            pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                        }
                        else
                        {
                            pos.x += Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                        } 
                        
                        trans.localPosition = pos;
                    }
                    break;
                }
            case MonState.IDLE1:
                {
                    // The aim point is built only when an attack can start. For an enemy on the
                    // same track it is raised by the enemy's root offset plus half its sprite
                    // height, both scaled by the enemy's x scale; a root at 20, height 100 and
                    // scale 1 adds 70. An enemy on another track is dropped.
                    if (attackPossible)
                    { 
                        if (enemy)
                        {
                            if (enemyScript && enemyScript.track == track)
                            {
                                searchAttackPos = enemyTrans.localPosition;
                                searchAttackPos.y += (enemyScript.moveRootTrans.localPosition.y * enemyScript.transform.localScale.x) + (enemyScript.spriteHeight / 2 * enemyScript.transform.localScale.x);
                            }
                            else if (enemyScript && enemyScript.state == MonState.DEAD)
                            {
                                ClearEnemy();
                                searchAttackPos = Vector3.zero;
                            }
                            else
                            {
                                ClearEnemy();
                                searchAttackPos = Vector3.zero;
                            }
                        }
                        else if (helloGate)
                        {
                            if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                            {
                                searchAttackPos = GameManager.Instance.aigateObj[enemyGate].transform.localPosition;
                            }
                            else
                            {
                                searchAttackPos = GameManager.Instance.gateObj[track].transform.localPosition;
                            }
                        }
                        else if (helloAi)
                        {
                            searchAttackPos = GameManager.Instance.aicharPoint;
                        }
                        else if (helloPlayer)
                        {
                            searchAttackPos = GameManager.Instance.charPoint;
                        }
                        else
                        {
                            searchAttackPos = Vector3.zero;
                        }

                        // Vector3.zero means no target and sends the unit back to walking, so a
                        // target lying exactly at the origin is treated the same way.
                        if (searchAttackPos != Vector3.zero)
                        {
                            SelectAttackType();
                        }
                        else
                        {
                            ChangeState(MonState.WALK);
                        }
                    }
                    break;
                }
        }
	}
    
    /// <summary>
    /// Picks the attack once per cycle. ATTACK_NORMAL is the default that SearchRuneAttack may
    /// replace; a normal attack goes straight to IDLE0. Any other attack calls SetSkillPing(3,
    /// BREATH), and BREATH in Update routes it once attackPossible holds and bashping is false.
    /// </summary>
    private void SelectAttackType()
    {
        if (!nextAttackComplete)
        {
            nextAttack = ATTACK_NORMAL;
            SearchRuneAttack();
            nextAttackComplete = true;

            switch (nextAttack)
            {
                case ATTACK_NORMAL:
                    ChangeState(MonState.IDLE0);
                    break;
                default:
                    SetSkillPing(3, MonState.BREATH);
                    break;
            }
        }
    }

    /// <summary>
    /// Timer for the weakness rune: clears the slots, shuffles the indices of the opposing list and
    /// keeps up to three units that lack WEAK. The opposing list holds player units for an AI
    /// caster, AI units in aibattle and monsters otherwise.
    /// </summary>
    private void CheckWeakness()
    {
        for (int a = 0; a < weakunit.Length; a++)
        {
            weakunit[a] = null;
        }
        weakindex = 0;
        if (isAI)
        {
            int[] tempnum = new int[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];

            for (int a = 0; a < tempnum.Length; a++)
            {
                // Rejection shuffle: a drawn index already used in an earlier slot makes the same
                // slot draw again, so the array ends as an order of 0..n-1, such as [2,0,1] for
                // three units. An empty list gives an empty array.
                tempnum[a] = Random.Range(0, tempnum.Length);
                for (int b = 0; b < a; b++)
                {
                    if (tempnum[a] == tempnum[b])
                    {
                        a--;
                        break;

                    }
                }
            }

            for (int a = 0; a < tempnum.Length; a++)
            {
                if (GameManager.Instance.solidierMng.aliveSolidierScriptList[tempnum[a]].IsBuff(UnitBuffType.WEAK)) {
                    continue;
                }
                weakunit[weakindex] = GameManager.Instance.solidierMng.aliveSolidierList[tempnum[a]];
                weakindex++;

                if (weakindex == 3)
                {
                    break;
                }
            }
        }
        else if(DataBase.Instance.selectstage == "aibattle")
        {
            int[] tempnum = new int[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];

            for (int a = 0; a < tempnum.Length; a++)
            {
                tempnum[a] = Random.Range(0, tempnum.Length);
                for (int b = 0; b < a; b++)
                {
                    if (tempnum[a] == tempnum[b])
                    {
                        a--;
                        break;
                    }
                }
            }

            for (int a = 0; a < tempnum.Length; a++)
            {
                if (GameManager.Instance.solidierMng.aialiveSolidierScriptList[tempnum[a]].IsBuff(UnitBuffType.WEAK))
                {
                    continue;
                }
                weakunit[weakindex] = GameManager.Instance.solidierMng.aialiveSolidierList[tempnum[a]];
                weakindex++;

                if (weakindex == 3)
                {
                    break;
                }
            }
        }
        else
        {
            int[] tempnum = new int[MonsterManager.Instance.AliveMonsterScriptList.Count];

            for (int a = 0; a < tempnum.Length; a++)
            {
                tempnum[a] = Random.Range(0, tempnum.Length);
                for (int b = 0; b < a; b++)
                {
                    if (tempnum[a] == tempnum[b])
                    {
                        a--;
                        break;
                    }
                }
            }

            for (int a = 0; a < tempnum.Length; a++)
            {
                if (MonsterManager.Instance.AliveMonsterScriptList[tempnum[a]].IsBuff(UnitBuffType.WEAK))
                {
                    continue;
                }
                weakunit[weakindex] = MonsterManager.Instance.AliveMonsterList[tempnum[a]];
                weakindex++;

                if (weakindex == 3)
                {
                    break;
                }
            }
        }

        // With no candidate, nextAttack is overwritten with a normal attack and the pass is
        // retried in 0.5 seconds. With candidates and no NOSKILL, the weakness attack is forced
        // and the next pass waits a full cooldown. Under NOSKILL the pass retries in 0.5 seconds,
        // which clears the stored slots again.
        if (weakindex == 0)
        {
            nextAttack = ATTACK_NORMAL;
            Invoke("CheckWeakness", 0.5f);
        }
        else if (!IsBuff(UnitBuffType.NOSKILL))
        {
            fastattack = false;
            nextAttack = ATTACK_RP_WEAKNESS;
            nextAttackComplete = true;
            SetSkillPing(3, MonState.BREATH);

            Invoke("CheckWeakness", DataBase.Instance.runeInfoList[RUNELIST.RP_WEAKNESS.ToString()].cooltime);
        }
        else
        {
            Invoke("CheckWeakness", 0.5f);
        }
    }

    /// <summary>
    /// Takes nextAttack only when nothing is chosen and the unit is not under NOSKILL, then waits a
    /// full cooldown; otherwise it retries every 0.5 seconds. The seal then fires through BREATH,
    /// IDLE0 and ATTACK.
    /// </summary>
    private void CheckSeal()
    {
        if (!IsBuff(UnitBuffType.NOSKILL) && nextAttack == -1)
        {
            nextAttack = ATTACK_RP_SEAL;
            Invoke("CheckSeal", DataBase.Instance.runeInfoList[RUNELIST.RP_SEAL.ToString()].cooltime);
        }
        else
        {
            Invoke("CheckSeal", 0.5f);
        }
    }

    /// <summary>
    /// Same scheme as CheckSeal; the marionette fires through SKILL0 on frame 15.
    /// </summary>
    private void CheckMarionette()
    {
        if (!IsBuff(UnitBuffType.NOSKILL) && nextAttack == -1)
        {
            nextAttack = ATTACK_RP_MARIONETTE;
            Invoke("CheckMarionette", DataBase.Instance.runeInfoList[RUNELIST.RP_MARIONETTE.ToString()].cooltime);
        }
        else
        {
            Invoke("CheckMarionette", 0.5f);
        }
    }
	#endregion
}
