/*
 * Runs one tutorial-aware monster: OnceInit and Init load its sprites and reset attack flags, and
 * the AnimationLoop coroutine steps the frame counter, fires the attack on a set frame and
 * switches to nextState when a clip ends. Each Change method picks a clip name, its last frame and
 * the following state. Update walks the unit left to a column-based stop, breathes and chooses
 * attacks through SelectAttack, or flies a parabolic jump that SetPositionNow prepares. nextAttack
 * (-1 none chosen, 0 normal, 1 bash) and nextAttackComplete are shared by Update, SelectAttack,
 * ChangeAttack and the loop, and they reset after each attack or walk.
 */
using UnityEngine;
using System.Collections;

public class Monster_MatBaby : BaseMonster
{
		/// <summary>
		/// Also set by SetPositionNow, so a unit that jumps in never stops at the idle point.
		/// </summary>
		private bool idleOnce = false;		// 待機を何度もしない用
		private float hitMove;				// ヒットで後に下がる
		/// <summary>
		/// Column from SetPosition; each column moves the WALK stop point 55 units further left.
		/// </summary>
		private int targetCol = 0;

		private Vector3 StartPos;
		private Vector3 TargetPos;
		private float fv_x;
		private float fv_y;
		private float fg =0.0f;
		private float fendtime;		// 着地までの時間
		private float fheight;		// 現在のジャンプの高さ
		private float fendheight;	// 目標のターゲットとの差
		private float fmaxheight = 20;		// ジャンプの高さ
		private float fmaxtime = 0;		// x,yの両方の時間
		private float fTime = 0;	// ジャンプの時間
		/// <summary>
		/// Added to both jump endpoints; the jump uses only differences of the shifted points, so
		/// the offset cancels out.
		/// </summary>
		private Vector3 halfPos = new Vector3(960 * 2 / 3, -360, 0);

#region ２次関数計算用
		private Vector3 tempTargetPos;
		private Vector3 tempStartPos;

		private float fa;
		private float fb;
		private float fc;
#endregion

		public Monster_MatBaby() : base()
		{

		}
		
