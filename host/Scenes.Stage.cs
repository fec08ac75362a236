// The start's scene table, the stage battles' part: the stage panel's sweep button and the sweep panel
// (UI_MENU/SOTANG) it opens, its continue; the main story's scene; in the battle, the heroes' and the
// units' prefabs as the battle tells them apart and their shots touch them, and the bullet pools.
using System;
using UnityEngine;

static partial class Scenes
{
	/// <summary>The stage panel's start and sweep buttons ("btn_sotang"), and the sweep panel: its three buttons
	/// ("btn_count_0..2": 1, 3 and 10 sweeps, the sprites it greys) and the lists it fills with the
	/// stage's rewards.</summary>
	static void Stage(StageInfo stage)
	{
		// The start button is the one the panel hides while it asks for a boss stage's tries.
		Set(stage, "btnobj_start", stage.root_info.transform.Find("btn_start").gameObject);
		Set(stage, "btnobj_sotang", Button(stage.root_info, "btn_sotang", stage.gameObject, "GameStart_Sotang").gameObject);
		// The stage's clover cost stands in its view, hidden with the panel (not the top bar's label_clover).
		Set(stage, "label_clover", Child(stage.root_info, "label_clover", typeof(UILabel)).GetComponent<UILabel>());
		GameObject sweep = Resources.Load("UI_MENU/SOTANG") as GameObject;
		Sotang sotang = sweep.GetComponent<Sotang>();
		for (int i = 0; i < 3; i++)
		{
			GameObject count = Button(sweep, "btn_count_" + i, sweep, "StartSotang").gameObject;
			count.AddComponent<BoxCollider>();
			Set(sotang, "btn_count" + (i + 1), count.AddComponent<UISprite>());
			// Its label stands in the prefab, not in the scene (where the barracks' label_count1 is).
			Put(sotang, "label_count" + (i + 1), Part(sotang, "label_count" + (i + 1)).GetComponent<UILabel>());
		}
		foreach (string list in new[] { "root_itemlist", "root_resultlist" })
			Set(sotang, list, Child(sweep, list, typeof(UIScrollView)).transform);
		Continue(stage);
	}

	/// <summary>The stage panel's continue ("obj_continue"): its panel of the six reasons to stop ("check_0..5":
	/// a full food, gold or item storage, a lost battle, the gold cart, and the soldiers sent by themselves),
	/// "btn_continueok" and "btn_continueclose", and the mark shown while it goes on; the village's button
	/// that ends it ("btn_continueexit"), and the totals it shows when it stops by itself (UI_MENU/CONTINUERESULT:
	/// the stage, the experience, the eight soldier rows, and "btn_close").</summary>
	static void Continue(StageInfo stage)
	{
		Set(stage, "obj_continue", Button(stage.root_info, "obj_continue", stage.gameObject, "OpenContinue").gameObject);
		GameObject panel = Child(stage.gameObject, "panel_continue", typeof(UIPanel));
		Set(stage, "panel_continue", panel);
		for (int i = 0; i < 6; i++) Button(panel, "check_" + i, stage.gameObject, "ClickContinueCheck");
		Button(panel, "btn_continueok", stage.gameObject, "OKContinue");
		Button(panel, "btn_continueclose", stage.gameObject, "CloseContinue");
		Set(stage, "continue_check", Child(stage.root_info, "continue_check"));
		GameObject exit = Root("btn_continueexit");
		Sends(exit, GameObject.Find("MenuManager"), "ClickContinuePause");
		ContinueResult totals = Prefab<ContinueResult>("UI_MENU/CONTINUERESULT");
		if (totals == null) return;
		foreach (string list in new[] { "solidierIcon", "solidierImg", "solidierCount" }) Elements(totals, list, 8);
		foreach (string label in new[] { "label_stagename", "label_exp", "label_solidier", "label_nosolidier" })
			Put(totals, label, Child(totals.gameObject, label, typeof(UILabel)).GetComponent<UILabel>());
		PrefabButton(totals.gameObject, "btn_close", "Close");
	}

	/// <summary>A reward box's buy button ("real_itemN/btn_buy"), shown on the boxes still closed once one
	/// is open: it opens that box too, for cash.</summary>
	static void BuyBox(ItemSelect_New select, int i, GameObject box)
	{
		UnityEngine.Object.Destroy(select.card_btn_buy[i]);
		select.card_btn_buy[i] = Button(box, "btn_buy", select.gameObject, "ContinueBoxSelect").gameObject;
		select.card_btn_buy[i].AddComponent<BoxCollider>();
	}

	/// <summary>The story of a stage: its line and speakers' names, "btn_nextclick" shows the next
	/// line, the choices "select_0..2" take their branch, "btn_skip" goes to the story's end.</summary>
	static void MainStory()
	{
		GameObject story = Root("MainStoryManager", typeof(MainStoryManager));
		MainStoryManager manager = story.GetComponent<MainStoryManager>();
		Set(manager, "btn_nextclick", Button(story, "btn_nextclick", story, "ClickNext").gameObject);
		GameObject[] select = new GameObject[3];
		for (int i = 0; i < 3; i++) select[i] = Button(story, "select_" + i, story, "ClickSelect").gameObject;
		Set(manager, "selectBtnObj", select);
		Elements(manager, "selectBtnLabel", 3);
		// The line and the speakers' names, shown under the manager.
		foreach (string label in new[] { "label_talk", "label_name_left", "label_name_right" })
			Set(manager, label, Child(story, label, typeof(UILabel)).GetComponent<UILabel>());
		Button(story, "btn_skip", story, "CloseStory");
	}

