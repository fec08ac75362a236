/*
 * Gives units that touch the trigger a buff, a heal or damage, depending on a buff kind chosen in
 * advance. The expected order is SetBuff, then the matching Set* calls that store amounts and
 * durations, then StartBuff to switch meshCol on. OnTriggerEnter sorts each touched unit into own
 * side or enemy side and passes it to EnterSet, which applies the stored values. For "heal" only,
 * the round turns itself off 0.1 s after the first unit it handles.
 */
using UnityEngine;

public class HeroSkillRound : MonoBehaviour {

	public GameObject meshCol;

	private string buffType;
	private float power;
	private float speed;
	private float attackspeed;
	private float damageredu;
	private float healhp;

	private float powertime;
	private float attackspeedtime;
	private float speedtime;
	private float redutime;
	private int healcount;

	private bool isAI;

	private BaseUnit colScript;

	private bool callfinish;

	// Use this for initialization
	void Start () {
		
	}
	
	public void Init()
	{
		meshCol.SetActive(false);
	}

	/// <summary>
	/// Clears callfinish, so a new round can schedule its own FinishBuff again.
	/// </summary>
	public void SetBuff(bool _isAI, string str)
	{
		callfinish = false;
		isAI = _isAI;
		buffType = str;
	}

	public void StartBuff()
	{
		callfinish = false;
		meshCol.SetActive(true);
	}

	public void FinishBuff()
	{
		meshCol.SetActive(false);
	}

	public void SetPower(float _power, float _powertime)
	{
		power = _power;
		powertime = _powertime;
	}

	public void SetAttackSpeed(float _attackspeed, float _attacktime)
	{
		attackspeed = _attackspeed;
		attackspeedtime = _attacktime;
	}
	
	public void SetSpeed(float _speed, float _speedtime)
	{
		speed = _speed;
		speedtime = _speedtime;
	}

	public void SetDamageRedu(float _redu, float _redutime)
	{
		damageredu = _redu;
		redutime = _redutime;
	}

	public void SetHeal(float _hp)
	{
		healhp = _hp;
	}

	void OnTriggerEnter(Collider col)
	{
		// For the player, the shadow's tag decides the side: SolidierShadow is treated as an ally
		// and MonsterShadow as an enemy. For the AI, the unit's own isAI flag decides the side.
		if(!isAI)
		{
			if(col.CompareTag("SolidierShadow") || col.CompareTag("MonsterShadow"))
			{
				colScript = col.transform.parent.GetComponent<BaseUnit>();
				if(col.CompareTag("SolidierShadow"))
				{
					EnterSet();
				}
				else
				{
					EnterSet("enemy");
				}
			}
		}
		else if(isAI)
		{
			if(col.CompareTag("SolidierShadow") || col.CompareTag("MonsterShadow"))
			{
				colScript = col.transform.parent.GetComponent<BaseUnit>();
				if(colScript.isAI)
				{
					EnterSet();
				}
				else
				{
					EnterSet("enemy");
				}
			}
		}
	}

	private void EnterSet(string text = "")
	{
		// The buff kind strings decide what is applied. Any other string makes the touch do
		// nothing.
		switch(buffType)
		{
		case "power_attackspeed":
			colScript.AddBuff(UnitBuffType.POWER_PER, power, powertime);
			colScript.AddBuff(UnitBuffType.ATTACKSPEED_PER, attackspeed, attackspeedtime);
			break;
		case "power_speed":
			colScript.AddBuff(UnitBuffType.POWER_PER, power, powertime);
			colScript.AddBuff(UnitBuffType.MOVESPEED_PER, speed, speedtime);
			break;
		case "damageredu":
			colScript.AddBuff(UnitBuffType.DAMAGEREDUCE_PER, damageredu, redutime);
			break;
		case "heal":
			// For "heal", enemies take healhp as damage through Hit, using the caster's elemental
			// and tag. Allies are healed by the same amount.
			if(text == "enemy")
			{
				if(!isAI)
				{
					colScript.Hit(GameManager.Instance.char_elemental, healhp, "Player", "long", GameManager.Instance.heroScript.attackType);
				}
				else
				{
					colScript.Hit(GameManager.Instance.aichar_elemental, healhp, "AIPlayer", "long", GameManager.Instance.heroScript.attackType);
				}
			}
			else
			{
				colScript.Buff_Heal(healhp, true);
			}
			CallFinish();
			break;
		}
	}

	private void CallFinish()
	{
		// The callfinish guard lets only the first unit handled in a heal round schedule
		// FinishBuff, so several units entering at once cannot stack Invoke calls.
		if(callfinish) return;
		callfinish = true;
		Invoke("FinishBuff", 0.1f);
	}

}
