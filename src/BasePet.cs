/*
 * Provides the shared behaviour of a pet unit: stats loaded from the database, a repeating target
 * scan, a cooldown that gates attacks, a state machine that picks directional animation names, and
 * spawn and death effects. Subclasses set type, grade and frame counts in Start, call BaseInit and
 * then ReadTextFile, and override AttackCheck, AnimationLoop, Attack and Skill. Init plays the
 * effect frames, and when they finish EffectLoop calls LastInit, which starts the animation
 * coroutine and a 0.1 second CheckAttackInvoke poll. The poll runs CheckAttack only while the pet
 * is idle and attackPossible is true; CheckAttack clears the flag, and SePettAttackPossibleInit
 * restores it after bulletdelay seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BasePet : MonoBehaviour
{
	int houseNum = 0;
	public GameObject panel;
	public GameObject bullet;
	
	/// <summary>
	/// Init sets state to NONE first, so its later ChangeState(IDLE) call never hits the same-state
	/// early return.
	/// </summary>
	public enum PetState
	{
		IDLE, ATTACKIDLE, USETYPE0, ATTACK, SKILL, NONE
	}
	
	public tk2dSprite thisSprite;
	Transform thisSpriteTrans;
	public MeshRenderer thisRend;
	protected typeElemental elemental;
	
	protected List<GameObject> aiTempList;
	protected float maxAttackCheckX;
	public float attack;
	public string attackType;
	public float usetime;
	public float range;
	public float bulletdelay;
	public float bulletdelaybefore;
	public float attackper;
	public float skillper;
	public float skillper2;

	protected float loopTime = 0.05f;
	protected float initloopTime = 0.05f;
	protected Transform parenttrans;
	protected Transform trans;
	protected GameObject targetObj;
	protected Vector3 target;
	protected float dis;
	protected float height;
	protected float tempDistance;
	protected int targetIndex;
	public int level;
	/// <summary>
	/// Position of the pet's holder in parent space; it is added to trans.localPosition for angle
	/// checks, and subclass range checks use it alone.
	/// </summary>
	protected Vector3 allPosition;
	protected bool isAttackHeight;
	protected int num;
	protected int attacknum;
	protected int idlenum;
	protected int skillnum;
	protected int maxnum;
	protected string stateStr;
	protected float angle;
	public PetState state;
	protected int[] autoRandPos = new int[5];
	protected int rand;
	protected int attackCheckNum;
	protected string type;
	protected string grade;
	protected GameObject effect;
	protected int effectNum;
	/// <summary>
	/// Indexed by attDir 0 to 4, following the angle buckets in ChangeState.
	/// </summary>
	protected Vector3[] attackPosList = new Vector3[5];
	protected int attDir;
	protected GameObject tempObj;
	protected Vector3 attackPos;
	public bool friendly = false;
	protected int bulletNum;
	public bool attackPossible;
    public bool isSkilling;
	protected Vector3 skillTargetPos;
	
	protected PetState nextState = PetState.IDLE;
	PetState beforeState;
	
	[HideInInspector] public bool skillHave;
	[HideInInspector] public bool skillTypeWhole = false;
	[HideInInspector] public bool skillTypeRange = false;
	
	public void BaseInit()
	{
		trans = transform;
		parenttrans = transform.parent;
		panel = GameObject.Find("Panel");
		bullet = Resources.Load("Bullet/lowestBullet") as GameObject;
		isAttackHeight = true;
		friendly = false;
		skillHave = true;
		effect = trans.Find("effect").gameObject;
		thisRend = thisSprite.GetComponent<MeshRenderer>();
		thisSpriteTrans = thisSprite.transform;
		effectNum = 0;
		nextState = PetState.IDLE;
	}
	
	bool noattack = false;
	
	/// <summary>
	/// Passing true blocks attacks, because AttackPossible and SePettAttackPossibleInit both return
	/// early while noattack holds. Passing false grants an attack at once and cancels any pending
	/// cooldown Invoke.
	/// </summary>
	public void NoAttack(bool life)
	{
		noattack = life;
		if (life) {
			attackPossible = false;
		} else {
			attackPossible = true;
			CancelInvoke("AttackPossible");
			callAtkPossible = false;
			SePettAttackPossibleInit();
		}
	}
	
	/// <summary>
	/// Replaces the loaded power with a fixed 3 and leaves the other stats as they are.
	/// </summary>
	public void SetZeroPower()
	{
		attack = 3f;
	}
	
	#region AI적용
	public bool isAI = false;
	/// <summary>
	/// Applies only to non-AI pets and takes just the parent's position, while SetAI also adds the
	/// grandparent's.
	/// </summary>
	public void SetAllPosition()
	{
		if (!isAI) {
			allPosition = parenttrans.localPosition;
		}
	}
	
	/// <summary>
	/// allPosition becomes the sum of the parent and grandparent local positions; an AI pet is also
	/// turned 180 degrees about Y, which mirrors its sprite.
	/// </summary>
	public void SetAI(bool life)
	{
		isAI = life;
		allPosition = transform.parent.localPosition + transform.parent.parent.localPosition;
		if (life) {
			transform.localEulerAngles = Vector3.up * 180f;
		}
	}
	#endregion
	
	#region 하우스/능력치설정
	/// <summary>
	/// House 0 draws at sorting order 316 and any other house at 526; houseNum also selects the
	/// level in ReadTextFile.
	/// </summary>
	public void SetHouseNum(int _num)
	{
		houseNum = _num;
		if (_num == 0) {
			thisSprite.SortingOrder = 316;
		} else {
			thisSprite.SortingOrder = 526;
		}
	}
	#endregion
	
	Vector3 updownpos;
	float updowny;
	#region 공중부양효과
	/// <summary>
	/// Bobs the sprite. Every 0.005 seconds y moves by 0.2 and updowny tracks the total offset; the
	/// step flips sign once the offset passes 10 or drops below 0, so the swing stays at about 0 to
	/// 10 units.
	/// </summary>
	IEnumerator UpDownAnimation()
	{
		float speed = 0.2f;
		while (true) {
			updownpos = thisSpriteTrans.localPosition;
			updownpos.y += speed;
			updowny += speed;
			if (speed > 0 && updowny > 10f) {
				speed *= -1f;
			}
			if (speed < 0 && updowny < 0) {
				speed *= -1f;
			}
			thisSpriteTrans.localPosition = updownpos;
			yield return new WaitForSeconds(0.005f);
		}		
	}
	
	#endregion
	/// <summary>
	/// Reads isAI and houseNum, so both must be set before it runs. The level is 1 during the
	/// tutorial, the AI level for house 0 or 1, or otherwise the saved level of the equipped pet;
	/// an AI pet in any other house keeps its current level. Stats come from the row keyed
	/// type+grade+"_"+level.
	/// </summary>
	protected void ReadTextFile() 
	{
		for (int i=0; i<DataBase.Instance.gameCollect["pet_" + type + grade].materials.Length; i++) {
			DataBase.Instance.gameCollect["pet_" + type + grade].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["pet_" + type + grade];
		attackType = DataBase.Instance.petInfoList[type + grade].attackType;
		if (SaveLoadManager.Instance.GetSaveData("tutorial") == "0") {
			level = 1;
		}
        else if (isAI)
        {
            if (houseNum == 0)
            {
                level = CommonValue.Instance.game_aipet0level;
            }
            else if (houseNum == 1)
            {
                level = CommonValue.Instance.game_aipet1level;
            }
        }
        else
        {
            level = SaveLoadManager.Instance.GetPetLevel(SaveLoadManager.Instance.GetEquipPet(houseNum));
        }
		
		usetime = 10;
		// An elemental string outside these four leaves elemental at its previous value.
		switch (DataBase.Instance.petInfoList[type + grade].elemental) {
		case "fire":
			elemental = typeElemental.FIRE;
			break;
		case "earth":
			elemental = typeElemental.EARTH;
			break;
		case "water":
			elemental = typeElemental.WATER;
			break;
		case "air":
			elemental = typeElemental.AIR;
			break;
		}
		
		attack = DataBase.Instance.petStatList[type + grade + "_" + level].power;
		// Bonuses add up as fractions. For example, power 100 with 0.1 from the guild skill and
		// 0.05 from decorations gives 100 + 100 * 0.15 = 115.
		float percentup = 0f;

		if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("petattackper"))
		{
			percentup += DataBase.Instance.FindGuileSkillValue("petattackper");
		}

		percentup += SaveLoadManager.Instance.GetDecoStat("pet_power");
		attack += attack * percentup;
		bulletdelay = DataBase.Instance.petStatList[type + grade + "_" + level].attackspeed;
		// Kept so that Destroy can restore bulletdelay.
		bulletdelaybefore = bulletdelay;
		range = DataBase.Instance.petStatList[type + grade + "_" + level].range;
		attackper = DataBase.Instance.petStatList[type + grade + "_" + level].attackper;
		skillper = DataBase.Instance.petStatList[type + grade + "_" + level].skillper;
		skillper2 = DataBase.Instance.petStatList[type + grade + "_" + level].skillper2;
	}

	#region 애니메이션 
	/// <summary>
	/// Shows frames dead_0 to dead_4 at 0.1 second steps. After the fifth frame, a dead pet is
	/// deactivated, while a living pet is shown and handed to LastInit.
	/// </summary>
	IEnumerator EffectLoop()
	{
		while (true) {
			yield return new WaitForSeconds(0.1f);
			effect.GetComponent<tk2dSprite>().SetSprite("dead_" + effectNum);
			effectNum++;
			if (effectNum > 4) {
				if (dead) {
					gameObject.SetActive(false);
				} else {
					thisRend.enabled = true;
					effect.SetActive(false);
					LastInit();
					StopCoroutine("EffectLoop");
				}
			}
		}
	}
	
	public virtual IEnumerator AnimationLoop()
	{
		yield return new WaitForSeconds(1f);
	}

	#endregion 

	#region 초기화용 함수 
	bool dead;
	/// <summary>
	/// Cancels every Invoke, including the cooldown and the attack poll, and hides the sprite. With
	/// the effect on, EffectLoop then deactivates the object because dead is true.
	/// </summary>
	public void Destroy(bool playEffect = true)
	{
		dead = true;
		CancelInvoke();
		bulletdelay = bulletdelaybefore;
		thisRend.enabled = false;
		if (playEffect) {
			effectNum = 0;
			effect.SetActive(true);
			effect.GetComponent<tk2dSprite>().SetSprite("dead_" + effectNum);
			StartCoroutine("EffectLoop");
		}
	}
	
	/// <summary>
	/// Setting state to NONE first makes ChangeState(IDLE) run fully, which resets num and the idle
	/// animation. All coroutines stop, and the effect frames play while the sprite is hidden; the
	/// infinity stage also adds the hover.
	/// </summary>
	public void Init()
	{
		dead = false;
		state = PetState.NONE;
		ChangeState(PetState.IDLE);
		callAtkPossible = false;
		CancelInvoke();
		StopAllCoroutines();
		thisRend.enabled = false;
		effect.gameObject.transform.localScale = new Vector2(0.5f, 0.5f);
		effectNum = 0;
		effect.SetActive(true);
		effect.GetComponent<tk2dSprite>().SetSprite("dead_" + effectNum);
		StopCoroutine("AnimationLoop");
		StartCoroutine("EffectLoop");
		if (DataBase.Instance.selectstage == "infinity") {
			StartCoroutine("UpDownAnimation");
		}
	}
	
	/// <summary>
	/// Runs after the spawn effect. Stopping before starting keeps a single AnimationLoop, and the
	/// 0.1 second poll begins after 0.1 seconds.
	/// </summary>
	public void LastInit()
	{
		if (!noattack) {
			SePettAttackPossibleInit();
		}
		StopCoroutine("AnimationLoop");
		StartCoroutine("AnimationLoop");
		InvokeRepeating("CheckAttackInvoke", 0.1f, 0.1f);
	}

	/// <summary>
	/// Stops the repeating poll and any pending cooldown while the object is disabled.
	/// </summary>
	void OnDisable()
	{
		CancelInvoke();
	}
	#endregion 

	#region 펫 쿨타임 셋팅
	/// <summary>
	/// True while an AttackPossible call is pending, which keeps the cooldown from being scheduled
	/// twice.
	/// </summary>
	bool callAtkPossible;

	void AttackPossible()
	{
		if (noattack) {
			return;
		}
		attackPossible = true;
		callAtkPossible = false;
	}

	/// <summary>
	/// Schedules the cooldown only when none is pending and no attack is ready. With bulletdelay
	/// 1.5, the pet can attack again 1.5 seconds later; with zero or less, the attack is granted at
	/// once.
	/// </summary>
	protected void SePettAttackPossibleInit()
	{
		if (noattack) {
			return;
		}
		if (!callAtkPossible && !attackPossible) {
			if (bulletdelay <= 0) {
				AttackPossible();
			} else {
				Invoke("AttackPossible", bulletdelay);
			}
			callAtkPossible = true;
		}
	}
	#endregion
	
	#region 타겟찾기
	/// <summary>
	/// Clears the last target, lets the subclass pick targetObj, and then aims at that target's
	/// position raised by height.
	/// </summary>
	protected void CheckAttack()
	{
		target = Vector3.zero;
		targetObj = null;
		height = 0;
		AttackCheck();
		if (targetObj != null) {
			attackPossible = false;
			if (isAttackHeight) {
				// Height is the target's move-root y plus half its sprite height, both scaled by
				// its x scale. For example, root y 20, sprite height 60 and scale 0.5 give (20 +
				// 30) * 0.5 = 25.
				height = targetObj.GetComponent<BaseUnit>().moveRootTrans.localPosition.y * targetObj.transform.localScale.x + targetObj.GetComponent<BaseUnit>().spriteHeight / 2 * targetObj.transform.localScale.x;
			}
            target = targetObj.transform.localPosition + (Vector3.up * height);
			ChangeState(PetState.ATTACK);
		} else {
			// With no target, a skilling pet keeps its state; any other pet rearms the cooldown
			// and returns to idle.
			if (state != PetState.SKILL) {
				SePettAttackPossibleInit();
				ChangeState(PetState.IDLE);
			}
		}
	}
	
	protected virtual void AttackCheck()
	{
		
	}
	#endregion

	#region 펫상태변경
	/// <summary>
	/// A request for the current state does nothing, which lets a running animation continue.
	/// Otherwise num resets to 0 so the new animation starts at its first frame.
	/// </summary>
	protected virtual void ChangeState(PetState _state)
	{
		beforeState = state;
		
		if (beforeState == _state) {
			return;
		}
		
		num = 0;
		switch (_state) {
		case PetState.IDLE:
			stateStr = "idle";
			maxnum = idlenum;
			break;
		case PetState.ATTACK:
			angle = DataBase.Instance.GetAngle(allPosition + trans.localPosition, target);
			// Angles above 180 are shifted into (-180, 180]. For example, 200 becomes -160, which
			// falls in the att150 bucket.
			if (angle > 180f) {
				angle -= 360f;
			}
			// The buckets are (-15,15] for att90, above 45 for att30, (15,45] for att60, (-45,-15]
			// for att120 and below -45 for att150. An angle of exactly -45 matches none of them,
			// so stateStr, attDir and attackPos keep their earlier values.
			if (angle > -15f && angle <= 15f) {
				stateStr = "att90";
				attDir = 2;
				attackPos = attackPosList[2];
			} else if (angle > 45) {
				stateStr = "att30";
				attDir = 0;
				attackPos = attackPosList[0];
			} else if (angle > 15 && angle <= 45f) {
				stateStr = "att60";
				attDir = 1;
				attackPos = attackPosList[1];
			} else if (angle > -45f && angle <= -15f) {
				stateStr = "att120";
				attDir = 3;
				attackPos = attackPosList[3];
			} else if (angle < -45f) {
				stateStr = "att150";
				attDir = 4;
				attackPos = attackPosList[4];
			}
			maxnum = attacknum;
			break;
		case PetState.SKILL:
			angle = DataBase.Instance.GetAngle(allPosition + trans.localPosition, target);
			if (angle > 180f) {
				angle -= 360f;
			}
			// Uses the same buckets as ATTACK, but leaves attDir as it was.
			if (angle > -15f && angle <= 15f) {
				stateStr = "att90";
				attackPos = attackPosList[2];
			} else if (angle > 45) {
				stateStr = "att30";
				attackPos = attackPosList[0];
			} else if (angle > 15 && angle <= 45f) {
				stateStr = "att60";
				attackPos = attackPosList[1];
			} else if (angle > -45f && angle <= -15f) {
				stateStr = "att120";
				attackPos = attackPosList[3];
			} else if (angle < -45f) {
				stateStr = "att150";
				attackPos = attackPosList[4];
			}
			// Entering the skill state also schedules the attack cooldown.
			SePettAttackPossibleInit();
			maxnum = attacknum;
			break;
		}
		state = _state;
	}
	#endregion

	#region 공통스텟(화살쏘는부분)
	public virtual void Attack()
	{
		
	}
	
	public virtual void Update()
	{
		
	}

	/// <summary>
	/// A player pet polls when monsters or AI soldiers are alive; an AI pet polls when player
	/// soldiers are alive.
	/// </summary>
	void CheckAttackInvoke()
	{
		if (state == PetState.IDLE && attackPossible) {
			if (!isAI && (MonsterManager.Instance.AliveMonsterList.Count > 0 || GameManager.Instance.solidierMng.aialiveSolidierList.Count > 0) || isAI && GameManager.Instance.solidierMng.aliveSolidierList.Count > 0) {
				CheckAttack();
			}
		}
	}

	#endregion

	public virtual void Skill()
	{
		
	}
}
