/*
 * Flies a projectile in a straight line along its angle and can steer it toward a target unit each
 * frame. Optional behaviours sit on top: piercing, bouncing to new targets, returning as a
 * boomerang, recoiling, stopping after a set distance, staying on the ground, growing, and a
 * looping cover sprite. Init switches the option flags off, so the Set methods must be called
 * after Init to take effect. Update moves the bullet and decides when it ends, and OnTriggerEnter
 * counts hits for piercing and bouncing and picks new targets. Destroy does nothing while the
 * boomerang flag is set, so FinishBoomerang is what ends a boomerang.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldBattle_Bullet_Straight : WorldBattle_Bullet_Base
{
	/// <summary>
	/// Pierce counter: the number of hits taken so far, checked against maxPasscount, the limit
	/// that SetPass gives.
	/// </summary>
	int		passcount = 0;
	int		maxPasscount = 0;

	/// <summary>
	/// Bounce counter, checked against maxCitecount in OnTriggerEnter; its value also picks the
	/// power cut after the first and second bounce.
	/// </summary>
	int		citecount = 0;
	int		maxCitecount = 0;

	bool	isPass = false;				//관통하는가
	bool	isBoomerang = false;		//돌아오는가.
	bool	isCite = false;				//인용하는가.
	bool	isBig = false;				//점점 커진다.

	/// <summary>
	/// The outward distance limit from SetBoomerang and the distance covered so far, both measured
	/// in speed times seconds.
	/// </summary>
	float	boomerangMaxMove = 0.0f;
	float	boomerangMove = 0.0f;

	/// <summary>
	/// Last frame index for Animation_ContinueLoop; zero means a piercing bullet is destroyed at
	/// once when it reaches its limit.
	/// </summary>
	int		continueAniMaxNum = 0;		//끝난 후 애니메이션

	TweenPosition			tweenPos = null;

	bool	angleRotate = true;			//나아가는 방향에 따라 회전

	/// <summary>
	/// SetMoveAmount option: tempAmount adds up the distance travelled, and once it reaches
	/// moveAmount the bullet stops and SetDestroy is called with amountTime.
	/// </summary>
	float	moveAmount = 0.0f;
	float	tempAmount = 0.0f;
	float	amountTime = 0.0f;
	bool	isMoveAmount = false;

	float	citeRange = 0.0f;

	GameObject		boomerangParent = null;
	string			parentType = string.Empty;

	Vector3			returnPos = Vector3.zero;

	bool	isRemainUnder = false;

	/// <summary>
	/// Recoil option: the bullet moves backwards along angle at reboundSpeed until reboundVar, the
	/// horizontal distance covered, reaches reboundMaxVar.
	/// </summary>
	bool	rebound = false;
	float	reboundVar = 0.0f;			//이동 거리
	float	reboundMaxVar = 0.0f;
	float	reboundAngle = 0.0f;
	int		reboundSpeed = 0;

	bool	aniRotate = false;			//스프라이트만 회전하는 옵션

	Vector3	tempPos = Vector3.zero;

	float	tempf = 0.0f;

	/// <summary>
	/// The aim point of the next bounce target, together with the unit transform or building key
	/// that was found for it.
	/// </summary>
	Vector3			citePos = Vector3.zero;
	Transform		searchCiteTrans = null;
	string			searchCiteBuild = string.Empty;

	void Start()
	{
		// The tween stays off until a boomerang turns around in Update.
		tweenPos = GetComponent<TweenPosition>();
		tweenPos.enabled = false;

		BaseInit();
	}

	public override void Init(typeElemental elem, string _attacktype, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum, float _aniLoopTime, bool _isOnceLoop = false, bool _colUnder = false, bool _colBoom = false)
	{
		base.Init(elem, _attacktype, _StartPos, _TargetPos, _atlas, _spriteName, _aniMaxNum, _aniLoopTime, _isOnceLoop, _colUnder, _colBoom);

		aniRotate = false;

		angleRotate = true;
		isMoveAmount = false;
		moveAmount = 0.0f;
		tempAmount = 0.0f;

		rebound = false;

		isRemainUnder = false;

		isPass = false;

		isBoomerang = false;

		isCite = false;
		citecount = 0;
		maxCitecount = 0;

		boomerangMove = 0.0f;

		passcount = 0;
		maxPasscount = 0;

		isBig = false;

		// Order 3000 puts the bullet sprite just below the cover sprite, which SetCover draws at
		// 3001.
		sprite_sprite.SortingOrder = 3000;

		continueAniMaxNum = 0;

		//각도.
		if (angleRotate == true)
		{
			tempPos = Vector3.zero;
			tempPos.z = angle;
			trans.localEulerAngles = tempPos;
		}

		// No frame loop runs when aniMaxNum is zero.
		if (aniMaxNum > 0)
		{
			StartCoroutine("Animation_SpriteLoop");
		}
	}

	public void	StartBulgingAnimation()		//부풀었다가 사라지게 하는 연출.
	{
		StartCoroutine("BulgingAnimation");
	}

	/// <summary>
	/// Holds the bullet still and lets it move again after time seconds through StartMove; Update
	/// skips its movement block while move is false.
	/// </summary>
	public void	SetWaitStart(int time)
	{
		move = false;

		Invoke("StartMove", (float) time);
	}

	void StartMove()
	{
		move = true;
	}

	public void SetMoveAmount(float amount, float time)
	{
		isMoveAmount = true;
		moveAmount = amount;
		amountTime = time;
	}

	/// <summary>
	/// Scale starts at (0,0,1) and grows by 0.2 on x and y every 0.01 seconds up to 1.4. It then
	/// shrinks by 0.2 per step and ends at 1.0: 0, 0.2 … 1.4, 1.2, 1.0.
	/// </summary>
	IEnumerator BulgingAnimation()
	{
		float	bulSpeed = 0.2f;

		trans_sprite.localScale = Vector3.forward;		//0이하면 제대로 안나옴.

		while (true)
		{
			Vector3	bulPos = trans_sprite.localScale;

			bulPos.x += bulSpeed;
			bulPos.y += bulSpeed;

			if (bulPos.x >= 1.4f && bulSpeed > 0)	//커지는 상황에서.
			{
				bulPos.x = 1.4f;
				bulPos.y = 1.4f;
				bulSpeed *= -1;
			}

			if (bulPos.x <= 1.0f && bulSpeed < 0)	//작아지는 상황에서 원래크기때 빠져나옴.
			{
				bulPos.x = 1.0f;
				bulPos.y = 1.0f;
				trans_sprite.localScale = bulPos;
				break;
			}

			trans_sprite.localScale = bulPos;

			yield return new WaitForSeconds(0.01f);
		}
	}

	public void SetBig()		//점점 커지는 옵션.
	{
		isBig = true;
	}

	/// <summary>
	/// Turns on bouncing to a new target within _range after each hit, up to _maxcite hits in all.
	/// </summary>
	public void SetCite(int _maxcite, float _range)		//인용하는 거리.
	{
		isCite = true;
		citeRange = _range;
		deathless = true;
		maxCitecount = _maxcite;
	}

	/// <summary>
	/// _parentType picks which component on _parent FinishBoomerang calls. range is the outward
	/// distance before the bullet turns back toward _returnPos.
	/// </summary>
	public void SetBoomerang(GameObject _parent, string _parentType, Vector3 _returnPos, float range)
	{
		deathless = true;
		isBoomerang = true;
		boomerangMaxMove = range;
		boomerangParent = _parent;
		returnPos = _returnPos;
		parentType = _parentType;
	}

	public void SetRemainUnder()		//날라가다가 바닥에 남는 옵션.
	{
		isRemainUnder = true;
	}

	/// <summary>
	/// With _maxpass 3, the bullet passes through two targets and ends on the third hit.
	/// </summary>
	public void SetPass(int _maxpass)
	{
		isPass = true;
		deathless = true;
		maxPasscount = _maxpass;
	}

	/// <summary>
	/// Shows frames spriteName0 through spriteName plus aniMaxNum, which is aniMaxNum+1 frames; the
	/// sprite named alpha gets no number. With a once loop, the last frame stays shown after the
	/// coroutine ends; otherwise the loop wraps to frame 0.
	/// </summary>
	IEnumerator Animation_SpriteLoop()
	{
		while (true)
		{
            if (spriteName == "alpha")
            {
                sprite_sprite.SetSprite(spriteName);
            }
            else
            {
                sprite_sprite.SetSprite(spriteName + aniNum);
            }
			
			yield return new WaitForSeconds(aniLoopTime);

			aniNum++;

			if (aniNum > aniMaxNum)
			{
				if (aniOnceLoop == true)
				{
					StopCoroutine("Animation_SpriteLoop");

					break;
				}
				else
				{
					aniNum = 0;
				}
			}
		}
	}

	public void SetContinueAnimation(int _connum)	//끝난 후 연속 출력.
	{
		continueAniMaxNum = _connum;
	}

	/// <summary>
	/// Continues from the current aniNum, not from zero, up to continueAniMaxNum, and then destroys
	/// the bullet.
	/// </summary>
	IEnumerator Animation_ContinueLoop()
	{
		while (true)
		{
			sprite_sprite.SetSprite(spriteName + aniNum);
			
			yield return new WaitForSeconds(aniLoopTime);

			aniNum++;

			if (aniNum > continueAniMaxNum)
			{
				StopCoroutine("Animation_ContinueLoop");

				Destroy();

				break;
			}
		}
	}

	/// <summary>
	/// Tween callback at the end of the return flight: for the two listed parentType values it
	/// calls SetBring on the matching component, and other values skip the call. isBoomerang must
	/// be cleared before Destroy, because Destroy returns early while it is set.
	/// </summary>
	void FinishBoomerang()
	{
		switch (parentType)
		{
		case "WaterMiddle0" :
			boomerangParent.GetComponent<WaterMiddle0>().SetBring();
			break;

		case "GhoulSword" :
			boomerangParent.GetComponent<Monster_GhoulSword>().SetBring();
			break;
		}
		
		isBoomerang = false;

		Destroy();
	}

	/// <summary>
	/// _var limits the horizontal distance of the recoil, measured as the x part of each step;
	/// _speed replaces speed for the backward motion.
	/// </summary>
	public void SetRebound(float _var, int _speed)
	{
		rebound = true;
		reboundVar = 0.0f;
		reboundMaxVar = _var;
		reboundAngle = 360.0f - angle;
		reboundSpeed = _speed;
	}

	public void SetAngleRotate(bool _rot)
	{
		angleRotate = _rot;
	}

	public void SetAniRotate(bool _rotani)
	{
		aniRotate = _rotani;
	}

	void Update()
	{
		BaseUpdate();

		// A homing unit bullet ends when its target dies or when the target's side no longer fits
		// targetType, for example an EnemyBody bullet aimed at a unit now marked our.
		if (enemyType == "unit" && enemyUnitScript)
		{
			if (enemyUnitScript.GetDead() == true || ((targetType == "EnemyBody" && enemyUnitScript.enemyType == "our") || (targetType == "SolidierBody" && enemyUnitScript.enemyType == "enemy")))
			{
				move = false;
				enemyUnit = null;
				enemyUnitTrans = null;
				enemyUnitScript = null;

				Destroy();
				return;
			}
		}

		// movenow grows by speed times the frame time on every moving frame, recoil frames
		// included, so moverange caps the total path.
		if (movenow > moverange)
		{
			move = false;
			Destroy();
		}

		if (move == true)
		{
			// Homing re-aims at the target raised by enemyUnitHeight on every frame. A bouncing
			// bullet keeps the angle it was given when it retargeted.
			if (isCite == false && enemyUnit)		//인용중이 아닐 때.
			{
				angle = DataBase.Instance.GetAngle(trans.localPosition, enemyUnitTrans.localPosition + (Vector3.up * enemyUnitHeight));
			}

			//각도.
			if (angleRotate == true)
			{
				tempPos = Vector3.zero;
				tempPos.z = angle;
				trans.localEulerAngles = tempPos;
			}

			// Adds 500 degrees each frame on top of the current rotation, so the bullet spins as
			// it flies.
			if (aniRotate == true)
			{
				tempPos = trans.localEulerAngles;
				tempPos.z += 500.0f;
				trans.localEulerAngles = tempPos;
			}

			tempPos = trans.localPosition;

			if (rebound == true)	//반동, 악마의키스.
			{
				// Degrees become radians with 3.14 in place of pi. At angle 0, reboundSpeed 200
				// and a 0.1 second frame, the bullet moves 20 units back along x and reboundVar
				// grows by 20.
				reboundVar += Mathf.Abs(Mathf.Cos(angle / 180.0f * 3.14f) * reboundSpeed * Time.deltaTime);

				tempPos.x = (-Mathf.Cos(angle / 180.0f * 3.14f) * reboundSpeed * Time.deltaTime) + tempPos.x;
				tempPos.y = (-Mathf.Sin(angle / 180.0f * 3.14f) * reboundSpeed * Time.deltaTime) + tempPos.y;

				if (reboundMaxVar <= reboundVar)
				{
					rebound = false;
				}
			}
			else
			{
				// Forward step along angle: at angle 90, speed 300 and a 0.1 second frame, x
				// barely changes and y grows by about 30.
				tempPos.x = (Mathf.Cos(angle / 180.0f * 3.14f) * speed * Time.deltaTime) + tempPos.x;
				tempPos.y = (Mathf.Sin(angle / 180.0f * 3.14f) * speed * Time.deltaTime) + tempPos.y;

				if (isMoveAmount == true)
				{
					tempAmount += speed * Time.deltaTime;

					if (moveAmount <= tempAmount)
					{
						move = false;
						SetDestroy(amountTime);
					}
				}
			}

			trans.localPosition = tempPos;

			movenow += speed * Time.deltaTime;

			// Once the bullet falls below the original target height, it stops, moves to depth 0,
			// drops its rotation and turns its collider on.
			if (isRemainUnder == true && tempPos.y < InitTargetPos.y)
			{
				tempPos.y = InitTargetPos.y;
				SetDepth(0);
				trans.localEulerAngles = Vector3.zero;
				thisCollider.enabled = true;
				move = false;		//이동을 멈춤.
			}

			if (isBoomerang == true)
			{
				boomerangMove += speed * Time.deltaTime;

				// At the turning point, the tween duration is distance divided by speed, so the
				// return keeps the outward speed: 600 units back at speed 300 takes 2 seconds. The
				// return statement also skips the growth step for this frame.
				if (boomerangMove >= boomerangMaxMove)
				{
					angle = DataBase.Instance.GetAngle(trans.localPosition, returnPos);

					tempf = Vector3.Distance(tempPos, returnPos);
					tempf = tempf / speed;

					tweenPos.enabled = true;
					tweenPos.ResetToBeginning();
					tweenPos.from = tempPos;
					tweenPos.to = returnPos;
					tweenPos.duration = tempf;
					tweenPos.PlayForward();

					tweenPos.eventReceiver = gameObject;
					tweenPos.callWhenFinished = "FinishBoomerang";

					move = false;
					return;
				}
			}
		}

		// Growth runs whether or not the bullet moves: scale rises by 1 per second and stops at 1,
		// so growing from 0.4 takes 0.6 seconds.
		if (isBig == true)
		{
			tempf = trans_sprite.localScale.x;

			tempf += 1.0f * Time.deltaTime;

			if (tempf > 1.0f)
			{
				tempf = 1.0f;
			}

			SetScale(tempf);
		}
	}

	/// <summary>
	/// Does nothing while a boomerang is out; otherwise it stops the cover loop before the base
	/// cleanup.
	/// </summary>
	public override void Destroy()
	{
		if (isBoomerang == true)
		{
			return;
		}

		StopCoroutine("CoverAnimation");

		base.Destroy();
	}

	public override void OnTriggerEnter(Collider col)
	{
		// Cleared first, so a non-null colObj after the base call means the base set it during
		// this collision.
		colObj = null;

		base.OnTriggerEnter(col);

		if (isPass == true && isHit == true)		//관통
		{
			passcount++;

			if (passcount >= maxPasscount)
			{
				isHit = true;

				if (continueAniMaxNum == 0)
				{
					Destroy();
				}
				else
				{
					StartCoroutine("Animation_ContinueLoop");
				}
			}

			// Below the limit, let the next target be hit too; at the limit the hit flag stays set
			// so Destroy or the follow-up animation runs once.
			if (passcount < maxPasscount)
			{
				isHit = false;
			}
		}

		if (isCite == true && isHit == true)		//인용
		{
			citecount++;

			// Power falls relative to the pre-bounce value: 30% after the first hit and 15% after
			// the second, and later hits keep the 15%. For example, beforePower 100 gives 30 and
			// then 15.
			if (citecount == 1)
			{
				power = beforePower * 0.3f;
			}
			else if (citecount == 2)
			{
				power = beforePower * 0.15f;
			}

			// With maxCitecount 3, the bullet bounces after the first and second hits and is
			// destroyed on the third.
			if (citecount >= maxCitecount)
			{
				isHit = true;
				Destroy();
			}
			else
			{
				isHit = false;	//다시 충돌 가능하게.

				// After hitting a soldier, the next target is searched among soldiers within
				// citeRange, leaving out the unit just hit; if none is found, the bullet ends.
				if (colObj != null && tempTargetType == "world_solidier_body")
				{
					searchCiteTrans = menuMng.npcMng.SearchRangeInSolidier(trans.localPosition, citeRange, 0.0f, ((enemyUnit != null)?enemyUnit:null));

					if (searchCiteTrans == null)
					{
						Destroy();
					}
					else
					{
						// Retargeting registers the shooter again, points the bullet at the middle
						// of the new unit (half its sprite height up) at speed 1200, and turns the
						// collider back on.
						SetShooter(myType, myBuildScript, myUnitScript);

						SetEnemy("unit", null, searchCiteTrans.gameObject);

						speed = 1200;
						citePos = searchCiteTrans.localPosition;
						citePos.y += (searchCiteTrans.GetComponent<WorldBattle_Character>().spriteheight / 2);
						citePos.z = 0.0f;
						angle = DataBase.Instance.GetAngle(trans.localPosition, citePos);

						OpenThisCol();
					}
				}
				else
				{
					// After hitting an enemy body or a building, nearby AI soldiers are searched
					// first. Failing that, a building within citeRange is chosen, leaving out the
					// current one by its name_index key; an empty key means none was found.
					if (colObj != null && (tempTargetType == "world_enemy_body" || tempTargetType == "world_building"))
					{
						searchCiteTrans = menuMng.npcMng.SearchAISolidier(trans.localPosition, citeRange, ((enemyUnit != null)?enemyUnit:null));

						if (searchCiteTrans == null)
						{
							searchCiteBuild = menuMng.buildMng.SearchBuildingNear(trans.localPosition, citeRange, ((enemyBuild != null)?enemyBuild.GetComponent<WorldBattle_Building>().GetBuildName() + "_" + enemyBuild.GetComponent<WorldBattle_Building>().GetIndex():string.Empty));
							
							if (searchCiteBuild == string.Empty)
							{
								Destroy();
							}
							else
							{
								SetShooter(myType, myBuildScript, myUnitScript);

								SetEnemy("building", (menuMng.buildMng.realBuildingList[searchCiteBuild]).gameObject, null);

								speed = 1200;
								citePos = menuMng.buildMng.realBuildingList[searchCiteBuild].GetWorldCenterPos();
								citePos.z = 0.0f;
								angle = DataBase.Instance.GetAngle(trans.localPosition, citePos);

								OpenThisCol();
							}
						}
						else
						{
							SetShooter(myType, myBuildScript, myUnitScript);

							SetEnemy("unit", null, searchCiteTrans.gameObject);

							speed = 1200;
							citePos = searchCiteTrans.localPosition;
							citePos.y += (searchCiteTrans.GetComponent<WorldBattle_Character>().spriteheight / 2);
							citePos.z = 0.0f;
							angle = DataBase.Instance.GetAngle(trans.localPosition, citePos);

							OpenThisCol();
						}
					}
					else
					{
						// Any other target type ends the bounce chain.
						Destroy();
					}
				}
			}
		}
	}

	void OpenThisCol()
	{
		thisCollider.enabled = true;
	}

	public override void Start_Under()
	{
		StopCoroutine("CoverAnimation");
		
		base.Start_Under();
	}

	public override void Start_Boom()
	{
		// The under sprite is hidden unless an under effect is playing or is set to follow.
		if (playUnder == false && colNextUnder == false)
		{
			sprite_under.gameObject.SetActive(false);
		}

		StopCoroutine("CoverAnimation");

		base.Start_Boom();
	}

	/// <summary>
	/// Cover overlay state: frames 0 to coverMaxNum of coverName on sprite_under, advanced every
	/// coverTime seconds.
	/// </summary>
	int		coverNum = 0;
	int		coverMaxNum = 0;
	string	coverName = string.Empty;
	float	coverTime = 0.0f;

	/// <summary>
	/// Draws the cover on sprite_under at order 3001, above the bullet sprite's 3000, and starts
	/// looping it; Destroy, Start_Under and Start_Boom stop the loop.
	/// </summary>
	public void SetCover(tk2dSpriteCollectionData atlas, Vector3 pos, string spriteName, int maxNum, float _coverTime)
	{
		coverNum = 0;

		coverMaxNum = maxNum;
		coverName = spriteName;
		coverTime = _coverTime;

		sprite_under.transform.localPosition = pos;
		sprite_under.gameObject.SetActive(true);
		sprite_under.SetSprite(atlas, coverName + coverNum);
		sprite_under.SortingOrder = 3001;

		StartCoroutine("CoverAnimation");
	}

	/// <summary>
	/// SetCover already shows frame 0, so the loop starts at frame 1 and wraps back to 0 after
	/// coverMaxNum.
	/// </summary>
	IEnumerator CoverAnimation()
	{
		while (true)
		{
			coverNum++;

			if (coverNum > coverMaxNum)
			{
				coverNum = 0;
			}

			sprite_under.SetSprite(coverName + coverNum);

			yield return new WaitForSeconds(coverTime);
		}
	}
}
