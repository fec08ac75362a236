/*
 * Sets up a BaseMonster subclass that draws from the monster_mummybig collection and runs a
 * coroutine that counts animation frames. Unlike a plain monster, it also holds a
 * knockbackcollider child found under moveRootTrans. Every state method here switches that child's
 * BoxCollider off, and its KnockBackCollider script receives this monster's power on each Init.
 * The disabling states additionally run StopInit, which cancels pending FinishDefence and
 * FinishCry invokes and hides skillRoundObj. AnimationLoop turns the stateStr, maxnum and
 * nextState written by the Change* methods into sprite frames and state switches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster_TutoMummyBig : BaseMonster
{
	private GameObject knockObj;
	private BoxCollider knockCol;
	private KnockBackCollider knockScript;

	public Monster_TutoMummyBig ()
    {
	}
    #region first init this
	public override void OnceInit()
    {
		base.OnceInit ();
        airType = "short";
        attackLength = "short";
        tribeType = UnitTribe.MUMMY;

        monNameStr = "tutomummybig";

		for( int i = 0 ; i < DataBase.Instance.gameCollect ["monster_mummybig"].materials.Length ; i++ ) {
			DataBase.Instance.gameCollect ["monster_mummybig"].materials [i].shader = Shader.Find ("tk2d/BlendVertexColor");
		}

        thisSprite.Collection = DataBase.Instance.gameCollect["monster_mummybig"];

        bashSprite.Collection = DataBase.Instance.gameCollect ["monster_mummybig"];

        knockNextState = MonState.BREATH;

        attackCheckFrame = 7;

        walknum = 18;
        hitnum = 7;
        attacknum = 14;
        idlenum = 14;
        breathnum = 17;

        spriteWidth = 184;
        spriteHeight = 179;
        width = 285;
        height = 286;

		// Transform.Find returns null when no child has that name, so OnceInit needs a
		// knockbackcollider under moveRootTrans; without it the .gameObject access throws.
		knockObj = moveRootTrans.Find ("knockbackcollider").gameObject;
		knockCol = knockObj.GetComponent<BoxCollider> ();
		knockScript = knockObj.GetComponent<KnockBackCollider> ();
		knockScript.SetAI (true);

        deadPos = new Vector3(17, 91, 0);

        this.gameObject.SetActive(false);
    }
	#endregion
	#region soon after once init
	public override void Init()
    {
        base.Init();
		initloopTime = 0.05f;
		initSkillHit = true;
		// Copies power to the knockback script on each spawn, after base.Init has run.
		knockScript.power = power;
		AudioManager.Instance.Play (36, false, "voice", 3, -1, false, 0.0f);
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
			// With hitnum 7, a state frozen on frame 5 stays below maxnum, so knockback, stun,
			// icicle and waterball do not finish through this loop.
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
			if (state == MonState.WAKE && num > 5) {
				if (moveRootTrans.localPosition != Vector3.zero) {
					num = 5;
				}
			}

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
	/// <summary>
	/// Teardown shared by knockback, airborne, stun, icicle and waterball. It disables the
	/// knockback collider, drops any pending FinishDefence or FinishCry invoke on this component,
	/// and hides skillRoundObj, so none of them fires or stays visible during the effect.
	/// </summary>
	private void StopInit(){
		knockCol.enabled = false;
		CancelInvoke ("FinishDefence");
		CancelInvoke ("FinishCry");
		skillRoundObj.SetActive (false);
	}

    public override bool ChangeIdle0()
    {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
		// Idle, hit, breath, dead and wake only disable the collider; they neither cancel invokes
		// nor hide skillRoundObj.
		knockCol.enabled = false;
		nextState = MonState.BREATH;
        return true;
    }
    public override bool ChangeKnockBack()
    {
		// Each disabling change returns false, without touching state, when WAKE or another
		// disabling state is already active.
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK)
			return false;
		if (state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		base.ChangeKnockBack ();
		stateStr = "hit";
		maxnum = hitnum;
		StopInit ();
		// Disabling effects recover through WAKE, while hit and airborne go back to BREATH.
		nextState = MonState.WAKE;
		return true;
	}
	public override void HitSound(){
		AudioManager.Instance.Play (38, false, "voice", 3, -1, false, 0.0f);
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
		knockCol.enabled = false;
        nextState = MonState.BREATH;
        return true;
    }
    public override bool ChangeDead()
    {
        ChangeStateInit();
        base.ChangeDead();

        thisSprite.gameObject.SetActive(false);
		knockCol.enabled = false;
		return true;
    }
    public override bool ChangeBreath()
    {
        ChangeStateInit();
        stateStr = "breath";
        maxnum = breathnum;
        knockCol.enabled = false;
		nextState = MonState.BREATH;
        return true;
    }
    public override bool ChangeAirborne()
    {
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK)
			return false;
		if (state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.BREATH;
		StopInit ();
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
		StopInit ();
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
		StopInit ();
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
		StopInit ();
		nextState = MonState.WAKE;
		return true;
	}	
    public override bool ChangeWake()
    {
        if (state == MonState.WAKE)
            return false;
        ChangeStateInit();
        base.ChangeWake();
        knockCol.enabled = false;
        // This is set again after base.ChangeWake, to the same BREATH value that OnceInit gave.
        knockNextState = MonState.BREATH;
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
	/// For example, row 7, column 0 gives x = gateXpos[2] - 60 and y = monTrackY[7]; each extra
	/// column moves the monster 55 further left.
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
	/// Unlike SetPositionNow, this leaves row unchanged, writes _row / 3 to targetTrack alongside
	/// track, and applies the track scale even while airborne.
	/// </summary>
	public override void SetPosition( int _row, int _col ){
		pos = Vector3.zero;
		pos.x = GameManager.Instance.gateXpos[_row / 3] - 60;

		pos.y = GameManager.Instance.monTrackY[_row];
		if (_row < 3) {
			track = 0;
		} else if (_row < 6) {
			track = 1;
		} else if (_row < 9) {
			track = 2;
		} else if (_row < 12) {
			track = 3;
		}
		targetTrack = _row / 3;

		trans.localPosition =  pos;
		SetSpriteDepth (false, -1);
		SetTrackScale (pos);
	}
	#endregion

}
