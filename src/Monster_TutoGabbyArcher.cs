/*
 * Runs a ranged tutorial monster that draws its frames from the "monster_gabbyarcher" collection
 * and walks left until a soldier on its track comes within attack range, provided the tutorial
 * allows monster attacks. It then idles while a throw effect from throwMng runs; when that effect
 * reports it is ready, the monster enters ATTACK and fires a straight bullet leftward on frame 9.
 * Update makes the per-frame decisions, and the AnimationLoop coroutine advances the frame counter
 * num and switches to nextState once num passes maxnum. Each Change* method sets stateStr, maxnum
 * and nextState, and every disrupting state cancels a pending throw effect through InitActive.
 */
using UnityEngine;
using System.Collections;

public class Monster_TutoGabbyArcher : BaseMonster
{
	//GoblinThrowEffect
	GameObject childEffect;
	Monster_GoblinThrowEffect childEffectScript;

	/// <summary>
	/// Bullet spawn point: this monster's local position plus its parent's local position, offset
	/// by (-47, 8).
	/// </summary>
	Vector3 searchAttackPos;

	int attackidlenum;
	float targetX;
	float targetY;
	int attackloopnum;
	int attack0num;
	int attack1num;

	/// <summary>
	/// The bullet fires on this frame of the attack0 animation; with attack0num 12, frames 10 to 12
	/// still play before the state changes.
	/// </summary>
	int attack0CheckFrame;
	int attack1CheckFrame;

	string tempstr;

	Bullet_Straight bulletStraight;

	public override void OnceInit()
	{
		base.OnceInit();

		airType = "short";
		attackLength = "long";
		tribeType = UnitTribe.GABBY;

		monNameStr = "tutogabbyarcher";
		
		// These materials belong to the shared collection, so the shader change reaches every
		// sprite that draws from it, including bashSprite.
		for( int i = 0; i < DataBase.Instance.gameCollect["monster_gabbyarcher"].materials.Length; i++ )
			DataBase.Instance.gameCollect["monster_gabbyarcher"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");

		thisSprite.Collection = DataBase.Instance.gameCollect["monster_gabbyarcher"];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_gabbyarcher"];

		knockNextState = MonState.WALK;

		attack0CheckFrame = 9;
		attack1CheckFrame = 9;

		walknum = 14;
		idlenum = 15;
		hitnum = 9;
		attack0num = 12;
		attack1num = 18;
		breathnum = 14;

		spriteWidth = 157;
		spriteHeight = 150;

		width = 220;
		height = 195;

		deadPos = new Vector3(-8, 54, 0);
			
		gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();

		initloopTime = 0.05f;
		
		initSkillHit = false;
		isSkillHit = false;

		childEffect = null;

		AudioManager.Instance.Play( 31, false, "voice", 3 );
	}

	public override void SetPositionNow(int _row, int _col)
	{
		pos = Vector3.zero;
		// Column spacing is 55 units from x = 640, so column 4 gives x = 420; track is row / 3, so
		// row 7 gives track 2.
		pos.x = 640 - _col * 55;
		pos.y = GameManager.Instance.monTrackY[_row];

		row = _row;
		track = _row / 3;

		// Restarting moveRot with equal from and to values and zero duration snaps the rotation
		// back to none.
		moveRot.ResetToBeginning();
		moveRot.from = new Vector3(0, 0, 0);
		moveRot.to = new Vector3(0, 0, 0);
		moveRot.duration = 0;
		moveRot.PlayForward();

		trans.localPosition = pos;
		SetSpriteDepth(false, -1);

		stateStr = "walk";
		maxnum = walknum;
		thisSprite.gameObject.SetActive(true);

		SetTrackScale(pos);
	}

	public override void SetPosition(int _row, int _col)
	{
		pos = Vector3.zero;
		// Places the monster 60 units left of the gate x position of its track.
		pos.x = GameManager.Instance.gateXpos[_row / 3] - 60.0f;
		pos.y = GameManager.Instance.monTrackY[_row];

		row = _row;
		track = _row / 3;

		moveRot.ResetToBeginning();
		moveRot.from = new Vector3(0, 0, 0);
		moveRot.to = new Vector3(0, 0, 0);
		moveRot.duration = 0;
		moveRot.PlayForward();

		trans.localPosition = pos;
		SetSpriteDepth(false, -1);
		thisSprite.gameObject.SetActive(true);

		SetTrackScale(pos);
	}

	/// <summary>
	/// Cancels any pending throw effect through Click, stops the bash, drops the enemy and clears
	/// the player contact, so that a disrupted or dead monster cannot finish its wind-up.
	/// </summary>
	void InitActive()
	{
		if(childEffect != null)
		{
			childEffectScript.Click();
			childEffect = null;
		}

		StopBash();
		ClearEnemy();

		helloPlayer = false;
	}

	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.IDLE0;

		return true;
	}

