using UnityEngine;
using System.Collections;

/// <summary>
/// The members of the battle manager that its other files and the battle's units call and that
/// none of its files declared: the outcome and end of the battle, the resources the battle has
/// gathered, the hunts counted for missions, the hero's stats, the soldier cards, pause, speed and
/// the messages on screen.
/// </summary>
public partial class GameManager : MonoBehaviour
{
	//==========================================================
	// Outcome: RESULT_WIN, RESULT_LOSE or RESULT_DRAW. Setting it ends the battle.
	//==========================================================
	public int GetWin() {
		return isWin;
	}

	public void SetWin(int _win) {
		isWin = _win;
		isEnd = true;
	}

	/// <summary>True once the outcome is set: no more spawns, drags or time-outs.</summary>
	public bool GetGameEnd() {
		return isEnd;
	}

	/// <summary>True once the result is sent and every unit has stopped.</summary>
	public bool GetGameFinish() {
		return isFinish;
	}

	/// <summary>Opens the result screen, after the item pick or straight from OpenResult.</summary>
	public void resultStart() {
		resultObj.SetActive(true);
	}

	/// <summary>Marks that the AI battle was decided by the fall of the AI hero.</summary>
	void aibattle(bool _heroDown) {
		isaibattle = _heroDown;
	}

	//==========================================================
	// What the battle gathers; ServerData reports these totals.
	//==========================================================
	public void SetInfoGold(int _add) {
		gamegold += _add;
		info_gold.text = gamegold.ToString();
	}

	public void SetInfoChuu(int _add) {
		gamechuu += _add;
		info_chuu.text = gamechuu.ToString();
	}

	public void SetInfoFood(int _add) {
		gamefood += _add;
	}

	public void SetInfoDarkSoul(int _add) {
		gamedarksoul += _add;
	}

	/// <summary>Shows the supply the soldiers on the field use against the player's limit.</summary>
	public void SetCostLabel() {
		gamecost = solidierMng.GetCost();
		info_cost.text = gamecost + " / " + solidierSupply;
	}

	/// <summary>Counts a kill toward the support missions (sent as mission0, mission1 ...).</summary>
	public void AddSupportHunt(string _name, int _count = 1) {
		if (supportmissionIngame.ContainsKey(_name)) {
			supportmissionIngame[_name] += _count;
		}
		else {
			supportmissionIngame.Add(_name, _count);
		}
	}

	/// <summary>Counts a kill toward the main missions (sent as mainmission0 ...).</summary>
	public void AddMainHunt(string _name, int _count = 1) {
		if (mainmissionIngame.ContainsKey(_name)) {
			mainmissionIngame[_name] += _count;
		}
		else {
			mainmissionIngame.Add(_name, _count);
		}
	}

	//==========================================================
	// Heroes
	//==========================================================
	public void SetHeroAttackPos(Vector3 _pos) {
		heroAttackPos = _pos;
	}

