/*
 * Lays out a fixed chat list when the scene starts: five prepared button entries and one plain
 * chat entry each get label text, a collider sized to the label's rendered height and a sibling
 * order, and then the table and scroll view are refreshed to match.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildChat : MonoBehaviour
{
    public UIScrollView rootChatScrollView;
    public UITable chatTable;

    //버튼 미리 만들어두는 형 최대 5개
    public List<GameObject> btnObjList = new List<GameObject>();
    public List<GameObject> chatList = new List<GameObject>();

    // Use this for initialization
    void Start ()	{




        float height=0;
        for(int i=0;i<5;i++)
        {
            // Indexes 0 to 4 are the buttons that the scene holds in the list.
            btnObjList[i].SetActive(true);

            btnObjList[i].transform.Find("label_chat").GetComponent<UILabel>().text = "^^" + i + i + i + i + i + i+ i + i + i;
            btnObjList[i].transform.Find("label_chat").GetComponent<UILabel>().MakePixelPerfect();

            // Read after MakePixelPerfect so the height reflects the text just set.
            height = btnObjList[i].transform.Find("label_chat").GetComponent<UILabel>().printedSize.y;

            // Width is fixed at 550 and height is label height plus 60, so a 40-high label gives
            // 100 with a center y of -50, hanging the box down from the pivot.
            btnObjList[i].GetComponent<BoxCollider>().size = new Vector3(550, height + 10+50, 0);
            btnObjList[i].GetComponent<BoxCollider>().center = new Vector3(0, -(height + 10+50) / 2, 1);
            btnObjList[i].transform.SetSiblingIndex(i);
        }

        chatList[0].SetActive(true);
        chatList[0].transform.Find("label_chat").GetComponent<UILabel>().text = "^^111";
        chatList[0].transform.Find("label_chat").GetComponent<UILabel>().MakePixelPerfect();
        height = chatList[0].transform.Find("label_chat").GetComponent<UILabel>().printedSize.y;

        chatList[0].GetComponent<BoxCollider>().size = new Vector3(550, height + 10, 0);
        chatList[0].GetComponent<BoxCollider>().center = new Vector3(0, -(height + 10) / 2, 1);
        // Index 5 places the plain entry after the five buttons before the table repositions.
        chatList[0].transform.SetSiblingIndex(5);
        chatTable.Reposition();
        rootChatScrollView.InvokeReset();
    }
	
	// Update is called once per frame
	void Update ()	{}
}