	public override bool ChangeIdle1()
	{
		ChangeStateInit();
		
		stateStr = "breath";
		maxnum = breathnum;
		nextState = MonState.IDLE1;

		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play( 33, false, "voice", 3 );
	}
	
	public override bool ChangeHit()
	{
		// In a disrupted state the hit is refused and false is returned, which leaves state,
		// frames and nextState untouched.
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;
		// After the hit frames the monster goes to BREATH, where Update decides between attacking,
		// walking and idling.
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

	public override bool ChangeWalk()
	{
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		isSkillHit = true;
		nextState = MonState.WALK;

		return true;
	}

	public override bool ChangeKnockBack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();

		// The base runs first and the walk frames below override its animation; AnimationLoop
		// holds KNOCKBACK at frame 5.
		base.ChangeKnockBack();
		
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WAKE;

		InitActive();

		return true;
	}

	public override bool ChangeDead()
	{
		ChangeStateInit();

		base.ChangeDead();
		
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;

		InitActive();

		return true;
	}

	public override bool ChangeAttack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();
		
		stateStr = "attack0";
		maxnum = attack0num;
		// After the shot the monster walks again, which lets Update check the soldier range anew.
		nextState = MonState.WALK;

		return true;
	}

	public override bool ChangeAirborne()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();
		
		InitActive();

		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;

		// Started by name, so this string must match the coroutine's name exactly.
		StartCoroutine("AirboneMove");

		return true;
	}

	public override bool ChangeStun()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		InitActive();

		return true;
	}

	public override bool ChangeIcicle()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		InitActive();

		return true;
	}

	public override bool ChangeWaterBall()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		InitActive();

		return true;
	}

	public override bool ChangeWake()
	{
		if(state == MonState.WAKE)
		{
			return false;
		}

		ChangeStateInit();

		base.ChangeWake();

		return true;
	}


	protected override IEnumerator AnimationLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(loopTime);

			num++;

			// While airboneState is 0 the animation holds at frame 5, and while it is 1 it holds
			// at the last hit frame.
			if(state == MonState.AIRBORNE)
			{
				if(num >= 5 && airboneState == 0)
				{
					num = 5;
				}
				if(num >= hitnum && airboneState == 1)
				{
					num = hitnum;
				}
			}

			if(state == MonState.KNOCKBACK)
			{
				if(num > 5)
				{
					num = 5;
				}
			}

			if(state == MonState.STUN)
			{
				if(num > 5)
				{
					num = 5;
				}
			}

			if(state == MonState.ICICLE)
			{
				if(num > 5)
				{
					num = 5;
				}
			}

			if(state == MonState.WATERBALL)
			{
				if(num > 5)
				{
					num = 5;
				}
			}

			// WAKE holds frame 5 until moveRootTrans has returned to the origin, so the state
			// cannot end mid-move.
			if(state == MonState.WAKE)
			{
				if(num > 5 && moveRootTrans.localPosition != Vector3.zero)
				{
					num = 5;
				}
			}

			// With hitnum 9, frames hit_0 to hit_9 play, and at num 10 the counter resets to 0 and
			// nextState takes over.
			if(num > maxnum)
			{
				num = 0;
				ChangeState(nextState);
			}

			//attackCheckFrame
			
			if(num == attack0CheckFrame && state == MonState.ATTACK)
			{
				// When ActiveBullet returns -1 no bullet is fired, but the cooldown below still
				// restarts. The bullet travels toward a point 50 units left of the spawn point.
				searchAttackPos = trans.localPosition + trans.parent.localPosition + new Vector3(-47, 8, 0);

				bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
				if(bulletNum != -1)
				{
					bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
					bulletStraight.Init( elemental, attackType, this, searchAttackPos, searchAttackPos + Vector3.left * 50, GameManager.Instance.GetAtlas("common_effect"), "fireball_", 9, 0.05f, false, false, false );

					bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, power, string.Empty, 0.0f, 0.0f);
					bulletStraight.SetScale(0.5f);
					bulletStraight.SetTurn(string.Empty, 180.0f);

					bulletStraight.SetCollider(Vector3.zero, Vector3.one * 50);
				}

				// Restarting the cooldown here means the next Update cannot start another wind-up
				// at once.
				attackPossible = false;
				SetAttackPossibleInit();
			}

			// Frame names join the state name and frame number, for example "attack0_9".
			thisSprite.SetSprite(stateStr + "_" + num);
			if(bashSpriteLife) bashSprite.SetSprite(stateStr + "_" + num);
		}
	}

	void Update()
	{
		BaseUpdate();

		switch(state)
		{
			case MonState.BREATH :
			
				// Once the cooldown has ended, contact with the player leads to an attack, no
				// enemy leads to walking, and a held enemy leads to IDLE1 to start a throw. While
				// the cooldown runs, the monster waits unless nothing is near.
				if(attackPossible)
				{
					if(helloPlayer)
					{
						ChangeState(MonState.ATTACK);
					}
					else
					{
						if(enemy == null)
						{
							ChangeState(MonState.WALK);
						}
						else
						{
							ChangeState(MonState.IDLE1);
						}
					}
				}
				else
				{
					if(enemy == null && !helloPlayer)
					{
						ChangeState(MonState.WALK);
					}
				}

			break;

			case MonState.WALK :
				
				pos = trans.localPosition;

				// SearchNearSolidier returns a distance, which is compared against attackrange.
				// Both the range test and the tutoMonsterAttack flag must pass to stop and wind
				// up.
				if(GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, track, false, false) < attackrange && GameManager.Instance.tutoMonsterAttack)
				{
					ChangeState(MonState.IDLE1, false);
				}
				else
				{
					// Speed is scaled by the tutorial move factor and the game time scale, and x
					// is clamped at -350.
					pos.x -= Time.deltaTime * speed * GameManager.Instance.tutoMoveTime * GameManager.Instance.gameTimeScale;

					if(pos.x < -350.0f)
					{
						pos.x = -350.0f;
					}

					trans.localPosition = pos;

					SetTrackScale(pos);
				}

			break;

			case MonState.IDLE0 :
			case MonState.IDLE1 :

				// At most one effect is spawned per wind-up, and only while an attack is possible.
				if(childEffect == null && attackPossible)
				{
					childEffect = GameManager.Instance.throwMng.Appear();
					
					childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
					childEffectScript.Init(power, trans.localPosition + new Vector3(-20, 30, 0));
				}

				if(childEffect != null)
				{
					// A ready effect triggers the shot. A cancelled effect restarts the cooldown
					// and sends the monster back to walking.
					if(childEffectScript.isAttackPossible)
					{
						childEffect = null;
						ChangeState(MonState.ATTACK, false);
					}

					if(childEffectScript.isCancle)
					{
						childEffect = null;
						attackPossible = false;
						SetAttackPossibleInit();

						ChangeState(MonState.WALK);
					}
				}

			break;
		}
	}
}
