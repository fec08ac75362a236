using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The dark place's panel (UI_MENU/BLACKPLACE): the player's runes, one row per rune of
/// SaveLoadManager.runeInven, named after its uid. A tapped rune shows the soldier it belongs to,
/// the two rune slots of that soldier and the rune's pop-up with its options; the buttons put it in a slot ("equip0", "equip1"),
/// empty a slot ("release0", "release1"), change its option or delete it, each through the
/// SaveLoadManager request of that name.
/// </summary>
public class BlackPlace : MonoBehaviour
{
	public UIGrid grid;
	public UILabel label_level;
	public UILabel label_select;
	public UILabel[] label_slot = new UILabel[2];

	private MenuManager menuMng;
	private GameObject prefab_row;
	private List<GameObject> rowList = new List<GameObject>();
	private string selectUid = string.Empty;

	public void StartInit(MenuManager _menu)
	{
		menuMng = _menu;
		prefab_row = Resources.Load("UI/blackplaceitem") as GameObject;
	}

	public void Init(string _index, int _level)
	{
		label_level.text = Language.Instance.GetText(43) + " " + _level;
		selectUid = string.Empty;
		Refresh();
	}

	void Refresh()
	{
		for (int i = 0; i < rowList.Count; i++)
			Destroy(rowList[i]);
		rowList.Clear();

		bool found = false;
		for (int i = 0; i < SaveLoadManager.Instance.runeInven.Count; i++)
		{
			SaveLoadManager._tagRuneInven rune = SaveLoadManager.Instance.runeInven[i];
			GameObject row = Instantiate(prefab_row) as GameObject;
			row.transform.parent = grid.transform;
			row.transform.localScale = Vector3.one;
			row.name = rune.uid;
			row.transform.Find("label_name").GetComponent<UILabel>().text = DataBase.Instance.runeInfoList[rune.name].runename;
			UIButtonMessage btn = row.GetComponent<UIButtonMessage>();
			btn.target = gameObject;
			btn.functionName = "ClickRune";
			rowList.Add(row);
			if (rune.uid == selectUid)
				found = true;
		}
		if (!found)
			selectUid = string.Empty;
		grid.Reposition();
		ShowSelect();
	}

	void ClickRune(GameObject g)
	{
		selectUid = g.name;
		ShowSelect();
		ShowOptions();
	}

	/// <summary>The picked rune's pop-up (DataBase.ViewRune): its stats and its two options (sockets).</summary>
	void ShowOptions()
	{
		SaveLoadManager._tagRuneInven rune;
		if (GetSelect(out rune))
			DataBase.Instance.ViewRune(menuMng, rune.name, rune.uid);
	}

	bool GetSelect(out SaveLoadManager._tagRuneInven rune)
	{
		for (int i = 0; i < SaveLoadManager.Instance.runeInven.Count; i++)
		{
			if (SaveLoadManager.Instance.runeInven[i].uid == selectUid)
			{
				rune = SaveLoadManager.Instance.runeInven[i];
				return true;
			}
		}
		rune = default(SaveLoadManager._tagRuneInven);
		return false;
	}

	/// <summary>
	/// The picked rune, its soldier and what that soldier's slots hold ("x" is an empty slot).
	/// </summary>
	void ShowSelect()
	{
		SaveLoadManager._tagRuneInven rune;
		if (!GetSelect(out rune))
		{
			label_select.text = string.Empty;
			label_slot[0].text = string.Empty;
			label_slot[1].text = string.Empty;
			return;
		}
		string solname = DataBase.Instance.runeInfoList[rune.name].solidier;
		label_select.text = DataBase.Instance.runeInfoList[rune.name].runename + " (" + DataBase.Instance.solidierInfoList[solname].title + ")";
		for (int i = 0; i < 2; i++)
		{
			string equip = SaveLoadManager.Instance.GetEquipRune(solname, i);
			label_slot[i].text = equip == "x" ? "-" : DataBase.Instance.runeInfoList[equip].runename;
		}
	}

	void ClickEquip(GameObject g)
	{
		SaveLoadManager._tagRuneInven rune;
		if (!GetSelect(out rune))
			return;
		string solname = DataBase.Instance.runeInfoList[rune.name].solidier;
		StartCoroutine(SaveLoadManager.Instance.SetEquipRune(solname, int.Parse(g.name.Substring(5)), rune.name, rune.uid, Refresh));
	}

	void ClickRelease(GameObject g)
	{
		SaveLoadManager._tagRuneInven rune;
		if (!GetSelect(out rune))
			return;
		string solname = DataBase.Instance.runeInfoList[rune.name].solidier;
		StartCoroutine(SaveLoadManager.Instance.RootUpRune(solname, int.Parse(g.name.Substring(7)), Refresh));
	}

	void ClickOption()
	{
		if (selectUid != string.Empty)
			StartCoroutine(SaveLoadManager.Instance.RuneOptionChange(selectUid, () => { Refresh(); ShowOptions(); }));
	}

	void ClickDelete()
	{
		if (selectUid != string.Empty)
			StartCoroutine(SaveLoadManager.Instance.DeleteRune(selectUid + "|", Refresh));
	}

	public void Close()
	{
		menuMng.CloseBigPanel(gameObject);
	}
}
