using UnityEngine;

/// <summary>
/// The start of a battle: what Awake leaves to the scene's first frame. The atlases, the hero (in
/// an AI battle also the opponent's hero and army), the soldier cards with the player's soldiers,
/// the scroll slots and the saved auto and speed choices are set up, the screens that open later
/// are hidden, the gates, the background and the auto summon start, and the countdown (Update,
/// ReadyStart) begins.
/// </summary>
public partial class GameManager : MonoBehaviour
{
	void Start() {
		solidierMng = FindObjectOfType(typeof(SolidierManager)) as SolidierManager;
		solidierMng.StartInit();
		alertAni = alert.GetComponent<AlertAnimation>();
		crowTrans = crow.transform;

		DataBase.Instance.Set2DTexture(out char_atlas, "Atlas/CharSkill", "texture_charskill", false, true);
		DataBase.Instance.Set2DTexture(out monster_atlas[GAME], "Atlas/GameObj", "texture_gameobj", false, true);
		DataBase.Instance.Set2DTexture(out monster_atlas[EFFECT_COMMON], "Atlas/CommonEffect", "texture_commoneffect", false, true);
		DataBase.Instance.SetUITexture(out game_atlas, "Atlas/GAME", "texture_game", false);
		DataBase.Instance.SetUITexture(out bigicon_atlas, "Atlas/UIAtlas/UI_BIGICON", "texture_uibigicon", false);
		DataBase.Instance.SetUITexture(out function2_atlas, "Atlas/UIAtlas/UI_FUNCTION2", "texture_uifunction2", false);
		DataBase.Instance.SetUITexture(out popup_atlas, "Atlas/UIAtlas/UI_POPUP", "texture_uipopup", false);

		// The player's hero, from its prefab, beside its touch point; Awake read its stats.
		charPrefab = Resources.Load("Char/char_" + selectChar) as GameObject;
		heroObj = Instantiate(charPrefab) as GameObject;
		heroObj.transform.parent = GameObject.Find("_CHAR_").transform;
		heroTrans = heroObj.transform;
		heroScript = heroObj.GetComponent<BaseHero>();
		heroScript.Init();

		// In an AI battle the opponent's hero stands at its own touch point, and the opponent's
		// soldiers (their counts and levels from AiBattle) come out by themselves.
		if (DataBase.Instance.selectstage == "aibattle") {
			aiheroObj = Instantiate(Resources.Load("Char/char_" + CommonValue.Instance.game_aichar) as GameObject) as GameObject;
			aiheroObj.transform.parent = GameObject.Find("_AICHAR_").transform;
			aiheroObj.tag = "AIPlayer";
			aiheroScript = aiheroObj.GetComponent<BaseHero>();
			aiheroScript.Init(true);
			for (int i = 0; i < 8; i++) {
				aisol_count[i] = CommonValue.Instance.game_aisolidier[i];
				aisol_maxcooltime[i] = DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[i] + "_" + Mathf.Max(1, CommonValue.Instance.game_aisolidierlevel[i])].cooltime;
				aisol_coollife[i] = true;
			}
			aiauto = true;
		}

		// The first battle is the tutorial's (the "tutorial" save value "0"), with its panel.
		tutoing = SaveLoadManager.Instance.GetSaveData("tutorial") == "0";
		panel_tuto.SetActive(tutoing);
		if (tutoing) panel_tuto.GetComponent<TutorialManager>().SelectTutorial("0");

		// Card N ("card_N") holds the player's soldiers of type N; an empty card sinks away.
		for (int i = 0; i < 8; i++) {
			Transform card = cardObj[i].transform;
			cardImgObj[i] = card.Find("img").GetComponent<UISprite>();
			cardCoolImgObj[i] = card.Find("cool").GetComponent<UISprite>();
			cardcooltext[i] = card.Find("label_cool").GetComponent<UILabel>();
			cardCounttext[i] = card.Find("label_count").GetComponent<UILabel>();
			cardCoolScript[i] = cardObj[i].GetComponent<CoolTime>();
			cardObj[i].GetComponent<BoxCollider>().enabled = false;
			amountSolidier[i] = SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]);
			cardCounttext[i].text = "" + amountSolidier[i];
			cardImgObj[i].spriteName = "gamecard_" + Constants.NAMELIST_SOLIDIER[i] + (amountSolidier[i] > 0 ? "_on" : "_off");
			cardCoolImgObj[i].enabled = false;
			cardcooltext[i].enabled = false;
			cardlife[i] = true;
			cardmove[i] = amountSolidier[i] <= 0;
			solKeyboard.Add(Constants.NAMELIST_SOLIDIER[i]);
		}

		// The scroll slots take the scrolls in the inventory, as FinishScroll refills them.
		int slot = 0;
		foreach (string key in SaveLoadManager.Instance.scrollInven.Keys) {
			if (slot == 4) break;
			scrollList[slot++] = key;
		}
		for (int i = 0; i < 4; i++) {
			scroll_img[i].enabled = i < slot;
			// An empty slot is hidden and takes no touch, as FinishScroll leaves it.
			scroll_back[i].enabled = i < slot;
			scroll_back[i].GetComponent<BoxCollider>().enabled = i < slot;
			if (i < slot) scroll_img[i].spriteName = "scroll_" + SaveLoadManager.Instance.scrollInven[scrollList[i]];
			scroll_not[i].enabled = false;
		}

		charAuto = CommonValue.Instance.ingame_auto_char;
		solAuto = CommonValue.Instance.ingame_auto_solidier;
		auto_char.enabled = charAuto;
		auto_solidier.enabled = solAuto;

		optionObj.SetActive(false);
		resultObj.SetActive(false);
		ItemSelect.SetActive(false);
		popup_window.SetActive(false);
		warningLebel.gameObject.SetActive(false);
		startLabel.gameObject.SetActive(false);
		for (int i = 0; i < 4; i++) gatecard[i].SetActive(false);
		SetSolidierArrow(false);

		info_gold.text = "0";
		info_chuu.text = "0";
		SetCostLabel();

		// The battle's music, by the clip number the result screen fades out: the AI battle's 8, the
		// boss stage's 3, every other battle's 1.
		AudioManager.Instance.Play(DataBase.Instance.selectstage == "aibattle" ? 8 : DataBase.Instance.selectstage == "stage" && stage == Constants.BOSSSTAGE ? 3 : 1, true, "bgm");
		InitGates();
		BackgroundSet();
		StartCoroutine("SolidierAutoSum");
		StartCoroutine("AutoAnimation");

		// The countdown: ReadyStart shows its texts, then opens the cards and lets time run.
		gamefast = 1f;
		gameTimeScale = 1f;
		readynum = 0;
		readyTime = 1f;
		readyTempTime = Time.realtimeSinceStartup;
		readying = true;
	}

	/// <summary>
	/// A tap on a lane's arrow ("arrow_N") while a soldier card is raised: the soldier goes out
	/// on lane N, the card counts it and goes down, and the arrows hide.
	/// </summary>
	void ClickSolidierArrow(GameObject g) {
		if (!isSolidier || GetGameEnd()) return;
		solidierPoint = int.Parse(g.name.Substring(6));
		if (solidierMng.CreateSolidier(Constants.NAMELIST_SOLIDIER[solidierNum], true)) {
			UseSolidierCard(solidierNum);
		}
		cardup[solidierNum] = false;
		cardmove[solidierNum] = true;
		isSolidier = false;
		solidierNum = -1;
		beforeSolidierNum = -1;
		SetSolidierArrow(false);
	}
}
