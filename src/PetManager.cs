/*
 * Runs two player pets and two AI pets, each held in a house slot indexed 0 or 1. Start builds the
 * pets, from fixed tutorial choices, from equipped save data, or, in the aibattle stage, from the
 * names in CommonValue. PetInit and AIPetInit bring a pet out and schedule a timer method that
 * retires it after its use time. Stones fill a five-step gauge. When it is full, SkillClick either
 * fires a whole-area skill at once or starts a drag, which Update tracks and fires on mouse
 * release. AI pets pick their targets on their own. skillIndex, skilldragPos, pos and tempStr are
 * scratch fields shared across these methods, so each is only meaningful within the call that last
 * set it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PetManager : MonoBehaviour {

    public delegate void InvokeFunction();

    public GameObject skillRound;
    public GameObject aiskillRound;
    public SkillRound skillRoundScript;
    public SkillRound aiskillRoundScript;
    public GameObject tempSkillPosObj;
    public GameObject aitempSkillPosObj;
    public Vector3 skillRoundPos;
    public Vector3 aiskillRoundPos;
    public bool petNoDeath;
    /// <summary>
    /// Scratch vector: ResetAISkillPosList uses it for the parent offset, and Update uses it for
    /// the drag angle and length.
    /// </summary>
    Vector3 pos;

	[HideInInspector]
	public List<Vector3> skillPosList = new List<Vector3>();
	[HideInInspector]
	public List<Vector3> aiskillPosList = new List<Vector3>();
	
	/// <summary>
	/// Rebuilds the list from children named "point". Each point's world position is copied onto
	/// tempSkillPosObj, and that object's localPosition is read back, which re-expresses the point
	/// in tempSkillPosObj's parent space; z is forced to 0.
	/// </summary>
	public void ResetSkillPosList() {
		skillPosList.Clear();
        skillRoundPos = skillRound.transform.localPosition;
        foreach(Transform t in skillRound.transform) {
            if (t.name == "point") {
                tempSkillPosObj.transform.position = t.position;
                skillPosList.Add(new Vector3(tempSkillPosObj.transform.localPosition.x, tempSkillPosObj.transform.localPosition.y, 0));

            }
        }
	}
	
    /// <summary>
    /// Unlike the player version, this adds the ring parent's localPosition to x and replaces y
    /// with GameManager's aiTrackCenter, so every point lies on one horizontal line. For example, a
    /// parent at x 200 and a point reading local x 50 give x 250.
    /// </summary>
    public void ResetAISkillPosList()
    {
        aiskillPosList.Clear();
        pos = aiskillRound.transform.parent.localPosition;
        aiskillRoundPos = aiskillRound.transform.localPosition + pos;
        foreach (Transform t in aiskillRound.transform)
        {
            if (t.name == "point")
            {
                aitempSkillPosObj.transform.position = t.position;
                aiskillPosList.Add(new Vector3(aitempSkillPosObj.transform.localPosition.x + pos.x, GameManager.Instance.aiTrackCenter, 0));
            }
        }
    }

	public GameObject[] petHouseObj = new GameObject[2];
	public Transform[] petHouseTrans = new Transform[2];

	public GameObject[] aipetHouseObj = new GameObject[2];

	/// <summary>
	/// A null entry means no pet was created for that house; NotAttack and SetPetTrans test this
	/// before touching petscript.
	/// </summary>
	tk2dSprite[] pet = new tk2dSprite[2];
	BasePet[] petscript = new BasePet[2];
	
	tk2dSprite[] aipet = new tk2dSprite[2];
	BasePet[] aipetscript = new BasePet[2];
	
	public UISprite[] guageback = new UISprite[2];
	public UISprite[] aiguageback = new UISprite[2];
	
	public UISprite[] guagefill = new UISprite[2];
	public UISprite[] aiguagefill = new UISprite[2];

	/// <summary>
	/// Stone count per house, from 0 to 5; 5 means the skill is ready, and the gauge fill is count
	/// / 5.
	/// </summary>
	[HideInInspector]
	public int[] stonecount = new int[2];
	int[] aistonecount = new int[2];

	public tk2dSprite[] skilleffect = new tk2dSprite[2];
	public tk2dSprite[] aiskilleffect = new tk2dSprite[2];

	public LoopAnimation[] skillfulleffect = new LoopAnimation[2];
	public LoopAnimation[] aiskillfulleffect = new LoopAnimation[2];

	// 펫 생존유무
	bool[] life = new bool[2];
	bool[] ailife = new bool[2];

	// 펫 시간종료시 기능
    
	InvokeFunction[] timeInit = new InvokeFunction[4];
	InvokeFunction[] aitimeInit = new InvokeFunction[4];
	
	/// <summary>
	/// Written by both PetCreate and AIPetCreate for the same house index.
	/// </summary>
	int[] petWhere = new int[2];
	
	string[] petStr = new string[2];
	string[] petTypeStr = new string[2];
	
	string[] aipetStr = new string[2];

	/// <summary>
	/// Starts as empty strings and is used to build the "peticon_" sprite name in PetInit.
	/// </summary>
	string[] petName = new string[]{string.Empty, string.Empty};
	string[] aipetName = new string[]{string.Empty, string.Empty};
	
	Vector3[] dragBeforePos = new Vector3[2];
	tk2dSprite[] beforepet = new tk2dSprite[2];

	/// <summary>
	/// Timer delegates are bound first, because PetInit relies on them. The drag target's "sprite"
	/// child is fetched before any pet is created.
	/// </summary>
	void Start () {
		pet[0] = null;
		pet[1] = null;

        scroll_pet[0].SetActive(false);
        scroll_pet[1].SetActive(false);
		
		timeInit[0] = new InvokeFunction(UpTimer);
		timeInit[1] = new InvokeFunction(DownTimer);
		aitimeInit[0] = new InvokeFunction(AIUpTimer);
		aitimeInit[1] = new InvokeFunction(AIDownTimer);
		
		if (DataBase.Instance.selectstage == "infinity") {
			petHouseObj[0].GetComponent<MeshRenderer>().enabled = false;
			petHouseObj[1].GetComponent<MeshRenderer>().enabled = false;
		}
		
		for (int i=0;i<2;i++) {
			guageback[i].gameObject.SetActive(false);
			aiguageback[i].gameObject.SetActive(false);
			stonecount[i] = 0;
			aistonecount[i] = 0;
		}
		
		// 스킬 드래그 오브젝트 가져오기
		dragskillsprite = skilldragObj.transform.Find("sprite").GetComponent<tk2dSprite>();
		
		// Declared outside the loop, so an equipped type that matches no case keeps the previous
		// house's type, or AIR for house 0, and leaves petTypeStr null.
		StoneType st = StoneType.AIR;

        // A tutorial save value of "0" gives fixed earth and fire pets, and NotAttack(true, "NO")
        // also zeroes their power.
        if (SaveLoadManager.Instance.GetSaveData("tutorial") == "0")
        {
            petTypeStr[0] = "earth";
            petStr[0] = "earthmiddle1_1";
            PetCreate(0, (int)StoneType.EARTH, "earthmiddle1");
            
            petTypeStr[1] = "fire";
            petStr[1] = "firemiddle0_1";
            PetCreate(1, (int)StoneType.FIRE, "firemiddle0");
            NotAttack(true, "NO");

        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                string tempStr = SaveLoadManager.Instance.GetEquipPet(i);
                if (SaveLoadManager.Instance.GetEquipPet(i) != string.Empty)
                {
                    // 펫 타입 넣어준다.
                    switch (SaveLoadManager.Instance.GetPetType(tempStr))
                    {
                        case "fire":
                            petTypeStr[i] = "fire";
                            st = StoneType.FIRE;
                            break;
                        case "water":
                            petTypeStr[i] = "water";
                            st = StoneType.WATER;
                            break;
                        case "air":
                            petTypeStr[i] = "air";
                            st = StoneType.AIR;
                            break;
                        case "earth":
                            petTypeStr[i] = "earth";
                            st = StoneType.EARTH;
                            break;
                        case "jjuguri":    // 쭈구리
                            petTypeStr[i] = "jjuguri";
                            st = StoneType.LOWEST;
                            break;
                    }
                    // Stat key is type + grade + "_" + level: type "fire", grade "middle0" and
                    // level 1 give "firemiddle0_1", the same form as the tutorial literals. The
                    // prefab name omits the level.
                    petStr[i] = SaveLoadManager.Instance.GetPetType(tempStr) + SaveLoadManager.Instance.GetPetGrade(tempStr) + "_" + SaveLoadManager.Instance.GetPetLevel(tempStr);
                    PetCreate(i, (int)st, SaveLoadManager.Instance.GetPetType(tempStr) + SaveLoadManager.Instance.GetPetGrade(tempStr));
                }
            }
        }
		
        // 초기 포지션값 넣어주는 부분(하드코딩)
        dragBeforePos[0] = new Vector3(-375, 23, 0);
		dragBeforePos[1] = new Vector3(-375, -187, 0);

        // AI pets exist only in the aibattle stage; an empty name leaves that AI house empty.
        if (DataBase.Instance.selectstage == "aibattle")
        {
            if (CommonValue.Instance.game_aipet0 != string.Empty)
            {
                AIPetCreate(0, CommonValue.Instance.game_aipet0);
            }
            if (CommonValue.Instance.game_aipet1 != string.Empty)
            {
                AIPetCreate(1, CommonValue.Instance.game_aipet1);
            }
        }
	}
	
	/// <summary>
	/// Loads "Pet/pet_" + fileName from Resources. The prefab must have a BasePet and a child named
	/// "sprite" with a tk2dSprite. Setting the parent keeps the world scale, so the prefab's local
	/// scale is restored afterwards.
	/// </summary>
	void PetCreate(int housenum, int num, string fileName) {
		petWhere[housenum] = num;
		petName[housenum] = fileName;
		tempPrefab = Resources.Load("Pet/pet_" + fileName) as GameObject;
		createtemp = (GameObject)GameObject.Instantiate(tempPrefab);
		createtemp.transform.parent = petHouseObj[housenum].transform;
		createtemp.transform.localScale = tempPrefab.transform.localScale;
		createtemp.GetComponent<BasePet>().SetHouseNum(housenum);
		createtemp.GetComponent<BasePet>().SetAI(false);
		pet[housenum] = createtemp.transform.Find("sprite").GetComponent<tk2dSprite>();
		petscript[housenum] = createtemp.GetComponent<BasePet>();
        if (DataBase.Instance.selectstage != "infinity")
        {
            // Outside the infinity stage the pet's "shadow" child is hidden, so the prefab also
            // needs that child.
            petscript[housenum].transform.Find("shadow").gameObject.SetActive(false);
        }
	}

    // AI 펫 생성
	void AIPetCreate(int housenum, string _name) {
		// Maps the AI pet name to a petWhere value and a gauge sprite; jjuguri shares the fire
		// gauge. A name with no case leaves both unchanged but is still loaded as a prefab.
		switch (_name) {
		case "jjugurijjuguri":
			petWhere[housenum] = 4;
            aiguagefill[housenum].spriteName = "guage_fra";
			break;
		case "waterlowest":
		case "waterlower":
		case "watermiddle0":
        case "watermiddle1":
			petWhere[housenum] = 1;
            aiguagefill[housenum].spriteName = "guage_water";
			break;
		case "earthlowest":
		case "earthlower":
		case "earthmiddle0":
        case "earthmiddle1":
			petWhere[housenum] = 3;
            aiguagefill[housenum].spriteName = "guage_earth";
			break;
		case "firelowest":
		case "firelower":
		case "firemiddle0":
        case "firemiddle1":
			petWhere[housenum] = 0;
            aiguagefill[housenum].spriteName = "guage_fra";
			break;
		case "airlowest":
		case "airlower":
		case "airmiddle0":
        case "airmiddle1":
			petWhere[housenum] = 2;
            aiguagefill[housenum].spriteName = "guage_air";
			break;
		}
        aipetName[housenum] = _name;
		tempPrefab = Resources.Load("Pet/pet_" + _name) as GameObject;
		createtemp = (GameObject)GameObject.Instantiate(tempPrefab);
		createtemp.transform.parent = aipetHouseObj[housenum].transform;
		createtemp.transform.localScale = tempPrefab.transform.localScale;
		createtemp.GetComponent<BasePet>().SetHouseNum(housenum);
        createtemp.GetComponent<BasePet>().SetAI(true);

        // Builds the same "name_level" key format as petStr, taking the level from CommonValue;
        // SkillRound scaling in AISkillClick looks it up.
        if (housenum == 0)
        {
            aipetStr[0] = _name + "_" + CommonValue.Instance.game_aipet0level;
        }
        else
        {
            aipetStr[1] = _name + "_" + CommonValue.Instance.game_aipet1level;
        }
        
		aipet[housenum] = createtemp.transform.Find("sprite").GetComponent<tk2dSprite>();
		aipetscript[housenum] = createtemp.GetComponent<BasePet>();
	}
	
	void SkillFire() {}	
	void SkillAir() {}
	void SkillEarth() {}
	void SkillWater() {}
	
	/// <summary>
	/// Has no effect in aibattle. The count clamps at 5: the fourth stone gives fill 0.8, and the
	/// fifth and any later ones give 1.0. The ready effect starts only if the pet exists and is
	/// out.
	/// </summary>
	public void AddSkillCount(int houseNum) {
        if (DataBase.Instance.selectstage == "aibattle")
        {
            return;
        }
		stonecount[houseNum]++;
		if (stonecount[houseNum] >= 5) {
			stonecount[houseNum] = 5;
			if (pet[houseNum] != null && life[houseNum]) {
				SkillFullEffect(houseNum, true);
			}
		}
		
		guagefill[houseNum].fillAmount = stonecount[houseNum]/5f;
	}
	
	/// <summary>
	/// On reaching 5 it fires AISkillClick immediately. The fill is set afterwards, so it shows 0
	/// when that call resets the count; if the AI pet is not out, the count stays at 5 and every
	/// later stone retries.
	/// </summary>
	public void AddAISkillCount(int houseNum) {
        if (DataBase.Instance.selectstage == "aibattle")
        {
            return;
        }
		aistonecount[houseNum]++;
		if (aistonecount[houseNum] >= 5) {
			aistonecount[houseNum] = 5;
			AISkillClick(houseNum);
		}
		
		aiguagefill[houseNum].fillAmount = aistonecount[houseNum]/5f;
	}
	
	/// <summary>
	/// Only the four named buttons change skillIndex; any other sender keeps the previous index.
	/// The skill scale is read from petStatList before the life check, so petStr must hold a valid
	/// key.
	/// </summary>
	void SkillClick(GameObject g) {
		if (g.name == "skill0") {
			skillIndex = 0;
		} else if (g.name == "skill1") {
			skillIndex = 1;
		}
		
		if (g.name == "fulleffect0") {
			skillIndex = 0;
		} else if (g.name == "fulleffect1") {
			skillIndex = 1;
		}
		
        skilldragObj.transform.localScale = Vector3.one * DataBase.Instance.petStatList[petStr[skillIndex]].skill_scale;

		tempStr = petTypeStr[skillIndex];
		
		// Acts only when the pet is out and the gauge is full: targeted skills start a drag, and
		// whole-area skills fire at once and reset the gauge.
		if (life[skillIndex] && stonecount[skillIndex] == 5) {
			if (!petscript[skillIndex].skillTypeWhole) {
				
				if (petscript[skillIndex].friendly) {
					dragskillsprite.SetSprite("target2");
				} else {
					dragskillsprite.SetSprite("target1");
				}
				
				skilldrag = true;
				// mousePoint turns the screen position into its parent's local coordinates, with z
				// flattened to 0.
				skilldragPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				mousePoint.position = skilldragPos;
				skilldragPos = mousePoint.localPosition;
                skilldragPos.z = 0f;
				
                skillObjCol.tag = "Untagged";

				skilldragObj.transform.localPosition = skilldragPos;
                skilldragObj.SetActive(true);
                
				// jjuguri has no drag art of its own and reuses the fire sprites.
				if (tempStr == "jjuguri") {
					tempStr = "fire";
				}

				GameManager.Instance.dragEffectBody.SetSprite("drag_" + tempStr + "_body");
				GameManager.Instance.dragEffectHead.SetSprite("drag_" + tempStr + "_head");
				GameManager.Instance.dragEffectBody.gameObject.SetActive(true);
				
				// Non-range skills show the arrow head and hide the target mesh; range skills do
				// the reverse.
				if (!petscript[skillIndex].skillTypeRange) {
					GameManager.Instance.dragEffectHead.gameObject.SetActive(true);
					skilldragSprite.enabled = false;
				} else {
					GameManager.Instance.dragEffectHead.gameObject.SetActive(false);
					skilldragSprite.enabled = true;
				}
				
				if (DataBase.Instance.selectstage != "infinity") {
					if (skillIndex == 0) {
						GameManager.Instance.dragEffectTrans.localPosition = dragBeforePos[0];
					} else {
						GameManager.Instance.dragEffectTrans.localPosition = dragBeforePos[1];
					}
				}
                
			} else {
				stonecount[skillIndex] = 0;
				guagefill[skillIndex].fillAmount = stonecount[skillIndex]/5f;
				petscript[skillIndex].Skill();
				SkillFullEffect(skillIndex, false);
			}
		}
		
	}
    bool isAISkillSuccess;

	/// <summary>
	/// Auto-targets instead of dragging. Friendly skills aim at the nearest AI-side soldier and
	/// others at the nearest hittable enemy. Whole-area skills skip targeting and fire. The gauge
	/// resets whenever the pet is out and full, even if no target was found.
	/// </summary>
	void AISkillClick(int num) {
        skillIndex = num;
        isAISkillSuccess = true;
		if (ailife[skillIndex] && aistonecount[skillIndex] == 5) {
			if (!aipetscript[skillIndex].skillTypeWhole) {
				if (aipetscript[skillIndex].friendly) {
					dragskillsprite.SetSprite("target2");
					// 가장 가까운 아군 솔져 찾기
					skilldragPos = GameManager.Instance.solidierMng.SearchNearAISolidier(aipet[skillIndex].transform.localPosition + aipet[skillIndex].transform.parent.localPosition + aipet[skillIndex].transform.parent.parent.localPosition, 10000);
				} else {
					dragskillsprite.SetSprite("target1");
					//피격가능한 가장 가까운 적 솔져 찾기
					skilldragPos = GameManager.Instance.solidierMng.SearchNearSolidier(aipet[skillIndex].transform.localPosition + aipet[skillIndex].transform.parent.localPosition + aipet[skillIndex].transform.parent.parent.localPosition, -1, 0f);
				}

				// 찾은게 있으면 스킬 사용
				if (skilldragPos != GameManager.Instance.charPoint && skilldragPos != Vector3.zero) {
                    skilldragPos.z = 0f;

					// Subtracting the parent's localPosition converts the target into
					// aiskilldragObj's parent space.
					aiskilldragObj.transform.localPosition = skilldragPos - aiskilldragObj.transform.parent.localPosition;
                    aiskilldragObj.transform.localScale = Vector3.one * DataBase.Instance.petStatList[aipetStr[skillIndex]].skill_scale;

                    aiskillObjCol.tag = "Untagged";
					aiskilldragObj.SetActive(true);

                    // Started by name; it hides the target marker 0.3 s later.
                    StartCoroutine("AISkillObjDisable");
				} else {
                    isAISkillSuccess = false;
				}
			}

		if (isAISkillSuccess) {
            aipetscript[skillIndex].Skill();
			}
            aistonecount[skillIndex] = 0;
            aiguagefill[skillIndex].fillAmount = 0f;
			
		}
	}
	
	/// <summary>
	/// While a drag is held, the drag effect is anchored 120 units right of the house, with y taken
	/// from dragBeforePos. It is rotated toward the mouse, and its head is pushed out once the drag
	/// passes 146 units. On release the skill fires only if skilldragObj is still active; UpTimer
	/// and DownTimer switch it off when a pet retires.
	/// </summary>
	void Update() {
		// 드래그 (인피니티 모드)
		if (skilldrag) {
			if (Input.GetMouseButton(0)) {
				if (skillIndex == 0) {
					infinitySkillPos = dragBeforePos[0];
					infinitySkillPos.x = petHouseObj[0].transform.localPosition.x + 120;
					GameManager.Instance.dragEffectTrans.localPosition = infinitySkillPos;
				} else {
					infinitySkillPos = dragBeforePos[1];
					infinitySkillPos.x = petHouseObj[1].transform.localPosition.x + 120;
					GameManager.Instance.dragEffectTrans.localPosition = infinitySkillPos;
				}
				
				skilldragPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				mousePoint.position = skilldragPos;
				skilldragPos = mousePoint.localPosition;
                skilldragPos.z = 0f;
				
				// 좌표 표시
				skilldragObj.transform.localPosition = skilldragPos;
				
				pos = Vector3.zero;
				pos.z = DataBase.Instance.GetAngle(infinitySkillPos, mousePoint.localPosition);
				GameManager.Instance.dragEffectTrans.localEulerAngles = pos;
				
				// pos.z held the angle, so it is zeroed before pos becomes the head position. A
				// drag of 100 leaves the head where it last was; a drag of 200 places it at x 200.
				pos.x = Vector2.Distance(infinitySkillPos, mousePoint.localPosition);
				if (pos.x > 146) {
					pos.z = 0;
					GameManager.Instance.dragHeadTrans.localPosition = pos;
				}
			}
			
			// 드래그 놓은 부분
			if (Input.GetMouseButtonUp(0)) {
				// 스킬발동

				if (skilldragObj.activeSelf) {
					// skillRoundPos is refreshed before Skill() runs, so the skill reads the
					// ring's current position.
					skillRoundPos = skillRound.transform.localPosition;
					petscript[skillIndex].Skill();
					stonecount[skillIndex] = 0;
					guagefill[skillIndex].fillAmount = stonecount[skillIndex]/5f;
                    StartCoroutine("SkillObjDisable");

				}
				
				// 스킬 드래그 오브젝트 끄기
				GameManager.Instance.dragEffectBody.gameObject.SetActive(false);
				skilldrag = false;
                // The ready effect stops on every release, whether or not the skill fired.
                SkillFullEffect(skillIndex, false);
			}
		}
	}
    /// <summary>
    /// The life parameter hides the field of the same name. Whole-area skills start the click
    /// animation and targeted skills start the drag animation, each with its own arguments.
    /// </summary>
    public void SkillFullEffect(int num, bool life)
    {
		if (life) {
            if (petscript[num].skillTypeWhole) {
                skillfulleffect[num].SetInit("skill_click_", 2, 0.1f);
			} else {
                skillfulleffect[num].SetInit("skill_drag_", 5, 0.2f);
			}
            skillfulleffect[num].StartAni();
		} else {
            skillfulleffect[num].Stop();
		}
    }

    
    public GameObject[] scroll_pet;

    tk2dSprite dragskillsprite;

    GameObject tempPrefab;
    GameObject createtemp;


    Vector3 downPos;
	Vector3 upPos;
	
	bool skilldrag;
	Vector3 skilldragPos;
	public Transform mousePoint;

	public GameObject skilldragObj;
	public MeshRenderer skilldragSprite;
    
    public GameObject aiskilldragObj;

    public GameObject skillObjCol;
    public GameObject aiskillObjCol;

    int skillIndex;

    Vector3 infinitySkillPos;
    float tempUseTime;

    /// <summary>
    /// Keeps the target marker visible for 0.3 s after firing before hiding it.
    /// </summary>
    private System.Collections.IEnumerator SkillObjDisable()
    {
        yield return new WaitForSeconds(0.3f);
        skilldragObj.SetActive(false);
    }
    private System.Collections.IEnumerator AISkillObjDisable()
    {
        yield return new WaitForSeconds(0.3f);
        aiskilldragObj.SetActive(false);
    }
    
	string tempStr;
	
	/// <summary>
	/// Outside the tutorial, an empty equip slot returns early. A pet already out is not
	/// re-initialised, but its timer is restarted, because CancelInvoke runs before Invoke.
	/// </summary>
	public void PetInit(int houseNum) {
        if (!GameManager.Instance.tutoing)
        {
            if (SaveLoadManager.Instance.GetEquipPet(0) == string.Empty && houseNum == 0)
            {
                return;
            }
            if (SaveLoadManager.Instance.GetEquipPet(1) == string.Empty && houseNum == 1)
            {
                return;
            }
        }
		if (!life[houseNum]) {
			petHouseObj[houseNum].GetComponent<PetHouse>().ChangeState("out");
			petscript[houseNum].gameObject.SetActive(true);
			petscript[houseNum].Init();
		}
		
		life[houseNum] = true;
        if (DataBase.Instance.selectstage != "aibattle")
        {
            guageback[houseNum].gameObject.SetActive(true);
        }
		scroll_pet[houseNum].GetComponent<UISprite>().spriteName = "peticon_" + petName[houseNum];
        scroll_pet[houseNum].SetActive(true);

        tempUseTime = petscript[houseNum].usetime;

        // The decoration bonus scales the use time: usetime 10 with a stat of 0.2 gives 12 s.
        tempUseTime += tempUseTime * SaveLoadManager.Instance.GetDecoStat("pet_usetime");

		switch (petTypeStr[houseNum]) {
		case "fire":
			guagefill[houseNum].spriteName = "guage_fra";
			break;
		case "earth":
			guagefill[houseNum].spriteName = "guage_earth";
			break;
		case "water":
			guagefill[houseNum].spriteName = "guage_water";
			break;
		case "air":
			guagefill[houseNum].spriteName = "guage_air";
			break;
		}

        CancelInvoke(timeInit[houseNum].Method.Name);
        // With petNoDeath set, no retire timer is scheduled, and the pet stays out until another
        // call.
        if (!petNoDeath)
        {
            Invoke(timeInit[houseNum].Method.Name, tempUseTime);
        }
	}
	
	/// <summary>
	/// Same flow as PetInit, but without the decoration bonus or the petNoDeath check.
	/// </summary>
	public void AIPetInit(int houseNum) {
        if (CommonValue.Instance.game_aipet0 == string.Empty && houseNum == 0)
        {
            return;
        }
        if (CommonValue.Instance.game_aipet1 == string.Empty && houseNum == 1)
        {
            return;
        }
		if (!ailife[houseNum]) {
			aipetHouseObj[houseNum].GetComponent<PetHouse>().ChangeState("out");
			aipetscript[houseNum].gameObject.SetActive(true);
			aipetscript[houseNum].Init();
		}
		
		ailife[houseNum] = true;
		
        CancelInvoke(aitimeInit[houseNum].Method.Name);
		Invoke(aitimeInit[houseNum].Method.Name, aipetscript[houseNum].usetime);
	}
	
	/// <summary>
	/// Retires house 0. skilldragObj is shared by both houses, so any target marker is hidden,
	/// while the drag effect body is hidden only if house 0 owns the current drag.
	/// </summary>
	void UpTimer() {
        skilldragObj.SetActive(false);
		life[0] = false;
		petHouseObj[0].GetComponent<PetHouse>().ChangeState("in");
		petscript[0].Destroy(true);
		guageback[0].gameObject.SetActive(false);
		skillfulleffect[0].Stop();
        scroll_pet[0].SetActive(false);

        if (skillIndex == 0)
        {
            GameManager.Instance.dragEffectBody.gameObject.SetActive(false);
        }
	}
	
	void DownTimer() {
        skilldragObj.SetActive(false);
		life[1] = false;
		petHouseObj[1].GetComponent<PetHouse>().ChangeState("in");
		petscript[1].Destroy(true);
		guageback[1].gameObject.SetActive(false);
		skillfulleffect[1].Stop();
        scroll_pet[1].SetActive(false);

        if (skillIndex == 1)
        {
            GameManager.Instance.dragEffectBody.gameObject.SetActive(false);
        }
	}
	
	/// <summary>
	/// AI counterpart for house 0; there is no drag state to clear.
	/// </summary>
	void AIUpTimer() {
		ailife[0] = false;
		aipetHouseObj[0].GetComponent<PetHouse>().ChangeState("in");
		aipetscript[0].Destroy(true);
		aiguageback[0].gameObject.SetActive(false);
		aiskillfulleffect[0].Stop();
	}
	
	void AIDownTimer() {
		ailife[1] = false;
		aipetHouseObj[1].GetComponent<PetHouse>().ChangeState("in");
		aipetscript[1].Destroy(true);
		aiguageback[1].gameObject.SetActive(false);
		aiskillfulleffect[1].Stop();
	}
    
    // 펫 일괄 정지
    public void NotAttack(bool life, string power) {
        if (pet[0]) {
            petscript[0].NoAttack(life);
            if (power == "NO") {
                petscript[0].SetZeroPower();
            }
        }
        if (pet[1]) {
            petscript[1].NoAttack(life);
            if (power == "NO") {
                petscript[1].SetZeroPower();
            }
        }
    }

    /// <summary>
    /// Asks each existing pet to reposition its parts.
    /// </summary>
    public void SetPetTrans() {
        if (pet[0]) {
            petscript[0].SetAllPosition();
        }
        if (pet[1]) {
            petscript[1].SetAllPosition();
        }
    }
}