		public override void OnceInit()
		{
				base.OnceInit();

				callCheckEnemy = true;		// 敵を探す
				searchXvalue = 105;
				airType = "short";
				tribeType = UnitTribe.MAT;
				attackLength = "short";

				monNameStr = "matbaby";
				// Changes the shader on every material of the shared sprite collection each time a
				// unit runs OnceInit.
				for(int i=0; i<DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
				{
						DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find ("tk2d/BlendVertexColor");
				}
				
				thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
				bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

				knockNextState = MonState.WALK;

				attackCheckFrame = 7;			// 攻撃が発動するアニメーションフレーム
				walknum = 15;						// 走るアニメーションフレーム(借り)
				hitnum = 9;						// ダメージアニメーションフレーム
				attacknum = 12;					// 攻撃アニメーションフレーム
				idlenum = 18;						// 待機アニメーションフレーム
				breathnum = 18;					// 呼吸アニメーションフレーム
				spriteWidth = 109;				// スプライトのサイズ
				spriteHeight = 79;
				width = 124;						// 攻撃幅
				height = 89;
				deadPos = new Vector3(-1, 34, 0);		// 消滅エフェクトの表示位置

				// Stays hidden until code elsewhere activates it.
				gameObject.SetActive(false);
		}
		public override void Init()
		{
				base.Init();			// Initで初期化すると,Instance1つの時でも初期化してくれる

				initloopTime = 0.03f;
				initSkillHit = true;

				nextAttack = -1;
				nextAttackComplete = false;

				idleOnce = false;

				AudioManager.Instance.Play (54, false,  "voice",3);
		}

		// ループ
		override protected IEnumerator AnimationLoop()
		{
				while (true)
				{
						yield return new WaitForSeconds(loopTime);
						num++;

						// With airboneState 0 the clip holds on frame 5; with state 1 it holds on
						// the last hit frame.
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

						// These holds keep num at or below hitnum, so the clip never wraps and the
						// state is left only through another Change call.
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
						if(state == MonState.WAKE)
						{
								if(num > 5)
								{
										// WAKE holds frame 5 only while moveRootTrans is off its
										// origin; once it is at zero the clip can run on and wrap.
										if(moveRootTrans.localPosition != Vector3.zero)
											num = 5;
								}
						}


						if(state == MonState.ATTACK)
						{
								// Fires once, on the exact frame; a bash uses the "bash" skill
								// value and a normal attack passes 0. The choice then clears, so
								// BREATH must pick again.
								if(num == attackCheckFrame)
								{
										AudioManager.Instance.Play (55, false,  "voice",3);
										Attack(bash ? DataBase.Instance.monSkillData["bash"] : 0);
										bash = false;
										attackPossible = false;
										SetAttackPossibleInit();
										nextAttack = -1;
										nextAttackComplete = false;
								}
						}

						// Frames 0 through maxnum are all shown before the wrap, so a clip has
						// maxnum + 1 frames.
						if(num > maxnum)
						{
								num = 0;
								
								SetAttackPossibleInit();
								ChangeState(nextState);
						}
						thisSprite.SetSprite(stateStr + "_" + num);
						if(bashSpriteLife)
						{
								bashSprite.SetSprite(stateStr + "_" + num);
						}
				}
		}

		public override bool ChangeIdle0()
		{
				ChangeStateInit();
				
				stateStr =  "idle";
				maxnum = idlenum;
				nextState = MonState.WALK;
				return true;
		}
		public override bool ChangeWalk()
		{
				ChangeStateInit();
				
				stateStr =  "walk";
				maxnum = walknum;
				nextState = MonState.WALK;

				nextAttack = -1;
				nextAttackComplete = false;
				return true;
		}

		/// <summary>
		/// Uses the walk frames for the jump; nextState stays JUMP so each wrap keeps the unit in
		/// the jump until Update lands it.
		/// </summary>
		public override bool ChangeJump()
		{
				ChangeStateInit();
				
				stateStr =  "walk";
				maxnum = walknum;

				isSkillHit = false;

				tempEgnoreAirborn = true;

				nextState = MonState.JUMP;
				return true;
		}

		/// <summary>
		/// Returns false while the unit is in any of these six states, so they are never cut short
		/// by a new disabling hit.
		/// </summary>
		public override bool ChangeKnockBack()
		{
				if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
				{
						return false;
				}
				ChangeStateInit();
			
				base.ChangeKnockBack();

				stateStr =  "hit";
				maxnum = hitnum;
				nextState = MonState.WAKE;
				return true;
		}
		public override void HitSound()
		{
				AudioManager.Instance.Play (56, false,  "voice",3);

		}

		public override bool ChangeHit()
		{
				if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
				{
						return false;
				}
				ChangeStateInit();
				
				stateStr =  "hit";
				maxnum = hitnum;
				nextState = MonState.BREATH;
				return true;
		}
		public override bool ChangeDead()
		{
				ChangeStateInit();
				
				base.ChangeDead();
				
				thisSprite.gameObject.SetActive (false);
				
				GameManager.Instance.AddSupportHunt ("matbaby", 1);
				return true;
		}
		
		/// <summary>
		/// A bash is played only if BREATH or SelectAttack left nextAttack at 1; BashScaleUp runs
		/// before the frames start.
		/// </summary>
		public override bool ChangeAttack()
		{
				if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
				{
						return false;
				}
				ChangeStateInit();
		
				stateStr =  "attack";
				maxnum = attacknum;
				nextState = MonState.BREATH;

				bash = false;
				if(nextAttack == 1)
				{	// バッシュ
						bash = true;
						BashScaleUp();	//0.1秒で仮のエリア拡大
				}

				nextAttackComplete = false;
				return true;
		}
		public override bool ChangeBreath()
		{
				ChangeStateInit();
		
				stateStr =  "breath";
				maxnum = breathnum;
				nextState = MonState.BREATH;
				return true;
		}

		/// <summary>
		/// Sets no nextState, so the previous one stays in place; the motion is handed to the
		/// coroutine started by name.
		/// </summary>
		public override bool ChangeAirborne()
		{
				if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
				{
						return false;
				}
				ChangeStateInit();
				
				stateStr =  "hit";
				maxnum = hitnum;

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
				
				stateStr =  "hit";
				maxnum = hitnum;
				nextState = MonState.WAKE;
				return true;
		}

		public override bool ChangeIcicle()
		{
				if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
				{
						return false;
				}
				ChangeStateInit();
				
				stateStr =  "hit";
				maxnum = hitnum;
				nextState = MonState.WAKE;
				return true;
		}
		public override bool ChangeWaterBall()
		{
				if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
				{
						return false;
				}
				ChangeStateInit();
				
				stateStr =  "hit";
				maxnum = hitnum;
				nextState = MonState.WAKE;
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

		void Update()
		{	
				BaseUpdate ();	// 座標などを確認する

				switch(state)
				{
				// With no attack chosen: greet the player by attacking, go back to walking once
				// the enemy is gone, or pick an attack. A bash waits until bashping is false, and
				// a normal attack waits until it is in range.
				case MonState.BREATH:
						// 攻撃可能になれば、攻撃する
						if(nextAttack == -1)
						{
								if(attackPossible)
								{
										if(helloPlayer)
										{
												ChangeState(MonState.ATTACK);
										}
										else if(enemy == null)
										{
												nextState = MonState.WALK;
										}
										else
										{
												if(GameManager.Instance.tutoMonsterAttack)
												{
														SelectAttack ();
												}
										}

								}
								else
								{
										// 攻撃対象が無くなった があるが、helloPlayerの場合は倒れた相手から次の敵を探さないようにする
										if(enemy == null && helloPlayer == false)
										{
												ChangeState(MonState.WALK);
										}
								}
						}
						else if(nextAttack == 1)
						{
								if(bashping == false)
								{
										ChangeState(MonState.ATTACK);
										break;
								}
						}
						else if(nextAttack == 0)
						{
								if(attackPossible)
								{
										ChangeState(MonState.ATTACK);
								}
						}

						break;
				case MonState.WALK:
						//エネミーが現れるor挨拶プレイヤーがくれば停止
						if(enemy != null || helloPlayer)
						{
								ChangeState(MonState.BREATH);
								break;
						}

						// マトゥリはプレイヤーのところに歩いていく
						pos = trans.localPosition;
						// Example: targetCol 2 stops the unit at x = 640 - 110 = 530. Only the
						// first arrival idles, because idleOnce then blocks it.
						if(pos.x <= 960*2/3-55*targetCol && idleOnce == false)
						{	// プレイヤーの位置に到達したので停止
								idleOnce = true;
								ChangeState(MonState.IDLE0);
								break;
						}
						else
						{
								// The step is scaled by the tutorial and game time factors, so
								// setting either to 0 freezes the walk.
								pos.x -= Time.deltaTime * speed * GameManager.Instance.tutoMoveTime * GameManager.Instance.gameTimeScale;
				// Outside the infinity stage x is clamped at -350.
				if(DataBase.Instance.selectstage != "infinity") {
					if(pos.x < -350){pos.x = -350;}
				}
								trans.localPosition = pos;
						}
						break;

#region ジャンプ
				case MonState.JUMP:
						// The unit lands only after the 0.3 s rise and once it is at or below the
						// target height; then it rejoins its track and walks.
						if(fTime > fmaxtime)
						{
								// 地面より下に潜るようだと、ターゲットの座標になる
								if(trans.localPosition.y <= TargetPos.y)
								{
										SetTrack();
										SetSpriteDepth(false, -1);			// 描画優先度設定
										ChangeState(MonState.WALK);
										break;
								}
						}

						isSkillHit = false;
						fTime+=Time.deltaTime * GameManager.Instance.tutoMoveTime * GameManager.Instance.gameTimeScale; // 経過時間で上昇値と前進値を計算するので下げた
						// とりあえずX座標は等速移動
						pos.x = StartPos.x +  fv_x * fTime;
						// Y座標軸の計算は、投擲軸の垂直方向の移動量に重力加速度による力を加える（下方向へ引っ張る）
						pos.y = StartPos.y + fv_y * fTime - 0.5f * fg * fTime * fTime;

						// 地上すれすれは、目標ターゲットのY座標に居る
						if(pos.y < TargetPos.y)
						{
								pos.y = TargetPos.y;
						}
						trans.localPosition = pos;
						break;
#endregion

				}
		}

		// 設置から行動するまで
		public override void SetPositionNow(Vector3 pos, int _row, int _colx)
		{
			// Removes the sprite's local y offset so the root lines up with the given point.
			pos.y -= thisSprite.transform.localPosition.y;

			// トラックに設定する
			row = _row;
			SetTrack(row);
			idleOnce = true;

			trans.localPosition = pos;			
			// Sorting depth comes from the row's track y, so lower rows draw in front.
			SetSpriteDepth(false, 360 - GameManager.Instance.monTrackY[_row] + 1);			// 描画優先度設定
			SetTrackScale(pos);

			StartPos = trans.localPosition;
			TargetPos = new Vector3(_colx, GameManager.Instance.monTrackY[_row], 0);

			// 始点と着地点を取得
			tempTargetPos = TargetPos + halfPos;
			tempStartPos = StartPos + halfPos;

			// 斜方投射に必要な計算
			fmaxtime = 0.3f;
			// Must be zeroed before ChangeState(JUMP), because Update adds to it on every frame.
			fTime = 0;

			// 上昇の最大値を取得
			if(tempStartPos.y>tempTargetPos.y)
			{
					// The apex is 200 units above the higher of the two endpoints, so fendheight
					// never exceeds fheight and the root below is always real.
					fmaxheight = tempStartPos.y + 200;
			}
			else
			{
					fmaxheight = tempTargetPos.y + 200;
			}

			// 終点座標とジャンプの高さを取得
			fendheight = tempTargetPos.y - tempStartPos.y;
			fheight = fmaxheight - tempStartPos.y;

			// 重力加速度を求める
			fg = (2 * fheight) / (fmaxtime * fmaxtime);

			//公式に必要な計算を行う
			fv_y = Mathf.Sqrt (2 * fg * fheight);
			
			// These coefficients come from v_y·t − g·t²/2 = fendheight rewritten as g·t² − 2v_y·t
			// + 2·fendheight = 0.
			fa = fg;
			fb = (-2) * fv_y;
			fc = 2 * fendheight;
			
			// The larger root is the descending crossing. For equal heights it is 2v_y/g = 0.6 s,
			// so fv_x = (targetX − startX) / 0.6.
			fendtime = (-fb + Mathf.Sqrt( fb * fb - 4 * fa * fc) )/ (2 * fa);	// 着地時間
			fv_x = -(tempStartPos.x - tempTargetPos.x) / fendtime;	// 投射初速度


			// ジャンプさせる
			ChangeState(MonState.JUMP);
		}

		// ゲーム開始前位置に通常設置する
		public override void SetPosition(int _row, int _col)
		{
			// Puts the unit straight on its slot without a jump; idleOnce is left as Init set it,
			// so it will idle once at its stop.
			pos = GetSetPos(_row, _col);
			
			// トラックに設定する
			row = _row;
			SetTrack(row);
			targetCol = _col;

			trans.localPosition = pos;
			SetSpriteDepth(false, -1);			// 描画優先度設定
			SetTrackScale(pos);
		}


		void SelectAttack()
		{
				// In the tutorial without monster attacks, the target is dropped and the unit
				// keeps breathing. No attack is selected.
				if(GameManager.Instance.tutoMonsterAttack == false)	// チュートリアルの時は、パターンに当った攻撃のみにしたい
				{
						ClearEnemy();
						ChangeState(MonState.BREATH);
						return;
				}
				if(nextAttackComplete == false)
				{
						// Rolls 0..99. When the roll is below the unit's bash rate and no NOSKILL
						// buff is active, it bashes; the tutorial bash flag forces a bash after
						// the roll.
						rand = Random.Range(0, 100);

						// 出現率　0=attack　1=bash　 
						if(rand < DataBase.Instance.monHaveList[monNameStr+"_bash"] && IsBuff(UnitBuffType.NOSKILL) == false)
						{	// バッシュ
								nextAttack = 1;
						}
						else
						{	// 普通の攻撃
								nextAttack = 0;
						}

						nextAttackComplete = true;

						if(GameManager.Instance.tutoMonsterBash)
						{
								nextAttack = 1;
						}

						switch(nextAttack)
						{
						case 0:
								//攻撃範囲に入ればすぐ攻撃
								if(attackPossible)
								{
										ChangeState(MonState.ATTACK);				// 通常攻撃
								}
								else
								{
										ChangeState(MonState.BREATH);
								}
							break;

						case 1:
								// The bash is not played here. Once the ping ends and bashping is
								// false, BREATH in Update starts the attack.
								SetSkillPing(3, MonState.BREATH);	//スキル「バッシュ」
							break;
						}

				}
				else
				{
						// An attack is already chosen, so the unit keeps breathing until BREATH
						// fires it.
						ChangeState(MonState.BREATH);
				}
				// Reached on both branches, so a greeting triggers at most one attack choice.
				helloPlayer = false;
		}

		override protected void CheckAttack()
		{
				// The attack check from the base class always goes through the same selection as
				// BREATH.
				SelectAttack ();
		}
}
