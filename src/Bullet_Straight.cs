/*
 * Moves a projectile in a straight line along its angle each frame and scales it by its screen
 * height. It layers optional behaviours on top: a delayed start, a fixed travel distance, a
 * backward rebound, stopping on the ground, a boomerang return through a position tween, and
 * chaining hits to nearby targets. Init clears every mode, so the setter methods must be called
 * after it. Update reads the flags each frame, and OnTriggerEnter does the chaining after the base
 * class has handled the hit. Sprite frame loops and the cover overlay run as coroutines that are
 * stopped by name.
 */
using UnityEngine;
using System.Collections;

public class Bullet_Straight : Bullet_Base
{
		/// <summary>
		/// Counts hits for chaining; when it reaches maxCitecount the bullet is destroyed.
		/// </summary>
		private int citecount;
		private int maxCitecount;
		private bool isBoomerang;
		private bool isCite;
		private bool isBig;
		//부메랑시 최대회전거리

		private float boomerangMaxMove;
//부메랑시 움직인 거리

		private float boomerangMove;

		private bool returnBmr;

		/// <summary>
		/// When set, hitting a gate in aibattle or infinity destroys the bullet if that gate is
		/// below its max hp.
		/// </summary>
		private bool gatemeetdestroy;

		private TweenPosition tweenPos;

		private bool angleRotate;
		private bool waitAniStart;
		private int startaniframe;
		private bool waitAniStartMoveCol;

		/// <summary>
		/// moveAmount is a travel limit; tempAmount counts the distance covered toward it, and
		/// amountTime is the delay passed to SetDestroy once the limit is reached.
		/// </summary>
		private float moveAmount;
		private float tempAmount;
		private float amountTime;
		private bool isMoveAmount;
//시트

		private float citeRange;

		/// <summary>
		/// boomerangParent and parentType pick which component gets SetBring when the boomerang
		/// comes back.
		/// </summary>
		private GameObject boomerangParent;
		private string parentType;
		private Vector3 returnPos;
//밑에 돌아다님


		private bool isRemainUnder;
		/// <summary>
		/// Rebound moves the bullet backward until the horizontal distance in reboundVar reaches
		/// reboundMaxVar.
		/// </summary>
		private bool rebound;
		private float reboundVar;
		private float reboundMaxVar;
		private float reboundAngle;
		private int reboundSpeed;

		private bool isAlphaDead;
//에니메이션이 붙어 있음

		private bool aniRotate;

		/// <summary>
		/// Shared scratch vector, reused by Init, Update and SetAngleRotate.
		/// </summary>
		private Vector3 tempPos;
		private float tempf;
		private Vector3 citePos;

		Color color = Color.white;

		/// <summary>
		/// The tween is disabled here so it only runs when a boomerang turns back.
		/// </summary>
		void Start ()
		{
				tweenPos = GetComponent<TweenPosition> ();
				tweenPos.enabled = false;
				BaseInit ();
		}

/// <summary>
/// Resets every mode flag to off, so SetCite, SetBoomerang and the other setters take effect only
/// if called after Init.
/// </summary>
public override		void Init (typeElemental elem, string _attackType, BaseUnit _enemyunit, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum = -1, float _aniLoopTime = 0f, bool _isOnceLoop = false, bool _colUnder = false, bool _colBoom = false)
		{
				base.Init (elem, _attackType, _enemyunit, _StartPos, _TargetPos, _atlas, _spriteName, _aniMaxNum, _aniLoopTime, _isOnceLoop, _colUnder, _colBoom);

				tempf = tempPos.y / 360f * 0.3f;
				tempPos.x = 1f - tempf;
				tempPos.y = 1f - tempf;
				tempPos.z = 1f;
				trans.localScale = tempPos;

				isAlphaDead = false;

				waitAniStart = false;
				waitAniStartMoveCol = false;
				startaniframe = 0;

				aniRotate = false;

				angleRotate = true;

				isMoveAmount = false;
				moveAmount = 0f;
				tempAmount = 0f;

				rebound = false;
				isRemainUnder = false;

				isBoomerang = false;
				isCite = false;
				returnBmr = false;
				gatemeetdestroy = false;

				citecount = 0;
				maxCitecount = 0;
				boomerangMove = 0f;
				isBig = false;

				sprite_sprite.SortingOrder = 1000;

				// angleRotate has just been set to true, so the sprite is always turned to face
				// its firing angle here.
				if (angleRotate) {
						tempPos = Vector3.zero;
						tempPos.z = angle;
						trans.localEulerAngles = tempPos;
				}

				// aniMaxNum defaults to -1, so the frame loop runs only when a frame count is
				// given.
				if (aniMaxNum > 0)
						StartCoroutine ("Animation_SpriteLoop");
		}

