/*
 * Lets the player scroll the field horizontally by dragging. Start works out the scroll limit maxX
 * and places the bullet and soldier destroy objects for the selected mode. Update then shifts
 * trans by each frame's mouse x movement, clamped to the range 0 to maxX.
 */
using UnityEngine;

public class DragManager : MonoBehaviour {

	Ray ray;
	Camera cam;
	bool noClickOtherObj;
	Vector3 beforePos;
	Vector3 tempPos;
	public Transform trans;
	int nowstage;
	public float maxX;
	float temp;
	bool isScroll;
	public GameObject hideObj;
	public Transform viewObj_pet0;
	public Transform viewObj_pet1;
	public Transform viewObj_char;
	public Transform side_pet0;
	public Transform side_pet1;
	public Transform side_char;
	public Transform side_aipet0;
	public Transform side_aipet1;
	public GameObject bulletDestroy;
	public GameObject solidierDestroy;
	Transform guageTrans;
	Transform cameraTrans;
	bool isHide;
	float allMoving;
	Vector3 guageBeforePos;
	Vector3 viewcharBeforePos;
	Vector3 viewpet0BeforePos;
	Vector3 viewpet1BeforePos;
	Vector3[] afterPos = new Vector3[3];

	// Use this for initialization
	void Start () {
		guageTrans = GameManager.Instance.fra_guage_time.transform;
		guageBeforePos = guageTrans.localPosition;
		cameraTrans = Camera.main.transform;
		viewpet0BeforePos = viewObj_pet0.localPosition;
		viewpet1BeforePos = viewObj_pet1.localPosition;
		viewcharBeforePos = viewObj_char.localPosition;
		afterPos [0] = new Vector3 (-595f, 140f, 0f);
		afterPos [1] = new Vector3 (-595f, -165f, 0f);
		afterPos [2] = new Vector3 (-595f, 0f, 0f);
		hideObj.SetActive (false);
		nowstage = SaveLoadManager.Instance.GetNowStage ();
		isScroll = false;
		maxX = 640;
		switch(DataBase.Instance.selectstage)
		{
		case "stage":
		case "daily":
			// Once a key for gate 1 exists, the keys for gates 0 to 3 are all read, so each of
			// them must exist. Each gate gives 640 - xPos * 55 and maxX keeps the largest, never
			// less than 640; a gate at xPos -10 gives 1190. Any gate left of -1 turns scrolling
			// on.
			if (DataBase.Instance.ingameGatePosList.ContainsKey (nowstage + "_" + 1))
			{
				for (int i = 0; i < 4; i++)
				{
					temp = 640 - (DataBase.Instance.ingameGatePosList [nowstage + "_" + i].xPos * 55);
					if (maxX < temp)
					{
						maxX = temp;
					}
					if (DataBase.Instance.ingameGatePosList[nowstage + "_" + i].xPos < -1)
					{
						isScroll = true;
					}
				}
			}
			bulletDestroy.transform.localPosition = new Vector3 (maxX + 300, 0, 0);
			solidierDestroy.transform.localPosition = new Vector3 (maxX + 100, 0, 0);
			maxX = Mathf.Abs(maxX);
			GameManager.Instance.stageMaxX = maxX;
			break;
		// Scrolling is flagged on here, but Update returns early in this mode. A maplength other
		// than 1 to 3 keeps maxX at 640 and leaves the destroy objects in place.
		case "infinity":
			isScroll = true;
			int type = int.Parse(SaveLoadManager.Instance.GetSaveData("infinitytype"));
			switch (DataBase.Instance.infinity_stagelist[SaveLoadManager.Instance.GetInfinityStage() + "_" + type].maplength)
			{
			case 1:
				maxX = 640f;
				bulletDestroy.transform.localPosition = new Vector3 (1767, 0, 0);
				solidierDestroy.transform.localPosition = new Vector3 (1404, 0, 0);
				break;
			case 2:
				maxX = 1600f;
				bulletDestroy.transform.localPosition = new Vector3 (2771, 0, 0);
				solidierDestroy.transform.localPosition = new Vector3 (2408, 0, 0);
				break;
			case 3:
				maxX = 3040;
				bulletDestroy.transform.localPosition = new Vector3 (4353, 0, 0);
				solidierDestroy.transform.localPosition = new Vector3 (3990, 0, 0);
				break;
			}
			break;
		case "aibattle":
			maxX = 1200;
			isScroll = true;
			bulletDestroy.transform.localPosition = new Vector3 (3300, 0, 0);
			solidierDestroy.transform.localPosition = new Vector3 (2100, 0, 0);
			maxX = Mathf.Abs(maxX);
			GameManager.Instance.aiMaxX = maxX;
			break;
		}
		cam = GetComponent<Camera> ();
		noClickOtherObj = true;
	}
	
	// Update is called once per frame
	void Update () {

		if (!isScroll) {
			return;
		}

		if (GameManager.Instance.GetGameEnd ()) {
			return;
		}

		if (DataBase.Instance.selectstage == "infinity") {
			return;
		}

		// A press that hits any of these tagged colliders leaves noClickOtherObj false until the
		// button is released, so that touch never scrolls.
		if (Input.GetMouseButtonDown(0))
		{
			ray = cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit[] hits = Physics.RaycastAll(ray);

			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i].collider.CompareTag("SoulStone") || hits[i].collider.CompareTag("MagicEffect") || hits[i].collider.CompareTag("ElementSkillUI") || hits[i].collider.CompareTag("DontTouch"))
				{
					noClickOtherObj = false;
				}
			}
			allMoving = 0;
			beforePos = Input.mousePosition;
		}

		if (Input.GetMouseButton(0) && noClickOtherObj)
		{
			// The check uses the distance from earlier frames, so isScroll is set on the frame
			// after the drag passes 10 pixels; nothing here resets it.
			if (allMoving > 10) {
				GameManager.Instance.isScroll = true;
			}
			tempPos = trans.localPosition;
			// Content moves against the pointer: with trans at x 300 and the mouse 50 pixels
			// further right, x becomes 250 before clamping.
			tempPos.x -= Input.mousePosition.x - beforePos.x;
			allMoving += Mathf.Abs(Input.mousePosition.x - beforePos.x);
			if (tempPos.x < 0)
			{
				tempPos.x = 0;
			}
			if (tempPos.x > maxX)
			{
				tempPos.x = maxX;
			}

			trans.localPosition = tempPos;

			beforePos = Input.mousePosition;
		}

		if (Input.GetMouseButtonUp (0)) {
			noClickOtherObj = true;
		}
		
	}
}
