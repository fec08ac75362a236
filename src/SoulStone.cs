/*
 * Drives one pooled soul stone. Init picks the stone's kind and sprite from a string, and Update
 * first raises it along an angled path, then either pulls it toward the auto character or sways it
 * upward. Click applies the kind's reward once, and a short white flash then deactivates it. type
 * carries the kind from Init to Click, push and move select the Update phase, and isClick blocks
 * repeat rewards. Deactivation, whether from finishing the flash or leaving the screen vertically,
 * returns the stone to its manager's pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoulStone : MonoBehaviour
{
	public int type;
	/// <summary>
	/// Travel direction in degrees; Update uses its cosine for the x drift, so 90 moves straight
	/// up.
	/// </summary>
	private float angle = 90;
	private float speed = 1;
	public UISprite sprite;

	private Transform trans;

	private Vector3 pos;

	private TweenPosition tweenPos;
	private TweenScale tweenScale;

	/// <summary>
	/// Scale and alpha reduced during pickup; the copies ending in 2 hold the values captured in
	/// Start, which Init restores.
	/// </summary>
	private Vector2 itemSale;
	private float itemAlpha;
	private Vector2 itemSale2;
	private float itemAlpha2;
//	--------------각도
	private float beforeangle;
	private bool push; //돌들고 움직이는 불값
	private bool move; //추격 불값
//	--------------

	private int rand;
	/// <summary>
	/// Drop id added to GameManager's dropItemList when a stone of type 2 or 9 is clicked.
	/// </summary>
	private string addDropString;
	
	// Use this for initialization
	void Start ()
	{
		trans = transform;
		
		tweenPos = GetComponent<TweenPosition>();
		tweenScale = GetComponent<TweenScale>();

		itemSale = transform.localScale;
		itemAlpha = sprite.color.a;

		itemSale2 = transform.localScale;
		itemAlpha2 = sprite.color.a;

		// Captures the initial scale and alpha before hiding, so the stone stays invisible until
		// the manager reuses it.
		gameObject.SetActive(false);
	}

	void OnDisable()
	{
		// Stops WhiteEffect and any other running coroutine whenever the stone is hidden.
		StopAllCoroutines();
	}

	float allmove;
	int maxY;
	public void Init(string str, float _angle, int maxy)
	{
		// Resets pickup state and restores the saved scale and alpha, so a reused stone starts
		// fresh.
		isClick = false;
		itemAlpha = itemAlpha2;
		itemSale = itemSale2;
		sprite.alpha = itemAlpha;

	
		
		pos = trans.localPosition;
		
		// A zero-duration tween whose from and to equal the current position replaces any tween
		// left from a previous use; the scale tween below does the same with scale one.
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = 0;
		tweenPos.eventReceiver = null;
		tweenPos.callWhenFinished = string.Empty;
		tweenPos.PlayForward();
		
		pos = trans.localScale;
		
		tweenScale.ResetToBeginning();
		tweenScale.from = Vector3.one;
		tweenScale.to = Vector3.one;
		tweenScale.duration = 0f;
		tweenScale.PlayForward();
		
		push = false;
		move = false;
		allmove = 0;
		
		string temp0 = string.Empty;
		string temp1 = string.Empty;

		beforeangle = _angle;
		angle = _angle;
		maxY = maxy;

		// maxy selects the rise speed: 45 gives 100, 55 gives 200 and 70 gives 600 units per
		// second; any other value keeps the previous speed.
		switch(maxy)
		{
		case 45:
			speed = 100;
			break;
		case 55:
			speed = 200;
			break;
		case 70:
			speed = 600;
			break;
		}

		switch(str)
		{
		case "auto":
			type = 5;
			sprite.spriteName = "autoicon";
			break;
		case "elemental":
			// Each equipped pet slot contributes its pet type; with no equipped pet the stone is
			// hidden.
			if(SaveLoadManager.Instance.GetEquipPet(0)!=string.Empty)
				temp0 = SaveLoadManager.Instance.GetPetType(SaveLoadManager.Instance.GetEquipPet(0));
			if(SaveLoadManager.Instance.GetEquipPet(1)!=string.Empty)
				temp1 = SaveLoadManager.Instance.GetPetType(SaveLoadManager.Instance.GetEquipPet(1));

			if(temp0 == string.Empty && temp1 == string.Empty)
			{
				gameObject.SetActive(false);
			}
			else if(temp0 != string.Empty && temp1 == string.Empty)
			{
				type = 0;
			}
			else if(temp0 == string.Empty && temp1 != string.Empty)
			{
				type = 1;
			}
			else if(temp0 != string.Empty && temp1 != string.Empty)
			{
				// Integer Random.Range excludes the maximum, so this yields slot 0 or 1.
				type = Random.Range(0,2);
			}

			if (type == 0)
			{
				// "jjuguri" pets use the "soulstone_lowest" sprite.
				if(temp0=="jjuguri")
				{
					temp0="lowest";
				}
				sprite.spriteName = "soulstone_"+temp0;
			}

			if (type == 1)
			{
				if(temp1=="jjuguri")
				{
					rand = Random.Range(0,4);
					temp1="lowest";
				}
				sprite.spriteName = "soulstone_"+temp1;
			}

			break;
		case "randbox":
			sprite.spriteName = "soulstone_item";
			type = 2;

			// Normal stages key the table by the stage number offset by 60 per theme: stage 5 in
			// theme 3 gives 5 + 60*2 = 125.
			if(DataBase.Instance.selectstage=="stage")
			{
				nowstage = SaveLoadManager.Instance.GetNowStage()+(60*(SaveLoadManager.Instance.GetNowTema()-1));
				List<string> temp= new List<string>();

				// Takes the first three entries of each of per60, per30 and per10, keeps those
				// that don't contain "r*" and whose prefix before '_' isn't gold, food or x, and
				// picks one at random; an empty pool hides the stone. Each list needs at least
				// three entries.
				for(int i=0; i<3; i++)
				{
					if(!(DataBase.Instance.itemResultList[nowstage.ToString()].per60[i].Contains("r*")))
					{
						if(DataBase.Instance.itemResultList[nowstage.ToString()].per60[i].Split('_')[0]!="gold")
						{
							if(DataBase.Instance.itemResultList[nowstage.ToString()].per60[i].Split('_')[0]!="food")
							{
								if(DataBase.Instance.itemResultList[nowstage.ToString()].per60[i].Split('_')[0]!="x")
								{
									temp.Add(DataBase.Instance.itemResultList[nowstage.ToString()].per60[i]);
								}
							}
						}
					}
					
					if(!(DataBase.Instance.itemResultList[nowstage.ToString()].per30[i].Contains("r*")))
					{
						if(DataBase.Instance.itemResultList[nowstage.ToString()].per30[i].Split('_')[0]!="gold")
						{
							if(DataBase.Instance.itemResultList[nowstage.ToString()].per30[i].Split('_')[0]!="food")
							{
								if(DataBase.Instance.itemResultList[nowstage.ToString()].per30[i].Split('_')[0]!="x")
								{
									temp.Add(DataBase.Instance.itemResultList[nowstage.ToString()].per30[i]);
								}
							}
						}
					}
					
					if(!(DataBase.Instance.itemResultList[nowstage.ToString()].per10[i].Contains("r*")))
					{
						if(DataBase.Instance.itemResultList[nowstage.ToString()].per10[i].Split('_')[0]!="gold")
						{
							if(DataBase.Instance.itemResultList[nowstage.ToString()].per10[i].Split('_')[0]!="food")
							{
								if(DataBase.Instance.itemResultList[nowstage.ToString()].per10[i].Split('_')[0]!="x")
								{
									temp.Add(DataBase.Instance.itemResultList[nowstage.ToString()].per10[i]);
								}
							}
						}
					}
				}
				
				if(temp.Count>0)
				{
					rand = Random.Range(0,temp.Count);
					addDropString = temp[rand];
					if(addDropString == "x")
					{
						gameObject.SetActive(false);
					}
				}
				else
				{
					gameObject.SetActive(false);
				}
				
			}
			else if(DataBase.Instance.selectstage=="daily")
			{
				// Daily stages key weekStageInfo by "theme_stage" and apply the same filter.
				string sstr = SaveLoadManager.Instance.GetDailyTema()+"_"+SaveLoadManager.Instance.GetDailyStage();
				List<string> temp= new List<string>();
				
				for(int i=0; i<3; i++)
				{
					if(!(DataBase.Instance.weekStageInfo[sstr].per60[i].Contains("r*")))
					{
						if(DataBase.Instance.weekStageInfo[sstr].per60[i].Split('_')[0]!="gold")
						{
							if(DataBase.Instance.weekStageInfo[sstr].per60[i].Split('_')[0]!="food")
							{
								if(DataBase.Instance.weekStageInfo[sstr].per60[i].Split('_')[0]!="x")
								{
									temp.Add(DataBase.Instance.weekStageInfo[sstr].per60[i]);
								}
							}
						}
					}
					
					if(!(DataBase.Instance.weekStageInfo[sstr].per30[i].Contains("r*")))
					{
						if(DataBase.Instance.weekStageInfo[sstr].per30[i].Split('_')[0]!="gold")
						{
							if(DataBase.Instance.weekStageInfo[sstr].per30[i].Split('_')[0]!="food")
							{
								if(DataBase.Instance.weekStageInfo[sstr].per30[i].Split('_')[0]!="x")
								{
									temp.Add(DataBase.Instance.weekStageInfo[sstr].per30[i]);
								}
							}
						}
					}
					
					if(!(DataBase.Instance.weekStageInfo[sstr].per10[i].Contains("r*")))
					{
						if(DataBase.Instance.weekStageInfo[sstr].per10[i].Split('_')[0]!="gold")
						{
							if(DataBase.Instance.weekStageInfo[sstr].per10[i].Split('_')[0]!="food")
							{
								if(DataBase.Instance.weekStageInfo[sstr].per10[i].Split('_')[0]!="x")
								{
									temp.Add(DataBase.Instance.weekStageInfo[sstr].per10[i]);
								}
							}
						}
					}
				}
				
				if(temp.Count>0)
				{
					rand = Random.Range(0,temp.Count);
					addDropString = temp[rand];
					if(addDropString == "x")
					{
						gameObject.SetActive(false);
					}
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
			break;
		case "400":
			sprite.spriteName = "soulstone_item";
			type = 9;
			// Type 9 always drops the fixed id "400_1".
			addDropString = "400_1";
			break;
		case "food":
			rand = Random.Range(0,2);
			if(rand == 0)
			{
				sprite.spriteName = "soulstone_food0";
			}
			else
			{
				sprite.spriteName = "soulstone_food1";
			}
			type = 3;
			break;
		case "gold":
			rand = Random.Range(0,2);
			if(rand == 0)
			{
				sprite.spriteName = "soulstone_gold0";
			}
			else
			{
				sprite.spriteName = "soulstone_gold1";
			}
			type = 4;
			break;
		case "item":
			sprite.spriteName = "soulstone_item";
			type = 6;
			break;
		case "darksoul":
			rand = Random.Range(0,2);
			if(rand == 0)
			{
				sprite.spriteName = "soulstone_darksoul0";
			}
			else
			{
				sprite.spriteName = "soulstone_darksoul1";
			}
			type = 7;
			break;
		case "chuu":
			sprite.spriteName = "soulstone_chuu";
			type = 8;
			break;
		case "no":
			gameObject.SetActive(false);
			break;
		}
		// Starts the rising phase in Update.
		push = true;
		
		sprite.MakePixelPerfect();
		// The high depth draws the stone above NGUI widgets with lower depth.
		sprite.depth = 1010;

	}
	private float scaleSpeed;
	private bool isClick;
	private int nowstage;

	void Update ()
	{
		if(push)
		{
			pos = trans.localPosition;

			// (angle/180)*3.14 turns degrees into radians, so the x step is cos(angle) times the y
			// step, both scaled by gameTimeScale; at angle 90 the cosine is near 0 and the stone
			// rises straight.
			pos.x = Mathf.Cos((angle/180)*3.14f)*speed*Time.deltaTime*GameManager.Instance.gameTimeScale + pos.x;
			
			pos.y += speed * Time.deltaTime * GameManager.Instance.gameTimeScale;

			// allmove sums the distance risen. Once it passes maxY, the rise ends and speed
			// becomes a small value used as degrees added to angle each frame.
			allmove+=speed*Time.deltaTime*GameManager.Instance.gameTimeScale;
			
			if(allmove>maxY)
			{
				beforeangle = 90;
				switch(maxY)
				{
				case 45:
					speed = -0.6f;
					break;
				case 55:
					speed = 0.7f;
					break;
				case 70:
					speed = 1f;
					break;
				}
					
				push = false;

				move = true;
			}
			trans.localPosition = pos;
		}

		if(move)
		{
			if(GameManager.Instance.charAuto)
			{
				// In auto mode, each frame moves the stone 20% of the remaining world-space
				// distance to the auto character, so it converges without overshooting; within
				// 0.01 it is collected through Click.
				pos = Vector3.Lerp(trans.position, GameManager.Instance.auto_char.transform.position , 0.2f);
				trans.position = pos;
				
				if(Vector3.Distance(trans.transform.position , GameManager.Instance.auto_char.transform.position ) < 0.01f )
				{
					Click();
					move = false;
					return;
				}

				// Within 0.5 of the character, the stone shrinks and fades at deltaTime-based
				// rates.
				if(Vector3.Distance(trans.transform.position , GameManager.Instance.auto_char.transform.position ) < 0.5f )
				{
					itemSale.x-=Time.deltaTime*1f*GameManager.Instance.gameTimeScale;
					itemSale.y-=Time.deltaTime*1f*GameManager.Instance.gameTimeScale;

					trans.localScale = itemSale;

					itemAlpha-=Time.deltaTime*0.8f*GameManager.Instance.gameTimeScale;
					sprite.alpha = itemAlpha;
				}
			}
			else
			{
				pos = trans.localPosition;
				
				// Without auto, the stone drifts up 80 units per second scaled by tutoTime while
				// angle sways by speed each frame, reversing 60 degrees either side of beforeangle
				// (set to 90 after the rise), so x wobbles.
				pos.x = Mathf.Cos((angle/180)*3.14f)*100*Time.deltaTime*GameManager.Instance.tutoTime + pos.x;
				
				pos.y+=80*Time.deltaTime*GameManager.Instance.tutoTime;
			
				angle += speed;

				if(angle>=beforeangle+60 || angle<=beforeangle-60)
				{
					speed*=-1;
				}
				trans.localPosition = pos;
			}
		}

		// Leaving the ±550 local y band hides the stone uncollected.
		if(trans.localPosition.y>550 || trans.localPosition.y<-550)
		{
			gameObject.SetActive(false);
		}
	}
	
	public void Click()
	{
		// During the tutorial, a stone is collectable only while clickStone allows it.
		if(GameManager.Instance.tutoing && !(GameManager.Instance.clickStone))
		{
			return;
		}

		move = false;

		// Ensures one reward per Init; Init clears the flag.
		if(isClick)
		{
			return;
		}
		// Plays effect clip 15, allowing up to five overlapping copies.
		AudioManager.Instance.Play(15,false,"effect",5);
		isClick = true;
		switch(type)
		{
		case 0:
		case 1:
			// Types 0 and 1 are the pet slot indices chosen in Init.
			GameManager.Instance.petMng.PetInit (type);
			GameManager.Instance.petMng.AddSkillCount(type);
			break;
		case 2:
		case 9:
			GameManager.Instance.dropItemList.Add(addDropString);

			break;
		case 3:
			// Integer ranges exclude the maximum: food gives 5 to 24, while gold and dark soul
			// give 10 to 29.
			rand = Random.Range(5,25);
			
			GameManager.Instance.SetInfoFood(rand);
			
			break;
		case 4:
			rand = Random.Range(10,30);
			GameManager.Instance.SetInfoGold(rand);
			break;
		case 7:
			rand = Random.Range(10,30);
			
			GameManager.Instance.SetInfoDarkSoul(rand);
			
			break;
		case 5:
			move = false;
			break;
		case 8:

			rand = 1;

			
			GameManager.Instance.SetInfoChuu(rand);
			break;
		}
		// Type 5 only stops moving and skips the flash.
		if(type!=5)
		{
			StartCoroutine("WhiteEffect");
		}
	}
	
	public void Dead()
	{
		StartCoroutine("WhiteEffect");

	}
	
	/// <summary>
	/// Shows whiteeffect0, 1 and 2 at 0.1 s steps, then hides the stone about 0.3 s after starting.
	/// </summary>
	IEnumerator WhiteEffect()
	{
		sprite.spriteName = "whiteeffect0";
		sprite.MakePixelPerfect();
		move = false;
		int allcount = 0;
		while(true)
		{
			yield return new WaitForSeconds(0.1f);
			allcount++;
			if(allcount>2)
			{
				StopCoroutine("WhiteEffect");
				gameObject.SetActive(false);
				yield break;
			}
							
			sprite.spriteName = "whiteeffect"+allcount;
		}
	}
}
