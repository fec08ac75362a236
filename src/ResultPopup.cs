/*
 * Shows a result popup. Init plays the result sound, sets and sizes the text, activates the object
 * and starts its loop animations; Close plays the close sound, stops the animations and hides the
 * object.
 */
using UnityEngine;

public class ResultPopup : MonoBehaviour
{
    public MenuManager menuMng;
    public UILabel label_info;
    public UILabel label_mail;
    public LoopAnimation[] anilist;
    public void Init(string str,bool yellowonly = false)
    {
        AudioManager.Instance.Play((int)AudioManager._soundEffect.EFFECT_RESULT, false, "effect");
        label_info.text = str;
        label_info.MakePixelPerfect();
        // With yellowonly set, the mail label is hidden and the info label is centred; otherwise
        // the info label sits 26 units higher.
        if (yellowonly)
        {
            label_mail.enabled = false;
            label_info.transform.localPosition = Vector3.zero;
        }
        else
        {
            label_mail.enabled = true;
            label_info.transform.localPosition = new Vector3(0, 26, 0);
        }
        this.gameObject.SetActive(true);
        for(int i =0; i < anilist.Length;i++)
        {
            anilist[i].StartAni();
        }
    }
    private void Close()
    {
        AudioManager.Instance.Play((int)AudioManager._soundEffect.EFFECT_POPCLOSE, false, "effect");
        for (int i = 0; i < anilist.Length; i++)
        {
            anilist[i].Stop();
        }
        this.gameObject.SetActive(false);
    }
}
