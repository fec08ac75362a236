/*
 * Shows a help popup with a scrollable list of titles on the left and the chosen entry's text on
 * the right, both taken from DataBase.Instance.doghelpList. StartInit builds the list rows once,
 * and Init picks which of two panels is visible. A row click reaches ClickHelp through
 * UIButtonMessage, which reads the row's name back as the list index. Close plays a sound, tells
 * MenuManager and hides the popup.
 */
using UnityEngine;

public class DogHelp : MonoBehaviour
{
    public MenuManager menuMng;
    public GameObject panel_select;
    public GameObject panel_help;
    public UIScrollView leftscroll;
    public UIScrollView rightscroll;
    public UILabel label_right;
    private GameObject prefab_left;

    public void StartInit(MenuManager _menuMng)
    {
        this.menuMng = _menuMng;
        this.prefab_left = Resources.Load("UI/doghelp_left") as GameObject;

        for (int index = 0; index < DataBase.Instance.doghelpList.Count; ++index)
        {
            GameObject gameObject = Object.Instantiate(this.prefab_left) as GameObject;
            gameObject.transform.parent = this.leftscroll.transform;
            // Rows stack downward 110 units apart, so row 2 sits at y = -220.
            gameObject.transform.localPosition = new Vector3(0.0f, (float) (index * -110), 0.0f);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.Find("info").GetComponent<UILabel>().text = DataBase.Instance.doghelpList[index].title;
            gameObject.transform.Find("info").GetComponent<UILabel>().MakePixelPerfect();
            gameObject.GetComponent<UIButtonMessage>().target = this.gameObject;
            gameObject.GetComponent<UIButtonMessage>().functionName = "ClickHelp";
            // ClickHelp parses this name back to find the entry, so it must stay the plain index.
            gameObject.name = index.ToString();
        }
        
        this.transform.localPosition = Vector3.zero;
    }

    public void Init(string opentype)
    {
        this.panel_select.SetActive(false);
        this.panel_help.SetActive(false);
        // Any value other than "select" opens the help panel.
        if (opentype == "select")
            this.panel_select.SetActive(true);
        else
            this.panel_help.SetActive(true);
    }

    private void OpenHelp()
    {
        this.panel_help.SetActive(true);
        this.panel_select.SetActive(false);
    }

    private void OpenCloseTutorial()
    {
        // The tutorial opens only if the saved tutorialtrigger string lacks the |28| marker; the
        // popup closes either way.
        if (!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|28|"))
        {
            this.menuMng.panel_tuto.SetActive(true);
            this.menuMng.panel_tuto.GetComponent<TutorialManager>().SelectTutorial("39");
        }
        this.menuMng.obj_doghelp.SetActive(false);
        SaveLoadManager.Instance.SetMoryungHelp(0);
        this.Close();
    }

    private void ClickHelp(GameObject g)
    {
        this.label_right.text = DataBase.Instance.doghelpList[int.Parse(g.name)].info;
        this.label_right.MakePixelPerfect();
        // The collider is rebuilt from the label's drawing dimensions after MakePixelPerfect, so
        // it covers the new text before the right scroll view is reset.
        this.label_right.GetComponent<BoxCollider>().center = new Vector3(0.0f, this.label_right.drawingDimensions.y / 2f, 0.0f);
        this.label_right.GetComponent<BoxCollider>().size = new Vector3(this.label_right.drawingDimensions.z, this.label_right.drawingDimensions.y, 0.0f);
        this.rightscroll.InvokeReset(null, 0f);
    }

    public void Close()
    {
        AudioManager.Instance.Play(72, false, "effect", 1, -1, false, 0f);
        menuMng.ClosePopupWorldCheck(gameObject);
        base.gameObject.SetActive(false);
    }
}
