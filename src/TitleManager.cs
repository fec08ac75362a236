using UnityEngine;

/// <summary>
/// The Title scene: logs in with the saved account ("title_id"/"title_pass", which SaveLoadManager
/// writes back from DataBase.saveid/savepass on each inventory sync) or, on the first start, with a
/// new guest id, and on the start button loads the village through the loading scene.
/// </summary>
public class TitleManager : MonoBehaviour
{
	void Awake()
	{
		Time.timeScale = 1;

		string id = PlayerPrefs.GetString("title_id", string.Empty);
		string pass = PlayerPrefs.GetString("title_pass", string.Empty);
		// No saved account yet: a guest id, saved at once so that the next start finds the same
		// village.
		if(id == string.Empty)
		{
			id = "guest_" + System.Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString("title_id", id);
			PlayerPrefs.SetString("title_pass", pass);
			PlayerPrefs.Save();
		}

		DataBase.Instance.id = id;
		DataBase.Instance.saveid = id;
		DataBase.Instance.savepass = pass;
	}

	void ClickStart()
	{
		SceneManager.Instance.LoadScene("Menu");
	}
}
