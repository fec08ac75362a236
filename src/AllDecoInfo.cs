/*
 * Builds a scrollable list of total decoration buffs: StartInit must run first to store the menu
 * manager and load the row prefab, and then each Init call rebuilds the rows from saved
 * decorations and shows the popup. Init adds up buff values by buff type, gives full value to
 * enabled entries and half to the rest, and writes one row per type. Close plays a sound and hands
 * the popup back to the menu manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllDecoInfo : MonoBehaviour {

    private MenuManager menuMng = null;
    private GameObject prefab_list = null;

    public GameObject listroot = null;

    public void StartInit(MenuManager _mng)
    {
        menuMng = _mng;
        // The same prefab is cloned for every row that Init builds, so Init needs StartInit to
        // have run first.
        prefab_list = Resources.Load("UI/blackplace_remodel") as GameObject;
        gameObject.transform.localPosition = Vector3.zero;
    }

    public void Init()
    {
        // Old rows are removed first so that repeated opens don't stack duplicate rows.
        foreach (Transform child in listroot.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        GameObject clone;
        int cnt = 0;
    
        Dictionary<string, float> dic = new Dictionary<string, float>();
        string buffName; float buffRate;
        foreach (KeyValuePair<string, bool> data in SaveLoadManager.Instance.decoEnableList)
        {
            // Only the text before the first underscore picks the shop entry, so "a_1" and "a_2"
            // read the same buff data.
            buffName = DataBase.Instance.shop_decolist[data.Key.Split('_')[0]].bufftype;
            if (data.Value) { buffRate = DataBase.Instance.shop_decolist[data.Key.Split('_')[0]].buffvalue; }
            else { buffRate = DataBase.Instance.shop_decolist[data.Key.Split('_')[0]].buffvalue / 2f; }
            
            // Rates of the same buff type are added together, so each type gets exactly one row.
            if (dic.ContainsKey(buffName)) { dic[buffName] += buffRate; }
            else { dic.Add(buffName, buffRate); }
        }

        foreach (KeyValuePair<string, float> data in dic)
        {
            clone = (GameObject)Instantiate(prefab_list);
            clone.transform.parent = listroot.transform;
            // Rows are stacked 40 units apart going down, starting at y = 0.
            clone.transform.localPosition = new Vector3(0, cnt * -40);
            clone.transform.localScale = Vector3.one;
            clone.transform.Find("label_level").GetComponent<UILabel>().text = string.Empty;
            clone.transform.Find("label_info").transform.localPosition = new Vector3(-219, -2, 0);
            // The summed rate is shown as a percentage; for example, one enabled 0.05 entry plus
            // one disabled 0.05 entry gives 0.05 + 0.025 = 0.075, shown as "7.5%".
            clone.transform.Find("label_info").GetComponent<UILabel>().text = DataBase.Instance.GetDecoBuffTypeStr(data.Key) + " " + data.Value * 100f + "%";
            clone.transform.Find("label_info").GetComponent<UILabel>().MakePixelPerfect();
            cnt++;
        }

        listroot.GetComponent<UIScrollView>().InvokeReset(null, 0f);
        menuMng.worldCol.SetActive(true);
        this.gameObject.SetActive(true);
    }

    public void Close()
    {
        AudioManager.Instance.Play(72, false, "effect", 1, -1, false, 0f);
        menuMng.ClosePopupWorldCheck(this.gameObject);
        this.gameObject.SetActive(false);
    }

}
