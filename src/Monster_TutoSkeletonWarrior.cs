/*
 * Sets up a BaseMonster subclass on the monster_skeletonwarrior collection, with a coroutine that
 * steps through numbered sprite frames. OnceInit fixes frame counts and sizes and leaves the
 * object inactive, and Init runs for each spawn. The Change* methods write stateStr, maxnum and
 * nextState. AnimationLoop reads these each tick, freezing the disabling states on frame 5 and
 * entering nextState after the last frame. SetPositionNow differs from SetPosition in that it also
 * applies a column offset and drops the monster straight into BREATH.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster_TutoSkeletonWarrior : BaseMonster
{
	public Monster_TutoSkeletonWarrior ()
    {
	}
    #region first init this
	public override void OnceInit()
    {
		base.OnceInit ();
        airType = "short";
        attackLength = "short";
        tribeType = UnitTribe.SKELETON;

        monNameStr = "tutoskeletonwarrior";

		for( int i = 0 ; i < DataBase.Instance.gameCollect ["monster_skeletonwarrior"].materials.Length ; i++ ) {
			DataBase.Instance.gameCollect ["monster_skeletonwarrior"].materials [i].shader = Shader.Find ("tk2d/BlendVertexColor");
		}

        thisSprite.Collection = DataBase.Instance.gameCollect["monster_skeletonwarrior"];

        bashSprite.Collection = DataBase.Instance.gameCollect ["monster_skeletonwarrior"];

        knockNextState = MonState.BREATH;

        attackCheckFrame = 9;

        walknum = 15;
        hitnum = 10;
        attacknum = 17;
        // Idle and breath both run to frame 29, so each cycle is 30 frames at 0.05 s per tick, if
        // loopTime takes initloopTime.
        idlenum = 29;
        breathnum = 29;

        spriteWidth = 60;
        spriteHeight = 114;
        width = 145;
        height = 159;

        // The object stays inactive until something activates it, and no coroutine can start on it
        // before then.
        this.gameObject.SetActive(false);
    }
	#endregion
	#region soon after once init
	public override void Init()
    {
        base.Init();
		initloopTime = 0.05f;
		initSkillHit = true;
		AudioManager.Instance.Play (45, false, "voice", 3, -1, false, 0.0f);
    }
    #endregion
    #region loop part
    protected override IEnumerator AnimationLoop()
    { 
		while (true) {
			yield return new WaitForSeconds (loopTime);

			num++;

			if (state == MonState.AIRBORNE) {
				if (num >= 5 && airboneState == 0) {
					num = 5;
				}
				if (num >= hitnum && airboneState == 1) {
					num = hitnum;
				}
			}
			if (state == MonState.KNOCKBACK && num > 5) {
				num = 5;
			}
			if (state == MonState.STUN && num > 5) {
				num = 5;
			}
			if (state == MonState.ICICLE && num > 5) {
				num = 5;
			}
			if (state == MonState.WATERBALL && num > 5) {
				num = 5;
			}
			// WAKE stays on frame 5 until moveRootTrans returns to the origin, so recovery waits
			// for the displacement to end.
			if (state == MonState.WAKE && num > 5) {
				if (moveRootTrans.localPosition != Vector3.zero) {
					num = 5;
				}
			}

			// The counter restarts at 0 before ChangeState, so the sprite set just below uses
			// frame 0 of whatever stateStr holds after the switch.
			if (num > maxnum) {
				num = 0;
				ChangeState (nextState, false);
			}

			thisSprite.SetSprite (stateStr + "_" + num);
			if (bashSpriteLife) {
				bashSprite.SetSprite (stateStr + "_" + num);
			}
		}
    }
    #endregion
    #region state change part
    public override bool ChangeIdle0()
    {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.BREATH;
        return true;
    }
    public override bool ChangeKnockBack()
    {
		// Refuses when WAKE or any disabling state is active, so a knockback cannot restart one
		// already running.
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK)
			return false;
		if (state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		base.ChangeKnockBack ();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}
	public override void HitSound(){
		AudioManager.Instance.Play (47, false, "voice", 3, -1, false, 0.0f);
	}
	public override bool ChangeHit()
    {
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK)
			return false;
		if (state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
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
    /// The same guard stops an attack from starting while disabled; after attack_17 the monster
    /// returns to BREATH.
    /// </summary>
    public override bool ChangeAttack()
    {
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK)
			return false;
		if (state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		nextState = MonState.BREATH;
		return true;
    }
    public override bool ChangeBreath()
    {
        ChangeStateInit();
        stateStr = "breath";
        maxnum = breathnum;
		nextState = MonState.BREATH;
        return true;
    }
    public override bool ChangeAirborne()
    {
        if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK)
            return false;
        if(state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.BREATH;
        StartCoroutine("AirboneMove");
        return true;
    }
    public override bool ChangeStun()
    {
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK)
			return false;
		if (state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}
	public override bool ChangeIcicle()
    {
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK)
			return false;
		if (state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}  
	public override bool ChangeWaterBall()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK)
			return false;
		if (state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}	
    public override bool ChangeWake()
    {
        // Only a repeated WAKE is refused, so WAKE can follow any disabling state.
        if (state == MonState.WAKE)
            return false;
        ChangeStateInit();
        base.ChangeWake();
        return true;
    }
    #endregion
    #region update part
    void Update()
	{
		BaseUpdate ();
	}
	#endregion
	#region etc
	/// <summary>
	/// For example, row 10, column 1 gives x = gateXpos[3] - 60 - 55 = gateXpos[3] - 115. For rows
	/// 0 to 11 the if chain below matches _row / 3, and for higher rows _row / 3 stands.
	/// </summary>
	public override void SetPositionNow( int _row, int _col ){
		pos = Vector3.zero;
		pos.x = GameManager.Instance.gateXpos [_row / 3] - 60 - 55 * _col;

		pos.y = GameManager.Instance.monTrackY [_row];

		track = _row / 3;
		row = _row;
		if (_row < 3) {
			track = 0;
		} else if (_row < 6) {
			track = 1;
		} else if (_row < 9) {
			track = 2;
		} else if (_row < 12) {
			track = 3;
		}
		trans.localPosition = pos;
		SetSpriteDepth (false, -1);
		nextState = MonState.BREATH;
		SetEffect ("dead", 0, -9999);
		StartCoroutine ("HitAnimation");
		// Besides setting nextState, this enters BREATH at once through ChangeState using its
		// default second argument.
		ChangeState (MonState.BREATH);
		SetTrackScale (pos);
	}		
	/// <summary>
	/// Places the monster at the gate x minus 60 with no column offset, and skips the track scale
	/// while it is airborne.
	/// </summary>
	public override void SetPosition( int _row, int _col ){
		pos = Vector3.zero;
		pos.x = GameManager.Instance.gateXpos[_row / 3] - 60;

		pos.y = GameManager.Instance.monTrackY[_row];

		row = _row;
		track = _row / 3;

		trans.localPosition =  pos;
		SetSpriteDepth (false, -1);
		if (state != MonState.AIRBORNE) {
			SetTrackScale (pos);
		}
	}
	#endregion
}