		public void StartBulgingAnimation ()
		{
				StartCoroutine ("BulgingAnimation");
		}

		/// <summary>
		/// Movement stays off until Invoke calls StartMove after the given number of seconds.
		/// </summary>
		public void SetWaitStart (float time)
		{
				move = false;
				Invoke ("StartMove", time);

		}

		/// <summary>
		/// Movement resumes only inside Animation_SpriteLoop when the frame counter reaches
		/// aniframe, so the frame loop must be running. If colopen is true, the collider is
		/// switched on at that moment too.
		/// </summary>
		public void SetWaitAniStart (int aniframe, bool colopen)
		{
				move = false;
				waitAniStart = true;
				startaniframe = aniframe;
				waitAniStartMoveCol = colopen;
		}

		public void SetGateMeetDestroy (bool l)
		{
				gatemeetdestroy = l;
		}

		void StartMove ()
		{
				move = true;
		}

		/// <summary>
		/// After the bullet travels amount units, Update stops it and calls SetDestroy with time.
		/// </summary>
		public void SetMoveAmount (float amount, float time)
		{
				isMoveAmount = true;
				moveAmount = amount;
				amountTime = time;
		}

		/// <summary>
		/// Vector3.forward sets x and y to 0, so the sprite grows from nothing by 0.2 per step
		/// until it reaches 1.4. It then shrinks back and stops at exactly 1. Trace: 0, 0.2, …,
		/// 1.4, then 1.2, then 1.
		/// </summary>
		IEnumerator BulgingAnimation ()
		{
//팽창 비율

				float bulSpeed = 0.2f;

				trans_sprite.localScale = Vector3.forward;

				while (true) {
			
						if (GameManager.Instance.GetGameFinish ())
								break;

						Vector3 bulPos = trans_sprite.localScale;

						bulPos.x += bulSpeed;
						bulPos.y += bulSpeed;

						if (bulPos.x >= 1.4f && bulSpeed > 0f) {
								bulPos.x = 1.4f;
								bulPos.y = 1.4f;
								bulSpeed *= -1f;
						}
						if (bulPos.x <= 1f && bulSpeed < 0f) {
								bulPos.x = 1f;
								bulPos.y = 1f;
								trans_sprite.localScale = bulPos;
								break;
						}
				
						trans_sprite.localScale = bulPos;

						yield return new WaitForSeconds (0.01f);
				}
		}

		public void		SetBig ()
		{
				isBig = true;
		}

		/// <summary>
		/// Also sets the base deathless flag. Where the bullet ends is then decided by the chaining
		/// code in OnTriggerEnter.
		/// </summary>
		public void SetCite (int _maxcite, float _range)
		{
				isCite = true;
				citeRange = _range;
				deathless = true;
				maxCitecount = _maxcite;
		}

		/// <summary>
		/// range is the distance flown before the bullet turns back toward _returnPos.
		/// </summary>
		public void SetBoomerang (GameObject _parent, string _parentType, Vector3 _returnPos, float range)
		{
				deathless = true;
				isBoomerang = true;
				boomerangMaxMove = range;
				boomerangParent = _parent;
				returnPos = _returnPos;
				parentType = _parentType;
		}

		public void SetRemainUnder ()
		{
				isRemainUnder = true;
		}

