using UnityEngine;

/// <summary>
/// The "where to get it" popup of the village (rostWTF). Init("lose") shows the advice after a
/// lost stage, Init("item") the materials the player lacks, which SetItem names. Its buttons
/// ("back_barracks", "back_item", "back_tema1" ...) send OpenWTF to the MenuManager, which closes
/// this popup and opens the place named.
/// </summary>
public class WantItem : MonoBehaviour
{
	public GameObject root_lose;
	public GameObject root_item;
	public GameObject[] itemObj = new GameObject[3];
	public UISprite[] img_item = new UISprite[3];
	public UILabel[] label_item = new UILabel[3];

	public void Init(string type)
	{
		root_lose.SetActive(type == "lose");
		root_item.SetActive(type == "item");
		for (int i = 0; i < itemObj.Length; i++)
			itemObj[i].SetActive(false);
	}

	/// <summary>
	/// The lacking materials; an empty or null name leaves its slot hidden.
	/// </summary>
	public void SetItem(string name1, string name2, string name3)
	{
		string[] names = { name1, name2, name3 };
		for (int i = 0; i < names.Length; i++)
		{
			bool life = !string.IsNullOrEmpty(names[i]);
			itemObj[i].SetActive(life);
			if (!life)
				continue;
			img_item[i].spriteName = names[i];
			label_item[i].text = DataBase.Instance.GetText("itemInfo", names[i]);
		}
	}

	public void Close()
	{
		AudioManager.Instance.Play(72);
		gameObject.SetActive(false);
		SaveLoadManager.Instance.menuMng.ClosePopupWorldCheck(gameObject);
	}
}
