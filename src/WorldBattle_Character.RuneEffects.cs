public partial class WorldBattle_Character : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Counts the "goblinwarrior" and "gabbywarrior" units on this unit's own side ("our" reads
	/// solidierList, "enemy" reads AIsolidierList). Each count is then checked against two
	/// GB_MOVEMOVE thresholds, attrivalue[3] first and attrivalue[2] second. The result sets one of
	/// three states for the matching buff on that side's warriors and every "goblinbig". Any other
	/// enemyType leaves both counts at 0 and no branch touches a unit.
	/// </summary>
	private void GoblinWarriorCheck()
	{
		// Both counts are fields that are reset on every call, so they describe only the current
		// roster and never build up across calls.
		this.goblincount = 0;
		this.gabbycount = 0;
		if (this.enemyType == "our")
		{
			for (int i = 0; i < this.menuMng.npcMng.solidierList.Count; i++)
			{
				if (this.menuMng.npcMng.solidierList[i].GetAnimalName() == "goblinwarrior")
				{
					this.goblincount++;
				}
				if (this.menuMng.npcMng.solidierList[i].GetAnimalName() == "gabbywarrior")
				{
					this.gabbycount++;
				}
			}
		}
		else if (this.enemyType == "enemy")
		{
			for (int j = 0; j < this.menuMng.npcMng.AIsolidierList.Count; j++)
			{
				if (this.menuMng.npcMng.AIsolidierList[j].GetAnimalName() == "goblinwarrior")
				{
					this.goblincount++;
				}
				if (this.menuMng.npcMng.AIsolidierList[j].GetAnimalName() == "gabbywarrior")
				{
					this.gabbycount++;
				}
			}
		}
		// The attrivalue[3] tier is tested before attrivalue[2], so it wins when both are met. For
		// example, with thresholds 4 and 2, five goblin warriors take this branch and three take
		// the next one. One warrior falls through to the removal branch.
		if (this.goblincount >= (int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[3])
		{
			if (this.enemyType == "our")
			{
				for (int k = 0; k < this.menuMng.npcMng.solidierList.Count; k++)
				{
					// "goblinbig" units receive the goblin buff even though they are not counted
					// toward the threshold.
					if (this.menuMng.npcMng.solidierList[k].GetAnimalName() == "goblinwarrior" || this.menuMng.npcMng.solidierList[k].GetAnimalName() == "goblinbig")
					{
						// A unit that already has the buff keeps it as is. Its value is not
						// replaced by this tier's value until the existing buff is gone.
						if (!this.menuMng.npcMng.solidierList[k].IsBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF))
						{
							// The top tier applies attrivalue[1] with a fixed duration argument of
							// 3f, the same argument the lower tier uses.
							this.menuMng.npcMng.solidierList[k].AddBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF, DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[1], 3f, true, true);
						}
					}
				}
			}
			if (this.enemyType == "enemy")
			{
				for (int l = 0; l < this.menuMng.npcMng.AIsolidierList.Count; l++)
				{
					if (this.menuMng.npcMng.AIsolidierList[l].GetAnimalName() == "goblinwarrior" || this.menuMng.npcMng.AIsolidierList[l].GetAnimalName() == "goblinbig")
					{
						if (!this.menuMng.npcMng.AIsolidierList[l].IsBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF))
						{
							this.menuMng.npcMng.AIsolidierList[l].AddBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF, DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[1], 3f, true, true);
						}
					}
				}
			}
		}
		else if (this.goblincount >= (int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[2])
		{
			if (this.enemyType == "our")
			{
				for (int m = 0; m < this.menuMng.npcMng.solidierList.Count; m++)
				{
					if (this.menuMng.npcMng.solidierList[m].GetAnimalName() == "goblinwarrior" || this.menuMng.npcMng.solidierList[m].GetAnimalName() == "goblinbig")
					{
						if (!this.menuMng.npcMng.solidierList[m].IsBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF))
						{
							// The lower tier applies attrivalue[0] instead of attrivalue[1], with
							// the same 3f duration argument.
							this.menuMng.npcMng.solidierList[m].AddBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF, DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[0], 3f, true, true);
						}
					}
				}
			}
			if (this.enemyType == "enemy")
			{
				for (int n = 0; n < this.menuMng.npcMng.AIsolidierList.Count; n++)
				{
					if (this.menuMng.npcMng.AIsolidierList[n].GetAnimalName() == "goblinwarrior" || this.menuMng.npcMng.AIsolidierList[n].GetAnimalName() == "goblinbig")
					{
						if (!this.menuMng.npcMng.AIsolidierList[n].IsBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF))
						{
							this.menuMng.npcMng.AIsolidierList[n].AddBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF, DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[0], 3f, true, true);
						}
					}
				}
			}
		}
		else
		{
			if (this.enemyType == "our")
			{
				for (int num = 0; num < this.menuMng.npcMng.solidierList.Count; num++)
				{
					if (this.menuMng.npcMng.solidierList[num].GetAnimalName() == "goblinwarrior" || this.menuMng.npcMng.solidierList[num].GetAnimalName() == "goblinbig")
					{
						// Below both thresholds the goblin buff is cleared through
						// DeleteBuffTimeZero on every goblin warrior and goblinbig of this side.
						this.menuMng.npcMng.solidierList[num].DeleteBuffTimeZero(UnitBuffType.GOBLINBIG_GOBLIN_BUFF);
					}
				}
			}
			if (this.enemyType == "enemy")
			{
				for (int num2 = 0; num2 < this.menuMng.npcMng.AIsolidierList.Count; num2++)
				{
					if (this.menuMng.npcMng.AIsolidierList[num2].GetAnimalName() == "goblinwarrior" || this.menuMng.npcMng.AIsolidierList[num2].GetAnimalName() == "goblinbig")
					{
						this.menuMng.npcMng.AIsolidierList[num2].DeleteBuffTimeZero(UnitBuffType.GOBLINBIG_GOBLIN_BUFF);
					}
				}
			}
		}
		// The gabby count goes through the same two-tier test as the goblin count, using the same
		// GB_MOVEMOVE values. It drives a separate buff type, so a goblinbig can hold both buffs
		// at once.
		if (this.gabbycount >= (int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[3])
		{
			if (this.enemyType == "our")
			{
				for (int num3 = 0; num3 < this.menuMng.npcMng.solidierList.Count; num3++)
				{
					if (this.menuMng.npcMng.solidierList[num3].GetAnimalName() == "gabbywarrior" || this.menuMng.npcMng.solidierList[num3].GetAnimalName() == "goblinbig")
					{
						if (!this.menuMng.npcMng.solidierList[num3].IsBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF))
						{
							this.menuMng.npcMng.solidierList[num3].AddBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF, DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[1], 3f, true, true);
						}
					}
				}
			}
			if (this.enemyType == "enemy")
			{
				for (int num4 = 0; num4 < this.menuMng.npcMng.AIsolidierList.Count; num4++)
				{
					if (this.menuMng.npcMng.AIsolidierList[num4].GetAnimalName() == "gabbywarrior" || this.menuMng.npcMng.AIsolidierList[num4].GetAnimalName() == "goblinbig")
					{
						if (!this.menuMng.npcMng.AIsolidierList[num4].IsBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF))
						{
							this.menuMng.npcMng.AIsolidierList[num4].AddBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF, DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[1], 3f, true, true);
						}
					}
				}
			}
		}
		else if (this.gabbycount >= (int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[2])
		{
			if (this.enemyType == "our")
			{
				for (int num5 = 0; num5 < this.menuMng.npcMng.solidierList.Count; num5++)
				{
					if (this.menuMng.npcMng.solidierList[num5].GetAnimalName() == "gabbywarrior" || this.menuMng.npcMng.solidierList[num5].GetAnimalName() == "goblinbig")
					{
						if (!this.menuMng.npcMng.solidierList[num5].IsBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF))
						{
							this.menuMng.npcMng.solidierList[num5].AddBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF, DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[0], 3f, true, true);
						}
					}
				}
			}
			if (this.enemyType == "enemy")
			{
				for (int num6 = 0; num6 < this.menuMng.npcMng.AIsolidierList.Count; num6++)
				{
					if (this.menuMng.npcMng.AIsolidierList[num6].GetAnimalName() == "gabbywarrior" || this.menuMng.npcMng.AIsolidierList[num6].GetAnimalName() == "goblinbig")
					{
						if (!this.menuMng.npcMng.AIsolidierList[num6].IsBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF))
						{
							this.menuMng.npcMng.AIsolidierList[num6].AddBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF, DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[0], 3f, true, true);
						}
					}
				}
			}
		}
		else
		{
			if (this.enemyType == "our")
			{
				for (int num7 = 0; num7 < this.menuMng.npcMng.solidierList.Count; num7++)
				{
					if (this.menuMng.npcMng.solidierList[num7].GetAnimalName() == "gabbywarrior" || this.menuMng.npcMng.solidierList[num7].GetAnimalName() == "goblinbig")
					{
						// The gabby buff is cleared the same way as the goblin buff when the gabby
						// count is under both thresholds.
						this.menuMng.npcMng.solidierList[num7].DeleteBuffTimeZero(UnitBuffType.GOBLINBIG_GABBY_BUFF);
					}
				}
			}
			if (this.enemyType == "enemy")
			{
				for (int num8 = 0; num8 < this.menuMng.npcMng.AIsolidierList.Count; num8++)
				{
					if (this.menuMng.npcMng.AIsolidierList[num8].GetAnimalName() == "gabbywarrior" || this.menuMng.npcMng.AIsolidierList[num8].GetAnimalName() == "goblinbig")
					{
						this.menuMng.npcMng.AIsolidierList[num8].DeleteBuffTimeZero(UnitBuffType.GOBLINBIG_GABBY_BUFF);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs every defensive rune this unit may have equipped against one incoming hit, in a fixed
	/// order. Each helper reads the rune name from the tempdefname field, so tempdefname is set
	/// right before each call. The returned value is the flat reduction collected in tempdefreduce.
	/// Only the tribe runes add to it; the other runes act through buffs, reflected damage, bullets
	/// or knockback.
	/// </summary>
	protected float DefenceRune(WorldBattle_Character attacker, WorldBattle_Building attackbuild, float damage, string _attackType)
	{
		// Reset here because Rune_DuelTribe adds to this field with +=. A value left from the
		// previous hit would otherwise carry over.
		this.tempdefreduce = 0f;
		this.tempdefname = RUNELIST.FIGHTBACK5.ToString();
		// Fight-back reflects the raw incoming damage. This runs before the returned reduction is
		// applied anywhere.
		this.Rune_FightBack(attacker, damage, _attackType);
		this.tempdefname = RUNELIST.FIGHTBACK4.ToString();
		this.Rune_FightBack(attacker, damage, _attackType);
		this.tempdefname = RUNELIST.AMBITIOUS.ToString();
		// Most chance-based runes use the same gate seen here: a roll below appearPer, plus a
		// skillCoolList entry for the rune that exists and is true.
		if (this.IsEquipRune(this.tempdefname))
		{
			this.randf = Constants.GetRandRuneSkillPercent();
			if (this.randf < DataBase.Instance.runeInfoList[this.tempdefname].appearPer && this.skillCoolList.ContainsKey(this.tempdefname) && this.skillCoolList[this.tempdefname])
			{
				// Grants INVINCIBLE with value 0, passing attrivalue[0] as the duration argument.
				this.AddBuff(UnitBuffType.INVINCIBLE, 0f, DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[0], false, true);
				this.CompleteDefRune(null, this.tempdefname);
			}
		}
		// Tiers are tried from 5 down to 1, each as its own rune name. Only two slots are checked
		// by IsEquipRune, so at most two of these can fire on one hit.
		this.tempdefname = RUNELIST.DEVILPOWER5.ToString();
		this.Rune_DevilPower();
		this.tempdefname = RUNELIST.DEVILPOWER4.ToString();
		this.Rune_DevilPower();
		this.tempdefname = RUNELIST.DEVILPOWER3.ToString();
		this.Rune_DevilPower();
		this.tempdefname = RUNELIST.DEVILPOWER2.ToString();
		this.Rune_DevilPower();
		this.tempdefname = RUNELIST.DEVILPOWER1.ToString();
		this.Rune_DevilPower();
		// The ice shield has no chance roll. It fires on any hit while its cooldown flag is true
		// and an attacker character exists, so hits from buildings do not trigger it.
		if (this.IsEquipRune(RUNELIST.SH_ICESHIELD.ToString()) && this.skillCoolList.ContainsKey(RUNELIST.SH_ICESHIELD.ToString()) && this.skillCoolList[RUNELIST.SH_ICESHIELD.ToString()] && attacker != null)
		{
			attacker.StartIcicleEffect((float)DataBase.Instance.runeInfoList[RUNELIST.SH_ICESHIELD.ToString()].attrivalue[0]);
			// The cooldown is started directly rather than through CompleteDefRune, so BashScaleUp
			// is not called for this rune.
			this.skillCoroutine.Add(base.StartCoroutine(this.SkillCoolCheck(RUNELIST.SH_ICESHIELD.ToString(), DataBase.Instance.runeInfoList[RUNELIST.SH_ICESHIELD.ToString()].cooltime)));
		}
		// Pushes the attacker away from this unit's position, then starts its own cooldown as the
		// ice shield does.
		if (this.IsEquipRune(RUNELIST.SH_PUSHSHIELD.ToString()) && this.skillCoolList.ContainsKey(RUNELIST.SH_PUSHSHIELD.ToString()) && this.skillCoolList[RUNELIST.SH_PUSHSHIELD.ToString()] && attacker != null)
		{
			attacker.SetKnockBack(base.transform.localPosition);
			this.skillCoroutine.Add(base.StartCoroutine(this.SkillCoolCheck(RUNELIST.SH_PUSHSHIELD.ToString(), DataBase.Instance.runeInfoList[RUNELIST.SH_PUSHSHIELD.ToString()].cooltime)));
		}
		this.tempdefname = RUNELIST.WEAPONBREAK5.ToString();
		this.Rune_WeaponBreak(attacker);
		this.tempdefname = RUNELIST.WEAPONBREAK4.ToString();
		this.Rune_WeaponBreak(attacker);
		this.tempdefname = RUNELIST.WEAPONBREAK3.ToString();
		this.Rune_WeaponBreak(attacker);
		this.tempdefname = RUNELIST.WEAPONBREAK2.ToString();
		this.Rune_WeaponBreak(attacker);
		this.tempdefname = RUNELIST.WEAPONBREAK1.ToString();
		this.Rune_WeaponBreak(attacker);
		// Every tribe rune is offered on each hit. Rune_DuelTribe itself filters by the attacker's
		// tribe, so at most the runes of one tribe can add to the reduction.
		this.tempdefname = RUNELIST.DEFENCE_GOBLIN5.ToString();
		this.Rune_DuelTribe(attacker);
		this.tempdefname = RUNELIST.DEFENCE_GOBLIN4.ToString();
		this.Rune_DuelTribe(attacker);
		this.tempdefname = RUNELIST.DEFENCE_GOBLIN3.ToString();
		this.Rune_DuelTribe(attacker);
		this.tempdefname = RUNELIST.DEFENCE_SKELETON5.ToString();
		this.Rune_DuelTribe(attacker);
		this.tempdefname = RUNELIST.DEFENCE_SKELETON4.ToString();
		this.Rune_DuelTribe(attacker);
		this.tempdefname = RUNELIST.DEFENCE_SKELETON3.ToString();
		this.Rune_DuelTribe(attacker);
		this.tempdefname = RUNELIST.DEFENCE_GABBY5.ToString();
		this.Rune_DuelTribe(attacker);
		this.tempdefname = RUNELIST.DEFENCE_GABBY4.ToString();
		this.Rune_DuelTribe(attacker);
		this.tempdefname = RUNELIST.DEFENCE_GABBY3.ToString();
		this.Rune_DuelTribe(attacker);
		this.tempdefname = RUNELIST.DEFENCE_MUMMY5.ToString();
		this.Rune_DuelTribe(attacker);
		this.tempdefname = RUNELIST.DEFENCE_MUMMY4.ToString();
		this.Rune_DuelTribe(attacker);
		this.tempdefname = RUNELIST.DEFENCE_MUMMY3.ToString();
		this.Rune_DuelTribe(attacker);
		// TWOEDGED runes apply CHANGE_DEF_POWER and OVERLOAD runes apply CHANGE_MDEF_POWER, both
		// through the same helper.
		this.tempdefname = RUNELIST.TWOEDGED5.ToString();
		this.Rune_ChangeDefPower(UnitBuffType.CHANGE_DEF_POWER);
		this.tempdefname = RUNELIST.TWOEDGED4.ToString();
		this.Rune_ChangeDefPower(UnitBuffType.CHANGE_DEF_POWER);
		this.tempdefname = RUNELIST.OVERLOAD5.ToString();
		this.Rune_ChangeDefPower(UnitBuffType.CHANGE_MDEF_POWER);
		this.tempdefname = RUNELIST.OVERLOAD4.ToString();
		this.Rune_ChangeDefPower(UnitBuffType.CHANGE_MDEF_POWER);
		this.tempdefname = RUNELIST.ICEARMOR.ToString();
		if (this.IsEquipRune(this.tempdefname))
		{
			this.randf = Constants.GetRandRuneSkillPercent();
			if (this.randf < DataBase.Instance.runeInfoList[this.tempdefname].appearPer && this.skillCoolList.ContainsKey(this.tempdefname) && this.skillCoolList[this.tempdefname])
			{
				// Unity's bool conversion is also false for a destroyed attacker. The cooldown
				// still starts when there is no attacker to slow.
				if (attacker)
				{
					// Gives the attacker an ATTACKSPEED_PER buff of attrivalue[1], passing
					// attrivalue[0] as the duration argument.
					attacker.AddBuff(UnitBuffType.ATTACKSPEED_PER, DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[1], DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[0], true, true);
				}
				this.CompleteDefRune(attacker, this.tempdefname);
			}
		}
		this.tempdefname = RUNELIST.SHOUT5.ToString();
		this.Rune_Shout();
		this.tempdefname = RUNELIST.SHOUT4.ToString();
		this.Rune_Shout();
		this.tempdefname = RUNELIST.MIRRORARMOR.ToString();
		if (this.IsEquipRune(this.tempdefname))
		{
			this.randf = Constants.GetRandRuneSkillPercent();
			if (this.randf < DataBase.Instance.runeInfoList[this.tempdefname].appearPer && this.skillCoolList.ContainsKey(this.tempdefname) && this.skillCoolList[this.tempdefname])
			{
				if (attacker)
				{
					// Mirror armor sends the full incoming damage back to whichever source is
					// present: a character, a building, or both.
					attacker.SetHp(null, null, "long", _attackType, damage, 0f, false, false);
				}
				if (attackbuild)
				{
					attackbuild.SetHp(null, damage);
				}
				this.CompleteDefRune(attacker, this.tempdefname);
			}
		}
		this.tempdefname = RUNELIST.GABY_MADNESS.ToString();
		// Madness has no chance roll. It fires whenever the rune is equipped and its cooldown flag
		// is true.
		if (this.IsEquipRune(this.tempdefname) && this.skillCoolList.ContainsKey(this.tempdefname) && this.skillCoolList[this.tempdefname])
		{
			if (this.enemyType == "our")
			{
				for (int i = 0; i < this.menuMng.npcMng.solidierTransList.Count; i++)
				{
					// Trans lists and soldier lists are read with the same index, so the two lists
					// must stay parallel: entry i of one belongs to entry i of the other.
					if (UnityEngine.Vector3.Distance(base.transform.localPosition, this.menuMng.npcMng.solidierTransList[i].localPosition) < 200f)
					{
						// Allies within 200 local units get POWER_PER of attrivalue[1] and
						// ATTACKSPEED_PER of attrivalue[2], both with attrivalue[0] as the
						// duration argument.
						this.menuMng.npcMng.solidierList[i].AddBuff(UnitBuffType.POWER_PER, DataBase.Instance.runeInfoList[RUNELIST.GABY_MADNESS.ToString()].attrivalue[1], DataBase.Instance.runeInfoList[RUNELIST.GABY_MADNESS.ToString()].attrivalue[0], true, true);
						this.menuMng.npcMng.solidierList[i].AddBuff(UnitBuffType.ATTACKSPEED_PER, DataBase.Instance.runeInfoList[RUNELIST.GABY_MADNESS.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.GABY_MADNESS.ToString()].attrivalue[0], true, true);
					}
				}
			}
			if (this.enemyType == "enemy")
			{
				for (int j = 0; j < this.menuMng.npcMng.AIsolidierTransList.Count; j++)
				{
					if (UnityEngine.Vector3.Distance(base.transform.localPosition, this.menuMng.npcMng.AIsolidierTransList[j].localPosition) < 200f)
					{
						this.menuMng.npcMng.AIsolidierList[j].AddBuff(UnitBuffType.POWER_PER, DataBase.Instance.runeInfoList[RUNELIST.GABY_MADNESS.ToString()].attrivalue[1], DataBase.Instance.runeInfoList[RUNELIST.GABY_MADNESS.ToString()].attrivalue[0], true, true);
						this.menuMng.npcMng.AIsolidierList[j].AddBuff(UnitBuffType.ATTACKSPEED_PER, DataBase.Instance.runeInfoList[RUNELIST.GABY_MADNESS.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.GABY_MADNESS.ToString()].attrivalue[0], true, true);
					}
				}
			}
			this.CompleteDefRune(null, this.tempdefname);
		}
		this.tempdefname = RUNELIST.GB_WARCRY.ToString();
		if (this.IsEquipRune(this.tempdefname) && this.skillCoolList.ContainsKey(this.tempdefname) && this.skillCoolList[this.tempdefname])
		{
			// War cry targets the opposing side: an "our" unit walks the AI lists and an "enemy"
			// unit walks the player lists.
			if (this.enemyType == "our")
			{
				for (int k = 0; k < this.menuMng.npcMng.AIsolidierTransList.Count; k++)
				{
					if (UnityEngine.Vector3.Distance(base.transform.localPosition, this.menuMng.npcMng.AIsolidierTransList[k].localPosition) < 200f)
					{
						this.menuMng.npcMng.AIsolidierList[k].AddBuff(UnitBuffType.GOBLINBIG_WARCRY, 0f, DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[0], false, true);
					}
				}
			}
			if (this.enemyType == "enemy")
			{
				for (int l = 0; l < this.menuMng.npcMng.solidierTransList.Count; l++)
				{
					if (UnityEngine.Vector3.Distance(base.transform.localPosition, this.menuMng.npcMng.solidierTransList[l].localPosition) < 200f)
					{
						this.menuMng.npcMng.solidierList[l].AddBuff(UnitBuffType.GOBLINBIG_WARCRY, 0f, DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[0], false, true);
					}
				}
			}
			this.CompleteDefRune(null, this.tempdefname);
		}
		this.tempdefname = RUNELIST.MM_FLAG.ToString();
		if (this.IsEquipRune(this.tempdefname) && this.skillCoolList.ContainsKey(this.tempdefname) && this.skillCoolList[this.tempdefname])
		{
			// ActiveBullet returns -1 when no totem bullet can be taken. In that case the flag's
			// buff logic below still runs, only without the visual.
			this.bulletNum = this.menuMng.bulletMng.ActiveBullet("totem");
			if (this.bulletNum != -1)
			{
				WorldBattle_Bullet_Totem bulletTotem = this.menuMng.bulletMng.GetBulletTotem(this.bulletNum);
				// The flag stays at the position where the rune fired. MummyFlag measures distance
				// from flagPos, not from this unit's current position.
				this.flagPos = this.trans.localPosition;
				if (this.enemyType == "our")
				{
					bulletTotem.Init(this.elemental, this.attackType, this.trans.localPosition, UnityEngine.Vector3.zero, this.menuMng.GetCollections("common_effect"), "flag_big_", 9, 0.05f, false, false, false);
					bulletTotem.SetTargetInfo(this.bulletNum, string.Empty, string.Empty, true, 0f, string.Empty, 0f, 0f);
				}
				else if (this.enemyType == "enemy")
				{
					bulletTotem.Init(this.elemental, this.attackType, this.trans.localPosition, UnityEngine.Vector3.zero, this.menuMng.GetCollections("common_effect"), "flag_big_", 9, 0.05f, false, false, false);
					bulletTotem.SetTargetInfo(this.bulletNum, string.Empty, string.Empty, true, 0f, string.Empty, 0f, 0f);
				}
				bulletTotem.SetScale(0.1f);
				bulletTotem.SetUnder(this.menuMng.GetCollections("gameobj"), "alpha", -1, 0f, 0, false);
				bulletTotem.SetScale("under", 0f);
				bulletTotem.SetTotemDirPos(12f);
				bulletTotem.SetTotemScale(1f);
				bulletTotem.SetTotem();
				bulletTotem.SetDeathless();
				// The totem is destroyed after attrivalue[0], the same delay used below to call
				// FinishMummyFlag.
				bulletTotem.SetDestroy(DataBase.Instance.runeInfoList[RUNELIST.MM_FLAG.ToString()].attrivalue[0]);
			}
			this.isFlag = true;
			// The first pass runs immediately. MummyFlag then reschedules itself every second
			// until FinishMummyFlag cancels the pending call.
			this.MummyFlag();
			base.Invoke("FinishMummyFlag", DataBase.Instance.runeInfoList[RUNELIST.MM_FLAG.ToString()].attrivalue[0]);
			this.CompleteDefRune(null, this.tempdefname);
		}
		// Only Rune_DuelTribe adds to tempdefreduce, so this is 0 unless a matching tribe rune is
		// equipped.
		return this.tempdefreduce;
	}

	/// <summary>
	/// Shared finish step for a fired rune: BashScaleUp runs first, then a SkillCoolCheck coroutine
	/// starts with the rune's cooltime. The coroutine handle is kept in skillCoroutine.
	/// </summary>
	private void CompleteDefRune(WorldBattle_Character attacker, string runename)
	{
		this.BashScaleUp();
		this.skillCoroutine.Add(base.StartCoroutine(this.SkillCoolCheck(runename, DataBase.Instance.runeInfoList[runename].cooltime)));
	}

	/// <summary>
	/// Answers whether runename sits in either of this unit's two rune slots. A mySolNum of -1 or
	/// an active NOSKILL buff makes every rune count as not equipped.
	/// </summary>
	public bool IsEquipRune(string runename)
	{
		if (this.mySolNum == -1)
		{
			return false;
		}
		if (this.IsBuff(UnitBuffType.NOSKILL))
		{
			return false;
		}
		if (this.enemyType == "our")
		{
			// Player units look up their slots 0 and 1 in saved data by myname.
			if (SaveLoadManager.Instance.GetEquipRune(this.myname, 0) == runename)
			{
				return true;
			}
			if (SaveLoadManager.Instance.GetEquipRune(this.myname, 1) == runename)
			{
				return true;
			}
		}
		else
		{
			// Any enemyType other than "our" reads the two CommonValue arrays at index mySolNum,
			// so mySolNum must be a valid index there.
			if (CommonValue.Instance.worldbattle_solidier_rune1[this.mySolNum] == runename)
			{
				return true;
			}
			if (CommonValue.Instance.worldbattle_solidier_rune2[this.mySolNum] == runename)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Picks the next special attack from the unit's two rune slots. Slot 0 is tried before slot 1,
	/// and the loop stops at the first rune that passes its roll and cooldown, so at most one
	/// attack rune fires per call.
	/// </summary>
	protected void SearchRuneAttack()
	{
		if (this.IsBuff(UnitBuffType.NOSKILL))
		{
			return;
		}
		if (this.mySolNum == -1)
		{
			return;
		}
		for (int i = 0; i < 2; i++)
		{
			if (this.enemyType == "enemy")
			{
				if (i == 0)
				{
					this.tempstr = CommonValue.Instance.worldbattle_solidier_rune1[this.mySolNum];
				}
				else
				{
					this.tempstr = CommonValue.Instance.worldbattle_solidier_rune2[this.mySolNum];
				}
			}
			else
			{
				// Player slots are read here by GetAnimalName(), while IsEquipRune reads them by
				// myname.
				this.tempstr = SaveLoadManager.Instance.GetEquipRune(this.GetAnimalName(), i);
			}
			// A slot value of "x" is skipped.
			if (this.tempstr != "x")
			{
				if (DataBase.Instance.runeInfoList[this.tempstr].type == "attack")
				{
					// Only "attack" type runes other than SH_SKYSOLDIER whose names are also
					// defined in Constants.RuneType_WORLD can be chosen here.
					if (this.tempstr != RUNELIST.SH_SKYSOLDIER.ToString())
					{
						if (System.Enum.IsDefined(typeof(Constants.RuneType_WORLD), this.tempstr))
						{
							this.randf = Constants.GetRandRuneSkillPercent();
							if (this.randf < DataBase.Instance.runeInfoList[this.tempstr].appearPer && this.skillCoolList.ContainsKey(this.tempstr) && this.skillCoolList[this.tempstr])
							{
								// nextAttack becomes the numeric value of the matching
								// RuneType_WORLD member. When nothing fires, nextAttack is not
								// reset and keeps its previous value.
								this.nextAttack = (int)(Constants.RuneType_WORLD)System.Enum.Parse(typeof(Constants.RuneType_WORLD), this.tempstr);
								this.skillCoroutine.Add(base.StartCoroutine(this.SkillCoolCheck(this.tempstr, DataBase.Instance.runeInfoList[this.tempstr].cooltime)));
								break;
							}
						}
					}
				}
			}
		}
		// fastattack is recomputed from nextAttack on every call, including when no rune fired
		// this time.
		this.fastattack = false;
		switch (this.nextAttack)
		{
		case 11:
		case 22:
		case 23:
		case 85:
			// For nextAttack 11, 22, 23 or 85, fastattack is turned on and fastcount restarts at
			// 0. Every other value leaves fastattack false.
			this.fastattack = true;
			this.fastcount = 0;
			break;
		}
	}

	/// <summary>
	/// Spawns a "boom" bullet at this unit's position that deals GetFinalPower(0.4f), with a 72 by
	/// 20 collider scaled by this unit's x scale.
	/// </summary>
	private void Rune_Shout()
	{
		if (this.IsEquipRune(this.tempdefname))
		{
			this.randf = Constants.GetRandRuneSkillPercent();
			if (this.randf < DataBase.Instance.runeInfoList[this.tempdefname].appearPer && this.skillCoolList.ContainsKey(this.tempdefname) && this.skillCoolList[this.tempdefname])
			{
				this.bulletNum = this.menuMng.bulletMng.ActiveBullet("boom");
				if (this.bulletNum != -1)
				{
					WorldBattle_Bullet_Bomb bulletBomb = this.menuMng.bulletMng.GetBulletBomb(this.bulletNum);
					bulletBomb.Init(this.elemental, this.attackType, this.trans.localPosition, UnityEngine.Vector3.zero, this.menuMng.GetCollections("gameobj"), "alpha", 2, 0f, true, false, false);
					bulletBomb.SetTargetInfo(this.bulletNum, "Solidier", "EnemyBody", true, this.GetFinalPower(0.4f), "OverDue", 0f, 0f);
					bulletBomb.SetOpenCollider();
					bulletBomb.SetScale(this.trans.localScale.x);
					bulletBomb.SetCollider(UnityEngine.Vector3.zero, new UnityEngine.Vector3(72f, 20f, 1f));
				}
				// The cooldown starts even when ActiveBullet returned -1 and no bomb was spawned.
				this.CompleteDefRune(null, this.tempdefname);
			}
		}
	}

	/// <summary>
	/// Puts bufftype on this unit with value 0, passing attrivalue[0] as the duration argument.
	/// DefenceRune chooses between the physical and magic defence buff types through the bufftype
	/// parameter.
	/// </summary>
	private void Rune_ChangeDefPower(UnitBuffType bufftype)
	{
		if (this.IsEquipRune(this.tempdefname))
		{
			this.randf = Constants.GetRandRuneSkillPercent();
			if (this.randf < DataBase.Instance.runeInfoList[this.tempdefname].appearPer && this.skillCoolList.ContainsKey(this.tempdefname) && this.skillCoolList[this.tempdefname])
			{
				this.AddBuff(bufftype, 0f, DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[0], false, true);
				this.CompleteDefRune(null, this.tempdefname);
			}
		}
	}

	/// <summary>
	/// On a successful roll the attacker gets a POWER_PER buff of attrivalue[1] with attrivalue[0]
	/// as the duration argument, and is knocked back from this unit's position.
	/// </summary>
	private void Rune_WeaponBreak(WorldBattle_Character attacker)
	{
		if (this.IsEquipRune(this.tempdefname))
		{
			this.randf = Constants.GetRandRuneSkillPercent();
			if (this.randf < DataBase.Instance.runeInfoList[this.tempdefname].appearPer && this.skillCoolList.ContainsKey(this.tempdefname) && this.skillCoolList[this.tempdefname])
			{
				if (attacker)
				{
					attacker.AddBuff(UnitBuffType.POWER_PER, DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[1], DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[0], true, true);
					attacker.SetKnockBack(this.trans.localPosition);
				}
				// The cooldown starts even when no attacker character was passed.
				this.CompleteDefRune(attacker, this.tempdefname);
			}
		}
	}

	/// <summary>
	/// No chance roll or cooldown check here. An equipped tribe rune adds attrivalue[0] to the
	/// reduction on every hit from an attacker of the rune's tribe.
	/// </summary>
	private void Rune_DuelTribe(WorldBattle_Character attacker)
	{
		if (attacker)
		{
			// StartsWith lets the 5, 4 and 3 tiers all match one tribe. For example, an attacker
			// whose tribeType prints as GOBLIN matches DEFENCE_GOBLIN5, DEFENCE_GOBLIN4 and
			// DEFENCE_GOBLIN3.
			if (this.tempdefname.StartsWith("DEFENCE_" + attacker.tribeType.ToString()))
			{
				if (this.IsEquipRune(this.tempdefname))
				{
					this.tempdefreduce += DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[0];
					// Each matching hit also calls BashScaleUp and starts another SkillCoolCheck
					// coroutine, because no cooldown flag is read before this point.
					this.CompleteDefRune(null, this.tempdefname);
				}
			}
		}
	}

	/// <summary>
	/// Reflects a share of the incoming hit onto the attacker. The share is damage times
	/// attrivalue[0], so 100 damage with attrivalue[0] of 0.3 returns 30.
	/// </summary>
	private void Rune_FightBack(WorldBattle_Character attacker, float damage, string _attackType)
	{
		if (this.IsEquipRune(this.tempdefname))
		{
			this.randf = Constants.GetRandRuneSkillPercent();
			if (this.randf < DataBase.Instance.runeInfoList[this.tempdefname].appearPer && this.skillCoolList.ContainsKey(this.tempdefname) && this.skillCoolList[this.tempdefname])
			{
				if (attacker)
				{
					// The reflected damage is dealt through SetHp with "long" and the original
					// attack type, and without a source character.
					attacker.SetHp(null, null, "long", _attackType, damage * DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[0], 0f, false, false);
				}
				this.CompleteDefRune(attacker, this.tempdefname);
			}
		}
	}

	/// <summary>
	/// Buffs this unit with POWER_PER of attrivalue[1] and ATTACKSPEED_PER of attrivalue[2], both
	/// using attrivalue[0] as the duration argument.
	/// </summary>
	private void Rune_DevilPower()
	{
		if (this.IsEquipRune(this.tempdefname))
		{
			this.randf = Constants.GetRandRuneSkillPercent();
			if (this.randf < DataBase.Instance.runeInfoList[this.tempdefname].appearPer && this.skillCoolList.ContainsKey(this.tempdefname) && this.skillCoolList[this.tempdefname])
			{
				this.AddBuff(UnitBuffType.POWER_PER, DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[1], DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[0], false, true);
				this.AddBuff(UnitBuffType.ATTACKSPEED_PER, DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[2], DataBase.Instance.runeInfoList[this.tempdefname].attrivalue[0], false, true);
				this.CompleteDefRune(null, this.tempdefname);
			}
		}
	}

	/// <summary>
	/// Ends the flag effect. It cancels the next scheduled MummyFlag pass and removes MUMMY_FLAG
	/// from every unit of this side, whether or not it is near the flag.
	/// </summary>
	private void FinishMummyFlag()
	{
		// Without this cancel, MummyFlag would keep rescheduling itself every second.
		base.CancelInvoke("MummyFlag");
		if (this.enemyType == "our")
		{
			for (int i = 0; i < this.menuMng.npcMng.solidierList.Count; i++)
			{
				this.menuMng.npcMng.solidierList[i].DeleteBuff(UnitBuffType.MUMMY_FLAG);
			}
		}
		else if (this.enemyType == "enemy")
		{
			for (int j = 0; j < this.menuMng.npcMng.AIsolidierList.Count; j++)
			{
				this.menuMng.npcMng.AIsolidierList[j].DeleteBuff(UnitBuffType.MUMMY_FLAG);
			}
		}
	}

	/// <summary>
	/// Runs once per second while isFlag is set. Each pass gives MUMMY_FLAG to same-side units
	/// inside the radius that lack it.
	/// </summary>
	private void MummyFlag()
	{
		if (this.isFlag)
		{
			if (this.enemyType == "our")
			{
				for (int i = 0; i < this.menuMng.npcMng.solidierList.Count; i++)
				{
					// The radius is attrivalue[2] divided by 3, so a stored 600 gives 200 local
					// units around flagPos.
					if (UnityEngine.Vector3.Distance(this.menuMng.npcMng.solidierTransList[i].localPosition, this.flagPos) < DataBase.Instance.runeInfoList[RUNELIST.MM_FLAG.ToString()].attrivalue[2] / 3f)
					{
						if (!this.menuMng.npcMng.solidierList[i].IsBuff(UnitBuffType.MUMMY_FLAG))
						{
							// The buff is added with -1f as its duration argument. It stays on a
							// unit even after the unit leaves the radius, and only FinishMummyFlag
							// deletes it.
							this.menuMng.npcMng.solidierList[i].AddBuff(UnitBuffType.MUMMY_FLAG, DataBase.Instance.runeInfoList[RUNELIST.MM_FLAG.ToString()].attrivalue[1], -1f, true, true);
						}
					}
				}
			}
			else if (this.enemyType == "enemy")
			{
				for (int j = 0; j < this.menuMng.npcMng.AIsolidierList.Count; j++)
				{
					if (UnityEngine.Vector3.Distance(this.menuMng.npcMng.AIsolidierTransList[j].localPosition, this.flagPos) < DataBase.Instance.runeInfoList[RUNELIST.MM_FLAG.ToString()].attrivalue[2] / 3f)
					{
						if (!this.menuMng.npcMng.AIsolidierList[j].IsBuff(UnitBuffType.MUMMY_FLAG))
						{
							this.menuMng.npcMng.AIsolidierList[j].AddBuff(UnitBuffType.MUMMY_FLAG, DataBase.Instance.runeInfoList[RUNELIST.MM_FLAG.ToString()].attrivalue[1], -1f, true, true);
						}
					}
				}
			}
			// Schedules the next pass. The chain only stops when FinishMummyFlag cancels it.
			base.Invoke("MummyFlag", 1f);
		}
	}
}
