/*
 * Applies a preset buff to each monster whose "MonsterShadow" trigger collider enters the area
 * while meshCol is active. SetBuff picks the buff by name, SetPower, SetSpeed or SetHeal store its
 * amounts, StartBuff switches the area on and FinishBuff switches it off.
 */
using UnityEngine;

public class MonsterSkillRound : MonoBehaviour
{
	public GameObject meshCol;

	private string buffType = "";

	private float power;

	private float speed;

	private float damageredu;

	private float healhp;

	private float powertime;

	private float speedtime;

	private float redutime;

	private int healcount;

	private BaseUnit colScript;

	private bool callfinish;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Init()
	{
		meshCol.SetActive(false);
	}

	public void SetBuff(string str)
	{
		callfinish = false;
		buffType = str;
	}

	public void StartBuff()
	{
		// Clearing callfinish here lets the first heal hit schedule FinishBuff once.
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

	public void SetSpeed(float _speed, float _speedtime)
	{
		speed = _speed;
		speedtime = _speedtime;
	}

	public void SetHeal(float _hp)
	{
		healhp = _hp;
	}

	/// <summary>
	/// The unit is read from the collider's parent. "def_mdef" reuses power and powertime for both
	/// defense buffs, and an unknown buffType does nothing.
	/// </summary>
	private void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag("MonsterShadow"))
		{
			colScript = col.transform.parent.GetComponent<BaseUnit>();
			switch (buffType)
			{
			case "power_speed":
				colScript.AddBuff(UnitBuffType.POWER_PER, power, powertime);
				colScript.AddBuff(UnitBuffType.MOVESPEED_PER, speed, speedtime);
				break;
			case "def_mdef":
				colScript.AddBuff(UnitBuffType.MDEF_PER, power, powertime);
				colScript.AddBuff(UnitBuffType.DEF_PER, power, powertime);
				break;
			case "heal":
				colScript.Buff_Heal(healhp, false);
				CallFinish();
				break;
			}
		}
	}

	/// <summary>
	/// Only the first heal hit after SetBuff or StartBuff queues FinishBuff, 0.1 s later, so
	/// monsters entering within that window are still healed.
	/// </summary>
	private void CallFinish()
	{
		if (!callfinish)
		{
			callfinish = true;
			Invoke("FinishBuff", 0.1f);
		}
	}
}