	/// <summary>
	/// Reads a hero's stats from the tables into the fields the heroes read when they start.
	/// _side -1 is the AI's hero, any other value the player's side: the player's own hero, or the
	/// friend's hero when _isFriend. An empty name or level 0 takes the one of the save (or of the
	/// AI or friend); the player's own hero gets its guild and decoration bonuses.
	/// </summary>
	void SetCharInfo(int _side, string _charName, int _charLevel, bool _isFriend) {
		string _name = _charName;
		int _level = _charLevel;
		if (_side == -1) {
			if (_name == string.Empty) _name = CommonValue.Instance.game_aichar;
			if (_level == 0) _level = CommonValue.Instance.game_aichar_level;
		}
		else if (_isFriend) {
			if (_name == string.Empty) _name = CommonValue.Instance.game_friendchar;
			if (_level == 0) _level = CommonValue.Instance.game_friendlevel;
		}
		else {
			if (_name == string.Empty) _name = SaveLoadManager.Instance.GetSelectChar();
			if (_level == 0) _level = SaveLoadManager.Instance.GetCharLevel(_name);
		}
		// A hero not owned yet (level 0) has the stats of level 1.
		if (_level == 0) _level = 1;

		DataBase.charStat _stat = DataBase.Instance.charStatList[_name + "_" + _level];
		string _elementalName = DataBase.Instance.charInfoList[_name].elemental;
		typeElemental _elemental = typeElemental.NONE;
		switch (_elementalName) {
		case "fire": _elemental = typeElemental.FIRE; break;
		case "earth": _elemental = typeElemental.EARTH; break;
		case "water": _elemental = typeElemental.WATER; break;
		case "air": _elemental = typeElemental.AIR; break;
		}

		float _hp = _stat.hp;
		float _power = _stat.power;
		if (_side != -1 && !_isFriend) {
			// The bonuses the hero's view in the village shows: guild skills, decorations and the
			// decoration bonus of the hero's element.
			float _hpPer = SaveLoadManager.Instance.GetDecoStat("hero_hp");
			float _powerPer = SaveLoadManager.Instance.GetDecoStat("hero_power") + SaveLoadManager.Instance.GetDecoStat("all_power_" + _elementalName);
			if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("herohpper")) _hpPer += DataBase.Instance.FindGuileSkillValue("herohpper");
			if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("heroattackper")) _powerPer += DataBase.Instance.FindGuileSkillValue("heroattackper");
			_hp += _hp * _hpPer;
			_power += _power * _powerPer;
		}

		if (_side == -1) {
			aichar_hp = _hp;
			aichar_maxhp = _hp;
			aichar_power = _power;
			aichar_def = _stat.def;
			aichar_mdef = _stat.mdef;
			aichar_attackani = _stat.attackspeed;
			aichar_range = DataBase.Instance.charInfoList[_name].range;
			aichar_elemental = _elemental;
		}
		else {
			selectChar = _name;
			selectCharLevel = _level;
			char_hp = _hp;
			char_maxhp = _hp;
			char_power = _power;
			char_def = _stat.def;
			char_mdef = _stat.mdef;
			char_attackani = _stat.attackspeed;
			char_range = DataBase.Instance.charInfoList[_name].range;
			char_elemental = _elemental;
		}
	}

	//==========================================================
	// Soldier cards
	//==========================================================
	/// <summary>
	/// A tap on soldier card _num (or its number key). In AI battle and infinity mode the soldier
	/// goes out at once; elsewhere the card is raised with the lane arrows, and a second tap puts
	/// it back. A card with no soldiers left or still cooling down does nothing.
	/// </summary>
	public void ClickSolidier(int _num) {
		if (dontTouch || readying || GetGameEnd()) return;
		if (amountSolidier[_num] <= 0 || !cardlife[_num]) return;

		AudioManager.Instance.Play(2, false, "effect", 1, -1, false);

		// The guild card goes down: one card is chosen at a time.
		if (isGuild) {
			isGuild = false;
			guildcardup = false;
			guildcardmove = true;
		}
		if (beforeSolidierNum != -1) {
			cardImgObj[beforeSolidierNum].GetComponent<UISprite>().spriteName = "gamecard_" + Constants.NAMELIST_SOLIDIER[beforeSolidierNum] + "_on";
			cardup[beforeSolidierNum] = false;
			cardmove[beforeSolidierNum] = true;
		}

		if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity") {
			isSolidier = false;
			solidierNum = -1;
			beforeSolidierNum = -1;
			if (solidierMng.CreateSolidier(Constants.NAMELIST_SOLIDIER[_num], true)) {
				UseSolidierCard(_num);
			}
			return;
		}

		if (isSolidier && solidierNum == _num) {
			isSolidier = false;
			solidierNum = -1;
			beforeSolidierNum = -1;
			SetSolidierArrow(false);
			return;
		}

		isSolidier = true;
		solidierNum = _num;
		beforeSolidierNum = _num;
		cardup[_num] = true;
		cardmove[_num] = true;
		SetSolidierArrow(true);
	}

	/// <summary>
	/// The bookkeeping of a soldier sent out from card _num, as the auto summon does it: one less
	/// on the card, the card hidden when empty, and its cooldown started.
	/// </summary>
	void UseSolidierCard(int _num) {
		amountSolidier[_num]--;
		mySolidier[_num]++;
		cardCounttext[_num].text = "" + amountSolidier[_num];
		if (amountSolidier[_num] <= 0) {
			cardmove[_num] = true;
			cardup[_num] = false;
			cardImgObj[_num].GetComponent<UISprite>().spriteName = "gamecard_" + Constants.NAMELIST_SOLIDIER[_num] + "_off";
		}
		cardCoolImgObj[_num].enabled = true;
		cardlife[_num] = false;
		tempcooltime = DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[_num] + "_" + SaveLoadManager.Instance.GetSolidierLevel(Constants.NAMELIST_SOLIDIER[_num])].cooltime;
		if (CommonValue.Instance.aibattle_booster_shield) {
			tempcooltime *= float.Parse(DataBase.Instance.gamedataList["aibooster_cool_per"], System.Globalization.CultureInfo.InvariantCulture);
		}
		cardCoolScript[_num].Init(_num, tempcooltime);
	}

	/// <summary>Shows or hides the four lane arrows and their touch areas, with their animation.</summary>
	void SetSolidierArrow(bool _show) {
		if (_show) {
			StartCoroutine("SolidierArrowAnimation");
		}
		else {
			StopCoroutine("SolidierArrowAnimation");
		}
		for (int i = 0; i < 4; i++) {
			solidierArrow[i].gameObject.SetActive(_show);
			solidierArrowCol[i].gameObject.SetActive(_show);
		}
	}

	/// <summary>The lane arrows sway left and right while a card waits for its lane.</summary>
	IEnumerator SolidierArrowAnimation() {
		float _step = 5f;
		while (true) {
			for (int i = 0; i < 4; i++) {
				solidierArrow[i].transform.localPosition += Vector3.right * _step;
			}
			_step = -_step;
			yield return new WaitForSeconds(0.2f);
		}
	}

	//==========================================================
	// Pause, speed and messages
	//==========================================================
	/// <summary>
	/// Stops the battle and shows the options, or goes on at the speed it had. A decided battle
	/// is not paused.
	/// </summary>
	public void ClickPause() {
		if (!pause) {
			if (GetGameEnd()) return;
			pause = true;
			temp_time = Time.timeScale;
			temp_gameTime = gameTimeScale;
			Time.timeScale = 0f;
			gameTimeScale = 0f;
			optionObj.SetActive(true);
		}
		else {
			pause = false;
			Time.timeScale = temp_time;
			gameTimeScale = temp_gameTime;
			optionObj.SetActive(false);
		}
	}

	/// <summary>
	/// Switches between normal and double speed; the choice is kept for the next battle, which
	/// switches to it when its countdown ends.
	/// </summary>
	void ChangeFast() {
		gamefast = gamefast == 1f ? 2f : 1f;
		CommonValue.Instance.ingame_fast = gamefast != 1f;
		Time.timeScale = gamefast;
		gameTimeScale = gamefast;
		for (int i = 0; i < icon_fast.Length; i++) {
			icon_fast[i].SetActive(i == (gamefast == 1f ? 0 : 1));
		}
	}

	public void OpenPopupWindow(string text) {
		popup_window.SetActive(true);
		label_window.text = text;
	}

	/// <summary>Shows a warning over the battle for two seconds.</summary>
	public void SetWarningLabel(string text) {
		warningLebel.text = text;
		warningLebel.gameObject.SetActive(true);
		CancelInvoke("HideWarningLabel");
		Invoke("HideWarningLabel", 2f);
	}

	void HideWarningLabel() {
		warningLebel.gameObject.SetActive(false);
	}
}
