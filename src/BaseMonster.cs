/*
 * Sets up and runs a monster unit. OnceInit gives each instance a random depth offset shared by
 * its sprite, collider and effects. Init loads stats from the database tables (scaled by the
 * infinity stage), starts the animation and targeting coroutines, and arms an optional infinity
 * behaviour picked by infinitySpecial. CheckEnemy polls every 0.1 s, first for a living soldier on
 * the same track just to its left, then for the player. Attack turns power and buffs into a hit on
 * that target, and Hit can absorb one damage type as healing in infinity stages.
 */
using System.Collections;
using UnityEngine;

public class BaseMonster : BaseUnit {
	public GameObject skillRoundObj;
	protected MonsterSkillRound skillRound;
	protected bool viewBack;
	private float trackCurY;
	private float tempPower;
	private float tempAllPower;
	private int infinity_1_count;
	private bool infinity_2_life;
	private bool infinity_7_life;
	private bool infinity_4_life;
	private bool infinity_5_life;

	public override void OnceInit() {
		base.OnceInit();
		symbolLine.color = Color.black;
		if(skillRoundObj != null) {
			skillRound = skillRoundObj.GetComponent<MonsterSkillRound>();
			skillRoundObj.SetActive(false);
		}
		shadowSprite.gameObject.tag = "MonsterShadow";
		// Random.Range with floats includes both ends, so the offset lies in [0, 1]; it spreads
		// monsters apart in z so overlapping ones do not flicker.
		trackCurY = Random.Range(0f, 1f);
		pos = thisSprite.transform.localPosition;
		thisSprite.transform.localPosition = new Vector3(pos.x, pos.y, trackCurY);
		pos = thisSprite.GetComponent<BoxCollider>().center;
		// The sprite moved forward by trackCurY, so the collider centre (local to that same
		// object) is pulled back by the same amount.
		thisSprite.GetComponent<BoxCollider>().center = new Vector3(pos.x, pos.y, -trackCurY);
		if(bashSprite != null) {
			pos = bashSprite.transform.localPosition;
			bashSprite.transform.localPosition = new Vector3(pos.x, pos.y, trackCurY);
		}
		pos = waterballeffect.transform.localPosition;
		waterballeffect.transform.localPosition = new Vector3(pos.x, pos.y, trackCurY);
		pos = basheffect.transform.localPosition;
		basheffect.transform.localPosition = new Vector3(pos.x, pos.y, trackCurY);
		pos = stuneffect.transform.localPosition;
		stuneffect.transform.localPosition = new Vector3(pos.x, pos.y, trackCurY);
		pos = healeffect.transform.localPosition;
		healeffect.transform.localPosition = new Vector3(pos.x, pos.y, trackCurY);
		pos = effectSprite.transform.localPosition;
		effectSprite.transform.localPosition = new Vector3(pos.x, pos.y, trackCurY);
	}

	public override void Init() {
		base.Init();
		viewBack = false;
		helloPlayer = false;
		typeNameStr = "monster";
		// ReadTextFile builds its table keys from typeNameStr, so the "monster" value must be set
		// on the line above before this call.
		ReadTextFile();
		thisSprite.gameObject.SetActive(true);
		StartCoroutine("AnimationLoop");
		StartCoroutine("CheckEnemy");
		isStartAni = true;
		if(infinitySpecial != -1) {
			InitInfinitySpecial();
		}
	}

	protected void SkillRoundEnable() {
		skillRoundObj.SetActive(false);
	}

