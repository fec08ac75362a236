/*
 * Plays a one-shot drain skill effect. Init activates the object and runs a frame loop that plays
 * a "show" sequence and then an "attack" sequence. At attack frame 7 it starts a bash flash, a cry
 * effect and a screen shake, and it hits each opposing unit for 0.1 per buff removed from that
 * unit. When the cry animation ends, it calls Stop, which hides everything and deactivates the
 * object.
 */
using UnityEngine;
using System.Collections;

public class Drain_Skill : MonoBehaviour {

	public tk2dSprite sprite;
	
	public tk2dSprite bashSprite;
	public tk2dSprite cry;
	
	int num;
	int maxnum;
	string state;//show
	
	public TweenScale bashScale;
	
	protected Color bashColor = Color.white;
	
	typeElemental elemental;
	
	bool nextAttack;
	bool isAI;
	bool bash;
		
	private void Start()
	{
		// Starts hidden until Init turns it on.
		gameObject.SetActive(false);
	}
	
	public void Init(bool _isAI)
	{		
		gameObject.SetActive(true);
		sprite.gameObject.SetActive(true);
		bashSprite.gameObject.SetActive(false);
		
		nextAttack = false;
		bash = false;		
		num = 0;
		crynum = 0;
		
		isAI = _isAI;
		

		state = "show";		
		// "show" runs frames 0 to 7; the switch to "attack" raises the limit to 14.
		maxnum = 7;
		
		
		switch(DataBase.Instance.charInfoList["drain"].elemental)
		{
		case "fire":
			elemental = typeElemental.FIRE;
			break;
		case "earth":
			elemental = typeElemental.EARTH;
			break;
		case "water":
			elemental = typeElemental.WATER;
			break;
		case "air":
			elemental = typeElemental.AIR;
			break;
		}
		
		StartCoroutine("LoopAnimation");
	}

	public void Attack()
	{
		nextAttack = true;
	}
	
	public void Stop()
	{
		StopCoroutine("LoopAnimation");
		bashSprite.gameObject.SetActive(false);
		
		cry.gameObject.SetActive(false);

		sprite.gameObject.SetActive(false);
		gameObject.SetActive(false);	
	}
	
	int delcount;
	IEnumerator LoopAnimation()
	{
		while(true)
		{
			if(GameManager.Instance.GetGameFinish())
				break;
			
			sprite.SetSprite("shadow_"+state+"_"+num);
			
			if(bash)
			{				
				bashSprite.SetSprite ("shadow_"+state+"_"+num);
			}
			
			yield return new WaitForSeconds(0.05f);
			num ++;
			
			// Fires once per cast at attack frame 7; for example, removing 3 buffs from a unit
			// hits it for 0.3.
			if(state=="attack" && num==7)
			{	
				BashScaleUp();			

				StartCoroutine("CryAnimation");

				GameManager.Instance.Shake_Game.SetOption(30,2000);
				GameManager.Instance.Shake_Game.StartLTopRBottomShake(0.5f);
				
				delcount = 0;
				
				// The player's drain hits monsters and AI soldiers; the AI's drain hits the
				// player's soldiers.
				if(!isAI)
				{
					BaseUnit[] temparr = new BaseUnit[MonsterManager.Instance.AliveMonsterScriptList.Count];
					// Iterates a copy, so changes to the live list during PerHit do not disturb
					// this loop.
					MonsterManager.Instance.AliveMonsterScriptList.CopyTo(temparr);
					for(int i=0;i<temparr.Length;i++)
					{
						delcount =  temparr[i].DeleteBuffCount();
						if(delcount>0)
							temparr[i].PerHit(elemental,0.1f*delcount,"Player","long","p");
					}

					temparr = new BaseUnit[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];
					GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo(temparr);
					for(int i=0;i<temparr.Length;i++)
					{
						delcount =  temparr[i].DeleteBuffCount();
						if(delcount>0)
							temparr[i].PerHit(elemental,0.1f*delcount,"Player","long","p");
					}

				}else
				{
					BaseUnit[] temparr = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
					GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(temparr);
					for(int i=0;i<temparr.Length;i++)
					{
						delcount =  temparr[i].DeleteBuffCount();
						if(delcount>0)
							temparr[i].PerHit(elemental,0.1f*delcount,"Player","long","p");
					}
				}
			}
			
			if(num>maxnum)
			{				
				num = 0;
				if(state=="show")
				{	
					state = "attack";
					maxnum = 14;
				}else if(state=="attack")
				{
					sprite.gameObject.SetActive(false);
					break;
				}				
			}	
		}
	}	
	
	int crynum;
	IEnumerator CryAnimation()
	{	
		cry.gameObject.SetActive(true);
		
		while(true)
		{					
			if(GameManager.Instance.GetGameFinish())
				break;
			
			cry.SetSprite("fra_effect_"+crynum);
			yield return new WaitForSeconds(0.02f);
			
			crynum ++;
			
			// Shows frames 0 to 10 at 0.02 s each, about 0.22 s, then calls Stop, which ends the
			// main loop as well.
			if(crynum>10)
			{						
				Stop();		
				
				break;
			}
		}
	}


	/// <summary>
	/// Shows an overlay at scale 1.2 and alpha 0.8; while bash is true, the overlay mirrors the
	/// main sprite's frame.
	/// </summary>
	protected void BashScaleUp()
	{
		bash = true;

		bashColor = Color.white;
		bashColor.a = 0.8f;
		bashSprite.color = bashColor;

		bashScale.enabled = false;
		
		bashSprite.gameObject.SetActive(true);
		
		bashSprite.transform.localScale = Vector3.one*1.2f;
		
		StartCoroutine("BashAlpha");
	}

	/// <summary>
	/// After 0.1 s, tweens the overlay from scale 1.2 to 2 over 0.4 s and lowers alpha by 0.08
	/// every 0.02 s, so from 0.8 it fades out in about ten steps.
	/// </summary>
	protected IEnumerator BashAlpha()
	{
		yield return new WaitForSeconds(0.1f);

		bashScale.enabled = true;
		
		bashScale.ResetToBeginning();
		bashScale.from = Vector3.one*1.2f;
		bashScale.to = Vector3.one*2;
		bashScale.duration = 0.4f;
		bashScale.PlayForward();
		bashScale.eventReceiver = gameObject;

		while(true)
		{
			if(GameManager.Instance.GetGameFinish())
				break;

			bashColor.a -= 0.08f;
			bashSprite.color = bashColor;
			
			if(bashColor.a<=0)
			{
				bashSprite.gameObject.SetActive(false);
				
				break;
			}
			
			yield return new WaitForSeconds(0.02f);		
		}
	}

}
