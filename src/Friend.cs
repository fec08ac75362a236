using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// The friends panel (UI_MENU/FRIEND), opened from the village (menuMng) or from a friend's
/// village (friendMng). Init loads the friend list (FRIEND/getFriendList.php: a JSON array of
/// {uid, nick, level, char}) and shows a row per friend, named after the friend's uid; tapping a
/// row visits that friend's village.
/// </summary>
public class Friend : MonoBehaviour
{
	public UIGrid grid;
	public UILabel label_count;

	private MenuManager menuMng;
	private FriendMapManager friendMng;
	private GameObject prefab_row;
	private List<GameObject> rowList = new List<GameObject>();

	public void StartInit(MenuManager _menu, FriendMapManager _friend)
	{
		menuMng = _menu;
		friendMng = _friend;
		prefab_row = Resources.Load("UI/frienditem") as GameObject;
	}

	public void Init()
	{
		StopAllCoroutines();
		StartCoroutine(LoadList());
	}

	System.Collections.IEnumerator LoadList()
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
		{
			if (iserror)
			{
				BackGround.Instance.OpenErrorPopup("FRIENDLIST", 1);
			}
			else if (wwwtext == Constants.SERVER_ERROR)
			{
				BackGround.Instance.OpenErrorPopup("FRIENDLIST", 0);
			}
			else
			{
				ShowList(JArray.Parse(wwwtext));
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "FRIEND/getFriendList.php", "friend_list", sv, true));
	}

	void ShowList(JArray list)
	{
		for (int i = 0; i < rowList.Count; i++)
			Destroy(rowList[i]);
		rowList.Clear();

		foreach (JObject item in list)
		{
			GameObject row = Instantiate(prefab_row) as GameObject;
			row.transform.parent = grid.transform;
			row.transform.localScale = Vector3.one;
			row.name = item["uid"].ToString();
			row.transform.Find("label_nick").GetComponent<UILabel>().text = item["nick"].ToString();
			row.transform.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + item["level"];
			row.transform.Find("img_char").GetComponent<UISprite>().spriteName = "charicon_" + item["char"];
			UIButtonMessage btn = row.GetComponent<UIButtonMessage>();
			btn.target = gameObject;
			btn.functionName = "VisitFriend";
			rowList.Add(row);
		}
		label_count.text = rowList.Count.ToString();
		grid.Reposition();
	}

	/// <summary>
	/// A friend's row: the friend's village is loaded in the FriendMap scene.
	/// </summary>
	void VisitFriend(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect");
		CommonValue.Instance.game_friendid = g.name;
		SceneManager.Instance.LoadScene("FriendMap");
	}

	public void Close()
	{
		StopAllCoroutines();
		if (menuMng != null)
			menuMng.CloseBigPanel(gameObject);
		else if (friendMng != null)
			friendMng.CloseBigPanel(gameObject);
	}
}
