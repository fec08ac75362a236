// The start's scene table, its part for the village's other battle modes: the icons of the AI battle,
// the daily stages and the infinity dungeon, and what the UI_MENU prefabs DAILYSTAGE and INFINITY held
// that their scripts need.
using System.Collections.Generic;
using UnityEngine;

static partial class Scenes
{
	static readonly HashSet<Object> prepared = new HashSet<Object>();

	/// <summary>The script of the prefab at that path, to be filled as the prefab held it; null when an
	/// earlier load of a scene filled it already (Resources keeps a prefab across scenes).</summary>
	static T Prefab<T>(string path) where T : Component
	{
		GameObject prefab = Resources.Load(path) as GameObject;
		return prepared.Add(prefab) ? prefab.GetComponent<T>() : null;
	}

	/// <summary>A part of a prefab that the code fills with rows and searches: a real object of its own
	/// in place of the blank placeholder that grows every child asked for.</summary>
	static GameObject Real(Component script, string field, params System.Type[] scripts)
	{
		GameObject go = Child(script.gameObject, field, scripts);
		System.Type type = script.GetType().GetField(field).FieldType;
		Put(script, field, type == typeof(GameObject) ? go : (object)go.GetComponent(type));
		return go;
	}

	/// <summary>A child of a prefab that the prefab held: grown once, then the same.</summary>
	static GameObject Part(Component prefab, string name) { return prefab.transform.Find(name).gameObject; }

	static void Modes(MenuManager menu)
	{
		// The village's icons (tk2d items on the map).
		foreach (string[] icon in new[] { new[] { "btn_ai", "OpenAIBattle" }, new[] { "btn_daily", "OpenDailyStage" }, new[] { "btn_infinity", "OpenInfinity" } })
		{
			tk2dUIItem item = Root(icon[0], typeof(tk2dUIItem)).GetComponent<tk2dUIItem>();
			item.sendMessageTarget = menu.gameObject;
			item.SendMessageOnClickMethodName = icon[1];
			Set(menu, icon[0], item.gameObject);
		}

		// The daily stages: a tab a weekday, the dungeon rows on the left and their stages on the right.
		DailyStage daily = Prefab<DailyStage>("UI_MENU/DAILYSTAGE");
		if (daily != null)
		{
			string[] days = { "sunday", "monday", "tuesday", "wednesday", "thursday", "friday", "saturday" };
			daily.inmenu = new UISprite[7];
			daily.outmenu = new UISprite[7];
			for (int i = 0; i < 7; i++)
			{
				GameObject tab = Part(daily, "menu_" + i + "_" + days[i]);
				daily.inmenu[i] = tab.GetComponent<UISprite>();
				daily.outmenu[i] = tab.transform.Find("out").GetComponent<UISprite>();
				Sends(tab, daily.gameObject, "ChangeMenu");
			}
			Real(daily, "root_left", typeof(UIScrollView));
			Real(daily, "root_right", typeof(UIScrollView));
			Sends(Resources.Load<GameObject>("UI/daily_left"), daily.gameObject, "RightChange");
			Sends(Resources.Load<GameObject>("UI/daily_right").transform.Find("btn_start").gameObject, daily.gameObject, "GameStart");
			// A dungeon row's reward icon (named after its reward) selects its row as the row does.
			Sends(Resources.Load<GameObject>("UI/dailyinfo_reward"), daily.gameObject, "RightChange");
		}

		// The infinity dungeon: ten floor icons named by their slot, the pages, the tabs, the shop's row root.
		InfinityD infinity = Prefab<InfinityD>("UI_MENU/INFINITY");
		if (infinity != null)
		{
			for (int i = 0; i < 10; i++)
			{
				GameObject floor = Part(infinity, (i + 1).ToString());
				infinity.stagelist_icon[i] = floor.GetComponent<UISprite>();
				Sends(floor, infinity.gameObject, "ClickStage");
			}
			infinity.btn_left = Sends(Part(infinity, "btn_left"), infinity.gameObject, "PageLeft").gameObject;
			infinity.btn_right = Sends(Part(infinity, "btn_right"), infinity.gameObject, "PageRight").gameObject;
			Sends(Part(infinity, "menu_stage"), infinity.gameObject, "ChangeMenu");
			Sends(Part(infinity, "menu_shop"), infinity.gameObject, "ChangeMenu");
			Real(infinity, "scroll_shop", typeof(UIScrollView));
		}
	}
}