	/// <summary>A battle's four scroll slots ("scroll0" .. "scroll3", the slot's index after its 6-letter name): each the
	/// slot's back sprite (scroll_back) with the box the code locks, whose click sends ClickScroll with the slot to the
	/// battle's manager; the scroll's image (scroll_img) and the mark over a locked slot (scroll_not) under it.</summary>
	static void ScrollSlots(GameObject manager, UISprite[] back, UISprite[] img, UISprite[] not)
	{
		for (int i = 0; i < 4; i++)
		{
			back[i].gameObject.name = "scroll" + i;
			back[i].gameObject.AddComponent<BoxCollider>();
			Sends(back[i].gameObject, manager, "ClickScroll");
			img[i].transform.SetParent(back[i].transform, false);
			not[i].transform.SetParent(back[i].transform, false);
		}
	}

	/// <summary>The heroes' prefabs (Char/char_NAME) hold their hero's script (hark's is Hero_Orc) and the
	/// tag "Player", by which the battle tells the hero's fall from a monster's. The battle's camera is
	/// pixel-perfect (tk2d): a point of the screen is a point of the field, where a touch aims the hero's shot.
	/// The hero's auto button ("auto_char") switches his shooting by himself on and off, the soldiers' one
	/// ("auto_solidier") their sending by themselves.</summary>
	static void Heroes(GameManager game, Camera camera)
	{
		camera.orthographicSize = 360;
		Set(game, "auto_char", Button(null, "auto_char", game.gameObject, "CharAuto").gameObject.AddComponent<UISprite>());
		Set(game, "auto_solidier", Button(null, "auto_solidier", game.gameObject, "SolidierAuto").gameObject.AddComponent<UISprite>());
		// The hero's move buttons ("btn_heroleft", "btn_heroright"): held, he walks that way (the infinity
		// dungeon's hero points them at himself); the finger down sends HeroBtnOver_*, lifted HeroBtnOut_*.
		foreach (string[] side in new[] { new[] { "btn_heroleft", "HeroBtnOver_Left", "HeroBtnOut_Left" }, new[] { "btn_heroright", "HeroBtnOver_Right", "HeroBtnOut_Right" } })
		{
			GameObject button = Child(null, side[0]);
			Set(game, side[0], button);
			for (int i = 1; i <= 2; i++)
			{
				UIButtonMessage message = button.AddComponent<UIButtonMessage>();
				message.functionName = side[i];
				message.trigger = i == 1 ? UIButtonMessage.Trigger.OnPress : UIButtonMessage.Trigger.OnRelease;
			}
		}
		string[] scripts = { "Hero_Orc", "Hero_Frank", "Hero_Miho", "Hero_Drain" };
		for (int i = 0; i < scripts.Length; i++)
		{
			GameObject hero = (GameObject)Resources.Load("Char/char_" + new[] { "hark", "frank", "miho", "drain" }[i]);
			hero.GetComponent(typeof(BaseHero).Assembly.GetType(scripts[i]));
			hero.tag = "Player";
		}
	}

	/// <summary>The pets' prefabs (Pet/pet_TYPEGRADE) hold their pet's script (pet_waterlowest: WaterLowest;
	/// the jjuguri's pet_jjugurijjuguri: LowestLowest) and its sprite ("sprite"). A pet's icon ("skill0",
	/// "skill1"), shown once its stone brings it out, and the animation over it once charged ("fulleffect0",
	/// "fulleffect1", a sprite) send its skill as the finger goes down on them: a skill
	/// on the whole field goes off at once, one aimed goes where the finger is lifted.</summary>
	static void Pets(PetManager pets)
	{
		foreach (Type script in typeof(BasePet).Assembly.GetTypes())
		{
			if (!script.IsSubclassOf(typeof(BasePet))) continue;
			GameObject prefab = (GameObject)Resources.Load("Pet/pet_" + (script == typeof(LowestLowest) ? "jjugurijjuguri" : script.Name.ToLower()));
			((BasePet)prefab.GetComponent(script)).thisSprite = prefab.transform.Find("sprite").GetComponent<tk2dSprite>();
		}
		// The ring an aimed skill lands in, under its marker (the AI's under its own): the points its shots
		// fall on ("point"; a pet's skill draws five different ones, Frank's six), and the zone a shield
		// skill leaves.
		pets.skillRound = Round(pets.skilldragObj);
		pets.skillRoundScript = pets.skillRound.GetComponent<SkillRound>();
		pets.aiskillRound = Round(pets.aiskilldragObj);
		pets.aiskillRoundScript = pets.aiskillRound.GetComponent<SkillRound>();
		Elements(pets, "scroll_pet", 2);
		for (int i = 0; i < 2; i++)
		{
			pets.scroll_pet[i].name = "skill" + i;
			Sends(pets.scroll_pet[i], pets.gameObject, "SkillClick").trigger = UIButtonMessage.Trigger.OnPress;
			pets.skillfulleffect[i] = Button(pets.scroll_pet[i], "fulleffect" + i, pets.gameObject, "SkillClick").gameObject.AddComponent<LoopAnimation>();
			pets.skillfulleffect[i].gameObject.AddComponent<UISprite>();
			pets.skillfulleffect[i].GetComponent<UIButtonMessage>().trigger = UIButtonMessage.Trigger.OnPress;
		}
	}

