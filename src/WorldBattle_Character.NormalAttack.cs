/*
 * Picks the extra rune effect for a unit's normal attack and delivers the hit, either at once for
 * melee or through a pooled straight bullet for ranged units. NormalAttackSkill rolls the equipped
 * rune families in a fixed priority and stores its pick in the shared fields
 * normalAtkAddSkill_name, _time and _value. ShortNormalAttack and LongNormalAttack read those
 * fields right after calling it. The short path applies the effect and damage directly to the
 * building at attackIndex or to the unit under searchTrans. The long path passes the effect to the
 * bullet's target info, so it lands on impact. Both paths use up the shared ignore-defense
 * counters and scale damage through GetFinalPower.
 */
using UnityEngine;

public partial class WorldBattle_Character : MonoBehaviour
{
	/// <summary>
	/// Rolls at most one on-hit rune effect per attack. Each candidate rune is checked in order,
	/// and the first that is equipped, wins its own fresh roll and is off cooldown sets the output
	/// fields and returns. Higher levels are tried before lower ones in each family (5, then 4,
	/// then 3), so a unit holding several levels gets a chance from each in turn.
	/// </summary>
	protected void NormalAttackSkill()
	{
		// Clearing the outputs first means an empty name afterwards signals that no rune fired.
		// Effects that set no time or value leave them at 0.
		normalAtkAddSkill_name = string.Empty;
		normalAtkAddSkill_time = 0f;
		normalAtkAddSkill_value = 0f;

		tempdefreduce = 0f;
		// AddHitCurse is tried before every other family. It needs a unit target with a resolved
		// searchSolScript.
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.ADDHITCURSE];
		if(IsEquipRune(tempdefname) && attackType == "solidier" && searchSolScript != null)
		{
			// Each rune draws its own random number and compares it with that rune's appearPer. A
			// failed roll on one rune does not stop the next rune from being tried.
			randf = Constants.GetRandRuneSkillPercent();
			// A rune missing from skillCoolList, or whose entry is false, is treated as
			// unavailable even when the roll succeeds.
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				// The damage bonus is only granted when the target currently has an unhappy-type
				// buff. Only then is the cooldown started.
				if(searchSolScript.IsUnHappyBuff())
				{
					normalAtkAddSkill_name = "AddHitCurse";
					normalAtkAddSkill_value = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				}
				// This return happens whenever the AddHitCurse roll passes, even if the target had
				// no unhappy buff. In that case the name stays empty and no other rune is rolled
				// for this attack.
				return;
			}
		}

		// Ice family runes apply to any target type except buildings.
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.ICECONTROL5];
		if(IsEquipRune(tempdefname) && attackType != "building")
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "CreateIce";
				// attrivalue[0] becomes the freeze duration that the attack methods pass on.
				normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
				// Starts the rune's cooldown coroutine with its configured cooltime. The handle is
				// kept in skillCoroutine alongside the others.
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.ICECONTROL4];
		if(IsEquipRune(tempdefname) && attackType != "building")
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "CreateIce";
				normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.ICECONTROL3];
		if(IsEquipRune(tempdefname) && attackType != "building")
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "CreateIce";
				normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}

		// Stun family runes have no target-type restriction. attrivalue[0] is the stun duration.
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.HEADBANG5];
		if(IsEquipRune(tempdefname))
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "Stun";
				normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.HEADBANG4];
		if(IsEquipRune(tempdefname))
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "Stun";
				normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.HEADBANG3];
		if(IsEquipRune(tempdefname))
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "Stun";
				normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}

		// OverDue sets only the name. Its time and value stay 0 from the reset above.
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.OVERPOWER5];
		if(IsEquipRune(tempdefname))
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "OverDue";
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.OVERPOWER4];
		if(IsEquipRune(tempdefname))
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "OverDue";
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.OVERPOWER3];
		if(IsEquipRune(tempdefname))
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "OverDue";
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}

		// AirBone, like OverDue, carries no duration or value.
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.BOOMPOWER5];
		if(IsEquipRune(tempdefname))
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "AirBone";
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.BOOMPOWER4];
		if(IsEquipRune(tempdefname))
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "AirBone";
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.BOOMPOWER3];
		if(IsEquipRune(tempdefname))
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "AirBone";
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}

		// Hurt runes are rolled only against unit targets. Their attrivalue[0] becomes the HURT
		// buff duration.
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.HURT5];
		if(IsEquipRune(tempdefname) && attackType == "solidier")
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "Hurt";
				normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.HURT4];
		if(IsEquipRune(tempdefname) && attackType == "solidier")
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "Hurt";
				normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.HURT3];
		if(IsEquipRune(tempdefname) && attackType == "solidier")
		{
			randf = Constants.GetRandRuneSkillPercent();
			if(randf < DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
			{
				normalAtkAddSkill_name = "Hurt";
				normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname, DataBase.Instance.runeInfoList[tempdefname].cooltime)));
				return;
			}
		}
	}

	/// <summary>
	/// Melee hit. It resolves the rune effect, applies it, then deals damage, with an optional
	/// second hit and lifesteal. egnoreNormalAttackSkill lets a caller skip the rune roll for this
	/// hit.
	/// </summary>
	void ShortNormalAttack(typeElemental elem, string _attackPMType, float addpower, float bloodper, bool egnoredef, bool egnoremdef, bool egnoreNormalAttackSkill = false)
	{
		if(egnoreNormalAttackSkill == false) NormalAttackSkill();
		if(normalAtkAddSkill_name != string.Empty)
		{
			// Each effect is applied immediately to the current target. A building is addressed
			// through realBuildingList[attackIndex], and a unit through the WorldBattle_Character
			// on searchTrans.
			switch(normalAtkAddSkill_name)
			{
			case "Stun":
				// Buildings and units use different stun entry points. The building one takes an
				// effect key, here "stun".
				if(attackType == "building")
				{
					menuMng.buildMng.realBuildingList[attackIndex].StartStunEffect(normalAtkAddSkill_time, "stun");
				}
				else if(attackType == "solidier" && searchTrans)
				{
					searchTrans.GetComponent<WorldBattle_Character>().StartStunEffect(normalAtkAddSkill_time);
				}
				break;
			// Buildings reuse StartStunEffect with the "icicle" key, while units get a separate
			// icicle effect with the same duration.
			case "CreateIce":
				if(attackType == "building")
				{
					menuMng.buildMng.realBuildingList[attackIndex].StartStunEffect(normalAtkAddSkill_time, "icicle");
				}
				else if(attackType == "solidier" && searchTrans)
				{
					searchTrans.GetComponent<WorldBattle_Character>().StartIcicleEffect(normalAtkAddSkill_time);
				}
				break;
			// Knockback takes the attacker's local position, which marks where the push comes
			// from. Building targets get no effect from OverDue.
			case "OverDue":
				if(attackType == "solidier")
				{
					searchTrans.GetComponent<WorldBattle_Character>().SetKnockBack(trans.localPosition);
				}
				break;
			// Only unit targets are launched. Against a building the rolled AirBone has no effect.
			case "AirBone":
				if(attackType == "solidier")
				{
					searchTrans.GetComponent<WorldBattle_Character>().SetAirbone();
				}
				break;
			// The bonus is added to addpower before GetFinalPower runs, so it scales the (1 +
			// buff_power_per + addpower) factor. For example, a value of 0.3 with no other buffs
			// multiplies damage by 1.3 instead of 1.
			case "AddHitCurse":
				if(attackType == "solidier")
				{
					addpower += normalAtkAddSkill_value;
				}
				break;
			// Passes the rolled duration to AddBuff as the HURT buff's time.
			case "Hurt":
				if(attackType == "solidier")
				{
					searchTrans.GetComponent<WorldBattle_Character>().AddBuff(UnitBuffType.HURT, 0, normalAtkAddSkill_time, true, true);
				}
				break;
			}
		}

		//기술 효과
		if(count_attack_egnoredef > 0)
		{
			// Each pending charge covers exactly one attack call. The optional second hit below
			// reuses the same flags without spending another charge.
			count_attack_egnoredef--;
			egnoredef = true;
		}
		if(count_attack_egnoremdef > 0)
		{
			count_attack_egnoremdef--;
			egnoremdef = true;
		}

		// Damage to a building goes to the entry at attackIndex. That index has to point at the
		// current target before this runs.
		if(attackType == "building")
		{
			menuMng.buildMng.realBuildingList[attackIndex].SetHp(this, GetFinalPower(addpower));
			// Second-hit chance: a uniform draw in [0,1] below rune_doubleattack_per repeats the
			// full hit. With a rate of 0.25 about one attack in four lands twice.
			if(rune_doubleattack_per > 0f)
			{
				randf = Random.Range(0f, 1f);
				if(randf < rune_doubleattack_per)
				{
					menuMng.buildMng.realBuildingList[attackIndex].SetHp(this, GetFinalPower(addpower));
				}
			}
			// Lifesteal heals once per call, based on one hit's power, even if the second hit also
			// landed. For example, power 100 with rune_blood_per 0.1 and bloodper 0.05 heals 15.
			if(rune_blood_per+bloodper > 0f)
			{
				HealHP(GetFinalPower(addpower) * (rune_blood_per+bloodper));
			}
		}
		else if(attackType == "solidier")
		{
			// The unit target takes a "short" hit carrying the attack type and both ignore-defense
			// flags.
			searchTrans.GetComponent<WorldBattle_Character>().SetHp(this, null, "short", _attackPMType, GetFinalPower(addpower), 0, egnoredef, egnoremdef);
			if(rune_doubleattack_per > 0f)
			{
				randf = Random.Range(0f, 1f);
				if(randf < rune_doubleattack_per)
				{
					searchTrans.GetComponent<WorldBattle_Character>().SetHp(this, null, "short", _attackPMType, GetFinalPower(addpower), 0, egnoredef, egnoremdef);
				}
			}
			if(rune_blood_per+bloodper > 0f)
			{
				HealHP(GetFinalPower(addpower) * (rune_blood_per+bloodper));
			}
		}
	}

	/// <summary>
	/// Ranged hit. It fires a projectile picked by myname and hands the effect, damage and
	/// lifesteal to the bullet, which applies them on impact. A myname that matches no case fires
	/// nothing and plays no sound.
	/// </summary>
	void LongNormalAttack(typeElemental elem, string _attackPMType, float addpower, string effectstate_sol, string effectstate_build, float bloodper, float continuepower, float continuetime)
	{
		// The name is cleared here so that a value left from an earlier attack cannot carry over
		// when the roll below is skipped.
		normalAtkAddSkill_name = string.Empty;
		// Runes are only rolled when the caller passed no effect of its own. A caller-supplied
		// effect for either target type takes precedence over rune effects.
		if(effectstate_sol == string.Empty && effectstate_build == string.Empty) NormalAttackSkill();
		if(normalAtkAddSkill_name != string.Empty)
		{
			// AddHitCurse raises damage instead of becoming an on-impact effect, and does not
			// override the effect strings.
			if(normalAtkAddSkill_name == "AddHitCurse")
			{
				addpower += normalAtkAddSkill_value;
			}
			else
			{
				// Any other rune effect replaces both effect strings, so the bullet carries it
				// against a unit or a building alike.
				effectstate_sol = normalAtkAddSkill_name;
				effectstate_build = normalAtkAddSkill_name;
				// continuepower always takes the rolled value, which is 0 for every effect except
				// AddHitCurse. So a HEADBANG stun with attrivalue 2 arrives as effect "Stun",
				// power 0, time 2.
				continuepower = normalAtkAddSkill_value;
				continuetime = normalAtkAddSkill_time;
			}
		}

		switch(myname)
		{
		case "hark":
			// The shot sound plays before the pool is asked for a bullet, so it is heard even when
			// no bullet is free.
			AudioManager.Instance.Play(1, false, "effect", 3);

			// ActiveBullet returns -1 when no straight bullet is available. In that case this
			// attack does nothing further.
			bulletNum = menuMng.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = menuMng.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.SetShooter("unit",null,this);
				// When isHereing is set and the target is a building, only the building is set as
				// the bullet's enemy. Otherwise the unit under searchTrans is passed, or null when
				// there is none.
				if(isHereing && attackType == "building")
				{
					bulletStraight.SetEnemy("building", enemyBuild, null);
				}
				else
				{
					bulletStraight.SetEnemy(string.Empty, enemyBuild, searchTrans ? searchTrans.gameObject : null);
				}
				// For building targets this second SetEnemy is the one left in place, whatever the
				// branch above chose.
				if(attackType == "building")
				{
					bulletStraight.SetEnemy("building", enemyBuild, null);
				}
				// Starts from the unit's position plus StartBulletPos and flies toward
				// searchAttackPos. Double-attack and lifesteal rates are copied onto the bullet
				// right after, because the hit itself resolves later.
				bulletStraight.Init(elem,_attackPMType,trans.localPosition+StartBulletPos(),searchAttackPos,menuMng.GetCollections("chareffect"),"orcball_",7,0.05f,false,false,true);
				bulletStraight.SetDoubleAttack(rune_doubleattack_per);
				bulletStraight.SetBloodPer(rune_blood_per+bloodper);
				bulletStraight.SetBoom(menuMng.GetCollections("common_effect"),"whitepong_",8,0.05f,-1,true);
				bulletStraight.SetBoomPos(new Vector3(27f,12f,0f));
				bulletStraight.SetColor("boom",new Color(79f/255f,79f/255f,79f/255f));
				bulletStraight.SetScale(0.2f);
				bulletStraight.SetSpeed(800f);
				// Ignore-defense charges are used up only when a bullet was actually spawned, and
				// they become flags on that bullet.
				if(count_attack_egnoredef > 0)
				{
					count_attack_egnoredef--;
					bulletStraight.SetEgnoreDef();
				}
				if(count_attack_egnoremdef > 0)
				{
					count_attack_egnoremdef--;
					bulletStraight.SetEgnoreMdef();
				}
				// Building targets use effectstate_build, unit targets use effectstate_sol. Damage
				// is computed now by GetFinalPower, not at impact.
				if(attackType == "building")
				{
					bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_build,continuepower,continuetime);
				}
				else if(attackType == "solidier")
				{
					// The collision layer depends on enemyType. "our" hits "EnemyBody", "enemy"
					// hits "SolidierBody", and any other value leaves the bullet without target
					// info.
					if(enemyType == "our")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
					if(enemyType == "enemy")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","SolidierBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
				}
				// The collider size is set per projectile type: a 17-unit cube here.
				bulletStraight.SetCollider(Vector3.zero, Vector3.one*17f);
			}

			break;
		case "frank":
			AudioManager.Instance.Play(36, false, "effect", 3);

			bulletNum = menuMng.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = menuMng.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.SetShooter("unit",null,this);
				bulletStraight.SetEnemy(string.Empty, enemyBuild, searchTrans ? searchTrans.gameObject : null);
				bulletStraight.Init(elem,attackPMType,trans.localPosition+StartBulletPos(),searchAttackPos,menuMng.GetCollections("chareffect"),"frank_hammer",-1,0f);
				bulletStraight.SetDoubleAttack(rune_doubleattack_per);
				bulletStraight.SetBloodPer(rune_blood_per+bloodper);
				bulletStraight.SetAngleRotate(false);
				bulletStraight.SetAniRotate(true);
				bulletStraight.SetScale(0.2f);
				bulletStraight.SetSpeed(800f);
				// When nextAttack is 1000, there is a separate 10% chance (Random.Range(0,100)
				// below 10, so 10 of 100 values) to force a 3-second Stun. This overwrites any
				// rune effect chosen above.
				if(nextAttack == 1000)
				{
					rand = Random.Range(0,100);
					if(rand < 10)
					{
						effectstate_build = "Stun";
						effectstate_sol = "Stun";
						continuetime = 3f;
					}
				}
				if(count_attack_egnoredef > 0)
				{
					count_attack_egnoredef--;
					bulletStraight.SetEgnoreDef();
				}
				if(count_attack_egnoremdef > 0)
				{
					count_attack_egnoremdef--;
					bulletStraight.SetEgnoreMdef();
				}
				if(attackType == "building")
				{
					bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_build,continuepower,continuetime);
				}
				else if(attackType == "solidier")
				{
					if(enemyType == "our")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
					if(enemyType == "enemy")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","SolidierBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
				}
				bulletStraight.SetCollider(Vector3.zero, Vector3.one*12f);
			}

			break;
		case "miho":
			AudioManager.Instance.Play(41, false, "effect", 3);

			bulletNum = menuMng.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = menuMng.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.SetShooter("unit",null,this);
				bulletStraight.SetEnemy(string.Empty, enemyBuild, searchTrans ? searchTrans.gameObject : null);
				bulletStraight.Init(elem,attackPMType,trans.localPosition+StartBulletPos(),searchAttackPos,menuMng.GetCollections("common_effect"),"mihobullet_",9,0.05f);
				bulletStraight.SetDoubleAttack(rune_doubleattack_per);
				bulletStraight.SetBloodPer(rune_blood_per+bloodper);
				bulletStraight.SetScale(0.2f);
				bulletStraight.SetSpeed(800f);
				if(count_attack_egnoredef > 0)
				{
					count_attack_egnoredef--;
					bulletStraight.SetEgnoreDef();
				}
				if(count_attack_egnoremdef > 0)
				{
					count_attack_egnoremdef--;
					bulletStraight.SetEgnoreMdef();
				}
				// With nextAttack at 1000, a 10% roll forces "NoAttack" for 5 seconds on either
				// target type, replacing any rune effect.
				if(nextAttack == 1000)
				{
					rand = Random.Range(0,100);
					if(rand < 10)
					{
						effectstate_build = "NoAttack";
						effectstate_sol = "NoAttack";
						continuetime = 5f;
					}
				}
				if(attackType == "building")
				{
					bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_build,continuepower,continuetime);
				}
				else if(attackType == "solidier")
				{
					if(enemyType == "our")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
					if(enemyType == "enemy")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","SolidierBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
				}
				// This projectile has a much larger collider than the others, 45 units on each
				// side.
				bulletStraight.SetCollider(Vector3.zero, Vector3.one*45f);
			}

			break;
		case "drain":
			AudioManager.Instance.Play(33, false, "effect", 3);

			bulletNum = menuMng.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = menuMng.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.SetShooter("unit",null,this);
				if(isHereing && attackType == "building")
				{
					bulletStraight.SetEnemy("building", enemyBuild, null);
				}
				else
				{
					bulletStraight.SetEnemy(string.Empty, enemyBuild, searchTrans ? searchTrans.gameObject : null);
				}
				bulletStraight.Init(elem,attackPMType,trans.localPosition+StartBulletPos(),searchAttackPos,menuMng.GetCollections("chareffect"),"bat_",1,0.05f);
				bulletStraight.SetDoubleAttack(rune_doubleattack_per);
				bulletStraight.SetBloodPer(rune_blood_per+bloodper);
				bulletStraight.SetScale(0.2f);
				// This projectile does not call SetSpeed. Instead it calls SetCite with 3 and the
				// unit's range.
				bulletStraight.SetCite(3,range);
				if(count_attack_egnoredef > 0)
				{
					count_attack_egnoredef--;
					bulletStraight.SetEgnoreDef();
				}
				if(count_attack_egnoremdef > 0)
				{
					count_attack_egnoremdef--;
					bulletStraight.SetEgnoreMdef();
				}
				if(attackType == "building")
				{
					bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_build,continuepower,continuetime);
				}
				else if(attackType == "solidier")
				{
					if(enemyType == "our")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
					if(enemyType == "enemy")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","SolidierBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
				}
				bulletStraight.SetCollider(Vector3.zero, Vector3.one*20f);
			}

			break;
		case "skeletonarcher":
			AudioManager.Instance.Play(69, false, "effect", 3);

			bulletNum = menuMng.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = menuMng.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.SetShooter("unit",null,this);
				bulletStraight.SetEnemy(string.Empty, enemyBuild, searchTrans ? searchTrans.gameObject : null);
				bulletStraight.Init(elem,attackPMType,trans.localPosition+StartBulletPos(),searchAttackPos,menuMng.GetCollections("common_effect"),"whitearrow_",0,0f);
				bulletStraight.SetDoubleAttack(rune_doubleattack_per);
				bulletStraight.SetBloodPer(rune_blood_per+bloodper);
				bulletStraight.SetScale(0.2f);
				bulletStraight.SetSpeed(800f);
				if(count_attack_egnoredef > 0)
				{
					count_attack_egnoredef--;
					bulletStraight.SetEgnoreDef();
				}
				if(count_attack_egnoremdef > 0)
				{
					count_attack_egnoremdef--;
					bulletStraight.SetEgnoreMdef();
				}
				if(attackType == "building")
				{
					bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_build,continuepower,continuetime);
				}
				else if(attackType == "solidier")
				{
					if(enemyType == "our")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
					if(enemyType == "enemy")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","SolidierBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
				}
				bulletStraight.SetCollider(Vector3.zero, new Vector3(12f,3f,1f));
			}

			break;
		case "goblinmagic":
			AudioManager.Instance.Play(55, false, "effect", 4);

			bulletNum = menuMng.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = menuMng.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.SetShooter("unit",null,this);
				bulletStraight.SetEnemy(string.Empty, enemyBuild, searchTrans ? searchTrans.gameObject : null);
				bulletStraight.Init(elem,attackPMType,trans.localPosition+StartBulletPos(),searchAttackPos,menuMng.GetCollections("common_effect"),"fireball_",9,0.05f);
				bulletStraight.SetDoubleAttack(rune_doubleattack_per);
				bulletStraight.SetBloodPer(rune_blood_per+bloodper);
				bulletStraight.SetScale(0.2f);
				bulletStraight.SetSpeed(800f);
				// SetTurn with 180 degrees is applied to this projectile and to the reapermagic
				// one.
				bulletStraight.SetTurn(string.Empty, 180f);
				if(count_attack_egnoredef > 0)
				{
					count_attack_egnoredef--;
					bulletStraight.SetEgnoreDef();
				}
				if(count_attack_egnoremdef > 0)
				{
					count_attack_egnoremdef--;
					bulletStraight.SetEgnoreMdef();
				}
				if(attackType == "building")
				{
					bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_build,continuepower,continuetime);
				}
				else if(attackType == "solidier")
				{
					if(enemyType == "our")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
					if(enemyType == "enemy")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","SolidierBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
				}
				// The collider is offset 6 units along x and sized 14 by 6 by 1.
				bulletStraight.SetCollider(new Vector3(6f,0f,0f), new Vector3(14f,6f,1f));
			}

			break;
		case "reapermagic":
			AudioManager.Instance.Play(67, false, "effect", 3);

			bulletNum = menuMng.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = menuMng.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.SetShooter("unit",null,this);
				bulletStraight.SetEnemy(string.Empty, enemyBuild, searchTrans ? searchTrans.gameObject : null);
				bulletStraight.Init(elem,attackPMType,trans.localPosition+StartBulletPos(),searchAttackPos,menuMng.GetCollections("common_effect"),"iceball_",9,0.05f);
				bulletStraight.SetDoubleAttack(rune_doubleattack_per);
				bulletStraight.SetBloodPer(rune_blood_per+bloodper);
				bulletStraight.SetScale(0.2f);
				bulletStraight.SetSpeed(800f);
				bulletStraight.SetTurn(string.Empty, 180f);
				if(count_attack_egnoredef > 0)
				{
					count_attack_egnoredef--;
					bulletStraight.SetEgnoreDef();
				}
				if(count_attack_egnoremdef > 0)
				{
					count_attack_egnoremdef--;
					bulletStraight.SetEgnoreMdef();
				}
				if(attackType == "building")
				{
					bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_build,continuepower,continuetime);
				}
				else if(attackType == "solidier")
				{
					if(enemyType == "our")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","EnemyBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
					if(enemyType == "enemy")
					{
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","SolidierBody",false,GetFinalPower(addpower),effectstate_sol,continuepower,continuetime);
					}
				}
				bulletStraight.SetCollider(new Vector3(6f,0f,0f), new Vector3(14f,6f,1f));
			}

			break;
		}
	}

	/// <summary>
	/// Turns a bonus fraction into the final damage number. Active defense-conversion buffs add to
	/// the fraction first, then the base power is multiplied by rune, guild, buff and potion
	/// factors, and the flat buff_power_ab is added.
	/// </summary>
	float GetFinalPower(float addpower)
	{
		//방어력 첨가
		if(IsBuff(UnitBuffType.CHANGE_DEF_POWER)) 
		{
			// The CHANGE_DEF_POWER buff adds the unit's unmitigated defense share to the bonus.
			// For example, def 0.3 with all reduction rates at 0 adds 0.7.
			addpower += (1f-def) * ((1f-rune_def_per) * (1f-guild_def_per) * (1f-(buff_damagereduce_per+buff_def_per)));
		}
		//마법 방어력 첨가
		if(IsBuff(UnitBuffType.CHANGE_MDEF_POWER))
		{
			addpower += (1f-mdef) * ((1f-rune_mdef_per) * (1f-guild_mdef_per) * (1f-(buff_damagereduce_per+buff_mdef_per)));
		}
		//오크파츠공격력 * (1+룬공격력+팀공격력) * (1+길트공격력) * (1+포션버프) * 각종 버프
		addpower = ((power + runepower_add) * (1f + runepower_per) * (1f+guildpower) * (1f+(buff_power_per+addpower)) * (1f + potionpower)) + buff_power_ab;
		// While the GOBLINBIG_WARCRY rune is equipped, the result is 1 no matter what was computed
		// above.
		if(IsEquipRune("GOBLINBIG_WARCRY")) return 1f;
		return addpower;
	}
}
