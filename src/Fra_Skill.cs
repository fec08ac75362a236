/*
 * Plays a one-shot effect for the frank character. Init shows the renderer, starts the Animation
 * coroutine, shakes the screen and strikes each unit in the opposing side's alive lists at once.
 * Animation then steps through the effect frames and deactivates the object after the last one.
 * Start hides the renderer and deactivates the object, so only Init brings it back into view.
 */
using UnityEngine;
using System.Collections;


public class Fra_Skill : MonoBehaviour 
{
	private tk2dSprite sprite;
	private MeshRenderer rend;

	private int aniNum;
	private typeElemental elemental;

	private int level;

	private int maxNum = 10;
	
	void Start()
	{
		sprite = GetComponent<tk2dSprite>();
		rend = GetComponent<MeshRenderer>();
		rend.enabled = false;
		gameObject.SetActive(false);
	}

	public void Init(bool _isAI)
	{
		aniNum = 0;
		rend.enabled = true;

	
		StartCoroutine("Animation");
		GameManager.Instance.Shake_Game.SetOption(0.1f, 10);
		GameManager.Instance.Shake_Game.StartLTopRBottomShake(1.3f);
		// If the stored string matches none of the four cases, elemental keeps the value it
		// already had.
		switch(DataBase.Instance.charInfoList["frank"].elemental)
		{
		case "fire" : elemental = typeElemental.FIRE; break;
		case "earth" : elemental = typeElemental.EARTH; break;
		case "water" : elemental = typeElemental.WATER; break;
		case "air" : elemental = typeElemental.AIR; break;
		}
		
		if(_isAI)
		{
			level = CommonValue.Instance.game_aichar_level;
		}
		else
		{
			level = SaveLoadManager.Instance.GetCharLevel("frank");
		}
		// A level of 0 is raised to 1, so the stat lookup below uses the key "frank_1".
		if(level == 0) level = 1;

		if(!_isAI)
		{
			// Loops over a ToArray copy, so units that leave the list during Hit do not break the
			// foreach. Each unit takes half the "frank_" level power; with power 80, that is 40.
			foreach(BaseUnit solidier_script in MonsterManager.Instance.AliveMonsterScriptList.ToArray())
			{
				solidier_script.KnockbackSet(14, 0.01f);
				solidier_script.AddBuff(UnitBuffType.POWER_PER, -0.1f, 6f);
				solidier_script.Hit(elemental, DataBase.Instance.charStatList["frank_"+level].power*0.5f, "Player", "long", "p");
			}
			foreach(BaseUnit solidier_script in GameManager.Instance.solidierMng.aialiveSolidierScriptList.ToArray())
			{
				solidier_script.KnockbackSet(14, 0.01f);
				solidier_script.AddBuff(UnitBuffType.POWER_PER, -0.1f, 6f);
				solidier_script.Hit(elemental, DataBase.Instance.charStatList["frank_"+level].power*0.5f, "Player", "long", "p");
			}
		}
		else
		{
			foreach(BaseUnit solidier_script in GameManager.Instance.solidierMng.aliveSolidierScriptList.ToArray())
			{
				solidier_script.KnockbackSet(14, 0.01f);
				solidier_script.AddBuff(UnitBuffType.POWER_PER, -0.1f, 6f);
				solidier_script.Hit(elemental, DataBase.Instance.charStatList["frank_"+level].power*0.5f, "Player", "long", "p");
			}
		}
	}
	
	
	IEnumerator Animation()
	{
		while(true){
			if(GameManager.Instance.GetGameFinish())
				break;
			sprite.SetSprite("fra_effect_"+aniNum);
			aniNum += 1;
			// Frames fra_effect_0 through fra_effect_10 are shown: after frame 10, aniNum becomes
			// 11, which exceeds maxNum. That gives 11 frames, about 0.55 s at 0.05 s each.
			if(aniNum > maxNum)
			{
				StopCoroutine("Animation");
				gameObject.SetActive(false);
			}
			yield return new WaitForSeconds(0.05f);
		}
	}
	
}
