/*
 * Keeps a battle character's list of timed stat modifiers and on-screen status effects, and also
 * looks up bullet spawn offsets and handles rune skill cooldown flags. Every change to buffList
 * (AddBuff, the Delete methods, FinishBuff, TimeCheckBuff) is followed by BuffSum, which rebuilds
 * the aggregated buff fields and derived stats from scratch. Changes are also followed by
 * RealSort, which redraws up to three status symbols, either directly or once the falling-symbol
 * animation ends. Icicle, stun, burn, airbone and shield effects first check the immunity flags
 * and the current state string, then start name-based coroutines and Invoke timers that later undo
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class WorldBattle_Character : MonoBehaviour
{
	/// <summary>
	/// Picks a spawn offset from a fixed table keyed by myname and angle, writes it into the
	/// bulletPos field and returns that field; a name or angle not in the tables leaves bulletPos
	/// as it was.
	/// </summary>
	private Vector3 StartBulletPos()
	{
		// The five names in the first group share one table; each table covers the sixteen angle
		// values 0, 22, 45 and so on up to 337.
		switch (myname)
		{
		case "hark":
		case "frank":
		case "miho":
		case "drain":
		case "skeletonarcher":
		{
			switch (angle)
			{
			case 0:
				bulletPos = new Vector3(4f, 35f, 0f);
				break;
			case 22:
				bulletPos = new Vector3(17f, 27f, 0f);
				break;
			case 45:
				bulletPos = new Vector3(25f, 24f, 0f);
				break;
			case 67:
				bulletPos = new Vector3(16f, 18f, 0f);
				break;
			case 90:
				bulletPos = new Vector3(30f, 13f, 0f);
				break;
			case 112:
				bulletPos = new Vector3(26f, 8f, 0f);
				break;
			case 135:
				bulletPos = new Vector3(19f, 5f, 0f);
				break;
			case 157:
				bulletPos = new Vector3(8f, 0f, 0f);
				break;
			case 180:
				bulletPos = new Vector3(0f, -5f, 0f);
				break;
			case 202:
				bulletPos = new Vector3(-8f, 0f, 0f);
				break;
			case 225:
				bulletPos = new Vector3(-8f, 8f, 0f);
				break;
			case 247:
				bulletPos = new Vector3(-11f, 12f, 0f);
				break;
			case 270:
				bulletPos = new Vector3(-21f, 15f, 0f);
				break;
			case 292:
				bulletPos = new Vector3(-13f, 18f, 0f);
				break;
			case 315:
				bulletPos = new Vector3(-10f, 26f, 0f);
				break;
			case 337:
				bulletPos = new Vector3(-5f, 34f, 0f);
				break;
			}
		}
			break;
		case "reapermagic":
		{
			switch (angle)
			{
			case 0:
				bulletPos = new Vector3(9f, 52f, 0f);
				break;
			case 22:
				bulletPos = new Vector3(0f, 55f, 0f);
				break;
			case 45:
				bulletPos = new Vector3(16f, 46f, 0f);
				break;
			case 67:
				bulletPos = new Vector3(21f, 38f, 0f);
				break;
			case 90:
				bulletPos = new Vector3(21f, 26f, 0f);
				break;
			case 112:
				bulletPos = new Vector3(20f, 18f, 0f);
				break;
			case 135:
				bulletPos = new Vector3(15f, 11f, 0f);
				break;
			case 157:
				bulletPos = new Vector3(8f, 7f, 0f);
				break;
			case 180:
				bulletPos = new Vector3(0f, 4f, 0f);
				break;
			case 202:
				bulletPos = new Vector3(-8f, 6f, 0f);
				break;
			case 225:
				bulletPos = new Vector3(-15f, 11f, 0f);
				break;
			case 247:
				bulletPos = new Vector3(-19f, 18f, 0f);
				break;
			case 270:
				bulletPos = new Vector3(-21f, 24f, 0f);
				break;
			case 292:
				bulletPos = new Vector3(-19f, 34f, 0f);
				break;
			case 315:
				bulletPos = new Vector3(-16f, 44f, 0f);
				break;
			case 337:
				bulletPos = new Vector3(-9f, 51f, 0f);
				break;
			}
		}
			break;
		case "goblinmagic":
		{
			switch (angle)
			{
			case 0:
				bulletPos = new Vector3(0f, 46f, 0f);
				break;
			case 22:
				bulletPos = new Vector3(18f, 41f, 0f);
				break;
			case 45:
				bulletPos = new Vector3(33f, 30f, 0f);
				break;
			case 67:
				bulletPos = new Vector3(34f, 20f, 0f);
				break;
			case 90:
				bulletPos = new Vector3(34f, 11f, 0f);
				break;
			case 112:
				bulletPos = new Vector3(33f, 2f, 0f);
				break;
			case 135:
				bulletPos = new Vector3(25f, -5f, 0f);
				break;
			case 157:
				bulletPos = new Vector3(13f, -10f, 0f);
				break;
			case 180:
				bulletPos = new Vector3(0f, -12f, 0f);
				break;
			case 202:
				bulletPos = new Vector3(-20f, -8f, 0f);
				break;
			case 225:
				bulletPos = new Vector3(-29f, 2f, 0f);
				break;
			case 247:
				bulletPos = new Vector3(-34f, 9f, 0f);
				break;
			case 270:
				bulletPos = new Vector3(-35f, 15f, 0f);
				break;
			case 292:
				bulletPos = new Vector3(-33f, 25f, 0f);
				break;
			case 315:
				bulletPos = new Vector3(-28f, 36f, 0f);
				break;
			case 337:
				bulletPos = new Vector3(-15f, 43f, 0f);
				break;
			}
		}
			break;
		}
		// Returns the field rather than a local, so an unmatched name or angle yields whatever
		// offset an earlier call stored.
		return bulletPos;
	}

	/*GetValue*/
	public int GetMyCol()
	{
		return myCol;
	}

	public int GetMyRow()
	{
		return myRow;
	}

	public string GetAttackIndex()
	{
		return attackIndex;
	}

	public string GetState()
	{
		return state;
	}

	/*ETC*/
	private int checkSupportAttack(string tempname, int checkattack)
	{
		// Returns -1 while a NOSKILL buff is present, checkattack when the equipped rune fires,
		// and 1000 when it does not fire. It fires only when the random roll is below the rune's
		// appearPer and its skillCoolList flag is true.
		if (IsBuff(UnitBuffType.NOSKILL))
		{
			return -1;
		}
		if (this.IsEquipRune(tempname))
		{
			this.randf = Constants.GetRandRuneSkillPercent();
			if (this.randf < DataBase.Instance.runeInfoList[tempname].appearPer && this.skillCoolList.ContainsKey(tempname) && this.skillCoolList[tempname])
			{
				// Firing the rune queues checkattack as the next attack, starts the skill
				// animation loop and hands the rune name to CompleteDefRune.
				this.fastattack = false;
				this.nextAttack = checkattack;
				base.StartCoroutine("SkillPingAnimationLoop");
				this.CompleteDefRune(null, tempname);
				return checkattack;
			}
		}
		return 1000;
	}

	private void SetPosZero()
	{
		// Setting from and to both to the current position makes the tween run for dirTime without
		// moving the character, and the empty callback name means nothing is called when it
		// finishes.
		Vector3 localPosition = this.trans.localPosition;
		this.dirLoadList.Clear();
		this.tweenPos.from = localPosition;
		this.tweenPos.to = localPosition;
		this.tweenPos.duration = this.dirTime;
		this.tweenPos.callWhenFinished = string.Empty;
		this.tweenPos.ResetToBeginning();
		this.tweenPos.PlayForward();
	}

	/*Buff*/

	public bool IsBuff(UnitBuffType _name)
	{
		// Matches on buff type only, whatever its value or remaining time.
		for (int i = 0; i < this.buffList.Count; i++)
		{
			if (this.buffList[i].name == _name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Classifies each entry again with IsHappy from its name and value; it does not read the
	/// stored isHappy field that the Delete methods use.
	/// </summary>
	public bool IsUnHappyBuff()
	{
		for (int i = 0; i < this.buffList.Count; i++)
		{
			if (!WorldBattle_Character.IsHappy(this.buffList[i].name, this.buffList[i].value))
			{
				return true;
			}
		}
		return false;
	}

	private static bool IsHappy(UnitBuffType _name, float _value)
	{
		// Types not listed here, such as CHAOS, DRAINCURSE, WEAK, NOSKILL and MUMMY_FLAG, fall
		// through to false and so count as unhappy.
		switch (_name)
		{
		case UnitBuffType.POWER_AB:
		case UnitBuffType.POWER_PER:
		case UnitBuffType.MOVESPEED_AB:
		case UnitBuffType.MOVESPEED_PER:
		case UnitBuffType.SCOPE_AB:
		case UnitBuffType.SCOPE_PER:
		case UnitBuffType.DEF_PER:
		case UnitBuffType.MDEF_PER:
		case UnitBuffType.GOBLINBIG_GOBLIN_BUFF:
		case UnitBuffType.GOBLINBIG_GABBY_BUFF:
			if (_value > 0f)
			{
				return true;
			}
			return false;
		// For this group the sign is inverted: ATTACKSPEED_PER with +0.2 counts as unhappy, and 0
		// or a negative value counts as happy.
		case UnitBuffType.ATTACKSPEED_AB:
		case UnitBuffType.ATTACKSPEED_PER:
		case UnitBuffType.DAMAGEREDUCE_AB:
		case UnitBuffType.DAMAGEREDUCE_PER:
			if (_value > 0f)
			{
				return false;
			}
			return true;
		case UnitBuffType.PUDDLESPEED:
		case UnitBuffType.PUDDLEDAMAGE:
		case UnitBuffType.NOATTACK:
		case UnitBuffType.NOMOVE:
		case UnitBuffType.HURT:
			return false;
		// These two count as happy regardless of their value.
		case UnitBuffType.INVINCIBLE:
		case UnitBuffType.EGNORE_STATEBAD:
			return true;
		}
		return false;
	}

	public void AddBuff(UnitBuffType _type, float _value, float _time, bool _isview = true, bool _isSameDelete = true)
	{
		// Dead characters take no new entries at all.
		if (this.isDead)
		{
			return;
		}
		// While any immunity flag is set, only entries IsHappy approves get through; for example a
		// POWER_PER of -0.1 is dropped.
		if ((this.buff_egnore_statebad || this.egnore_statebad || this.isInvincible) && !WorldBattle_Character.IsHappy(_type, _value))
		{
			return;
		}
		// Checked for every incoming type with no IsHappy test, so while an EGNOREDEBUFF entry
		// exists, beneficial entries are rejected as well.
		if (this.IsBuff(UnitBuffType.EGNOREDEBUFF))
		{
			return;
		}
		// With _isSameDelete the first existing entry of the same type is replaced. Without it,
		// entries stack and BuffSum adds their values, so two POWER_PER entries of 0.1 give
		// buff_power_per 0.2.
		if (_isSameDelete)
		{
			this.isBuffDelete = false;
			for (int i = 0; i < this.buffList.Count; i++)
			{
				if (this.buffList[i].name == _type)
				{
					this.isBuffDelete = true;
					this.deleteBuffIndex = i;
					break;
				}
			}
			if (this.isBuffDelete)
			{
				this.buffList.RemoveAt(this.deleteBuffIndex);
			}
		}
		this.buffList.Add(new WorldBattle_Character._tagBuffState(_type, _value, _time, _isview));
		this.BuffSum();
		// Only visible entries play the drop animation, white for happy and black otherwise. If an
		// animation is already playing, the new call exits and the running one's closing RealSort
		// draws the new symbol.
		if (_isview)
		{
			base.StartCoroutine(this.SortBuffEffect(WorldBattle_Character.IsHappy(_type, _value)));
		}
	}

	public int DeleteUnHappyBuffCount(int count)
	{
		// Scans from the front, removing entries whose stored isHappy is false until count have
		// gone, and returns how many were removed.
		int num = 0;
		for (int i = 0; i < this.buffList.Count; i++)
		{
			if (!this.buffList[i].isHappy)
			{
				num++;
				// Losing a NOATTACK or CHAOS entry clears the attack flags and re-arms attacking;
				// the BuffSum call below sets noAttack again if another such entry remains.
				if (this.buffList[i].name == UnitBuffType.NOATTACK || this.buffList[i].name == UnitBuffType.CHAOS)
				{
					this.noAttack = false;
					this.callAtkPossible = false;
					this.SetAttackPossibleInit();
				}
				this.buffList.RemoveAt(i);
				// Steps back after RemoveAt so the entry that shifted into index i is not skipped.
				i--;
				this.RealSort();
				this.BuffSum();
			}
			if (num >= count)
			{
				break;
			}
		}
		return num;
	}

	public int DeleteBuffCount()
	{
		int num = 0;
		// Removes every entry flagged isHappy, with no cap, and returns the count. An empty list
		// returns 0 without running RealSort or BuffSum.
		if (this.buffList.Count > 0)
		{
			for (int i = 0; i < this.buffList.Count; i++)
			{
				if (this.buffList[i].isHappy)
				{
					num++;
					this.buffList.RemoveAt(i);
					i--;
					this.RealSort();
					this.BuffSum();
				}
			}
		}
		return num;
	}

	public void DeleteBuff(UnitBuffType _type)
	{
		// Removes only the first entry of the given type; BuffSum and RealSort run even when
		// nothing matched.
		this.isBuffDelete = false;
		for (int i = 0; i < this.buffList.Count; i++)
		{
			if (this.buffList[i].name == _type)
			{
				this.isBuffDelete = true;
				this.deleteBuffIndex = i;
				break;
			}
		}
		if (this.isBuffDelete)
		{
			if (this.buffList[this.deleteBuffIndex].name == UnitBuffType.NOATTACK || this.buffList[this.deleteBuffIndex].name == UnitBuffType.CHAOS)
			{
				this.noAttack = false;
				this.callAtkPossible = false;
				this.SetAttackPossibleInit();
			}
			this.buffList.RemoveAt(this.deleteBuffIndex);
		}
		this.BuffSum();
		this.RealSort();
	}

	public void DeleteBuffTimeZero(UnitBuffType b)
	{
		// Sets the remaining time to zero on every matching entry, including ones with time -1,
		// which otherwise never expire. The next TimeCheckBuff then removes them.
		for (int i = 0; i < this.buffList.Count; i++)
		{
			if (this.buffList[i].name == b)
			{
				// The entry is read out, changed and written back into the list slot.
				WorldBattle_Character._tagBuffState value = this.buffList[i];
				value.time = 0f;
				this.buffList[i] = value;
			}
		}
	}

	private void TimeCheckBuff()
	{
		// Each call subtracts 0.1 times Time.timeScale from every timed entry. An entry with time
		// 1.0 lasts about 10 calls at timeScale 1 and about 5 at timeScale 2.
		this.isBuffDelete = false;
		for (int i = 0; i < this.buffList.Count; i++)
		{
			// A time of -1 marks an entry that never counts down.
			if (this.buffList[i].time != -1f)
			{
				this.tempBuff = this.buffList[i];
				this.tempBuff.time -= 0.1f * Time.timeScale;
				this.buffList[i] = this.tempBuff;
				if (this.buffList[i].time <= 0f)
				{
					this.isBuffDelete = true;
					this.deleteBuffIndex = i;
					// Stops at the first expired entry, so at most one entry is removed per call
					// and entries after it are not decremented on that call.
					break;
				}
			}
		}
		if (this.isBuffDelete)
		{
			if (this.buffList[this.deleteBuffIndex].name == UnitBuffType.NOATTACK || this.buffList[this.deleteBuffIndex].name == UnitBuffType.CHAOS)
			{
				this.noAttack = false;
				this.callAtkPossible = false;
				this.SetAttackPossibleInit();
			}
			this.buffList.RemoveAt(this.deleteBuffIndex);
			this.RealSort();
		}
		this.BuffSum();
	}

	public void FinishBuff(UnitBuffType _key)
	{
		// Removes the first matching entry only; unlike DeleteBuff it does not call
		// SetAttackPossibleInit, though BuffSum still recomputes noAttack.
		for (int i = 0; i < this.buffList.Count; i++)
		{
			if (this.buffList[i].name == _key)
			{
				this.buffList.RemoveAt(i);
				break;
			}
		}
		this.BuffSum();
		this.RealSort();
	}

	private void BuffSum()
	{
		// Every aggregate is zeroed first so the totals reflect only the entries now in the list;
		// flags such as noAttack are rebuilt the same way.
		this.buff_power_per = 0f;
		this.buff_power_ab = 0f;
		this.buff_attackspeed_per = 0f;
		this.buff_attackspeed_ab = 0f;
		this.buff_movespeed_per = 0f;
		this.buff_movespeed_ab = 0f;
		this.buff_def_per = 0f;
		this.buff_mdef_per = 0f;
		this.buff_scope_per = 0f;
		this.buff_scope_ab = 0f;
		this.buff_damagereduce_per = 0f;
		this.buff_damagereduce_ab = 0f;
		this.buff_hp_per = 0f;
		this.isInvincible = false;
		this.noAttack = false;
		this.noMove = false;
		this.buff_egnore_statebad = false;
		for (int i = 0; i < this.buffList.Count; i++)
		{
			switch (this.buffList[i].name)
			{
			case UnitBuffType.POWER_AB:
				this.buff_power_ab += this.buffList[i].value;
				break;
			case UnitBuffType.POWER_PER:
				this.buff_power_per += this.buffList[i].value;
				break;
			case UnitBuffType.MOVESPEED_AB:
				this.buff_movespeed_ab += this.buffList[i].value;
				break;
			case UnitBuffType.MOVESPEED_PER:
				this.buff_movespeed_per += this.buffList[i].value;
				break;
			case UnitBuffType.ATTACKSPEED_AB:
				this.buff_attackspeed_ab += this.buffList[i].value;
				break;
			case UnitBuffType.ATTACKSPEED_PER:
				this.buff_attackspeed_per += this.buffList[i].value;
				break;
			case UnitBuffType.DAMAGEREDUCE_AB:
				this.buff_damagereduce_ab += this.buffList[i].value;
				break;
			case UnitBuffType.DAMAGEREDUCE_PER:
				this.buff_damagereduce_per += this.buffList[i].value;
				break;
			case UnitBuffType.DEF_PER:
				this.buff_def_per += this.buffList[i].value;
				break;
			case UnitBuffType.MDEF_PER:
				this.buff_mdef_per += this.buffList[i].value;
				break;
			case UnitBuffType.SCOPE_AB:
				this.buff_scope_ab += this.buffList[i].value;
				break;
			case UnitBuffType.SCOPE_PER:
				this.buff_scope_per += this.buffList[i].value;
				break;
			case UnitBuffType.NOATTACK:
				this.noAttack = true;
				this.attackPossible = false;
				break;
			case UnitBuffType.NOMOVE:
				this.noMove = true;
				break;
			case UnitBuffType.INVINCIBLE:
				this.isInvincible = true;
				break;
			case UnitBuffType.EGNORE_STATEBAD:
				this.buff_egnore_statebad = true;
				break;
			// Puddle, goblin and flag types reuse the ordinary aggregates: PUDDLEDAMAGE adds to
			// damage reduction, PUDDLESPEED to move speed, GABBY to power, and GOBLIN and
			// MUMMY_FLAG to both defences.
			case UnitBuffType.PUDDLEDAMAGE:
				this.buff_damagereduce_per += this.buffList[i].value;
				break;
			case UnitBuffType.PUDDLESPEED:
				this.buff_movespeed_per += this.buffList[i].value;
				break;
			// CHAOS blocks both attacking and moving; DRAINCURSE, HURT, WEAK and NOSKILL add
			// nothing here.
			case UnitBuffType.CHAOS:
				this.noAttack = true;
				this.noMove = true;
				break;
			case UnitBuffType.GOBLINBIG_GABBY_BUFF:
				this.buff_power_per += this.buffList[i].value;
				break;
			case UnitBuffType.GOBLINBIG_GOBLIN_BUFF:
				this.buff_mdef_per += this.buffList[i].value;
				this.buff_def_per += this.buffList[i].value;
				break;
			case UnitBuffType.MUMMY_FLAG:
				this.buff_mdef_per += this.buffList[i].value;
				this.buff_def_per += this.buffList[i].value;
				break;
			}
		}
		// Example: beforerange 100, rune_attackrange_per 0.1, buff_scope_per 0.2 and buff_scope_ab
		// 5 give 100 + 10 + 20 + 5 = 135, truncated by the int cast.
		this.range = (int)(this.beforerange + this.beforerange * this.rune_attackrange_per + this.beforerange * this.buff_scope_per + this.buff_scope_ab);
		// Only long-range characters search as far as they shoot; all others use a fixed search
		// radius of 66.
		if (this.isLongAttack)
		{
			this.findrange = this.range;
		}
		else
		{
			this.findrange = 66f;
		}
		// Example: beforemovespeed 2, buff_movespeed_per -0.5 and no rune values give 2 - 1 = 1.
		this.movespeed = this.beforemovespeed + this.beforemovespeed * this.buff_movespeed_per + this.beforemovespeed * this.rune_movespeed_per + this.buff_movespeed_ab + this.rune_movespeed_ab;
		this.attackspeed = this.beforeattackspeed + this.beforeattackspeed * this.buff_attackspeed_per + this.beforeattackspeed * this.rune_attackterm_per + this.buff_attackspeed_ab + this.rune_attackterm_ab;
		// IsHappy and the symbols treat a larger attackspeed as worse, and the result is kept at
		// or above 0.5. For example, 1.0 with a -0.8 percent buff would give 0.2 and is raised to
		// 0.5.
		if (this.attackspeed < 0.5f)
		{
			this.attackspeed = 0.5f;
		}
		// hp is clamped down when maxhp shrinks, but it is not raised when maxhp grows.
		this.maxhp = this.inithp + this.inithp * this.rune_hp_per + this.inithp * this.buff_hp_per + this.rune_hp_ab;
		if (this.hp > this.maxhp)
		{
			this.hp = this.maxhp;
		}
		// The loop only ever clears attackPossible; turning attacking back on is left to the
		// Delete paths and SetAttackPossibleInit.
		if (this.noAttack)
		{
			this.attackPossible = false;
		}
	}

	/*Line*/

	private IEnumerator SortBuffEffect(bool ishappy)
	{
		// isBuffEffecting allows one drop animation at a time; calls made while one runs end at
		// once.
		if (this.isBuffEffecting)
		{
			yield break;
		}
		this.isBuffEffecting = true;
		if (ishappy)
		{
			this.symbolLine.color = Color.white;
		}
		else
		{
			this.symbolLine.color = Color.black;
		}
		this.symbolLine.gameObject.SetActive(true);
		// The line starts 300 units up and falls 40 per step until it passes below the first
		// symbol slot. With that slot at y 60 it passes 260, 220, 180, 140, 100 and 60, then stops
		// at 20 and is snapped back to 60.
		this.symbolLine.transform.localPosition = Vector3.up * 300f;
		this.symbolLine.SetSprite("buff_rain_0");
		this.symbolLine.scale = new Vector3(2f, 2f);
		for (;;)
		{
			this.linePos = this.symbolLine.transform.localPosition;
			this.linePos.y -= 40f;
			this.symbolLine.transform.localPosition = this.linePos;
			if (this.linePos.y < this.symbolObj[0].transform.localPosition.y)
			{
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
		this.linePos.y = this.symbolObj[0].transform.localPosition.y;
		this.symbolLine.transform.localPosition = this.linePos;
		this.symbolLine.SetSprite("buff_rain_1");
		yield return new WaitForSeconds(0.01f);
		this.symbolLine.SetSprite("buff_rain_2");
		yield return new WaitForSeconds(0.01f);
		this.symbolLine.SetSprite("buff_rain_3");
		yield return new WaitForSeconds(0.01f);
		this.tempBuffNum = 0;
		// Plays buff_pong_0 through buff_pong_12, thirteen frames 0.01 seconds apart.
		for (;;)
		{
			this.symbolLine.SetSprite("buff_pong_" + this.tempBuffNum);
			yield return new WaitForSeconds(0.01f);
			this.tempBuffNum++;
			if (this.tempBuffNum > 12)
			{
				break;
			}
		}
		this.symbolLine.scale = new Vector2(1f, 1f);
		this.symbolLine.gameObject.SetActive(false);
		// Clears the busy flag before RealSort so that a later AddBuff can animate again.
		this.isBuffEffecting = false;
		this.RealSort();
		yield break;
	}

	private void RealSort()
	{
		// Hides every slot first, then fills slots in list order from the first three entries
		// marked isView; later visible entries get no symbol.
		int num = 0;
		while (num < this.symbolObj.Length)
		{
			this.symbolObj[num].gameObject.SetActive(false);
			num++;
		}
		this.buffindex = 0;
		int num2 = 0;
		while (num2 < this.buffList.Count)
		{
			if (this.buffList[num2].isView)
			{
				if (this.buffindex < 3)
				{
					this.symbolObj[this.buffindex].gameObject.SetActive(true);
					switch (this.buffList[num2].name)
					{
					case UnitBuffType.POWER_AB:
					case UnitBuffType.POWER_PER:
					case UnitBuffType.GOBLINBIG_GABBY_BUFF:
						// Power, move speed and scope show "up" for a positive value. The DEF and
						// MDEF cases below show "down" only for a negative value, so zero shows
						// "up".
						if (this.buffList[num2].value > 0f)
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_up_power");
						}
						else
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_down_power");
						}
						break;
					case UnitBuffType.MOVESPEED_AB:
					case UnitBuffType.MOVESPEED_PER:
						if (this.buffList[num2].value > 0f)
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_up_movespeed");
						}
						else
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_down_movespeed");
						}
						break;
					// Attack speed and damage reduction are inverted: a positive value shows the
					// "down" sprite, matching IsHappy.
					case UnitBuffType.ATTACKSPEED_AB:
					case UnitBuffType.ATTACKSPEED_PER:
						if (this.buffList[num2].value > 0f)
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_down_attackspeed");
						}
						else
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_up_attackspeed");
						}
						break;
					case UnitBuffType.SCOPE_AB:
						if (this.buffList[num2].value > 0f)
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_up_scope");
						}
						else
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_down_scope");
						}
						break;
					case UnitBuffType.DAMAGEREDUCE_AB:
					case UnitBuffType.DAMAGEREDUCE_PER:
						if (this.buffList[num2].value > 0f)
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_down_damageredu");
						}
						else
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_up_damageredu");
						}
						break;
					case UnitBuffType.DEF_PER:
					case UnitBuffType.GOBLINBIG_GOBLIN_BUFF:
						if (this.buffList[num2].value < 0f)
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_down_physhield");
						}
						else
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_up_physhield");
						}
						break;
					case UnitBuffType.MDEF_PER:
						if (this.buffList[num2].value < 0f)
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_down_magicshield");
						}
						else
						{
							this.symbolObj[this.buffindex].SetSprite("symbol_up_magicshield");
						}
						break;
					case UnitBuffType.NOATTACK:
						this.symbolObj[this.buffindex].SetSprite("symbol_down_noattack");
						break;
					case UnitBuffType.NOMOVE:
						this.symbolObj[this.buffindex].SetSprite("symbol_down_nomove");
						break;
					case UnitBuffType.INVINCIBLE:
						this.symbolObj[this.buffindex].SetSprite("symbol_up_invincible");
						break;
					case UnitBuffType.EGNORE_STATEBAD:
						this.symbolObj[this.buffindex].SetSprite("symbol_up_statestrong");
						break;
					case UnitBuffType.PUDDLESPEED:
						this.symbolObj[this.buffindex].SetSprite("symbol_down_movespeed");
						break;
					case UnitBuffType.PUDDLEDAMAGE:
						this.symbolObj[this.buffindex].SetSprite("symbol_down_damageredu");
						break;
					case UnitBuffType.DRAINCURSE:
						this.symbolObj[this.buffindex].SetSprite("symbol_draincurse");
						break;
					case UnitBuffType.HURT:
						this.symbolObj[this.buffindex].SetSprite("symbol_hurt");
						break;
					case UnitBuffType.CHAOS:
						this.symbolObj[this.buffindex].SetSprite("symbol_down_chaos");
						break;
					case UnitBuffType.WEAK:
						this.symbolObj[this.buffindex].SetSprite("symbol_weak");
						break;
					case UnitBuffType.MUMMY_FLAG:
						this.symbolObj[this.buffindex].SetSprite("symbol_flag");
						break;
					case UnitBuffType.NOSKILL:
						this.symbolObj[this.buffindex].SetSprite("symbol_seal");
						break;
					}
					this.buffindex++;
				}
			}
			num2++;
		}
		// Horizontal layout depends on the total entry count, hidden ones included: one entry
		// centres at x 0, two go to -10 and 10, and three to -20, 0 and 20. Any other count leaves
		// positions unchanged, and every slot uses the y of slot 0.
		if (this.buffList.Count == 1)
		{
			this.symbolObj[0].transform.localPosition = new Vector3(0f, this.symbolObj[0].transform.localPosition.y, 0f);
		}
		else if (this.buffList.Count == 2)
		{
			this.symbolObj[0].transform.localPosition = new Vector3(-10f, this.symbolObj[0].transform.localPosition.y, 0f);
			this.symbolObj[1].transform.localPosition = new Vector3(10f, this.symbolObj[0].transform.localPosition.y, 0f);
		}
		else if (this.buffList.Count == 3)
		{
			this.symbolObj[0].transform.localPosition = new Vector3(-20f, this.symbolObj[0].transform.localPosition.y, 0f);
			this.symbolObj[1].transform.localPosition = new Vector3(0f, this.symbolObj[0].transform.localPosition.y, 0f);
			this.symbolObj[2].transform.localPosition = new Vector3(20f, this.symbolObj[0].transform.localPosition.y, 0f);
		}
	}

	private IEnumerator HealEffect()
	{
		// Shows heal_0 to heal_11 at 0.05 seconds each, about 0.6 seconds in total, then hides.
		this.healnum = 0;
		this.effect_heal.gameObject.SetActive(true);
		for (;;)
		{
			this.effect_heal.SetSprite("heal_" + this.healnum);
			yield return new WaitForSeconds(0.05f);
			this.healnum++;
			if (this.healnum > 11)
			{
				break;
			}
		}
		this.effect_heal.gameObject.SetActive(false);
		yield break;
	}

	public void StartAirbone()
	{
		// Either immunity flag, the airbone-specific flag, or an ongoing dead, stun, icicle,
		// knockback or airbone state cancels the request.
		if (this.buff_egnore_statebad || this.egnore_statebad)
		{
			return;
		}
		if (this.egnore_airbone)
		{
			return;
		}
		if (this.state == "dead" || this.state == "stun" || this.state == "icicle" || this.state == "knockback" || this.state == "airbone")
		{
			return;
		}
		this.SetState("airbone");
	}

	/*Effect*/

	public void StartIcicleEffect(float _time)
	{
		if (this.buff_egnore_statebad || this.egnore_statebad)
		{
			return;
		}
		if (this.egnore_icicle)
		{
			return;
		}
		if (this.state == "dead" || this.state == "stun" || this.state == "icicle" || this.state == "knockback" || this.state == "airbone")
		{
			return;
		}
		// Stopping the position tween freezes the character where it stands, and restarting the
		// coroutine by name keeps only one icicle sequence running.
		this.icicleTime = _time;
		this.tweenPos.enabled = false;
		this.SetState("icicle");
		base.StopCoroutine("IcicleEffect");
		base.StartCoroutine("IcicleEffect");
	}

	private IEnumerator IcicleEffect()
	{
		// Shows three frames at 0.05 seconds, holds the last frame for icicleTime and then hides
		// it; a _time of 2 lasts about 2.15 seconds before SetFindTarget runs.
		this.icicleNum = 0;
		this.effect_icicle.gameObject.SetActive(true);
		for (;;)
		{
			this.effect_icicle.SetSprite("ice_" + this.icicleNum);
			// Sorting one above the body sprite draws the effect in front of the character.
			this.effect_icicle.SortingOrder = this.sprite.SortingOrder + 1;
			yield return new WaitForSeconds(0.05f);
			this.icicleNum++;
			if (this.icicleNum == 3)
			{
				yield return new WaitForSeconds(this.icicleTime);
				this.effect_icicle.gameObject.SetActive(false);
				break;
			}
		}
		this.SetFindTarget();
		yield break;
	}

	public void StartHitEffect()
	{
		// Each call starts a new HitEffect; the shown code does not stop an earlier one first.
		base.StartCoroutine("HitEffect");
	}

	private IEnumerator HitEffect()
	{
		// Plays hit_0_0 to hit_0_3, four frames over about 0.2 seconds.
		this.hitnum = 0;
		this.effect_hit.gameObject.SetActive(true);
		for (;;)
		{
			this.effect_hit.SetSprite("hit_0_" + this.hitnum);
			this.effect_hit.SortingOrder = this.sprite.SortingOrder + 1;
			yield return new WaitForSeconds(0.05f);
			this.hitnum++;
			if (this.hitnum > 3)
			{
				break;
			}
		}
		this.effect_hit.gameObject.SetActive(false);
		yield break;
	}

	public void StartBurnEffect(float _burnDmg, float _burnTime)
	{
		if (this.buff_egnore_statebad || this.egnore_statebad)
		{
			return;
		}
		if (this.egnore_burn)
		{
			return;
		}
		// A burn already running is neither extended nor given the new damage; a new one can start
		// only after FinishBurn clears isBurn.
		if (this.isBurn)
		{
			return;
		}
		this.burnDamage = _burnDmg;
		this.isBurn = true;
		base.StartCoroutine("BurnEffect");
		// The first tick lands at once and then repeats every second. For _burnTime 3 the ticks
		// come at 0, 1 and 2 seconds, and FinishBurn cancels them at about 3 seconds.
		base.InvokeRepeating("BurnDamage", 0f, 1f);
		base.Invoke("FinishBurn", _burnTime);
	}

	private IEnumerator BurnEffect()
	{
		// Cycles burn_0 to burn_3 with no exit of its own; only FinishBurn stops it.
		this.burnnum = 0;
		this.effect_burn.gameObject.SetActive(true);
		for (;;)
		{
			this.effect_burn.SetSprite("burn_" + this.burnnum);
			this.effect_burn.SortingOrder = this.sprite.SortingOrder + 1;
			yield return new WaitForSeconds(0.05f);
			this.burnnum++;
			if (this.burnnum > 3)
			{
				this.burnnum = 0;
			}
		}
	}

	private void BurnDamage()
	{
		// Passes the stored burnDamage to SetHp with no source objects or names.
		this.SetHp(null, null, string.Empty, string.Empty, this.burnDamage, 0f, false, false);
	}

	private void FinishBurn()
	{
		// Stops the animation, hides the sprite, cancels the repeating tick and clears isBurn, so
		// a later StartBurnEffect can run.
		base.StopCoroutine("BurnEffect");
		this.effect_burn.gameObject.SetActive(false);
		base.CancelInvoke("BurnDamage");
		this.isBurn = false;
	}

	public void StartStunEffect(float _time)
	{
		if (this.buff_egnore_statebad || this.egnore_statebad)
		{
			return;
		}
		if (this.egnore_stun)
		{
			return;
		}
		if (this.state == "dead" || this.state == "stun" || this.state == "icicle" || this.state == "knockback" || this.state == "airbone")
		{
			return;
		}
		// The stun animation is restarted before the state change. Because "stun" then blocks new
		// stuns, FinishStun fires once after stunTime.
		this.stunTime = _time;
		base.StopCoroutine("StunEffect");
		base.StartCoroutine("StunEffect");
		this.SetState("stun");
		base.Invoke("FinishStun", this.stunTime);
	}

	private IEnumerator StunEffect()
	{
		// Cycles stun_0 to stun_2 endlessly until FinishStun stops it by name.
		this.stunNum = 0;
		this.effect_stun.gameObject.SetActive(true);
		for (;;)
		{
			this.effect_stun.SetSprite("stun_" + this.stunNum);
			this.effect_stun.SortingOrder = this.sprite.SortingOrder + 1;
			yield return new WaitForSeconds(0.05f);
			this.stunNum++;
			if (this.stunNum > 2)
			{
				this.stunNum = 0;
			}
		}
	}

	private void FinishStun()
	{
		// Ends only the visuals and asks for a new target; the state itself is left to
		// SetFindTarget.
		base.StopCoroutine("StunEffect");
		this.effect_stun.gameObject.SetActive(false);
		this.SetFindTarget();
	}

	public void InitSkillCool()
	{
		// The keys are copied to an array first so the values can be set without changing the
		// dictionary while enumerating its key collection.
		string[] array = new string[this.skillCoolList.Count];
		this.skillCoolList.Keys.CopyTo(array, 0);
		for (int i = 0; i < array.Length; i++)
		{
			this.skillCoolList[array[i]] = true;
		}
		// The coroutines are stopped after every flag is already true, so a stopped cooldown
		// cannot leave its rune locked.
		for (int j = 0; j < this.skillCoroutine.Count; j++)
		{
			base.StopCoroutine(this.skillCoroutine[j]);
		}
		this.skillCoroutine.Clear();
	}

	/*Shield*/

	public void SetShield(string shieldName, float _shieldtime, float _shieldhp, float _shieldpower, bool _invincible)
	{
		// A second shield is ignored while one is active rather than refreshing it.
		if (this.shieldlife)
		{
			return;
		}
		// Both known names cycle frames 0 to 7; any other name keeps the frame count set by an
		// earlier shield.
		if (shieldName == "runeshield")
		{
			this.maxshieldnum = 7;
		}
		else if (shieldName == "shield")
		{
			this.maxshieldnum = 7;
		}
		this.shieldname = shieldName;
		this.shieldhp = _shieldhp;
		this.shieldlife = true;
		this.effect_shield.gameObject.SetActive(true);
		// The timer ends the shield after _shieldtime, while the coroutine loops the frames every
		// 0.1 seconds, about 0.8 seconds per cycle.
		base.Invoke("FinishShield", _shieldtime);
		base.StartCoroutine("ShieldAnimation");
	}

	public void FinishShield()
	{
		// Public, so other code can end the shield early; it stops the animation by the same name
		// used to start it.
		this.shieldlife = false;
		this.effect_shield.gameObject.SetActive(false);
		base.StopCoroutine("ShieldAnimation");
	}

	private IEnumerator ShieldAnimation()
	{
		int _num = 0;
		for (;;)
		{
			this.effect_shield.SetSprite(this.shieldname + "_" + _num);
			// Sorting three above the body places the shield above the effects drawn at one above.
			this.effect_shield.SortingOrder = this.sprite.SortingOrder + 3;
			yield return new WaitForSeconds(0.1f);
			_num++;
			if (_num > this.maxshieldnum)
			{
				_num = 0;
			}
		}
	}

	protected IEnumerator SkillCoolCheck(string runename, float time)
	{
		// Locks the rune so checkSupportAttack cannot fire it; unknown names are not added, but
		// the wait still happens.
		if (this.skillCoolList.ContainsKey(runename))
		{
			this.skillCoolList[runename] = false;
		}
		// cooldown is a fraction of the time removed: 10 seconds with cooldown 0.2 gives 8. A
		// cooldown of 1 or more would reach zero or below, so the wait is raised to 0.01 seconds.
		time -= time * this.cooldown;
		if (time <= 0f)
		{
			time = 0.01f;
		}
		yield return new WaitForSeconds(time);
		if (this.skillCoolList.ContainsKey(runename))
		{
			this.skillCoolList[runename] = true;
		}
		yield break;
	}
}