	/// <summary>
	/// Sorting orders are derived from one base value, so effects and the health bar keep their
	/// layering relative to the body.
	/// </summary>
	public void SetSpriteDepth(bool isMove = false, int _depth = -1) {
		if(_depth == -1) {
			// Lower units draw in front: y = -40 gives order 400, while y = 100 gives 260.
			thisSprite.SortingOrder = 360 - (int)trans.localPosition.y;
		} else {
			// An explicit depth is banded by row, for example depth 5 on row 2 gives 205.
			thisSprite.SortingOrder = _depth + row * 100;
		}
		if(bashSprite != null) {
			bashSprite.SortingOrder = thisSprite.SortingOrder + 1;
		}
		effectSprite.SortingOrder = thisSprite.SortingOrder + 1;
		// The curse effect sits one step behind the body; the remaining parts are drawn in front
		// of it at fixed offsets.
		curseeffect.SortingOrder = thisSprite.SortingOrder - 1;
		stateeffect.SortingOrder = thisSprite.SortingOrder + 2;
		stuneffect.SortingOrder = thisSprite.SortingOrder + 2;
		symbolObj[0].SortingOrder = thisSprite.SortingOrder + 1;
		symbolObj[1].SortingOrder = thisSprite.SortingOrder + 1;
		symbolObj[2].SortingOrder = thisSprite.SortingOrder + 1;
		waterballeffect.SortingOrder = thisSprite.SortingOrder + 4;
		basheffect.SortingOrder = thisSprite.SortingOrder + 5;
		healeffect.SortingOrder = thisSprite.SortingOrder + 3;
		hpback.SortingOrder = thisSprite.SortingOrder + 1;
		hpguage.SortingOrder = thisSprite.SortingOrder + 2;
	}

	public virtual void SpecialSkill() {
	}

