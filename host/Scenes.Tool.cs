// The start's scene table, its part for the stage tool: the tool build's setting, and what the ToolGame
// scene held that ToolGameManager needs.
using System;
using System.IO;
using UnityEngine;

static partial class Scenes
{
	/// <summary>The tool build: GAME_TOOL=1 in the environment, as a tool build of the player set it.</summary>
	static void ToolBuild(SceneManager scene)
	{
		scene.isTool = Environment.GetEnvironmentVariable("GAME_TOOL") == "1";
		if (!scene.isTool) return;
		// The editor's working directory: the project's folder, whose Assets folder is Application.dataPath
		// (the tool reads its wave files from "Assets/Resources/Stage/..." and writes them under dataPath).
		string project = Path.Combine(Application.persistentDataPath, "tool-project");
		if (!Directory.Exists(Path.Combine(project, "Assets")))
		{
			Directory.CreateDirectory(project);
			Directory.CreateSymbolicLink(Path.Combine(project, "Assets"), Application.dataPath);
		}
		Directory.SetCurrentDirectory(project);
	}

	/// <summary>The tool's camera, its inputs (the soldier cards' level and count inputs are the ones under
	/// the first card panel, "card_N/lv" and "card_N/count"; the pets' and the hero's levels are the "lv"
	/// under their panels; the panels, Card0..Card10 and _open0.._open5, are the blanks that the table's
	/// Fill gave the sized arrays), the button that starts the test battle of the stage typed, the monsters' cards.</summary>
	static void ToolGameParts(ToolGameManager tool)
	{
		// The camera shows the map a point a pixel, as its pages (1250 points) and the cursor that follows the mouse need.
		GameObject camera = Root("Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().orthographicSize = 360;
		// The first page, the soldiers', as the scene held it (and openSol leaves it): the monster panels hidden.
		for (int i = 1; i < tool.Card.Length; i++) tool.Card[i].SetActive(false);
		tool._open[4].SetActive(false);
		tool.solidierCard_level = new UIInput[8];
		tool.solidierCard_count = new UIInput[8];
		for (int i = 0; i < 8; i++)
		{
			Transform card = tool.Card[0].transform.Find("card_" + i);
			tool.solidierCard_level[i] = card.Find("lv").GetComponent<UIInput>();
			tool.solidierCard_count[i] = card.Find("count").GetComponent<UIInput>();
		}
		tool.pet0LevelInput = tool._open[0].transform.Find("lv").GetComponent<UIInput>();
		tool.pet1LevelInput = tool._open[1].transform.Find("lv").GetComponent<UIInput>();
		tool.charLevelInput = tool._open[2].transform.Find("lv").GetComponent<UIInput>();
		Set(tool, "_Stage_imput", Child(tool.gameObject, "input_stage", typeof(UIInput)).GetComponent<UIInput>());
		Button(tool.gameObject, "btn_teststart", tool.gameObject, "Test_Start");
		// The daily and infinity stages' menus: their stage (and the daily's theme) inputs, the load and save of
		// their wave files and the start of their test battle.
		GameObject daily = Child(tool.gameObject, "dailyMenu");
		Set(tool, "dailyMenu", daily);
		Set(tool, "_Tema_imput_daily", Child(daily, "input_tema_daily", typeof(UIInput)).GetComponent<UIInput>());
		Set(tool, "_Stage_imput_daily", Child(daily, "input_stage_daily", typeof(UIInput)).GetComponent<UIInput>());
		foreach (string f in new[] { "dailyLoad", "dailySave", "dailyTest_Start" }) Button(daily, "btn_" + f.ToLower(), tool.gameObject, f);
		// The stages' menu: the load of the typed stage's wave file into the cells and the save of the cells as it.
		GameObject stsge = Child(tool.gameObject, "stsgeMenu");
		Set(tool, "stsgeMenu", stsge);
		Button(stsge, "btn_load", tool.gameObject, "Load");
		Button(stsge, "btn_save", tool.gameObject, "Save");
		GameObject infinity = Child(tool.gameObject, "infinityMenu");
		Set(tool, "infinityMenu", infinity);
		Set(tool, "_Stage_imput_infinity", Child(infinity, "input_stage_infinity", typeof(UIInput)).GetComponent<UIInput>());
		foreach (string f in new[] { "infinityLoad", "infinitySave", "infinityTest_Start" }) Button(infinity, "btn_" + f.ToLower(), tool.gameObject, f);
		// The tabs of the cards shown ("bunt1": none, "bunt2".."bunt11": the monster panels Card[1..10]), the
		// pages of the map (">>", "<<": the camera 1250 points a page) and the save of the mode.
		for (int i = 1; i <= 11; i++) Button(tool.gameObject, "bunt" + i, tool.gameObject, "CardChange");
		Button(tool.gameObject, ">>", tool.gameObject, "map_move");
		Button(tool.gameObject, "<<", tool.gameObject, "map_move");
		Button(tool.gameObject, "btn_datasave", tool.gameObject, "datasave");
		// The test battle's loadout: the hero's arrows ("0", "1" under its panel, _open2), each pet's grade down and up
		// ("0_0", "0_1": the buttons shown for a pet other than the jjuguri) and its type ("0_2") under its panel (_open0,
		// _open1), and the four scroll slots' sprites ("scroll0".."scroll3", under _open3), a tap each to the next scroll.
		for (int i = 0; i < 2; i++) Button(tool._open[2], i.ToString(), tool.gameObject, "CharChange");
		for (int i = 0; i < 6; i++)
		{
			GameObject button = Button(tool._open[i / 3], i / 3 + "_" + i % 3, tool.gameObject, "PetChange").gameObject;
			if (i % 3 < 2) Set(tool, "_pet" + i / 3 + "_button" + (i % 3 == 0 ? "L" : "R"), button);
		}
		for (int i = 0; i < 4; i++)
		{
			tool._scroll[i].name = "scroll" + i;
			tool._scroll[i].transform.SetParent(tool._open[3].transform, false);
			Sends(tool._scroll[i].gameObject, tool.gameObject, "ScrollChange");
		}
		// The modes' tabs: each shows its menu and makes its mode the one the saves write.
		foreach (string tab in new[] { "stsgebut", "dailybut", "infinitybut" }) Button(tool.gameObject, tab, tool.gameObject, "menuChange");
		// The check of the stage's wave file against its meta (the soldiers' page shows both lists).
		Button(tool.gameObject, "btn_checkmeta", tool.gameObject, "CheckMeta");
		// The monster panels' cards, named after the monster's number, with its level's input: a click puts the
		// monster on the cursor (the _monster_Img, hidden on the first page, with its "name" and "Lv" to fill).
		string[] numbers = new string[DataBase.Instance.monNumber.Count];
		DataBase.Instance.monNumber.Values.CopyTo(numbers, 0);
		int perPanel = (numbers.Length + tool.Card.Length - 2) / (tool.Card.Length - 1);
		for (int n = 0; n < numbers.Length; n++)
		{
			GameObject card = Button(tool.Card[1 + n / perPanel], numbers[n], tool.gameObject, "ClickMonster").gameObject;
			Child(card, "back", typeof(UISprite));
			Child(card, "lv", typeof(UIInput));
		}
		// The cursor carries the monster, and its trigger finds the cell under it (MonsterPlacement, on a point-sized box).
		tool._monster_Img = Child(tool.gameObject, "_monster_Img", typeof(tk2dSprite), typeof(BoxCollider), typeof(MonsterPlacement));
		tool._monster_Img.GetComponent<MonsterPlacement>().toGameMgr = tool;
		foreach (string part in new[] { "name", "Lv" }) Child(Child(tool._monster_Img, part), "GameObject");
		tool._monster_Img.SetActive(false);
		// The map's column prefab: twelve cells, each with its monster's sprite (hidden while the cell is empty), and its
		// "name" and "Lv", whose one child is named after the monster placed there and its level ("GameObject" when none).
		// The cells are tagged "Solidier" for the cursor's trigger and stacked down the column, three to a gate (the gates
		// stand 100 points apart from y 129, ToolGameManager.loadGate), their 130-point boxes scaled to fit a cell.
		GameObject column = Resources.Load("Map/col_0") as GameObject;
		for (int j = 0; j < 12; j++)
		{
			Transform row = column.transform.Find("row" + j);
			row.gameObject.tag = "Solidier";
			row.localPosition = new Vector3(0f, 162f - j * 100f / 3f, 0f);
			row.localScale = new Vector3(0.25f, 0.25f, 1f);
			row.Find("sprite").gameObject.SetActive(false);
			foreach (string part in new[] { "name", "Lv" })
			{
				Transform holder = row.Find(part);
				if (holder.childCount == 0) Child(holder.gameObject, "GameObject");
			}
		}
	}
}
