/*
 * Drives a ranged ghost monster as a frame-counted state machine: it appears through a reversed
 * teleport animation, idles, then either charges an ice-cover bash or spawns a separate effect
 * object and waits for that object to report ready or cancelled. Update picks the transitions out
 * of IDLE0 and IDLE1. The Change* overrides set the animation name, frame count and nextState.
 * AnimationLoop advances frames, fires a straight bullet on the attack frame and enters nextState
 * when a cycle ends. Hits and finished attacks lead to HIDE, whose completion picks a random new
 * cell before SHOW, so the ghost keeps teleporting around the field.
 */
using System.Collections;
using UnityEngine;

public class Monster_Ghost : BaseMonster
{
	private UISprite sprite;
	private GameObject childEffect;
	/// <summary>
	/// Script of childEffect; it is only read inside childEffect != null checks, so it must be
	/// assigned whenever childEffect is.
	/// </summary>
	private Monster_GhostNormalEffect childEffectScript;
	/// <summary>
	/// Frame count of the teleport animation. HIDE plays it forward and SHOW plays it backward in
	/// AnimationLoop.
	/// </summary>
	private int teleportnum;
	/// <summary>
	/// Cell for the next appearance. SetPosition sets it to the cell it is given, and ChangeShow
	/// copies targetRow into row.
	/// </summary>
	private int targetRow;
	private int targetCol;
	/// <summary>
	/// Every reposition snaps this tween with from equal to to and zero duration, so a jump is
	/// never animated.
	/// </summary>
	private TweenPosition tweenPos;
	private Bullet_Straight bulletStraight;
	/// <summary>
	/// Nearest soldier position from the last attack check; its z is added to y before it becomes
	/// the bullet target.
	/// </summary>
	private Vector3 searchAttackPos;