	protected override void ReadTextFile() {
		float tempStat;
		float tempIncHp = float.Parse(DataBase.Instance.gamedataList["infinity_hp"], System.Globalization.CultureInfo.InvariantCulture);
		// Stats are keyed as "<type>_<name>_<level>" in monsterStatList.
		tempStat = DataBase.Instance.monsterStatList[typeNameStr + "_" + monNameStr + "_" + level].hp;
		if(DataBase.Instance.selectstage == "infinity") {
			// Growth is linear in the stage number and applies only in infinity stages: base hp
			// 100, infinity_hp 0.1, stage 5 gives 100 + 100 * 0.1 * 4 = 140. Stage 1 leaves the
			// base value unchanged.
			tempStat = tempStat + (tempStat * (tempIncHp * (SaveLoadManager.Instance.GetInfinityStage() - 1)));
		}
		// hp, maxhp and inithp all start from the same scaled value; inithp is the base that the
		// infinity regeneration and growth use later.
		hp = tempStat;
		maxhp = hp;
		inithp = hp;
		hpguage.ClipRect = new Rect(0, 0, 1, 1);
		float tempIncpower = float.Parse(DataBase.Instance.gamedataList["infinity_power"], System.Globalization.CultureInfo.InvariantCulture);
		tempStat = DataBase.Instance.monsterStatList[typeNameStr + "_" + monNameStr + "_" + level].power;
		if(DataBase.Instance.selectstage == "infinity") {
			tempStat = tempStat + (tempStat * (tempIncpower * (SaveLoadManager.Instance.GetInfinityStage() - 1)));
		}
		power = tempStat;
		beforepower = power;
		initpower = power;
		speed = DataBase.Instance.monsterStatList[typeNameStr + "_" + monNameStr + "_" + level].movespeed;
		beforespeed = speed;
		initspeed = speed;
		float tempDef = float.Parse(DataBase.Instance.gamedataList["infinity_def"], System.Globalization.CultureInfo.InvariantCulture);
		// Unlike hp and power, this bonus is added without checking selectstage, and it grows once
		// per ten stages.
		tempDef = tempDef * (SaveLoadManager.Instance.GetInfinityStage() / 10);
		def = DataBase.Instance.monsterStatList[typeNameStr + "_" + monNameStr + "_" + level].def + tempDef;
		// Defence and magic defence are each capped at monster_maxdef after the bonus is added.
		if(def > float.Parse(DataBase.Instance.gamedataList["monster_maxdef"], System.Globalization.CultureInfo.InvariantCulture)) {
			def = float.Parse(DataBase.Instance.gamedataList["monster_maxdef"], System.Globalization.CultureInfo.InvariantCulture);
		}
		mdef = DataBase.Instance.monsterStatList[typeNameStr + "_" + monNameStr + "_" + level].mdef + tempDef;
		if(mdef > float.Parse(DataBase.Instance.gamedataList["monster_maxdef"], System.Globalization.CultureInfo.InvariantCulture)) {
			mdef = float.Parse(DataBase.Instance.gamedataList["monster_maxdef"], System.Globalization.CultureInfo.InvariantCulture);
		}
		float tempAspeed = float.Parse(DataBase.Instance.gamedataList["infinity_attackspeed"], System.Globalization.CultureInfo.InvariantCulture);
		tempAspeed = tempAspeed * (SaveLoadManager.Instance.GetInfinityStage() / 10);
		if(tempAspeed > float.Parse(DataBase.Instance.gamedataList["monster_maxattackspeed"])) {
			tempAspeed = float.Parse(DataBase.Instance.gamedataList["monster_maxattackspeed"]);
		}
		// The reduction shortens the attack interval, which has a floor of 0.5: base 2.0 with
		// reduction 0.3 gives 1.7, while base 0.6 gives 0.3 and is raised to 0.5.
		initAttackTerm = DataBase.Instance.monsterStatList[typeNameStr + "_" + monNameStr + "_" + level].attackspeed - tempAspeed;
		if(initAttackTerm < 0.5f) {
			initAttackTerm = 0.5f;
		}
		beforeAttackTerm = initAttackTerm;
		attackTerm = initAttackTerm;
		attackrange = (int)DataBase.Instance.monsterStatList[typeNameStr + "_" + monNameStr + "_" + level].round;
		beforeAttackRange = attackrange;
		initAttackRange = attackrange;
		attackType = DataBase.Instance.monsterInfoList["monster_" + monNameStr].attacktype;
		// The element also chooses the health bar colour; any unrecognised string falls back to
		// NONE with a gray bar.
		switch (DataBase.Instance.monsterStatList[typeNameStr + "_" + monNameStr + "_" + level].elemental) {
			case "fire":
				elemental = typeElemental.FIRE;
				hpguage.SetSprite("hp_red");
				break;
			case "earth":
				elemental = typeElemental.EARTH;
				hpguage.SetSprite("hp_green");
				break;
			case "water":
				elemental = typeElemental.WATER;
				hpguage.SetSprite("hp_blue");
				break;
			case "air":
				elemental = typeElemental.AIR;
				hpguage.SetSprite("hp_purple");
				break;
			default:
				elemental = typeElemental.NONE;
				hpguage.SetSprite("hp_gray");
				break;
		}
		// The base class reads its part only after the monster values above are in place.
		base.ReadTextFile();
	}

	/// <summary>
	/// Percentage buffs add together before scaling, then the flat buff is added: power 50,
	/// buff_power_per 0.2, lastaddpower 0.1, buff_power_ab 5 gives 50 * 1.3 + 5 = 70. Under
	/// GOBLINBIG_WARCRY the result is fixed at 1 whatever the buffs are.
	/// </summary>
	public float GetFinalPower(float lastaddpower = 0f) {
		tempAllPower = buff_power_per + lastaddpower;
		if(IsBuff(UnitBuffType.GOBLINBIG_WARCRY)) {
			return 1f;
		}
		return power * (1f + tempAllPower) + buff_power_ab;
	}