		/// <summary>
		/// Shows frames 0 through aniMaxNum in turn. The sprite named "alpha" is set without a
		/// frame suffix. A once-only loop stops after its last frame; otherwise it wraps back to 0.
		/// </summary>
		IEnumerator Animation_SpriteLoop ()
		{
				while (true) {
			
						if (GameManager.Instance.GetGameFinish ())
								break;
				
						if (spriteName == "alpha")
								sprite_sprite.SetSprite (spriteName);
						else
								sprite_sprite.SetSprite (spriteName + aniNum);
				
						yield return new WaitForSeconds (aniLoopTime);
				
						aniNum++;
						
						if (waitAniStart && aniNum == startaniframe) {
								move = true;
								if (waitAniStartMoveCol)
										thisCollider.enabled = true;
						}
				
						if (aniNum > aniMaxNum) {
								if (aniOnceLoop) {
										StopCoroutine ("Animation_SpriteLoop");
										break;
								} else {
										aniNum = 0;
								}
						}
				}
		}

		//부메랑을 다시 가져옴
		void FinishBoomerang ()
		{
				// Runs as the tween's finish callback. isBoomerang is cleared first because
				// Destroy returns early while it is set. An unknown parentType skips SetBring, but
				// the bullet is still destroyed.
				switch (parentType) {
				case "WaterMiddle0":
						boomerangParent.GetComponent<WaterMiddle0> ().SetBring ();
						break;
				case "GhoulSword":
						boomerangParent.GetComponent<Monster_GhoulSword> ().SetBring ();
						break;
				}
				isBoomerang = false;
				Destroy ();
		}

		/// <summary>
		/// reboundVar grows only by the horizontal part of the motion. At angle 60, cos is 0.5, so
		/// with speed 400 it grows by 200 per second of game time.
		/// </summary>
		public void SetRebound (float _var, int _speed)
		{
				rebound = true;
				reboundVar = 0f;
				reboundMaxVar = _var;
				reboundAngle = 360 - angle;
				reboundSpeed = _speed;
		}

		public void SetAlphaDead ()
		{
				isAlphaDead = true;
		}

		/// <summary>
		/// Update reapplies the firing angle only while angleRotate is true, so turning it off
		/// leaves the rotation at zero.
		/// </summary>
		public void SetAngleRotate (bool _rot)
		{
				angleRotate = _rot;
				tempPos = Vector3.zero;
				trans.localEulerAngles = tempPos;
		}

		public void SetAniRotate (bool _rotani)
		{
				aniRotate = _rotani;
		}

