/*
 * Configures a BaseMonster subclass that draws from the monster_goblinwarrior sprite collection
 * and animates through a coroutine that counts frames. OnceInit sets fixed data and leaves the
 * object inactive, and Init then runs for each spawn. Each Change* method only writes stateStr,
 * maxnum and nextState. AnimationLoop reads those fields every tick to build the sprite name, and
 * it enters nextState once the counter passes maxnum. SetPosition and SetPositionNow place the
 * monster from a row index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster_TutoGoblinWarrior : BaseMonster
{
	public Monster_TutoGoblinWarrior ()
    {
	}
    #region first init this
	public override void OnceInit()
    {
		base.OnceInit ();
        airType = "short";
        attackLength = "short";
        tribeType = UnitTribe.GOBLIN;

        monNameStr = "tutogoblinwarrior";

		// Every material of the shared collection is switched to tk2d/BlendVertexColor, so
		// thisSprite and bashSprite draw with that shader once they are given this collection
		// below.
		for( int i = 0 ; i < DataBase.Instance.gameCollect ["monster_goblinwarrior"].materials.Length ; i++ ) {
			DataBase.Instance.gameCollect ["monster_goblinwarrior"].materials [i].shader = Shader.Find ("tk2d/BlendVertexColor");
		}

        thisSprite.Collection = DataBase.Instance.gameCollect["monster_goblinwarrior"];

        bashSprite.Collection = DataBase.Instance.gameCollect ["monster_goblinwarrior"];

        knockNextState = MonState.BREATH;

        // These are the last frame index of each animation; frames up to and including it are
        // shown, so breath reaches breath_17 and the next tick (num 18) leaves the state.
        walknum = 15;
        hitnum = 9;
        attacknum = 13;
        idlenum = 16;
        breathnum = 17;

        spriteWidth = 110;
        spriteHeight = 114;
        width = 175;
        height = 180;

        deadPos = new Vector3(8, 60, 0);

        // The object stays inactive after setup, and Unity cannot start coroutines on an inactive
        // object, so it must be activated before anything starts AnimationLoop.
        this.gameObject.SetActive(false);
    }
    #endregion
    #region soon after once init
    public override void Init()
    {
        base.Init();
		initloopTime = 0.05f;
		initSkillHit = true;
		AudioManager.Instance.Play (24, false, "voice", 3, -1, false, 0.0f);
    }
    #endregion
    #region loop part
    protected override IEnumerator AnimationLoop()
    { 
		while (true) {
			yield return new WaitForSeconds (loopTime);

			num++;

			// Airborne holds frame 5 while airboneState is 0, and holds the last hit frame while
			// it is 1. With maxnum left at the hitnum that ChangeAirborne sets, num cannot pass
			// maxnum in either case, so this loop does not end the airborne state.
			if (state == MonState.AIRBORNE) {
				if (num >= 5 && airboneState == 0) {
					num = 5;
				}
				if (num >= hitnum && airboneState == 1) {
					num = hitnum;
				}
			}
			// Knockback, stun, icicle and waterball freeze on frame 5. That is below hitnum (9),
			// so with maxnum at hitnum none of these states finishes here.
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
			// WAKE holds frame 5 only while moveRootTrans is still displaced; once it is back at
			// the origin, frames advance again and the state can finish.
			if (state == MonState.WAKE && num > 5) {
				if (moveRootTrans.localPosition != Vector3.zero) {
					num = 5;
				}
			}

			// For example, attack shows attack_13 (attacknum 13), then at num 14 the counter
			// restarts at 0 and nextState BREATH is entered; the sprite name below is built after
			// this switch.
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
    public override bool ChangeIdle1()
    {
         ChangeStateInit();
         stateStr = "idle1";
        maxnum = idlenum;
        nextState = MonState.BREATH;
        return true;
    }
    public override bool ChangeKnockBack()
    {
		// This is refused during WAKE or any disabling state so that effects cannot stack, and
		// false tells the caller that nothing changed.
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK)
			return false;
		if (state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit ();
		base.ChangeKnockBack ();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}
	public override void HitSound(){
		AudioManager.Instance.Play (26, false, "voice", 3, -1, false, 0.0f);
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
        if (state == MonState.WAKE)
            return false;
        ChangeStateInit();
		base.ChangeWake ();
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
	/// x is the track's gate x minus 60, then 55 more per column. For example, row 4, column 2
	/// gives gateXpos[1] - 60 - 110 = gateXpos[1] - 170. The if chain below matches _row / 3 for
	/// rows 0 to 11.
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
		SetTrackScale (pos);
	}	
	/// <summary>
	/// Uses the gate x minus 60 with no column offset, and applies the track scale only when the
	/// monster is not airborne.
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