	protected override int Attack(float addpower = 0f) {
		// The power is kept in a field because AttackBuffCheck reads it for its lifesteal heal.
		tempPower = GetFinalPower(addpower);
		AttackBuffCheck();
		// The player is struck only when there is no soldier target and CheckEnemy has set
		// helloPlayer; bosses deal half damage to the player.
		if(enemy == null && helloPlayer) {
			if(IamBoss) {
				tempPower = tempPower * 0.5f;
			}
			GameManager.Instance.Hit(elemental, this, attackType, tempPower, 0f, true, false, false);
		} else if(enemy != null) {
			enemyScript.Hit(elemental, tempPower, "Monster", attackLength, attackType, this, 0f, false, false, true);
		}
		attackPossible = false;
		// The damage is truncated toward zero, so 70.9 is reported as 70.
		return (int)tempPower;
	}

	protected void AttackBuffCheck() {
		// With this infinity flag every attack heals half the damage dealt, except for the two
		// named monster types.
		if(infinity_5_life && monNameStr != "goblinbomber" && monNameStr != "ghostmother") {
			Heal(tempPower * 0.5f);
		}
		// This effect fires once, applies attack-speed and no-skill buffs to the target for 5 s,
		// then disarms itself until Infinity_Check_7 runs 10 s later.
		if(infinity_7_life && enemyScript != null) {
			enemyScript.AddBuff(UnitBuffType.ATTACKSPEED_PER, 1f, 5f, true);
			enemyScript.AddBuff(UnitBuffType.NOSKILL, 0f, 5f, true);
			infinity_7_life = false;
			Invoke("Infinity_Check_7", 10f);
		}
	}

	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true) {
		if(isInvincible == true) {
			return;
		}
		// In infinity stages one flag turns magic ("m") hits and the other physical ("p") hits
		// into full healing, showing a text label instead of damage.
		if(DataBase.Instance.selectstage == "infinity") {
			if(infinity_2_life && _attackType == "m") {
				Heal(_damage);
				SetDamageLabel(Language.Instance.GetText(206), 100);
				return;
			} else if(infinity_4_life && _attackType == "p") {
				Heal(_damage);
				SetDamageLabel(Language.Instance.GetText(206), 100);
				return;
			}
		}
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}

	public override bool ChangeDead() {
		base.ChangeDead();
		return true;
	}

	public void SetInfinitySpecial(int spt) {
		infinitySpecial = spt;
	}

	/// <summary>
	/// Each value arms one infinity behaviour. Value 6 sets the infinity_5_life lifesteal flag and
	/// starts regeneration. Value 7 starts with the effect disarmed and arms it after 10 s. Any
	/// value without a case does nothing.
	/// </summary>
	public void InitInfinitySpecial() {
		switch (infinitySpecial) {
			case 1:
				infinity_1_count = 0;
				Invoke("Infinity_Check_1", 15f);
				break;
			case 2:
				infinity_2_life = true;
				break;
			case 3:
				InvokeRepeating("Infinity_Check_3", 1f, 1f);
				break;
			case 4:
				infinity_4_life = true;
				break;
			case 6:
				infinity_5_life = true;
				Invoke("Infinity_Check_6", 10f);
				break;
			case 7:
				infinity_7_life = false;
				Invoke("Infinity_Check_7", 10f);
				break;
		}
	}

	private void Infinity_Check_1() {
		// Runs every 15 s at most ten times. The power buff grows by 0.2 per step (0.2, 0.4 …
		// 2.0), and each step raises inithp by 20 % of maxhp.
		if(infinity_1_count < 10) {
			AddBuff(UnitBuffType.INFINITY_ANGRY_POWER_PER, 0.2f * (infinity_1_count + 1), -1f, true);
			inithp = inithp + (maxhp * 0.2f);
			infinity_1_count++;
			Invoke("Infinity_Check_1", 15f);
		}
	}

	private void Infinity_Check_3() {
		// Checked each second: at under half health the rage buffs are applied, otherwise they are
		// removed, so the state follows the current health ratio.
		if(hp / maxhp < 0.5f) {
			AddBuff(UnitBuffType.INFINITY_ANGRY_POWER_PER, 0.5f, -1f, true);
			AddBuff(UnitBuffType.INFINITY_ANGRY_ATTACKSPEED_PER, -0.5f, -1f, true);
		} else {
			DeleteBuffTimeZero(UnitBuffType.INFINITY_ANGRY_POWER_PER);
			DeleteBuffTimeZero(UnitBuffType.INFINITY_ANGRY_ATTACKSPEED_PER);
		}
	}

	private void Infinity_Check_6() {
		// Heals 10 % of inithp every 10 s for as long as the invokes run; growth from
		// Infinity_Check_1 makes each heal larger.
		Heal(inithp * 0.1f);
		Invoke("Infinity_Check_6", 10f);
	}

	private void Infinity_Check_7() {
		infinity_7_life = true;
	}

	public override void DestroyCheck() {
		// The drop happens before the manager is told the monster has died.
		if(itemdrop) {
			ItemDrop();
		}
		MonsterManager.Instance.DeadMonster(gameObject);
	}

	protected void OnTriggerEnter(Collider col) {
		if(col.CompareTag("MonsterDestroy")) {
			NowDeathSet("no", string.Empty);
		}
	}

	protected override IEnumerator CheckEnemy() {
		while (true) {
			if(isCheckEnemy == true) {
				if(enemy != null) {
					// The current target is dropped if it changes track, dies, or leaves the
					// window strictly between trans.x - searchXvalue and trans.x.
					if(enemyScript.track != track || enemyScript.state == MonState.DEAD || !(enemyTrans.localPosition.x > trans.localPosition.x - searchXvalue && enemyTrans.localPosition.x < trans.localPosition.x)) {
						ClearEnemy();
					}
				}
				if(helloPlayer) {
					if(DataBase.Instance.selectstage == "infinity") {
						// Player contact ends once the monster is no longer within searchXvalue of
						// the hero's x in infinity stages, or of the fixed line at -350 elsewhere.
						if(!(trans.localPosition.x - searchXvalue < GameManager.Instance.heroTrans.localPosition.x)) {
							helloPlayer = false;
						}
					} else if(!(trans.localPosition.x - searchXvalue < -350f)) {
						helloPlayer = false;
					}
				}
				if(enemy == null) {
					for (int i = 0; i < GameManager.Instance.solidierMng.aliveSolidierList.Count; i++) {
						searchTempTrans = GameManager.Instance.solidierMng.aliveSolidierScriptList[i].trans;
						if(searchTempTrans != null && GameManager.Instance.solidierMng.aliveSolidierScriptList[i].track == track && GameManager.Instance.solidierMng.aliveSolidierScriptList[i].state != MonState.DEAD) {
							// For example, at x = 200 with searchXvalue 80 the monster takes the
							// first listed soldier whose x lies between 120 and 200.
							if(searchTempTrans.localPosition.x > trans.localPosition.x - searchXvalue) {
								if(searchTempTrans.localPosition.x < trans.localPosition.x) {
									enemy = GameManager.Instance.solidierMng.aliveSolidierList[i];
									enemyTrans = searchTempTrans;
									enemyScript = GameManager.Instance.solidierMng.aliveSolidierScriptList[i];
									// A soldier target overrides player, gate and AI contact, so
									// soldiers take priority over the player.
									helloGate = false;
									helloPlayer = false;
									helloAi = false;
									CheckAttack();
									break;
								}
							}
						}
					}
				}
				if(enemy == null) {
					if(DataBase.Instance.selectstage == "infinity") {
						// The player is only targeted when no soldier was found and viewBack is
						// false. For example, x = -300 with searchXvalue 80 reaches -380, which is
						// past the -350 line.
						if(!viewBack) {
							if(trans.localPosition.x - searchXvalue < GameManager.Instance.heroTrans.localPosition.x) {
								helloPlayer = true;
								CheckAttack_Player();
							}
						}
					} else if(!viewBack) {
						if(trans.localPosition.x - searchXvalue < -350f) {
							helloPlayer = true;
							CheckAttack_Player();
						}
					}
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
}