	static GameObject Round(GameObject marker)
	{
		GameObject round = Child(marker, "skillRound", typeof(SkillRound));
		round.AddComponent<BoxCollider>().size = new Vector3(120, 120, 10);
		for (int i = 0; i < 6; i++)
			Child(round, "point").transform.localPosition = new Vector3(50 * Mathf.Cos(i * (float)Math.PI / 3), 50 * Mathf.Sin(i * (float)Math.PI / 3), 0);
		return round;
	}

	/// <summary>A unit's body (moveRoot/sprite), which bullets touch: its box over the sprite, tagged with
	/// the unit's side ("Monster", "Solidier"); a soldier's shadow ("shadow", "SolidierShadow"), which the
	/// infinity floors' hurdles touch, a box at his feet as a monster's foot collider; a monster also holds
	/// its foot collider, a direct child that the shots along the ground touch (the tornado scroll's, "MonsterFootCollider").</summary>
	static void Body(GameObject unit, string side)
	{
		GameObject sprite = unit.transform.Find("moveRoot").Find("sprite").gameObject;
		sprite.tag = side;
		BoxCollider box = sprite.GetComponent<BoxCollider>();
		box.center = new Vector3(0, 60, 0);
		box.size = new Vector3(100, 120, 10);
		if (side != "Monster")
		{
			GameObject shadow = unit.transform.Find("shadow").gameObject;
			shadow.tag = "SolidierShadow";
			shadow.GetComponent<BoxCollider>().size = new Vector3(100, 40, 10);
			return;
		}
		GameObject foot = Child(unit, "footcollider", typeof(BoxCollider));
		foot.tag = "MonsterFootCollider";
		foot.GetComponent<BoxCollider>().size = new Vector3(100, 40, 10);
	}

	/// <summary>The infinity floors' hurdles (Hurdle/NAME, MonsterManager.LoadInfinityHurdle): the Hurdle script and
	/// its box, a column wide (55, as Hurdle.Init steps them) and over the three rows the soldiers walk (30 apart
	/// about the track's centre, where it lies), which their shadows touch.</summary>
	static void Hurdles()
	{
		foreach (string name in DataBase.Instance.infinity_hurdle.Keys)
		{
			GameObject prefab = (GameObject)Resources.Load("Hurdle/" + name);
			prefab.GetComponent<Hurdle>();
			prefab.GetComponent<BoxCollider>().size = new Vector3(55, 90, 10);
		}
	}

	/// <summary>A bullet manager's pools (the battle's, scripts Bullet_*; the world battle's, WorldBattle_Bullet_*):
	/// ten of each kind under its root, each hiding itself in its Start until a unit or tower fires it, with
	/// its tween and the sprite, under and boom sprites it plays.</summary>
	static void Bullets(MonoBehaviour bullets)
	{
		bool world = bullets is WorldBattle_BulletManager;
		string prefix = world ? "WorldBattle_Bullet_" : "Bullet_";
		GameObject none = world ? new GameObject("none") : null;
		if (world) UnityEngine.Object.DestroyImmediate(none);
		foreach (string kind in new[] { "straight", "boom", "circle", "object", "meteo", "totem" })
		{
			if (world && kind == "object") continue; // the world battle has no object bullets
			GameObject root = Child(bullets.gameObject, "root_" + kind);
			Set(bullets, "root_" + kind, root.transform);
			Type script = typeof(Bullet_Base).Assembly.GetType(prefix + (kind == "boom" ? "Bomb" : char.ToUpper(kind[0]) + kind.Substring(1)));
			for (int i = 0; i < 10; i++)
			{
				GameObject bullet = Child(root, kind + i, typeof(BoxCollider), typeof(TweenPosition), script);
				foreach (string part in new[] { "sprite", "under", "boom" }) Child(bullet, part, typeof(tk2dSprite));
				// A totem's ground hit.
				if (kind == "totem") Child(bullet, "undercol", typeof(MeshCollider));
				// Whom it is fired by and at is set as it is fired (a scroll's shot has no shooter): the prefab held no one,
				// for which an object gone at once stands (a field left empty would get a placeholder as the scene wakes).
				if (world) foreach (string field in new[] { "myUnit", "myBuild", "enemyUnit", "enemyBuild" }) Set(bullet.GetComponent(script), field, none);
			}
		}
	}
}