		// Update is called once per frame
		void Update ()
		{
				BaseUpdate ();

				//최대 사거리 체크

				if (movenow > moverange && !isBoomerang) {
						move = false;
						if (isAlphaDead) {
								color = sprite_sprite.color;
								color.a -= Time.deltaTime;
								sprite_sprite.color = color;
								if (color.a <= 0f)
										Destroy ();
						} else {
								Destroy ();
						}						
				}
		
				if (move) {

						if (angleRotate) {
								tempPos = Vector3.zero;
								tempPos.z = angle;
								trans.localEulerAngles = tempPos;
						}
				
						if (aniRotate) {
								tempPos = sprite_sprite.transform.localEulerAngles;
								// Spins the sprite 500 degrees every frame; this step is not
								// scaled by time.
								tempPos.z += 500f;
								sprite_sprite.transform.localEulerAngles = tempPos;
						}
				
						tempPos = trans.localPosition;
						
						if (rebound) {
								// Moves opposite to the firing angle, converting degrees to
								// radians with 3.14 as the value of pi.
								reboundVar += Mathf.Abs (Mathf.Cos (angle / 180f * (3.14f)) * reboundSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale);	
								tempPos.x = -(Mathf.Cos (angle / 180f * (3.14f)) * reboundSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale) + tempPos.x;	
								tempPos.y = -(Mathf.Sin (angle / 180f * (3.14f)) * reboundSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale) + tempPos.y;
								if (reboundMaxVar <= reboundVar)
										rebound = false;
								
						} else {
								tempPos.x = Mathf.Cos (angle / 180f * (3.14f)) * speed * Time.deltaTime * GameManager.Instance.gameTimeScale + tempPos.x;	
								tempPos.y = Mathf.Sin (angle / 180f * (3.14f)) * speed * Time.deltaTime * GameManager.Instance.gameTimeScale + tempPos.y;	
								
								if (isMoveAmount) {
										tempAmount += speed * Time.deltaTime * GameManager.Instance.gameTimeScale;
										if (moveAmount <= tempAmount) {
												move = false;
												SetDestroy (amountTime);
										}
								}
						}
						trans.localPosition = tempPos;
						// movenow also grows during rebound, so the range check counts backward
						// travel as well.
						movenow += speed * Time.deltaTime * GameManager.Instance.gameTimeScale;
				
						// Once the bullet drops below its initial target height, it stops on the
						// ground at depth 0, loses its rotation and opens its collider.
						if (isRemainUnder)
								if (tempPos.y < InitTargetPos.y) {
										tempPos.y = InitTargetPos.y;
										SetDepth (0);
										trans.localEulerAngles = Vector3.zero;
										thisCollider.enabled = true;
										move = false;
								}
			
						if (isBoomerang) {
				
								boomerangMove += speed * Time.deltaTime * GameManager.Instance.gameTimeScale;
				
								// The tween duration is distance divided by speed, so the return
								// keeps the same pace. For example, 600 units at speed 1200 gives
								// 0.5 seconds. The early return skips the scaling step for this
								// frame.
								if (boomerangMove >= boomerangMaxMove) {
										angle = DataBase.Instance.GetAngle (trans.localPosition, returnPos);
										returnBmr = true;
										tempf = Vector3.Distance (tempPos, returnPos);
										tempf = tempf / speed;
										tweenPos.enabled = true;
										tweenPos.ResetToBeginning ();
										tweenPos.from = tempPos;
										tweenPos.to = returnPos;
										tweenPos.duration = tempf;
										tweenPos.PlayForward ();
										tweenPos.eventReceiver = gameObject;
										tweenPos.callWhenFinished = "FinishBoomerang";
										move = false;
										return;
								}
						}
				}
		
				// A big bullet grows its sprite scale by 1 per second of game time, up to 1.
				if (isBig) {
						tempf = trans_sprite.localScale.x;
						tempf += 1f * Time.deltaTime * GameManager.Instance.gameTimeScale;
						if (tempf > 1f)
								tempf = 1f;
						SetScale (tempf);
				} else {
						tempPos = trans.localPosition;
						// The higher the bullet is on screen, the smaller it gets. At y 120, tempf
						// is 0.1 and the scale is 0.9.
						tempf = tempPos.y / 360f * 0.3f;
						tempPos.x = 1f - tempf;
						tempPos.y = 1f - tempf;
						tempPos.z = 1f;
						trans.localScale = tempPos;
				}

		}

