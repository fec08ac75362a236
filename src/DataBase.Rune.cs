using System;
using UnityEngine;

/// <summary>
/// What the rune tables show: the texts of a rune, the rows of its stats, the rune pop-up, and a
/// soldier's stats with its runes as the barracks view shows them.
/// </summary>
public partial class DataBase
{
	/// <summary>A rune's "info" text, or what it says over the unit that uses it ("me") or over its target ("enemy").</summary>
	public string GetRuneInfoText(string runename, string kind)
	{
		return GetText("runeInfo_" + kind, runename);
	}

	/// <summary>The title of a rune stat kind, empty for none ("x") or an unknown kind.</summary>
	public string GetViewTitle_Rune(string type)
	{
		return runeTextList.ContainsKey(type) ? runeTextList[type].title : string.Empty;
	}

	/// <summary>The icon of a rune stat kind; attacktype "m" takes the magic form of a power icon.</summary>
	public string GetViewInfo_Rune(string type, string attacktype)
	{
		if (!runeTextList.ContainsKey(type)) return string.Empty;
		if (attacktype == "m" && runeTextList[type].icon == "infoicon_power") return "infoicon_mpower";
		return runeTextList[type].icon;
	}

	/// <summary>A stat value with its sign, a fraction kind as a percent: 0.05 gives "+5%".</summary>
	public string GetViewValue_Rune(string type, float value)
	{
		bool isPer = runeTextList.ContainsKey(type) && runeTextList[type].isPer;
		double shown = Math.Round(isPer ? value * 100.0 : value, 2);
		return (shown >= 0f ? "+" : string.Empty) + shown + (isPer ? "%" : string.Empty);
	}

	/// <summary>Opens the rune pop-up on an owned rune: its texts, grade, chance, cooldown, stats and sockets.</summary>
	public void ViewRune(MenuManager menuMng, string runename, string uid)
	{
		_tagRuneInfo rune = runeInfoList[runename];
		menuMng.mng_viewrune.Init();
		menuMng.mng_viewrune.SetTitle(rune.runename);
		menuMng.mng_viewrune.SetTitleColor(CommonValue.Instance.GetRuneColor(rune.grade));
		menuMng.mng_viewrune.SetInfo(GetRuneInfoText(runename, "info"));

		menuMng.mng_viewrune.SetInfoIcon(0, "infoicon_grade");
		menuMng.mng_viewrune.SetInfoTitle(0, Language.Instance.GetText(1209));
		menuMng.mng_viewrune.SetInfoValue(0, CommonValue.Instance.GetRuneText("grade", rune.grade), CommonValue.Instance.GetRuneColor(rune.grade));
		menuMng.mng_viewrune.SetInfoIcon(1, "infoicon_percent");
		menuMng.mng_viewrune.SetInfoTitle(1, Language.Instance.GetText(1232));
		menuMng.mng_viewrune.SetInfoValue(1, rune.appearPer + "%", default(Color));
		menuMng.mng_viewrune.SetInfoIcon(2, "infoicon_skilltime");
		menuMng.mng_viewrune.SetInfoTitle(2, Language.Instance.GetText(1233));
		menuMng.mng_viewrune.SetInfoValue(2, rune.cooltime + Language.Instance.GetText(40), default(Color));

		int count = 3;
		for (int i = 0; i < 4; i++) {
			if (GetViewTitle_Rune(rune.addtype[i]) == string.Empty) continue;
			// A stored attack-time cut is shown as a speed gain.
			menuMng.mng_viewrune.SetAbility(count, rune.addtype[i], rune.addtype[i] == "atspeed_p" ? -rune.addvalue[i] : rune.addvalue[i]);
			count++;
		}
		menuMng.mng_viewrune.SetRuneImg(runename, rune.grade);
		menuMng.mng_viewrune.SetSocket(count, uid);
	}

	/// <summary>
	/// A soldier's stats at a level with the stat bonuses of the two runes it wears, and each
	/// bonus as the fraction it adds (percent kinds of the runes' addtype: hp_p, power_p,
	/// movespeed_p, atspeed_p, range_p, def_p, mdef_p). reverse_elemental is the element its own
	/// element is strong against.
	/// </summary>
	public void CheckRune(string name, int level, out string realElemental, out string reverse_elemental,
		out float hp, out float power, out float speed, out float attackterm, out float range, out float def, out float mdef,
		out float per_hp, out float per_power, out float per_movespeed, out float per_attackspeed, out float per_range, out float per_def, out float per_mdef)
	{
		_tagSolidierStat stat = solidierStatList[name + "_" + level];
		realElemental = solidierInfoList[name].elemental;
		switch (realElemental) {
		case "air": reverse_elemental = "earth"; break;
		case "earth": reverse_elemental = "water"; break;
		case "water": reverse_elemental = "fire"; break;
		case "fire": reverse_elemental = "air"; break;
		default: reverse_elemental = "none"; break;
		}

		per_hp = per_power = per_movespeed = per_attackspeed = per_range = per_def = per_mdef = 0f;
		for (int i = 0; i < 2; i++) {
			string rr = SaveLoadManager.Instance.GetEquipRune(name, i);
			if (rr == "x" || !runeInfoList.ContainsKey(rr)) continue;
			for (int k = 0; k < 4; k++) {
				float v = runeInfoList[rr].addvalue[k];
				switch (runeInfoList[rr].addtype[k]) {
				case "hp_p": per_hp += v; break;
				case "power_p": per_power += v; break;
				case "movespeed_p": per_movespeed += v; break;
				case "atspeed_p": per_attackspeed += v; break;
				case "range_p": per_range += v; break;
				case "def_p": per_def += v; break;
				case "mdef_p": per_mdef += v; break;
				}
			}
		}

		hp = stat.hp * (1f + per_hp);
		power = stat.power * (1f + per_power);
		speed = stat.movespeed * (1f + per_movespeed);
		attackterm = stat.attackspeed * (1f + per_attackspeed);
		range = stat.range * (1f + per_range);
		def = stat.def;
		mdef = stat.mdef;
	}
}
