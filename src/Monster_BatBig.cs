/*
 * A flying monster that carries a pocket sprite and drops it instead of dying. When a hit brings
 * hp to zero, Hit switches to HIDE and grants a large speed buff. At HIDE frame 10 the animation
 * loop sets pocketDrop, and Update slides the pocket down to -113, spawns a "boom" bullet and sets
 * drop. The loop then counts pocket ticks, shows the shared seller object on the second and hides
 * the pocket and switches to RUN on the fourth, after which Update flies the bat left.
 */
using System.Collections;
using UnityEngine;

public class Monster_BatBig : BaseMonster
{
	private tk2dSprite sp_pocket;

	private Transform pocketTrans;

	private Vector3 pocketStartPos;

	private bool idleOnce;

	private float hitMove;

	private int targetCol;

	private bool drop;

	private bool pocketDrop;

	private int pocketAniNum;

	private Bullet_Bomb bulletBomb;

	private bool addbuff;

	/// <summary>
	/// Runs once per pooled object. It caches the sprites and the pocket's start position, which
	/// Init restores on each reuse, and leaves the object inactive.
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();
		callCheckEnemy = false;
		airType = "air";
		tribeType = UnitTribe.OTHER;
		attackLength = "none";
		monNameStr = "batbig";
		knockNextState = MonState.WALK;
		attackCheckFrame = 5;
		walknum = 14;
		attacknum = 13;
		idlenum = 13;
		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		sp_pocket = moveRoot.transform.Find("sprite_pocket").GetComponent<tk2dSprite>();
		pocketTrans = sp_pocket.transform;
		pocketStartPos = pocketTrans.localPosition;
		width = 158;
		height = 132;
		base.gameObject.SetActive(value: false);
	}

	public override void Init()
	{
		base.Init();
		isHitDead = false;
		idleOnce = false;
		drop = false;
		pocketDrop = false;
		egnore_statebad = true;
		initloopTime = 0.05f;
		initSkillHit = true;
		thisSprite.gameObject.SetActive(value: true);
		thisSprite.color = Color.white;
		sp_pocket.gameObject.SetActive(value: true);
		sp_pocket.color = Color.white;
		pocketTrans.localPosition = pocketStartPos;
		sp_pocket.GetComponent<MeshRenderer>().enabled = true;
	}

	/// <summary>
	/// Advances one frame every fixed 0.05 s. The pocket image follows the body's state and frame
	/// until drop is set; after that the loop stops updating the image and runs the seller and hide
	/// sequence instead.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.05f);
			num++;
			if (state == MonState.HIDE && num == 10)
			{
				pocketDrop = true;
			}
			if (num > maxnum)
			{
				num = 0;
				ChangeState(nextState);
			}
			if (sp_pocket.gameObject.activeSelf)
			{
				if (drop)
				{
					// pocketAniNum is reset to 0 when the pocket lands, so the seller appears on
					// the second tick after landing and the pocket is hidden on the fourth. Once
					// the pocket is hidden this branch no longer runs, so RUN is requested only
					// once.
					pocketAniNum++;
					if (pocketAniNum >= 4)
					{
						PocketDestroy();
						ChangeState(MonState.RUN);
					}
					else if (pocketAniNum == 2)
					{
						MonsterManager.Instance.sellerObj.SetActive(value: true);
						MonsterManager.Instance.sellerObj.transform.position = trans.position;
						MonsterManager.Instance.sellerObj.GetComponent<tk2dSprite>().SortingOrder = thisSprite.SortingOrder;
						MonsterManager.Instance.sellerObj.GetComponent<Seller>().PlaySeller();
					}
				}
				else
				{
					sp_pocket.SetSprite("pocket_" + stateStr + "_" + num);
				}
			}
			thisSprite.SetSprite(stateStr + "_" + num);
		}
	}

	public override bool ChangeKnockBack()
	{
		return false;
	}

	public override bool ChangeWake()
	{
		return false;
	}

	public override bool ChangeAirborne()
	{
		return false;
	}

	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		stateStr = "drop";
		maxnum = idlenum;
		nextState = MonState.WALK;
		return true;
	}

	public override bool ChangeIdle1()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.IDLE1;
		return true;
	}

	public override bool ChangeWalk()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WALK;
		return true;
	}

	public override bool ChangeRun()
	{
		ChangeStateInit();
		stateStr = "flying";
		maxnum = walknum;
		nextState = MonState.RUN;
		return true;
	}

	/// <summary>
	/// HIDE plays the drop animation and sets the game's gold-cart flag. After its last frame the
	/// loop moves to IDLE1, which plays the walk animation, but Update does not move the bat in
	/// that state.
	/// </summary>
	public override bool ChangeHide()
	{
		ChangeStateInit();
		stateStr = "drop";
		maxnum = attacknum;
		loopTime = 0.03f;
		nextState = MonState.IDLE1;
		GameManager.Instance.isGoldCart = true;
		return true;
	}

	public override bool ChangeDead()
	{
		ChangeStateInit();
		base.ChangeDead();
		thisSprite.gameObject.SetActive(value: false);
		sp_pocket.gameObject.SetActive(value: false);
		return true;
	}

	private void PocketDestroy()
	{
		sp_pocket.gameObject.SetActive(value: false);
	}

	private void Update()
	{
		BaseUpdate();
		// Moves the pocket down at 100 units per second, scaled by gameTimeScale. The explosion is
		// spawned only if the bullet pool returns a slot, but the renderer is hidden and drop is
		// set either way.
		if (pocketDrop)
		{
			pos = pocketTrans.localPosition;
			pos.y -= Time.deltaTime * 100f * GameManager.Instance.gameTimeScale;
			pocketTrans.localPosition = pos;
			if (pos.y <= -113f)
			{
				pocketAniNum = 0;
				bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
				if (bulletNum != -1)
				{
					bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
					bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "dead_", 4, 0.1f, true, false, false);
					bulletBomb.SetSpritePos(Vector3.up * 40f);
					bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, 0f, "", 0f, 0f);
					bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
					bulletBomb.SetEgnoreGate();
				}
				sp_pocket.GetComponent<MeshRenderer>().enabled = false;
				drop = true;
				pocketDrop = false;
			}
		}
		switch (state)
		{
		case MonState.BREATH:
			if (attackPossible)
			{
				ChangeState(MonState.ATTACK);
			}
			break;
		case MonState.RUN:
		case MonState.WALK:
			pos = trans.localPosition;
			pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
			trans.localPosition = pos;
			break;
		}
	}

	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		// Hits are ignored during HIDE, so the pocket drop is not interrupted.
		if (state == MonState.HIDE)
		{
			return;
		}
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
		// When hp reaches zero before the pocket has dropped, the bat switches to HIDE and gains
		// MOVESPEED_AB 800 with time -1. The DEAD check skips this step if base.Hit already moved
		// the bat to DEAD.
		if (!drop && hp <= 0f && state != MonState.HIDE && state != MonState.DEAD)
		{
			ChangeState(MonState.HIDE);
			addbuff = true;
			AddBuff(UnitBuffType.MOVESPEED_AB, 800f, -1f);
		}
	}

	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		row = _row;
		track = -1;
		// Rows map to tracks in groups of three, with rows 0–2 giving track 0 and rows 9–11 giving
		// track 3. A row of 12 or more leaves targetTrack unchanged.
		if (_row < 3)
		{
			targetTrack = 0;
		}
		else if (_row < 6)
		{
			targetTrack = 1;
		}
		else if (_row < 9)
		{
			targetTrack = 2;
		}
		else if (_row < 12)
		{
			targetTrack = 3;
		}
		targetCol = _col;
		if (targetTrack == 0)
		{
			moveRootTrans.localPosition = new Vector3(0f, 0f, 0f);
			shadowSprite.scale = shadowBefore;
		}
		else
		{
			// On any track other than 0, the sprite root is raised 241 units and the shadow is
			// scaled by 241 / 100 * 0.4 + 0.6 = 1.564.
			moveRootTrans.localPosition = new Vector3(0f, 241f, 0f);
			float num = Mathf.Abs(moveRootTrans.localPosition.y) / 100f * 0.4f + 0.6f;
			shadowSprite.scale = shadowBefore * num;
		}
		trans.localPosition = pos;
		SetTrackScale(pos);
		SetSpriteDepth();
		sp_pocket.SortingOrder = thisSprite.SortingOrder;
	}
}