		/// <summary>
		/// Does nothing while a boomerang is still out, so only FinishBoomerang can end one.
		/// </summary>
		public override void Destroy ()
		{
				if (isBoomerang)
						return;
				StopCoroutine ("CoverAnimation");
				base.Destroy ();
		}

public override		void OnTriggerEnter (Collider col)
		{
				// Cleared first so colObj holds only what the base sets during this hit.
				colObj = null;

				base.OnTriggerEnter (col);

				if ((DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity") && (gatemeetdestroy && col.CompareTag ("GameGate"))) {
						// The gate index is parsed from the gate's name after its first four
						// characters. AI bullets check the enemy-side gate hp, other bullets check
						// their own side.
						if (isAI && GameManager.Instance.aigatehp_enemy [int.Parse (col.gameObject.name.Substring (4))] < GameManager.Instance.aigateMaxhp [int.Parse (col.gameObject.name.Substring (4))]) {
								Destroy ();
						}
						if (!isAI && GameManager.Instance.aigatehp_me [int.Parse (col.gameObject.name.Substring (4))] < GameManager.Instance.aigateMaxhp [int.Parse (col.gameObject.name.Substring (4))]) {
								Destroy ();
						}
				}

				// Power falls to 30% of beforePower after the first hit and to 15% after the
				// second; later hits keep 15%. For example, 100 becomes 30, then 15.
				if (isCite && isHit) {
						citecount++;
						if (citecount == 1)
								power = beforePower * 0.3f;
						else if (citecount == 2)
								power = beforePower * 0.15f;
						if (citecount >= maxCitecount) {
								isHit = true;
								Destroy ();
						} else {
								// isHit is reset so the next target can be hit. A zero result from
								// the search means nothing was found within citeRange.
								isHit = false;
								if (colObj != null && tempTargetType == "Solidier") {
										citePos = GameManager.Instance.solidierMng.SearchNearSolidierCite (colObj, colObj.transform.localPosition, citeRange);
										if (citePos == Vector3.zero) {
												Destroy ();
										} else {
												speed = 1200f;
												// The search result's z is folded into y before
												// aiming. The bullet then speeds up to 1200 and
												// reopens its collider toward the new target.
												citePos.y += citePos.z;
												citePos.z = 0f;
												angle = DataBase.Instance.GetAngle (trans.localPosition, citePos);
												OpenThisCol ();
										}
								} else if (colObj != null && tempTargetType == "Monster") {
										// For monster targets, stage, daily and infinity search
										// monsters, aibattle searches AI soldiers, and any other
										// stage type leaves the bullet as it is.
										if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity") {
												citePos = MonsterManager.Instance.SearchNearMonsterCite (colObj, colObj.transform.localPosition, citeRange);
												if (citePos == Vector3.zero) {
														Destroy ();
												} else {
														speed = 1200f;
														citePos.y += citePos.z;
														citePos.z = 0f;
														angle = DataBase.Instance.GetAngle (trans.localPosition, citePos);
														OpenThisCol ();
												}
										} else if (DataBase.Instance.selectstage == "aibattle") {
												citePos = GameManager.Instance.solidierMng.SearchNearAISolidier (colObj.transform.localPosition, citeRange);
												if (citePos == Vector3.zero) {
														Destroy ();
												} else {
														speed = 1200f;
														citePos.y += citePos.z;
														citePos.z = 0f;
														angle = DataBase.Instance.GetAngle (trans.localPosition, citePos);
														OpenThisCol ();
												}

										}
								} else {
										Destroy ();
								}
						}
				}		
		}

		void OpenThisCol ()
		{
				thisCollider.enabled = true;
		}

public override		void Start_Under ()
		{
				StopCoroutine ("CoverAnimation");
				base.Start_Under ();
		}

override		protected void Start_Boom ()
		{
				// The under sprite is hidden unless the under effect is playing or queued to
				// follow.
				if (!playUnder && !colNextUnder) {
						sprite_under.gameObject.SetActive (false);
				}
				StopCoroutine ("CoverAnimation");
				base.Start_Boom ();
		}

		int coverNum;
		int coverMaxNum;
		string coverName;

		float coverTime;

		/// <summary>
		/// The overlay uses sorting order 1001, which draws above the bullet's own 1000.
		/// </summary>
		public void SetCover (tk2dSpriteCollectionData atlas, Vector3 pos, string spriteName, int maxNum, float _coverTime)
		{
				coverNum = 0;
				coverMaxNum = maxNum;
				coverName = spriteName;
				coverTime = _coverTime;
				sprite_under.transform.localPosition = pos;
				sprite_under.gameObject.SetActive (true);
				sprite_under.SetSprite (atlas, coverName + coverNum);
				sprite_under.SortingOrder = 1001;
				StartCoroutine ("CoverAnimation");
		}

		/// <summary>
		/// Cycles frames 1 through coverMaxNum and then 0 again. It runs until the game finishes or
		/// Destroy, Start_Under or Start_Boom stops it.
		/// </summary>
		IEnumerator CoverAnimation ()
		{
				while (true) {
			
						if (GameManager.Instance.GetGameFinish ())
								break;
				
						coverNum++;
				
						if (coverNum > coverMaxNum)
								coverNum = 0;
				
						sprite_under.SetSprite (coverName + coverNum);
				
						yield return new WaitForSeconds (coverTime);
				}
		}
}