	// 로드 시 초기값
	public override void OnceInit()
	{
		base.OnceInit ();

		// FieldMonsters.prefab
		this.callCheckEnemy = false;
		this.airType = "air";
		this.tribeType = UnitTribe.GHOST;
		this.attackLength = "long";

		// DataManager.cs -> DataInit -> FillMonSkillData
		this.monNameStr = "ghost";
		
		// Switches every material of the ghost sprite collection to the vertex-colour blend shader
		// before both sprites are given that collection.
		for(int i=0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		
		this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

		// AnimationLoop
		this.attackCheckFrame = 6;

		// Update
		this.knockNextState = MonState.HIDE;
		
		// These counts are the last frame index of each animation, because AnimationLoop rolls
		// over only once num exceeds them; hitnum 9 shows frames 0 to 9.
		this.hitnum = 9;
		this.walknum = 18;
		this.attacknum = 14;
		this.teleportnum = 9;
		this.idlenum = 14;

		this.spriteWidth = 95;
		this.spriteHeight = 104;
		// The TweenPosition is fetched once here; SetPosition and the HIDE branch of AnimationLoop
		// both use it.
		this.tweenPos = this.GetComponent<TweenPosition>();

		this.width = 126;
		this.height = 134;
		this.deadPos = new Vector3(2, 42 , 0);

		this.gameObject.SetActive(false);
	}
	
	// AddMonster -> GetMonster에서 Init()
	public override void Init()
	{
		base.Init ();

		// DataManager.cs -> DataInit -> FillMonSkillData
		this.egnore_airborn = true;
		this.initSkillHit = false;

		// AnimationLoop
		this.initloopTime = 0.05f;
		
		// Update
		this.childEffect = null;
		
		// Every spawn starts in SHOW, so the ghost materialises through the reversed teleport
		// frames and then goes to IDLE0.
		this.ChangeState(MonState.SHOW, false);

        AudioManager.Instance.Play((int)AudioManager._soundEffect.GHOST_MOVE, false, "voice");
	}
	
	// Init()이나 SetPositionRandom()에서 호출
	public override void SetPosition(int _row, int _col)
	{
		this.pos = GetSetPos(_row, _col);
		this.trans.localPosition = this.pos;
		
		// 비슷한 위치의 몬스터를 교차로 배치 시 겹치는 효과를 피하기 위해 강제로 -1 하였음.
		this.SetSpriteDepth(false, -1);

		this.row = _row;
		this.SetTrack(this.row);
		
		// Stored so that ChangeShow, which copies targetRow into row, keeps the ghost in this same
		// cell.
		this.targetRow = _row;
		this.targetCol = _col;

		this.tweenPos.ResetToBeginning();
		
		// 이전 위치값에서 이동되는(된 것처럼) 것을 보이지 않게 함(tweenPos.mStartedFromCurrent 변수로)
		this.tweenPos.from = this.pos;
		this.tweenPos.to = this.pos;
		this.tweenPos.duration = 0;
		this.tweenPos.PlayForward();
		
		this.SetTrackScale(this.pos);
	}

	/// <summary>
	/// IDLE0 is a decision point. Update leaves it for ATTACK once a charged bash stops pinging, or
	/// for IDLE1 when no bash is charged. While the ping runs, the idle cycle rolls back into
	/// IDLE0.
	/// </summary>
	public override bool ChangeIdle0()
	{
		this.ChangeStateInit ();
		
		this.stateStr = "idle";
		this.maxnum = this.idlenum;
		this.nextState = MonState.IDLE0;
		
		return true;
	}
	
	/// <summary>
	/// IDLE1 clears bash and loops on itself; Update ends it when the spawned effect reports ready
	/// (ATTACK) or cancelled (HIDE).
	/// </summary>
	public override bool ChangeIdle1()
	{
		this.ChangeStateInit ();
		
		this.stateStr = "idle";
		this.maxnum = this.idlenum;
		
		this.bash = false;
		this.nextState = MonState.IDLE1;
		
		return true;
	}

//  AddMonster -> GetMonster에서 Init()->SetPosition()이나
//  AttackProcess -> HideHelper에서 호출
	public override bool ChangeShow()
	{
		// SHOW reuses the teleport frames, which AnimationLoop shows counting down for this state,
		// and then hands over to IDLE0.
		this.ChangeStateInit ();
		
		this.stateStr = "teleport";
		this.maxnum = this.teleportnum;
		
		// AddMonster -> GetMonster에서 Init()->SetPosition()이나
		// LoopFar -> SetPositionRandom에서 Monster_Ghost.SetPosition(targetRow, targetCol)를 호출하는데
		// SetPosition()은 this.row, this.track을 바꾸지 않으므로 AttackProcess에서 Hide 후
		// HideHelper()의 Monster_Ghost.ChangeShow()에서 현재 row와 같이 설정할 수 있도록 함
		this.row = this.targetRow;
		this.track = this.targetTrack;
		
		this.nextState = MonState.IDLE0;

		this.SetTrack ();

		// AttackProcess -> HideHelper에서 ChangeShow한 몬스터의 그림자와 겹치지 않도록
		this.SetSpriteDepth(false, -1);

		return true;
	}

	/// <summary>
	/// HIDE plays the teleport frames forward. When its cycle ends, AnimationLoop picks a new
	/// random cell before switching to SHOW.
	/// </summary>
	public override bool ChangeHide()
	{
		this.ChangeStateInit ();
		
		this.stateStr = "teleport";
		this.maxnum = this.teleportnum;

        isSkillHit = true;
        this.nextState = MonState.SHOW;

		this.SetTrack ();
		
		// AttackProcess -> HideHelper에서 ChangeHide한 몬스터의 그림자와 겹치지 않도록
		this.SetSpriteDepth(false, -1);

		return true;
	}
	
	/// <summary>
	/// The ghost never walks: this returns true without touching animation or state, and
	/// ChangeBreath does the same.
	/// </summary>
	public override bool ChangeWalk()
	{		
		return true;
	}
	
	public override bool ChangeKnockBack()
	{
		// Refused while a disabling state is already running, so it cannot be restarted.
		// ChangeHit, ChangeAttack, ChangeStun, ChangeIcicle and ChangeWaterBall use the same
		// guard.
		if(this.state == MonState.AIRBORNE || this.state == MonState.WAKE || this.state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		    return false;
		    
		this.ChangeStateInit ();
		
		base.ChangeKnockBack ();
		
		// 공격 하므로 모션 동일
		this.stateStr = "idle";
		this.maxnum = this.idlenum;
		
		// AnimationLoop에서 childEffect.SetActive(false) 후 childEffect = null;하면
		// FindGhostChildEffect에서 null reference 생김. 그러므로 Destroy()
		if(this.childEffect != null)
		{
			// Click runs before Destroy here and in the stun, icicle and water-ball handlers, but
			// not in ChangeDead.
			this.childEffectScript.Click ();
			this.childEffectScript.Destroy();
			this.childEffect = null;
		}
		
		this.nextState = MonState.WAKE;

		return true;
	}

    public override void HitSound()
    {
        AudioManager.Instance.Play((int)AudioManager._soundEffect.GHOST_HIT, false, "voice");
    }

    /// <summary>
    /// A hit plays the hit frames and then goes to HIDE, so a damaged ghost teleports to a new
    /// cell.
    /// </summary>
    public override bool ChangeHit()
    {
        if (this.state == MonState.AIRBORNE || this.state == MonState.WAKE || this.state == MonState.KNOCKBACK
			|| state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
        
        
        this.ChangeStateInit();
        this.stateStr = "hit";
        this.maxnum = this.hitnum;
        this.nextState = MonState.HIDE;

        return true;
    }
    
	public override bool ChangeDead()
	{
		this.ChangeStateInit ();
		
		base.ChangeDead ();
		
		// HpBarUpdate -> CheckTargetDead에서 한 번에 다 Monster_Ghost.ChangeDead(); 호출함.
		this.thisSprite.gameObject.SetActive (false);
		this.bodyCollider.enabled = false;
		
		if(this.childEffect != null)
		{
			this.childEffectScript.Destroy();
			this.childEffect = null;
		}
		
		// Adds one ghost to AddSupportHunt each time ChangeDead runs.
		GameManager.Instance.AddSupportHunt ("ghost", 1);
		
		return true;
	}

	/// <summary>
	/// After the attack animation the ghost goes to HIDE and teleports. With a charged bash, the
	/// sprite is also scaled up for this attack.
	/// </summary>
	public override bool ChangeAttack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || this.state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		   return false;

		this.ChangeStateInit ();
		
		this.stateStr = "attack";
		this.maxnum = this.attacknum;
		
		this.nextState = MonState.HIDE;
		
		if(this.bash)
		{
			this.BashScaleUp();
		}
		
		return true;
	}
	
	public override bool ChangeBreath()
	{	
		return true;
	}
	
	/// <summary>
	/// Always refuses airborne, in line with egnore_airborn set in Init.
	/// </summary>
	public override bool ChangeAirborne()
	{
		return false;
	}
	
	public override bool ChangeStun()
	{
		if(this.state == MonState.AIRBORNE || this.state == MonState.WAKE || this.state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		    return false;
		    
		this.ChangeStateInit ();
				
		if(this.childEffect != null)
		{
			this.childEffectScript.Click ();
			this.childEffectScript.Destroy();
			this.childEffect = null;
		}
		
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		
		this.nextState = MonState.WAKE;

		return true;
	}
	
	public override bool ChangeIcicle()
	{
		if(this.state == MonState.AIRBORNE || this.state == MonState.WAKE || this.state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		    return false;
		    
		this.ChangeStateInit ();
		
		if(this.childEffect != null)
		{
			this.childEffectScript.Click ();
			this.childEffectScript.Destroy();
			this.childEffect = null;
		}
		
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		
		this.nextState = MonState.WAKE;
		
		return true;
	}
	
	public override bool ChangeWaterBall()
	{
		if(this.state == MonState.AIRBORNE || this.state == MonState.WAKE || this.state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		    return false;
		    
		this.ChangeStateInit ();
		
		if(this.childEffect != null)
		{
			this.childEffectScript.Click ();
			this.childEffectScript.Destroy();
			this.childEffect = null;
		}
		
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		
		this.nextState = MonState.WAKE;
		
		return true;
	}

	public override bool ChangeWake()
	{	
		// A second WAKE is refused so a running wake sequence is not restarted.
		if(this.state == MonState.WAKE)
			return false;
		   
		this.ChangeStateInit ();

		base.ChangeWake ();

		return true;
	}

	// ChangeState 끝에 StartCoroutine(AnimationLoop());이 있어서 몬스터 init(코루틴 시작) 때에만 호출됨.
	// 몬스터 init()는 이 몬스터가 FieldMonsters.cs 배열에 있는 순서대로 init하지 않고
	// round 마다 구성되는 몬스터 순서대로 init하되 round 안(titne01.cs)에서는 배열 순서대로 init함.
	// (ex: (0,1,2,3,4,5,6,7,8) -> (3,0,2,5,4,1,6,7,8)) 이렇게 바뀌어서 init됨.
	// Ghost 프리팹 따라한 Etc 프리팹의 Effect는 몬스터 배열에 초기화한 순서대로 Effect_Etc.cs인 Effect 배열에 들어감.
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(this.loopTime);
			
			this.num++;
			
			// 조건 없으면 this.WAKE로 state가 바뀌었을 때 0->1하는 사이에 한번 프레임이 돌게 됨
			if(this.state == MonState.KNOCKBACK && this.num>5)
			    this.num = 5;
			
			// Stun, icicle and water ball also hold at frame 5. Their counts are higher than 5, so
			// the loop never finishes these states by itself.
			if(this.state == MonState.STUN && this.num>5)
				this.num = 5;
				
			if (this.state == MonState.ICICLE && this.num>5)
				this.num = 5;
				
			if (this.state == MonState.WATERBALL && this.num>5)
				this.num = 5;
			
			// WAKE holds at frame 5 while moveRootTrans is away from moveRotBefore, and can finish
			// its cycle only once it is back.
			if(this.state == MonState.WAKE && this.num>5 && this.moveRootTrans.localPosition != this.moveRotBefore)
			    this.num = 5;
			
			if(this.num > this.maxnum)
			{
				this.num = 0;
				
				this.SetAttackPossibleInit();
				
				// Only a completed HIDE relocates, so the new cell is chosen while the ghost is
				// invisible and SHOW then appears there.
				if(this.state == MonState.HIDE)
				{
					this.SetTrack ();
					
					// Infinity stage: x is random between 0 and 60 units short of the finish gate.
					// targetRow is 0, 1 or 2, because integer Random.Range excludes its maximum.
					if(DataBase.Instance.selectstage == "infinity")
					{
						this.targetTrack = 0;
					
						this.pos.x = Random.Range( 0, GameManager.Instance.aigateObj[GameManager.Instance.infinity_finishgate].transform.localPosition.x - 60 );
						this.targetRow = Random.Range(0, 3);
						this.pos.y = GameManager.Instance.aisolidierTrack[targetRow];
					}		
					else
					{
						// Other stages: targetRow is 0 to 10, and targetCol lies 2 to 14 columns
						// past the gate column of the current track, which is why SetTrack runs
						// first. Example: gateCol 3 gives columns 5 to 17. Column 10 gives x = 640
						// - 550 = 90, and row 7 gives targetTrack 7/3 = 2.
						this.targetRow = Random.Range(0, 11);
						
						this.targetCol = Random.Range(GameManager.Instance.gateCol[track]+2, GameManager.Instance.gateCol[track]+15);

						// row and track stay -1 until ChangeShow copies the targets back in.
						this.row = -1;
						this.track = -1;
						
						this.targetTrack = this.targetRow/3;
						this.pos.x = 640 - this.targetCol * 55;
						this.pos.y = GameManager.Instance.monTrackY[this.targetRow];
					}
					
					// Same zero-length snap as SetPosition, so the jump is not animated.
					this.tweenPos.ResetToBeginning();
					this.tweenPos.from = this.pos;
					this.tweenPos.to = this.pos;
					this.tweenPos.duration = 0;
					this.tweenPos.PlayForward();
					
					this.SetTrackScale(this.pos);
				}
				
				this.ChangeState(this.nextState, false);
			}
			
			// Frame 6 of ATTACK fires at most one bullet per attack. The reset after this block
			// runs whether or not a bullet went out.
			if(this.num == this.attackCheckFrame && this.state == MonState.ATTACK)
			{
                AudioManager.Instance.Play((int)AudioManager._soundEffect.GHOST_ATTACK, false, "voice");

				this.searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(this.trans.localPosition, -1, 0);

				// Fires only when the nearest soldier has a smaller x, that is, lies to the
				// ghost's left.
				if(this.searchAttackPos.x < this.trans.localPosition.x)
				{
					this.AttackBuffCheck();

					this.searchAttackPos.y += searchAttackPos.z;
				
					this.bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
					// -1 means no straight bullet could be activated, and the shot is skipped.
					if(bulletNum!=-1)
					{
						this.bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(this.bulletNum);
						this.bulletStraight.Init(elemental, attackType, this, this.trans.localPosition + new Vector3(-73,101,0)
							, this.searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "ghostnormal_", 0, 0 ,false, false, false);
						
						// A charged bash makes an ice shot. It deals icecover_power damage with a
						// Freeze effect, takes ice power, speed and time from monSkillData, is
						// scaled up and gets an ice cover sprite. Otherwise the shot deals
						// GetFinalPower(0) with no effect.
						if(this.bash)
						{
							this.bulletStraight.SetTargetInfo(this.bulletNum, "Monster", "NotMonster", false, this.GetFinalPower(DataBase.Instance.monSkillData["icecover_power"])
								, "Freeze", 0, 0);
							this.bulletStraight.SetIce(false, false, DataBase.Instance.monSkillData["ice_power"], DataBase.Instance.monSkillData["ice_speed"], DataBase.Instance.monSkillData["ice_time"]);
							this.bulletStraight.SetScale("under", 1.9f);
							this.bulletStraight.SetCover(GameManager.Instance.GetAtlas("common_effect"), new Vector3(-136,0,0), "arrow_ice_", 10, 0.1f);
						}
						else
						{
							this.bulletStraight.SetTargetInfo(this.bulletNum, "Monster", "NotMonster", false, this.GetFinalPower(0)
								, string.Empty, 0, 0);
						}
						
						this.bulletStraight.SetCollider(Vector3.zero, new Vector3(30,30,1));
						this.bulletStraight.SetEgnoreGate();
					}
				}
				
				// bash is cleared so the next IDLE1 roll starts afresh.
				this.bash = false;
				
				this.attackPossible = false;
				
				this.SetAttackPossibleInit();
				
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}

			// SHOW counts its frames down: with teleportnum 9, num 2 shows teleport_7.
			if(this.state != MonState.SHOW)
				this.thisSprite.SetSprite(this.stateStr +"_"+this.num);
			else
				this.thisSprite.SetSprite(this.stateStr +"_"+(this.teleportnum-this.num));
			
			this.thisSprite.MakePixelPerfect();
			
			// The bash sprite mirrors the body frame while bashSpriteLife is set.
			if(this.bashSpriteLife)
				this.bashSprite.SetSprite(this.stateStr +"_"+this.num);
		}
	}
	
	void Update()
	{
		this.BaseUpdate();
		
		switch(this.state)
		{
		case MonState.IDLE0:
			// A charged bash waits in IDLE0 while bashping is set, then attacks.
			if(this.bash)
			{
				if(!this.bashping)
				{
					this.ChangeState(MonState.ATTACK, false);
				}
			}
			else
			{
				this.ChangeState(MonState.IDLE1, false);
			}
			break;
		case MonState.IDLE1:
		
			// A new attack starts only when one is allowed and no effect is pending, so a ghost
			// holds at most one effect.
			if(this.attackPossible && this.childEffect == null)
			{
				// rand runs 0 to 99, so an icecover value of 30 would give a 30 in 100 chance of
				// charging a bash, unless a NOSKILL buff blocks it.
				this.rand = Random.Range(0, 100);

				if(this.rand<DataBase.Instance.monHaveList[this.monNameStr + "_icecover"] && !this.IsBuff (UnitBuffType.NOSKILL))
				{
					this.bash = true;

					// Hands the charge to SetSkillPing with IDLE0 as the state passed in; Update
					// then waits in IDLE0 for the ping to end.
					this.SetSkillPing(3, MonState.IDLE0);
				}
				else
				{
					// Takes an effect object from ghostMng, placed at an offset from the ghost.
					// Its isAttackPossible and isCancle flags drive the next transition.
					this.childEffect = GameManager.Instance.ghostMng.Appear();
					this.childEffectScript = this.childEffect.GetComponent<Monster_GhostNormalEffect>();
					this.childEffectScript.Init(this.GetFinalPower(0), this.trans.localPosition + new Vector3(-23,101,0));
				}
			}
			
			if(this.childEffect != null)
			{
				// Ready: the reference is dropped without destroying the effect, and the ghost
				// attacks.
				if(this.childEffectScript.isAttackPossible == true)
				{
					this.childEffect = null;
				
					this.ChangeState(MonState.ATTACK, false);
				}
				
				// Cancelled: the reference is dropped, the ghost teleports away and attack
				// readiness is reset.
				if(this.childEffectScript.isCancle == true)
				{
					this.childEffect = null;
					
					this.ChangeState(MonState.HIDE, false);
					
					this.attackPossible = false;
					
					this.SetAttackPossibleInit();
				}
			}
			
			break;
		}
	}
}
