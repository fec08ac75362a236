/*
 * Keeps one scene-switching object alive across loads, starting from "Title". LoadScene stops
 * delayed music and clears the SaveLoadManager manager that belongs to the scene being left. It
 * stores the target in nextScene, resets timeScale and appPause, and then opens the "Loading"
 * scene rather than the target itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManager : MonoBehaviour {
    public bool isTool;

    public string nowScene;
    public string nextScene;

    public bool firstLoad;
    public bool firstServerLoad;
    public bool firstChat;
    public bool initChat = true;

   

    // 맨 첫번째인 로딩에서 체크하기 위해서 1로만든다.
    public int appPause = 1;

    private static SceneManager instance = null;

    /// <summary>
    /// The first access finds an existing SceneManager in the scene and caches it. If there is
    /// none, this returns null.
    /// </summary>
    public static SceneManager Instance {
        get {
            if (null == instance) {
                instance = FindObjectOfType(typeof(SceneManager)) as SceneManager;

                if (null == instance) {
                }
            }
            return instance;
        }
    }

    void Awake() {
        nowScene = "Title";
        firstLoad = false;
        DontDestroyOnLoad(gameObject);

        appPause = 1;
    }

  	public void LoadScene (string next){
        AudioManager.Instance.AllStopDelayMusic();
        if (nowScene == "Menu")
        {
            SaveLoadManager.Instance.menuMng = null;
        }
        if (nowScene == "FriendMap")
        {
            SaveLoadManager.Instance.friendMng = null;
        }
        if (nowScene == "WorldBattle")
        {
            SaveLoadManager.Instance.worldbattleMng = null;
        }
        nextScene = next;
        // This restores normal speed, so a paused or slowed game does not carry into loading.
        Time.timeScale = 1f;

        appPause = 1;
   
        
        // A non-async LoadScene switches scenes only at the next frame, so the sound stops below
        // still run first.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
        AudioManager.Instance.StopSound("effect");
        AudioManager.Instance.StopSound("bgm");
    }

}
