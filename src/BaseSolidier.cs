/*
 * Drives one soldier unit on either the player side or the AI side. It loads the stats for the
 * unit's level, then folds two equipped runes, their sockets and the deco, potion, booster and
 * guild bonuses into shared stat modifiers. A CheckEnemy coroutine scans every 0.1 s for a unit,
 * gate or opposing character in reach and calls CheckAttack, which lets SearchRuneAttack put a
 * rune attack id into nextAttack. ShortRuneAttack and LongRuneAttack turn that id into hits that
 * end in CommonAttack, built on GetFinalPower and NormalAttackSkill. State shared across these
 * calls is equiprune, the skillCoolList ready flags with their timers, and reused scratch fields;
 * isAI mirrors every direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

/// <summary>
/// Soldier layer over BaseUnit. isAI picks the side. AI units look and push toward smaller x and
/// may read preset runes from CommonValue. Player units look toward larger x and read runes,
/// sockets and extra bonuses from SaveLoadManager.
/// </summary>
public class BaseSolidier : BaseUnit
{
	/// <summary>
	/// True while a chained rune attack (ids 14, 25, 26 or 107) is running. SearchRuneAttack sets
	/// it, and the dispatchers clear it once fastcount reaches the rune's hit limit.
	/// </summary>
	public bool fastattack;
	/// <summary>
	/// Number of hits already dealt in the current chain. SearchRuneAttack resets it to 0 when a
	/// chain starts, and each chained hit in ShortRuneAttack or LongRuneAttack adds one.
	/// </summary>
	protected int fastcount;
	/// <summary>
	/// Facing sign: 1 for player units, and -1 for AI units after Init. KnockbackSet uses it to
	/// force the push direction and ignores the caller's sign.
	/// </summary>
	int viewDir = 1;
	
	/// <summary>
	/// Socket totals that Rune clears and RuneSocket adds to. In this class, blood is read by
	/// CommonAttack as a lifesteal fraction of each hit, and heal is read by RuneSocketHeal as a
	/// fraction of base hp.
	/// </summary>
	protected float rune_socket_bansa_per=0f;
	protected float rune_socket_blood_per=0f;
	protected float rune_socket_heal_per=0f;
	protected float rune_socket_doublecall_per=0f;
	/// <summary>
	/// Runtime flag changed through SetDoubleCall and reset to false by both Init and Rune. It is
	/// separate from the rune_socket_doublecall_per total.
	/// </summary>
	protected bool doublecall=false;
	/// <summary>
	/// Chance from 0 to 1 of an extra hit at 1.5 times power in CommonAttack. It is summed from
	/// guild skills and ATK_DOUBLEATTACK_PE sockets.
	/// </summary>
	protected float rune_socket_doubleattack_per=0f;
	
	/// <summary>
	/// Count of coming CommonAttack calls that ignore physical or magic defence. Rune ids 32 and 33
	/// add 3 each time they fire, and CommonAttack spends one per attack until the count is back at
	/// 0.
	/// </summary>
	protected int count_attack_egnoredef=0;
	protected int count_attack_egnoremdef=0;
	
	/// <summary>
	/// Enemy position raised by its root offset and half its sprite height. SearchRuneAttack
	/// refreshes it on each attack decision, but only while a unit enemy is set.
	/// </summary>
	public Vector3 searchAttackPos;
	/// <summary>
	/// Aura sprite child, looked up once in OnceInit and kept hidden except while GodAuraAnimation
	/// runs.
	/// </summary>
	tk2dSprite godauraeffect;
	
	/// <summary>
	/// Fraction taken off every rune cooldown in SkillCoolCheck. Rune resets it to 0 and sums it
	/// from SK_SHOOT, GM_MEDITATION and RP_CONCENTRATION; a value of 0.2 turns a 10 s cooldown into
	/// 8 s.
	/// </summary>
	float cooldown=0f;
	/// <summary>
	/// Maps each rune name to a ready flag; true means the rune may fire. Rune adds one entry per
	/// equipped rune, SkillCoolCheck sets it false for the cooldown and true again afterward, and
	/// every proc check tests ContainsKey before reading the flag.
	/// </summary>
	public Dictionary<string,bool> skillCoolList = new Dictionary<string, bool>();
	/// <summary>
	/// Handles of the cooldown timers started by procs. They are kept so that InitSkillCool can
	/// stop them all at once.
	/// </summary>
	protected List<Coroutine> skillCoroutine = new List<Coroutine>();
	/// <summary>
	/// Names of the two equipped runes by slot. "x" marks an empty slot, and every loop over the
	/// slots skips it.
	/// </summary>
	public string[] equiprune = new string[2];
	/// <summary>
	/// Row used to index the CommonValue AI rune and socket arrays. It stays -1 until
	/// SetSolidierNum maps a known unit name.
	/// </summary>
	private int mySolNum = -1;
	
	/// <summary>
	/// Guard so that a second start of GodAuraAnimation exits at once instead of running a second
	/// frame loop.
	/// </summary>
	bool isAuraAni=false;
	
	string pet0Type;
	string pet1Type;
	/// <summary>
	/// Power of the last CommonAttack after GetFinalPower and any AddHitCurse bonus. Attack returns
	/// it, and lifesteal heals from it.
	/// </summary>
	protected float tempPower;
	protected float tempAllPower;
	/// <summary>
	/// Random depth from 0 to 1, chosen once per unit in OnceInit and shared by the unit's sprite
	/// and all its effect objects.
	/// </summary>
	float trackCurY;
	int playrunesound;
	string tempdefname;
	float tempdefreduce;
	string tempstr;
	/// <summary>
	/// Straight bullet most recently taken from the pool by ShortRuneAttack cases 100 to 103. It is
	/// configured right after it is taken.
	/// </summary>
	protected Bullet_Straight bulletStraight;
	
	/// <summary>
	/// Runs once per object. It caches the aura and shield children, which must exist under
	/// moveRootTrans, because GetComponent on a null Find result throws. It then moves the body and
	/// every effect to the same random depth.
	/// </summary>
	public override void OnceInit ()
	{
		base.OnceInit ();
		
		godauraeffect = moveRootTrans.Find("god_aura").GetComponent<tk2dSprite>();
		godauraeffect.gameObject.SetActive(false);	
		
		shieldObj = moveRootTrans.Find("shieldeffect").GetComponent<tk2dSprite>();
			hamDmg = shieldObj.GetComponent<HammerDamage>();
			shieldObj.gameObject.SetActive(false);
		
		viewDir=1;
		
		// Each visual of this unit gets z = trackCurY. The unit's effects stay on its own depth,
		// while different units get different depths.
		trackCurY = UnityEngine.Random.Range(0f,1f);
		pos = thisSprite.transform.localPosition;
		thisSprite.transform.localPosition = new Vector3(pos.x,pos.y,trackCurY);
		
		// The collider sits on the shifted sprite, so its centre is moved back by -trackCurY. With
		// unit scale this leaves every unit's collider at z 0 relative to the parent, so trigger
		// overlaps between units do not depend on their random depths.
		pos = thisSprite.GetComponent<BoxCollider>().center;
		thisSprite.GetComponent<BoxCollider>().center = new Vector3(pos.x,pos.y,-trackCurY);
		
		// bashSprite is optional. The other effect objects below are used without a null check and
		// must be assigned.
		if (bashSprite != null) {
			pos = bashSprite.transform.localPosition;
			bashSprite.transform.localPosition = new Vector3(pos.x,pos.y,trackCurY);	
		}
		
		pos = waterballeffect.transform.localPosition;
		waterballeffect.transform.localPosition = new Vector3(pos.x,pos.y,trackCurY);
		
		pos = basheffect.transform.localPosition;
		basheffect.transform.localPosition = new Vector3(pos.x,pos.y,trackCurY);
		
		pos = stuneffect.transform.localPosition;
		stuneffect.transform.localPosition = new Vector3(pos.x,pos.y,trackCurY);
		
		pos = healeffect.transform.localPosition;
		healeffect.transform.localPosition = new Vector3(pos.x,pos.y,trackCurY);
		
		pos = effectSprite.transform.localPosition;
		effectSprite.transform.localPosition = new Vector3(pos.x,pos.y,trackCurY);
		
		pos = shieldObj.transform.localPosition;
		shieldObj.transform.localPosition = new Vector3(pos.x,pos.y,trackCurY);
	}
	
	/// <summary>
	/// Loops the frames aura_red_0 to aura_red_17, one every 0.05 s, so one cycle lasts 18 x 0.05 =
	/// 0.9 s. It never ends by itself and keeps running until FinishGodAuraAnimation stops it.
	/// </summary>
	public override IEnumerator GodAuraAnimation ()
	{
		if(isAuraAni==true)
		yield break;
		
		godauraeffect.gameObject.SetActive(true);
		isAuraAni = true;
		
		int auraindex=0;
		while(true)
		{
			godauraeffect.SetSprite("aura_red_"+auraindex);
			yield return new WaitForSeconds(0.05f);
			auraindex++;
			// After frame 17 the index wraps back to 0, giving 18 frames per cycle.
			if(auraindex>17) {
				auraindex = 0;
			}
		}
	}
	
	/// <summary>
	/// Clears the guard first so that a later start can run again. StopCoroutine with a string only
	/// stops an instance that was started by name with StartCoroutine.
	/// </summary>
	public override void FinishGodAuraAnimation ()
	{
		isAuraAni=false;
		StopCoroutine("GodAuraAnimation");
		godauraeffect.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Maps the unit name to its row in the CommonValue AI preset arrays. Names not listed keep -1,
	/// and with -1 Rune reads saved equipment even for AI units. goblinmagic maps to 5 and
	/// gabbywarrior to 4.
	/// </summary>
	protected void SetSolidierNum()
	{
		mySolNum = -1;
		switch(monNameStr) {
		case "shieldelemental" : mySolNum = 0; break;
		case "goblinwarrior" : mySolNum = 1; break;
		case "skeletonarcher" : mySolNum = 2; break;
		case "goblinbig" : mySolNum = 3; break;
		case "goblinmagic" : mySolNum = 5; break;
		case "gabbywarrior" : mySolNum = 4; break;
		case "mummybig" : mySolNum = 6; break;
		case "reapermagic" : mySolNum = 7; break;
		}
	}
	
	/// <summary>
	/// Marks every registered rune as ready again, except GM_POTENTIALUP, which keeps its current
	/// flag. It then stops all cooldown timers recorded in skillCoroutine, so none of them changes
	/// a flag later.
	/// </summary>
	public override void InitSkillCool ()
	{
		// The keys are copied to an array first, so the values can be reassigned without
		// enumerating the dictionary's live key collection.
		string[] re = new string[skillCoolList.Count];
		skillCoolList.Keys.CopyTo(re,0);
		for(int i=0; i < re.Length; i++)
		{
			if(re[i]=="GM_POTENTIALUP") {
				continue;
			}
			skillCoolList[re[i]] = true;
		}
		// Only timers that were added to skillCoroutine are stopped here. The timers that Rune
		// starts when it registers each rune are not recorded in that list.
		for(int i=0;i < skillCoroutine.Count;i++)
		{
			StopCoroutine(skillCoroutine[i]);
		}
		skillCoroutine.Clear();
	}
	
	/// <summary>
	/// Sets the side. Init reads isAI to mirror the unit, so changing it after Init does not mirror
	/// it again.
	/// </summary>
	public void SetAI(bool aa=true)
	{
		isAI = aa;
	}
	
	/// <summary>
	/// Resets per-spawn state, mirrors AI units, reloads base stats through ReadTextFile and starts
	/// the spawn effect with the body hidden.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		
		fastattack = false;
		fastcount = 0;
		
		doublecall = false;
		
		// AI units get a black symbol line, an hp gauge turned 180 degrees about y, and viewDir
		// -1, which flips the knockback direction.
		if(isAI)
		{
			symbolLine.color = Color.black;
			hpguage.transform.localEulerAngles = Vector3.up * 180f;
			viewDir = -1;
		}
		
		// Guarded because these references are only filled in by OnceInit.
		if(godauraeffect!=null)
			godauraeffect.gameObject.SetActive(false);
		
		if(shieldObj!=null)
			shieldObj.gameObject.SetActive(false);	
		
		// Both slots are emptied before stats are read, so no rune from an earlier life counts
		// until Rune fills the slots again.
		equiprune[0] = "x";
		equiprune[1] = "x";
		
		helloGate = false;
		helloAi = false;
		helloPlayer = false;
		
		typeNameStr = "solidier";
		
		// Loads the base stats for the unit's level. The three special units return early and keep
		// the values they already hold.
		ReadTextFile();
		
		// The body stays hidden while the "create" effect plays. HitAnimation is started by its
		// name string, so it can also be stopped by name.
		thisSprite.gameObject.SetActive(false);
		SetEffect("create", 0f, -9999);
		
		StartCoroutine("HitAnimation");
	}
	

	
	/// <summary>
	/// Cooldown timer for one rune: it sets the flag false, waits, then sets it true. Only keys
	/// that are already present are touched, so a name that Rune never registered stays absent.
	/// Example: time 10 s with cooldown 0.25 waits 10 - 2.5 = 7.5 s.
	/// </summary>
	protected IEnumerator SkillCoolCheck(string runename,float time)
	{
		if(skillCoolList.ContainsKey(runename))
			skillCoolList[runename] = false;
		
		time -= time * cooldown;
		// A cooldown fraction of 1 or more would make the wait zero or negative. The 0.01 s floor
		// keeps a real wait.
		if(time <= 0f) {
			time = 0.01f;
		}
		
		yield return new WaitForSeconds(time);
		
		if(skillCoolList.ContainsKey(runename))
			skillCoolList[runename] = true;
		
		skillCoolList.Remove(this.name);
	}

	/// <summary>
	/// Rune must run before RuneSocket. Rune zeroes the shared modifiers and may change elemental;
	/// RuneSocket then adds socket, deco and bonus values on top and reads that elemental.
	/// </summary>
	protected void RuneStatCheck()
	{
		Rune();
		RuneSocket();
		
		 // Example: inithp 1000, rune_hp_per 0.2 and rune_hp_ab 50 give maxhp 1000 + 200 + 50 =
		 // 1250, and hp is refilled to that value.
		 maxhp = inithp + ( inithp * rune_hp_per ) + rune_hp_ab;
		 hp = maxhp;
	}
	
	
	
	
	
	/// <summary>
	/// Rebuilds the rune modifiers from zero and reads both slots. For each equipped rune it
	/// registers a ready flag, starts its cooldown at once, so every rune begins unavailable for
	/// its cooldown, then adds the rune's table values to the modifiers. Values from two runes add
	/// up: 0.1 and 0.15 on rune_hp_per give 0.25.
	/// </summary>
	public void Rune()
	{
		// Clearing all flags first drops runes that are no longer equipped.
		skillCoolList.Clear();
		
		rune_socket_bansa_per=0f;
		rune_socket_blood_per=0f;
		rune_socket_heal_per=0f;
		rune_socket_doublecall_per=0f;
		rune_socket_doubleattack_per=0f;
		
		doublecall = false;
		
		rune_attackterm_ab = 0f;
		rune_attackterm_per = 0f;
		rune_movespeed_ab = 0f;
		rune_movespeed_per = 0f;
		rune_def_per = 0f;
		rune_mdef_per = 0f;
		rune_mpass_per = 0f;
		rune_ppass_per = 0f;
		
		count_attack_egnoredef = 0;
		count_attack_egnoremdef = 0;
		
		runepower_per = 0f;
		runepower_add = 0f;
		
		// Potion and guild fields are zeroed here too, even though only RuneSocket adds to them
		// afterward.
		potionpower_per = 0f;//물약
		guildpower = 0f;
		potion_attackterm_per = 0f;
		potion_movespeed_per = 0f;
		potion_mdef = 0f;
		potion_def = 0f; //길드,물약
		
		pass_physics = 0f;
		pass_magic = 0f;
		
		cooldown = 0f;
		
		string rr = "x";
		
		for(int i=0;i < 2;i++)
		{
			rr = "x";
			// AI units with a known row use the preset rune names. AI units with row -1, and all
			// player units, read the saved equipment for this unit name and slot.
			if (isAI && mySolNum!=-1)
			{
				if(i == 0) {
					rr = CommonValue.Instance.game_aisolidierrune1[mySolNum];
				}
				else if(i == 1) {
					rr = CommonValue.Instance.game_aisolidierrune2[mySolNum];
				}
			}
			else {
				rr = SaveLoadManager.Instance.GetEquipRune(monNameStr,i);
			}
			// The name is stored before the empty check, so a cleared slot records "x" as well.
			this.equiprune[i] = rr;
			if(rr == "x")
				continue;
			
			// A rune equipped in both slots registers once, but two cooldown timers are started
			// for it.
			if(skillCoolList.ContainsKey(rr)==false)
				skillCoolList.Add(rr,true);
			
			// StartCoroutine runs SkillCoolCheck up to its first wait at once, so the cooldown cut
			// is the sum gathered so far. Slot 0's timer sees none of the cut that runes add, and
			// slot 1's timer sees only slot 0's part.
			StartCoroutine(SkillCoolCheck(rr,DataBase.Instance.runeInfoList[rr].cooltime));
			
			// Enum.Parse throws if the saved name is not a RUNELIST member, and the runeInfoList
			// lookups throw if the table lacks the name. Most cases add addvalue entries, whose
			// meaning per index differs from rune to rune.
			switch((RUNELIST)System.Enum.Parse(typeof(RUNELIST),rr))
			{
			// SH_RUNSHIELD adds the same addvalue[0] to both physical and magic defence fractions.
			case RUNELIST.SH_RUNSHIELD:
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.SH_FRONTMOVE:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.SH_SKYSOLDIER:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.SH_ICESHIELD:
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.SH_PUSHSHIELD:
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			// Besides hp, IRONWILL sets egnore_statebad. Rune only ever sets the egnore_ flags to
			// true; nothing in this class sets them back to false.
			case RUNELIST.SH_IRONWILL:
				egnore_statebad = true;
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.SH_ALCHEMY:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.SH_BIGSHIELD:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[2];
				break;
			case RUNELIST.GW_TOTHESKY:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GW_MOONBASH:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GW_ICEBASH:
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GW_FIREBASH:
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GW_POISONBASH:
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GW_TEARDOWN:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GW_GROUPMIND:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GW_CALL:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_ppass_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.SK_FRONTMOVE:
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.SK_ICEARROW:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.SK_RAPIDSHOT:
				rune_attackterm_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			// Range-and-cooldown runes: attrivalue[0] raises rune_attackrange_per, addvalue[0]
			// raises magic pass, and attrivalue[1] adds to the cooldown cut used by
			// SkillCoolCheck.
			case RUNELIST.SK_SHOOT:
				rune_attackrange_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				cooldown+= DataBase.Instance.runeInfoList[rr].attrivalue[1];
				break;
			case RUNELIST.SK_LASTSHOT:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.SK_CRITICALSHOT:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GB_IRONJUDGE:
				rune_ppass_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GB_CHEERUP:
				rune_ppass_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.GB_BEASTMASTER:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GB_WARCRY:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_ppass_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.GB_NATURE:
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GB_FIGHT:
				rune_attackterm_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GB_FIGHTFOOD:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_ppass_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[2];
				break;
			case RUNELIST.GB_MOVEMOVE:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.GABY_OTTOGI:
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.GABY_GABYSHAPE:
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GABY_MADNESS:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_ppass_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.GABY_ICEBLOW:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GABY_SPEEDING:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GABY_WAROFGOD:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GABY_HIDE:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GABY_VAMFIRE:
				rune_attackterm_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_ppass_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				rune_socket_blood_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				break;
			case RUNELIST.GM_FIRECHARMER:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GM_METEO:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GM_POTENTIALUP:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GM_CONFUSION:
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.GM_MEDITATION:
				rune_attackrange_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				cooldown += DataBase.Instance.runeInfoList[rr].attrivalue[1];
				break;
			case RUNELIST.GM_HANDSHIELD:
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.GM_INTENSIVECAR:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[2];
				break;
			case RUNELIST.GM_HELLFIRE:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.GM_PHOENIX:
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.MM_KINGOFSWORD:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.MM_CRIMETHORN:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[2];
				break;
			case RUNELIST.MM_FLAG:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.MM_CROUCH:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.MM_BODYGUARD:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[2];
				break;
			case RUNELIST.MM_TABLEBROKEN:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_ppass_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[2];
				break;
			case RUNELIST.MM_FEAR:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[2];
				break;
			case RUNELIST.RP_ICECHARMER:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.RP_MARIONETTE:
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.RP_DEATHANGEL:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.RP_STORM:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.RP_ICESTORM:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				break;
			case RUNELIST.RP_WEAKNESS:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].addvalue[2];
				rune_def_per += DataBase.Instance.runeInfoList[rr].addvalue[3];
				break;
			case RUNELIST.RP_ELECTRICSHOCK:
				runepower_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_attackterm_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.RP_SEAL:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			case RUNELIST.RP_CONCENTRATION:
				rune_attackrange_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				cooldown += DataBase.Instance.runeInfoList[rr].attrivalue[1];
				break;
			case RUNELIST.RP_POISON:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].addvalue[0];
				rune_hp_per += DataBase.Instance.runeInfoList[rr].addvalue[1];
				break;
			// From here the tiered runes read attrivalue. Tiers of one group fall through to a
			// single body, so SPEEDINESS1 to SPEEDINESS5, for example, differ only in their table
			// values.
			case RUNELIST.WEAPONTIGHTEN5:
				runepower_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				rune_attackterm_per += DataBase.Instance.runeInfoList[rr].attrivalue[1];
				break;
			case RUNELIST.WEAPONTIGHTEN4:
				runepower_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				break;
			case RUNELIST.FATALLY5:
			case RUNELIST.FATALLY4:
				rune_ppass_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].attrivalue[1];
				break;
			case RUNELIST.CONCENTRATION:
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				break;
			case RUNELIST.SPEEDINESS5:
			case RUNELIST.SPEEDINESS4:
			case RUNELIST.SPEEDINESS3:
			case RUNELIST.SPEEDINESS2:
			case RUNELIST.SPEEDINESS1:
				rune_attackterm_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				break;
			case RUNELIST.AGGRESSION5:
			case RUNELIST.AGGRESSION4:
			case RUNELIST.AGGRESSION3:
			case RUNELIST.AGGRESSION2:
			case RUNELIST.AGGRESSION1:
				runepower_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].attrivalue[1];
				break;
			case RUNELIST.PULVERIZE5:
			case RUNELIST.PULVERIZE4:
			case RUNELIST.PULVERIZE3:
				runepower_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				rune_ppass_per += DataBase.Instance.runeInfoList[rr].attrivalue[1];
				break;
			case RUNELIST.TARGETMARK5:
			case RUNELIST.TARGETMARK4:
			case RUNELIST.TARGETMARK3:
				runepower_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rr].attrivalue[1];
				break;
			// Runes with an empty body only need the registration and cooldown above. Their effect
			// is applied by other methods, such as POKTANMA in the dispatchers and ICEARMOR or
			// MIRRORARMOR in DefenceRune.
			case RUNELIST.POKTANMA:
				break;
			case RUNELIST.RESIST5:
			case RUNELIST.RESIST4:
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				break;
			case RUNELIST.GOGIBADY5:
			case RUNELIST.GOGIBADY4:
				rune_def_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				break;
			case RUNELIST.ALLARMED:
				rune_mdef_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				rune_def_per += DataBase.Instance.runeInfoList[rr].attrivalue[1];
				break;
			case RUNELIST.ICEARMOR:
				break;
			case RUNELIST.MIRRORARMOR:
				break;
			case RUNELIST.FAIR:
				break;
			// Energy runes replace the unit's element and recolour the hp gauge, overriding what
			// ReadTextFile set from the unit data. RuneSocket then picks its element deco bonus
			// from this value.
			case RUNELIST.ENERGY_AIR:
				elemental = typeElemental.AIR;
				hpguage.SetSprite("hp_purple");
				break;
			case RUNELIST.ENERGY_EARTH:
				elemental = typeElemental.EARTH;
				hpguage.SetSprite("hp_green");
				break;
			case RUNELIST.ENERGY_WATER:
				elemental = typeElemental.WATER;
				hpguage.SetSprite("hp_blue");
				break;
			case RUNELIST.ENERGY_FIRE:
				elemental = typeElemental.FIRE;
				hpguage.SetSprite("hp_red");
				break;
			case RUNELIST.LOWERTRAIN5:
			case RUNELIST.LOWERTRAIN4:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rr].attrivalue[0];
				break;
			// Immunity runes each set one egnore_ flag on the unit.
			case RUNELIST.CENTERMASS:
				egnore_airborn = true;
				break;
			case RUNELIST.HOLD:
				egnore_knockback = true;
				break;
			case RUNELIST.UNITEDMIND:
				egnore_stun = true;
				break;
			case RUNELIST.COLDOVER:
				egnore_icicle = true;
				break;
			case RUNELIST.HURT:
				break;
			case RUNELIST.ADDHITCURSE:
				break;
			case RUNELIST.KINDLOVE:
				break;
			// Rolled once per Rune call. The flag is set when the roll is under the rune's
			// appearPer, and it is never cleared here.
			case RUNELIST.BYESPRIT:
				rand = (int)Constants.GetRandRuneSkillPercent();                
				if(rand<DataBase.Instance.runeInfoList[RUNELIST.BYESPRIT.ToString()].appearPer) {
					isByeSprite=true;
				}
				break;
			case RUNELIST.REVERSECALL:
				rand = (int)Constants.GetRandRuneSkillPercent();                
				if(rand<DataBase.Instance.runeInfoList[RUNELIST.REVERSECALL.ToString()].appearPer) {
					isReverseCall=true;
				}
				break;
			case RUNELIST.TEMPER:
				rand = (int)Constants.GetRandRuneSkillPercent();                
				if(rand<DataBase.Instance.runeInfoList[RUNELIST.TEMPER.ToString()].appearPer) {
					isTemper=true;
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Single gate for rune ownership checks. It returns false under a NOSKILL buff and always
	/// returns false for skeletonhead, matfather and goblinbomber. That silences callers such as
	/// DestroyCheck, DeadAttack, Rune_Fair and Rune_Link in those cases.
	/// </summary>
	public bool IsEquipRune(string runename)//장착여부판단
	{
		if(IsBuff(UnitBuffType.NOSKILL)==true) {
			return false;
		}
		
		if(this.monNameStr == "skeletonhead" || this.monNameStr == "matfather" || this.monNameStr == "goblinbomber") {
			return false;
		}
		
		if(equiprune[0]==runename ||equiprune[1]==runename) {
			return true;
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Adds non-rune bonuses and the four socket values to the modifiers that Rune just zeroed.
	/// Player units first get deco, booster, potion and guild bonuses. AI units skip all of those
	/// and only read their preset sockets.
	/// </summary>
	public void RuneSocket()
	{
		if(isAI==false) {
			runepower_per += SaveLoadManager.Instance.GetDecoStat("sol_power");
			rune_hp_per += SaveLoadManager.Instance.GetDecoStat("sol_hp");
			rune_movespeed_per += SaveLoadManager.Instance.GetDecoStat("sol_movespeed");
			// The element deco bonus uses the elemental already set by ReadTextFile and any energy
			// rune.
			switch(elemental) {
				case typeElemental.WATER:
				runepower_per += SaveLoadManager.Instance.GetDecoStat("all_power_water");
				break;
				case typeElemental.FIRE:
				runepower_per += SaveLoadManager.Instance.GetDecoStat("all_power_fire");
				break;
				case typeElemental.EARTH:
				runepower_per += SaveLoadManager.Instance.GetDecoStat("all_power_earth");
				break;
				case typeElemental.AIR:
				runepower_per += SaveLoadManager.Instance.GetDecoStat("all_power_air");
				break;
			}
			
			// One config value drives three stats. For example, 0.1 adds 0.1 to potion power and
			// to move speed and takes 0.1 off the attack term. InvariantCulture makes "0.1" parse
			// the same way on every device locale.
			if(CommonValue.Instance.aibattle_booster_attack==true) {
				potionpower_per += float.Parse(DataBase.Instance.gamedataList["aibooster_atk_per"], System.Globalization.CultureInfo.InvariantCulture);
				potion_movespeed_per += float.Parse(DataBase.Instance.gamedataList["aibooster_atk_per"], System.Globalization.CultureInfo.InvariantCulture);
				potion_attackterm_per -= float.Parse(DataBase.Instance.gamedataList["aibooster_atk_per"], System.Globalization.CultureInfo.InvariantCulture);
			}
			if(CommonValue.Instance.aibattle_booster_shield==true) {
				potion_def += float.Parse(DataBase.Instance.gamedataList["aibooster_def_per"], System.Globalization.CultureInfo.InvariantCulture);
				potion_mdef += float.Parse(DataBase.Instance.gamedataList["aibooster_def_per"], System.Globalization.CultureInfo.InvariantCulture);
			}
			
			if(SaveLoadManager.Instance.IsPotingIng("potionattack")==true) {
				potionpower_per += DataBase.Instance.shop_potionList["attack"].value;
			}
			// The speed potion shortens the attack term by the same fraction it adds to move
			// speed.
			if(SaveLoadManager.Instance.IsPotingIng("potionspeed")==true) {
				rune_movespeed_per += DataBase.Instance.shop_potionList["speed"].value;
				rune_attackterm_per -= DataBase.Instance.shop_potionList["speed"].value;
			}
			if(SaveLoadManager.Instance.IsPotingIng("potionshield")==true) {
				rune_def_per += DataBase.Instance.shop_potionList["shield"].value;
				rune_mdef_per += DataBase.Instance.shop_potionList["shield"].value;
			}
			
			// A guild skill only counts when the saved guild skill list holds its key. passper
			// feeds both physical and magic pass.
			if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("passper")==true)
			{
				pass_physics += DataBase.Instance.FindGuileSkillValue("passper");
				pass_magic += DataBase.Instance.FindGuileSkillValue("passper");
			}
			if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierattackper")==true)
			{
				guildpower += DataBase.Instance.FindGuileSkillValue("solidierattackper");
			}
			if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierdoubleattackper")==true)
			{
				rune_socket_doubleattack_per += DataBase.Instance.FindGuileSkillValue("solidierdoubleattackper");
			}
			if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierhpper")==true)
			{
				rune_hp_per += DataBase.Instance.FindGuileSkillValue("solidierhpper");
			}
			if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierdefper")==true)
			{
				rune_def_per += DataBase.Instance.FindGuileSkillValue("solidierdefper");
				rune_mdef_per += DataBase.Instance.FindGuileSkillValue("solidierdefper");
			}
			if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierdoublecallper")==true)
			{
				rune_socket_doublecall_per += DataBase.Instance.FindGuileSkillValue("solidierdoublecallper");
			}
		}
		
		// Four socket reads: two runes (s) times two sockets (ss). Both locals are overwritten on
		// every read before the switch uses them.
		string socketNameS = string.Empty;
		float socketValueD = 0f;
		for(int s=0; s < 2; s++)
		{
			for(int ss=0;ss < 2;ss++)
			{
				// AI sockets come from parallel preset arrays indexed by mySolNum. Player sockets
				// come from the saved rune instance in slot s, whose socket numbers start at 1,
				// hence ss+1.
				if (isAI)
				{
					if (s == 0)//'장착룬
					{
						if(ss==0) {
							socketNameS = CommonValue.Instance.game_aisolidierrune1_socket1[mySolNum];
							socketValueD = CommonValue.Instance.game_aisolidierrune1_value1[mySolNum];
						}
						else {
							socketNameS = CommonValue.Instance.game_aisolidierrune1_socket2[mySolNum];
							socketValueD = CommonValue.Instance.game_aisolidierrune1_value2[mySolNum];
						}
					}
					else if (s == 1)//'장착룬
					{
						if(ss==0) {
							socketNameS = CommonValue.Instance.game_aisolidierrune2_socket1[mySolNum];
							socketValueD = CommonValue.Instance.game_aisolidierrune2_value1[mySolNum];
						}
						else {
							socketNameS = CommonValue.Instance.game_aisolidierrune2_socket2[mySolNum];
							socketValueD = CommonValue.Instance.game_aisolidierrune2_value2[mySolNum];
						}
					}
				}
				else {
					string runename = SaveLoadManager.Instance.GetEquipRuneUID(monNameStr,s);
					socketNameS = SaveLoadManager.Instance.GetRuneSocketName(runename,ss+1);
					socketValueD = SaveLoadManager.Instance.GetRuneSocketValue(runename,ss+1);
				}
				
				// Names ending in _AB add flat amounts, and names ending in _PE add fractions.
				// Unknown or empty names add nothing. Example: ATK_POWER_PE 0.05 on both runes
				// raises runepower_per by 0.10.
				switch(socketNameS)
				{
				case "ATK_POWER_AB" :
					runepower_add += socketValueD;
					break;
				case "ATK_POWER_PE" :
					runepower_per += socketValueD;
					break;
				case "ATK_PPASS_PE" :
					pass_physics += socketValueD;
					break;
				case "ATK_MPASS_PE" :
					pass_magic += socketValueD;
					break;
				case "ATK_EPASS_PE" :
					elemental_damage_add_per += socketValueD;
					break;
				case "ATK_DOUBLEATTACK_PE" :
					rune_socket_doubleattack_per += socketValueD;
					break;

				case "DEF_HPUP_AB" :
					rune_hp_ab += socketValueD;
					break;
				case "DEF_HPUP_PE" :
					rune_hp_per += socketValueD;
					break;
				case "DEF_PDE_PE" :
					rune_def_per += socketValueD;
					break;
				case "DEF_MDE_PE" :
					rune_mdef_per += socketValueD;
					break;
				case "DEF_EDE_PE" :
					elemental_damage_minus_per += socketValueD;
					break;
				case "DEF_BANSA_PE" :
					rune_socket_bansa_per += socketValueD;
					break;

				case "SUP_MVSP_PE" :
					rune_movespeed_per += socketValueD;
					break;
				case "SUP_DRHP_PE" :
					rune_socket_blood_per += socketValueD;
					break;
				// Attack speed sockets lower rune_attackterm_per, so a larger socket value means a
				// shorter attack term.
				case "SUP_ATSP_PE" :
					rune_attackterm_per -= socketValueD;
					break;
				case "SUP_MYHEAL_PE" :
					rune_socket_heal_per += socketValueD;
					break;
				case "SUP_DUALCALL_PE" :
					rune_socket_doublecall_per += socketValueD;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Only sets the flag. Init and Rune also reset it to false.
	/// </summary>
	public void SetDoubleCall(bool life)
	{
		doublecall=life;
	}
	public bool GetDoubleCall()
	{
		return doublecall;
	}
	
	/// <summary>
	/// Heals a fraction of base hp, not maxhp, so rune hp bonuses do not enlarge it: inithp 1000
	/// with 0.03 heals 30. Under NOSKILL nothing happens.
	/// </summary>
	protected void RuneSocketHeal()
	{
		if(IsBuff(UnitBuffType.NOSKILL)==true) {
			return;
		}
		
		Heal(inithp*rune_socket_heal_per);
	}
	
	protected string normalAtkAddSkill_name = string.Empty;
	protected float normalAtkAddSkill_value = 0f;
	protected float normalAtkAddSkill_time = 0f;
	/// <summary>
	/// Clears the result fields first, so a roll that fails, or NOSKILL, leaves no effect from the
	/// previous hit. Each branch also needs the rune's cooldown entry to be ready, and starts the
	/// rune's cooldown when its effect is chosen.
	/// </summary>
	protected void NormalAttackSkill()
	{
		normalAtkAddSkill_name = string.Empty;
		normalAtkAddSkill_time = 0f;
		normalAtkAddSkill_value = 0f;
		
		// Scratch value shared with DefenceRune, which resets it again on its own. It is reset
		// here as well.
		tempdefreduce = 0f;
		
		if(IsBuff(UnitBuffType.NOSKILL)==true) {
			return;
		}
		
		// Slots are checked in order, and the first branch that fires returns. Slot 0 therefore
		// wins when both runes would proc on the same attack.
		for(int i=0; i < 2; i++)
		{
			if(equiprune[i] == "x")
				continue;
			
			switch((RUNELIST)System.Enum.Parse(typeof(RUNELIST), equiprune[i]))
			{
			case RUNELIST.ADDHITCURSE:
				tempdefname = RUNELIST.ADDHITCURSE.ToString();
				// Needs a unit target. If the roll passes and the rune is ready but the target has
				// no unhappy buff, the method still returns, so slot 1 is not tried and no
				// cooldown starts.
				if(enemyScript != null)
				{
					randf = Constants.GetRandRuneSkillPercent();
					if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
					{
						if(enemyScript.IsUnHappyBuff()==true) {
							normalAtkAddSkill_name = "AddHitCurse";
							// AddHitCurse is added in CommonAttack as a flat amount after
							// GetFinalPower, so the power multipliers do not scale it.
							normalAtkAddSkill_value = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
							skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
						}
						return;
					}
				}
				break;
			// Tiers 5, 4 and 3 of each group run the same code and differ only in their table
			// entry. CreateIceEarth takes attrivalue[0] as the icicle time.
			case RUNELIST.ICECONTROL5:
				tempdefname = RUNELIST.ICECONTROL5.ToString();
				
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "CreateIceEarth";
					normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			case RUNELIST.ICECONTROL4:
				tempdefname = RUNELIST.ICECONTROL4.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "CreateIceEarth";
					normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			case RUNELIST.ICECONTROL3:
				tempdefname = RUNELIST.ICECONTROL3.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "CreateIceEarth";
					normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			// Stun takes attrivalue[0] as its time. CommonAttack applies it only when a unit enemy
			// is set.
			case RUNELIST.HEADBANG5:
				tempdefname = RUNELIST.HEADBANG5.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "Stun";
					normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			case RUNELIST.HEADBANG4:
				tempdefname = RUNELIST.HEADBANG4.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "Stun";
					normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			case RUNELIST.HEADBANG3:
				tempdefname = RUNELIST.HEADBANG3.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "Stun";
					normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			// OverDue and Airborne carry no time. CommonAttack turns them into a knockback of 7,
			// or -7 from AI units, with Airborne also lifting the target.
			case RUNELIST.OVERPOWER5:
				tempdefname = RUNELIST.OVERPOWER5.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "OverDue";
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			case RUNELIST.OVERPOWER4:
				tempdefname = RUNELIST.OVERPOWER4.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "OverDue";
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			case RUNELIST.OVERPOWER3:
				tempdefname = RUNELIST.OVERPOWER3.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "OverDue";
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			case RUNELIST.BOOMPOWER5:
				tempdefname = RUNELIST.BOOMPOWER5.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "Airborne";
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			case RUNELIST.BOOMPOWER4:
				tempdefname = RUNELIST.BOOMPOWER4.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "Airborne";
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			case RUNELIST.BOOMPOWER3:
				tempdefname = RUNELIST.BOOMPOWER3.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "Airborne";
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			// Hurt gives the target a HURT buff that lasts attrivalue[0].
			case RUNELIST.HURT5:
				tempdefname = RUNELIST.HURT5.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "Hurt";
					normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			case RUNELIST.HURT4:
				tempdefname = RUNELIST.HURT4.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "Hurt";
					normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			case RUNELIST.HURT3:
				tempdefname = RUNELIST.HURT3.ToString();
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					normalAtkAddSkill_name = "Hurt";
					normalAtkAddSkill_time = DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
					skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempdefname,DataBase.Instance.runeInfoList[tempdefname].cooltime)));
					return;
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Virtual and empty here, so LongRuneAttack does nothing unless a subclass overrides it. As
	/// LongRuneAttack fills them, the arguments are extra power fraction, effect state string,
	/// lifesteal fraction, continuing power and time.
	/// </summary>
	protected virtual void NormalAttack(typeElemental elem,string _attackType,float _addpower,string _effectstate,float _addbloodper,float continuepower,float continuetime)
	{
		
	}
	
	/// <summary>
	/// Always reports true after the base handling.
	/// </summary>
	public override bool ChangeDead ()
	{
		base.ChangeDead ();
		return true;
	}
	
	/// <summary>
	/// Death handling. It first applies the KINDLOVE buff to matching allies, then hands the object
	/// to the soldier manager for its side.
	/// </summary>
	public override void  DestroyCheck ()
	{
		if(IsEquipRune("KINDLOVE") == true)
		{
			if(isAI==true)
			{
				// The live list is copied to an array first, so the loop runs over a fixed
				// snapshot while buffs are added. Only other units with the same name on the same
				// track get the POWER_PER buff.
				BaseUnit[] ai_res = new BaseUnit[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];
				GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo(ai_res);
				for(int i=0;i < ai_res.Length;i++) {
					if(ai_res[i] != this && ai_res[i].monNameStr == monNameStr && ai_res[i].track == track) {
						ai_res[i].AddBuff (UnitBuffType.POWER_PER, DataBase.Instance.runeInfoList["KINDLOVE"].attrivalue[0], DataBase.Instance.runeInfoList["KINDLOVE"].attrivalue[1], true);
					}
				}
			}
			else {
				BaseUnit[] ai_res = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
				GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(ai_res);
				for(int i=0;i < ai_res.Length;i++) {
					if(ai_res[i] != this && ai_res[i].monNameStr == monNameStr && ai_res[i].track == track) {
						ai_res[i].AddBuff (UnitBuffType.POWER_PER, DataBase.Instance.runeInfoList["KINDLOVE"].attrivalue[0], DataBase.Instance.runeInfoList["KINDLOVE"].attrivalue[1], true);
					}
				}
			}
		}
		
		// AI units drop items and go to DeadAISolidier, while player units go to DeadSolidier.
		if(isAI)
		{
			ItemDrop();
			GameManager.Instance.solidierMng.DeadAISolidier(this.gameObject);
		}
		else
		{
			if(DataBase.Instance.selectstage=="aibattle")
			{
				// In aibattle, a player soldier's death has a 30 in 100 chance to trigger an
				// opposing pet; Range(0,100) gives 0 to 99, and 0 to 29 pass.
				rand = UnityEngine.Random.Range(0,100);
				if(rand < 30)
				{
					if(SaveLoadManager.Instance.GetEquipPet(0)!=string.Empty)
						pet0Type = SaveLoadManager.Instance.GetPetType(SaveLoadManager.Instance.GetEquipPet(0));
					if(SaveLoadManager.Instance.GetEquipPet(1)!=string.Empty)
						pet1Type = SaveLoadManager.Instance.GetPetType(SaveLoadManager.Instance.GetEquipPet(1));
					
					// rand is reused as the pet slot: the only equipped slot, or a random one of
					// two when both are set. With no pet in either slot, the object is hidden.
					if(pet0Type==string.Empty && pet1Type==string.Empty) {
						gameObject.SetActive(false);
					}
					else if(pet0Type!=string.Empty && pet1Type==string.Empty) {
						rand = 0;
					}
					else if(pet0Type==string.Empty && pet1Type!=string.Empty) {
						rand = 1;
					}
					else if(pet0Type!=string.Empty && pet1Type!=string.Empty) {
						rand = UnityEngine.Random.Range(0,2);
					}
					
					GameManager.Instance.petMng.AIPetInit(rand);
					GameManager.Instance.petMng.AddAISkillCount(rand);
				}	
			}
						
			GameManager.Instance.solidierMng.DeadSolidier(this.gameObject);
		}
	}
	
	/// <summary>
	/// Loads the base stats for the unit's level and keeps base, before and init copies of each
	/// stat, so buffs can be computed against the unmodified values.
	/// </summary>
	protected override void ReadTextFile ()
	{
		// These three units keep whatever stats they already hold.
		if(this.monNameStr == "goblinbomber" || this.monNameStr == "matfather" || this.monNameStr == "skeletonhead") {			
			return;
		}
		
		int solLevel = 0;
		
		if(isAI==true)
		{
			int solNum=0;
			
			// AI level comes from the preset table by unit number, and player level comes from the
			// save. A level of 0 is treated as level 1 in both cases.
			solNum = CommonValue.Instance.ReturnSolidierNumber(monNameStr);
			
			solLevel = CommonValue.Instance.game_aisolidierlevel[solNum];
			if(solLevel == 0) {
				solLevel = 1;
			}
			
		}
		else
		{
			solLevel = SaveLoadManager.Instance.GetSolidierLevel(this.monNameStr);
			if(solLevel == 0) {
				solLevel = 1;
			}
		}

		// Stat rows are keyed by name and level: goblinwarrior at level 3 reads goblinwarrior_3,
		// and a missing row throws. hp is refilled and the gauge clip is reset to full width.
		inithp = DataBase.Instance.solidierStatList[monNameStr+"_"+solLevel].hp;		
		maxhp = inithp; hp = maxhp;
		hpguage.ClipRect = new Rect(0f,0f,1f,1f);
		
		initspeed = DataBase.Instance.solidierStatList[monNameStr+"_"+solLevel].movespeed;     
		beforespeed = initspeed; speed = beforespeed;

		initpower = DataBase.Instance.solidierStatList[monNameStr+"_"+solLevel].power;         
		beforepower = initpower; power = beforepower;
		
		def = DataBase.Instance.solidierStatList[monNameStr+"_"+solLevel].def;
		mdef = DataBase.Instance.solidierStatList[monNameStr+"_"+solLevel].mdef;
		
		// The attack term and range keep before and init copies, so buff code can return to the
		// loaded values.
		attackTerm = DataBase.Instance.solidierStatList[monNameStr+"_"+solLevel].attackspeed; 
		beforeAttackTerm = attackTerm;     
		initAttackTerm = attackTerm;
		
		attackrange = DataBase.Instance.solidierStatList[monNameStr+"_"+solLevel].range;          
		beforeAttackRange = attackrange;
		initAttackRange = attackrange;
		
		attackType = DataBase.Instance.solidierInfoList[monNameStr].attacktype;
		
		// Unknown or empty element strings give NONE and a gray gauge.
		switch(DataBase.Instance.solidierInfoList[monNameStr].elemental)
		{
		case "fire":
			elemental = typeElemental.FIRE;
			hpguage.SetSprite("hp_red");
			break;
		case "earth":
			elemental = typeElemental.EARTH;
			hpguage.SetSprite("hp_green");
			break;
		case "water":
			elemental = typeElemental.WATER;
			hpguage.SetSprite("hp_blue");
			break;
		case "air":	
			elemental = typeElemental.AIR;
			hpguage.SetSprite("hp_purple");
			break;
		default :
			elemental = typeElemental.NONE;
			hpguage.SetSprite("hp_gray");
			break;
		}
		
		base.ReadTextFile ();
	}
	
	/// <summary>
	/// Final damage of one attack. It starts from buff_power_per plus the caller's extra fraction,
	/// may add unused defence as power, then multiplies. Example: power 100, runepower_add 10,
	/// runepower_per 0.2, lastaddpower 0.5 and no guild, potion or buff values give 110 x 1.2 x 1.5
	/// = 198.
	/// </summary>
	protected float GetFinalPower(float lastaddpower = 0f)
	{
		tempAllPower = buff_power_per + lastaddpower;
		
		// The defence conversion adds what is left after all reductions: def 0.3 with the other
		// terms at 0 adds 0.7 to the fraction.
		if(IsBuff(UnitBuffType.CHANGE_DEF_POWER)==true)
			tempAllPower += (1f - this.def) * (1f-rune_def_per) * (1f-guild_def_per) * (1f-(buff_damagereduce_per+buff_def_per));
		if(IsBuff(UnitBuffType.CHANGE_MDEF_POWER)==true)
			tempAllPower += (1f - this.mdef) * (1f-rune_mdef_per) * (1f-guild_mdef_per) * (1f-(buff_damagereduce_per+buff_mdef_per));
		
		tempAllPower = ( power + runepower_add ) * (1f+runepower_per) * (1f+guildpower) * (1f+tempAllPower) * (1f+potionpower_per) + buff_power_ab;
		
		// The warcry buff fixes the result at 1, whatever the stats are.
		if(IsBuff(UnitBuffType.GOBLINBIG_WARCRY)==true) {
			return 1f;	
		}
		else {
			return tempAllPower;
		}
	}
	
	/// <summary>
	/// Lets a rune choose which defences the hit ignores, with the unit's own element and attack
	/// type.
	/// </summary>
	private void Attack_EgnoreDef(float lastaddpower,bool isdef,bool ismdef)
	{
		CommonAttack(elemental,attackType,lastaddpower,isdef,ismdef);
	}
	/// <summary>
	/// Hits with a given element in place of the unit's own element, and ignores no defence.
	/// </summary>
	private void Attack_Element(typeElemental ele,float lastaddpower)
	{
		CommonAttack(ele,attackType,lastaddpower,false,false);
	}
	
	/// <summary>
	/// Same as Attack but with a chosen attack type string.
	/// </summary>
	protected void Attack_PMType(string _attackType, float lastaddpower=0f)
	{
		CommonAttack(elemental,_attackType,lastaddpower,false,false);
	}
	
	/// <summary>
	/// Returns the dealt power truncated to int. The LOOTING cases heal from this value.
	/// </summary>
	protected override int  Attack (float lastaddpower=0f)
	{
		CommonAttack(elemental,attackType,lastaddpower,false,false);
		return (int)tempPower;
	}
		
	public override void DeadAttack ()
	{
		// GABY_VAMFIRE heals maxhp times attrivalue[1]. IsEquipRune returns false under NOSKILL,
		// so there is no heal then.
		if(IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.GABY_VAMFIRE])==true) {
			Heal(maxhp*DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GABY_VAMFIRE]].attrivalue[1]);
		}
	}
	
	/// <summary>
	/// Resolves one hit: power first, then one possible on-hit proc, pending defence ignores, the
	/// hit itself, lifesteal, and a chance of a second hit. It always ends by clearing
	/// attackPossible and calling ClearEnemy, so CheckEnemy has to pick a target again.
	/// </summary>
	void CommonAttack(typeElemental tempelement, string _attackType, float lastaddpower,bool egnoredef,bool egnoremdef)
	{
		tempPower = GetFinalPower(lastaddpower);
		
		NormalAttackSkill();
		// AddHitCurse raises tempPower before the hit, so lifesteal and the double hit include it.
		// Icicle, stun, knockback and hurt need a unit target and are skipped against gates or
		// characters.
		switch(normalAtkAddSkill_name)
		{
		case "CreateIceEarth" :
			if(enemy!=null) {
				enemyScript.IcicleSet(normalAtkAddSkill_time);
			}
			break;
		case "Stun" :
			if(enemy!=null) {
				enemyScript.StunSet(normalAtkAddSkill_time, true, false);
			}
			break;
		case "OverDue" :
			if(enemyScript!=null) {
				if(isAI==true) {
					// AI units push the target with -7 and player units with 7. A soldier target's
					// own KnockbackSet then sets the sign from its facing.
					enemyScript.KnockbackSet(-7f,0.01f,false);
				}
				else {
					enemyScript.KnockbackSet(7f,0.01f,false);
				}
			}
			break;
		case "Airborne" :
			if(enemyScript!=null) {
				if(isAI==true) {
					enemyScript.KnockbackSet(-7f,0.01f,true);
				}
				else {
					enemyScript.KnockbackSet(7f,0.01f,true);
				}
			}
			break;
		case "EgnoreMdef" :
			egnoremdef = true;
			break;
		case "EgnoreDef" :
			egnoredef = true;
			break;
		case "AddHitCurse" :
			tempPower += normalAtkAddSkill_value;
			break;
		case "Hurt" :
			if(enemyScript!=null) {
				enemyScript.AddBuff(UnitBuffType.HURT,0f,normalAtkAddSkill_time);
			}
			break;
		}
		
		// Each counter is spent by one per attack, even when the ignore flag was already true.
		if(count_attack_egnoredef > 0) {
			count_attack_egnoredef--;
			egnoredef=true;
		}
		
		if(count_attack_egnoremdef > 0) {
			count_attack_egnoremdef--;
			egnoremdef=true;
		}
		
		if(this.enemy!=null)
		{
			enemyScript.Hit(tempelement,tempPower,"Solidier",attackLength,_attackType,this,0f,egnoredef,egnoremdef);
			
			// Lifesteal: 100 power with rune_socket_blood_per 0.1 heals 10. The second hit below
			// does not heal.
			if(rune_socket_blood_per>0f)
			{
				Heal(tempPower*rune_socket_blood_per);
			}
			
			if(rune_socket_doubleattack_per>0f)
			{
				// Double hit: a value of 0.2 gives a second hit of 1.5 x tempPower on about 20 %
				// of attacks. Against a unit it does not ignore defence, even when the first hit
				// did.
				randf = UnityEngine.Random.Range(0f,1f);
				if(randf<rune_socket_doubleattack_per)
				{
					enemyScript.Hit(tempelement,tempPower*1.5f,"Solidier",attackLength,_attackType,this,0f,false,false);
				}
			}
		}
		else
		{
			// With no unit target, each flag set by CheckEnemy gets its own hit, so the gate and a
			// character can both be hit in one call.
			if(helloGate)
			{
				// In aibattle and infinity the gate hit takes no power value. In other stages
				// GateHit receives tempPower, or 1.5 times it for the double hit.
				if(DataBase.Instance.selectstage=="aibattle" || DataBase.Instance.selectstage == "infinity") {
					GameManager.Instance.AIGateHit(elemental, enemyGate, isAI);
					
					if(rune_socket_doubleattack_per>0f)
					{
						randf = UnityEngine.Random.Range(0f,1f);
						if(randf<rune_socket_doubleattack_per)
						{
							GameManager.Instance.AIGateHit(elemental, enemyGate, isAI);
						}
					}
				}
				else {
					GameManager.Instance.GateHit(elemental, enemyGate, tempPower);
					
					if(rune_socket_doubleattack_per>0f)
					{
						randf = UnityEngine.Random.Range(0f,1f);
						if(randf<rune_socket_doubleattack_per)
						{
							GameManager.Instance.GateHit(elemental, enemyGate, tempPower*1.5f);
						}
					}
				}
			}
			if(helloAi)
			{
				GameManager.Instance.AIHit(tempelement,this,_attackType,tempPower,0f,true,egnoredef,egnoremdef);
				
				if(rune_socket_doubleattack_per>0f)
				{
					randf = UnityEngine.Random.Range(0f,1f);
					if(randf<rune_socket_doubleattack_per)
					{
						GameManager.Instance.AIHit(tempelement,this,_attackType,tempPower*1.5f,0f,true,egnoredef,egnoremdef);
					}
				}
			}
			if(helloPlayer)
			{
				GameManager.Instance.Hit(tempelement,this,_attackType,tempPower,0f,true,egnoredef,egnoremdef);
				
				if(rune_socket_doubleattack_per>0f)
				{
					randf = UnityEngine.Random.Range(0f,1f);
					if(randf<rune_socket_doubleattack_per)
					{
						GameManager.Instance.Hit(tempelement,this,_attackType,tempPower*1.5f,0f,true,egnoredef,egnoremdef);
					}
				}
			}
		}
		
		attackPossible = false;
		ClearEnemy();
	}
	
	/// <summary>
	/// Targets the gate on this unit's track, but only when no unit enemy is set.
	/// </summary>
	public void SetGate()
	{
		if(enemy==null){
			enemyGate = track;
			helloGate = true;
		}
	}
	public void ExitGate()
	{
		helloGate=false;
	}
	
	public void SetSpriteDepth(int _depth=-1)	//각각의 슬라이트 간 뎁스를 제어한다
	{
		if(_depth == -1) {
			// Default depth is 360 minus local y, so units lower on screen draw on top: y 100
			// gives 260 and y -20 gives 380.
			thisSprite.SortingOrder = 360 - (int)trans.localPosition.y;
		}
		else {
			thisSprite.SortingOrder = _depth;
		}
		
		if(bashSprite != null) {
			bashSprite.SortingOrder = thisSprite.SortingOrder + 1;
		}
		
		if(godauraeffect)
			godauraeffect.SortingOrder = thisSprite.SortingOrder + 1;
		effectSprite.SortingOrder = thisSprite.SortingOrder + 1;
		// The curse effect sits one step behind the body. The other effects are layered from one
		// to five steps in front.
		curseeffect.SortingOrder = thisSprite.SortingOrder - 1;
		stateeffect.SortingOrder = thisSprite.SortingOrder + 2;
		stuneffect.SortingOrder = thisSprite.SortingOrder + 2;
		shieldObj.SortingOrder = thisSprite.SortingOrder + 1;
		symbolObj[0].SortingOrder = thisSprite.SortingOrder + 1;
		symbolObj[1].SortingOrder = thisSprite.SortingOrder + 1;
		symbolObj[2].SortingOrder = thisSprite.SortingOrder + 1;
		
		waterballeffect.SortingOrder = thisSprite.SortingOrder + 4;
		basheffect.SortingOrder = thisSprite.SortingOrder + 5;
		healeffect.SortingOrder = thisSprite.SortingOrder + 3;
		hpback.SortingOrder = thisSprite.SortingOrder + 1;
		hpguage.SortingOrder = thisSprite.SortingOrder + 2;
	}
	
	/// <summary>
	/// Ignores the caller's sign unless _diregnore is set. A player unit (viewDir 1) is always
	/// pushed toward negative x and an AI unit toward positive x, so 7 becomes -7 on a player unit.
	/// </summary>
	public override void KnockbackSet(float _knockspeed, float _knocktime, bool _isair, float damage=0f, bool _diregnore=false)
	{
		if(_diregnore==false)
		{
			if(viewDir==1)
				_knockspeed = -Mathf.Abs(_knockspeed);
			else
				_knockspeed = Mathf.Abs(_knockspeed);
		}
		base.KnockbackSet(_knockspeed,_knocktime,_isair,damage,_diregnore);
	}

	/// <summary>
	/// Each side is removed at once when it touches the destroy zone tag for that side.
	/// </summary>
	protected override void OnTriggerStay(Collider col)
	{
		base.OnTriggerStay(col);
		
		if(isAI==false) {
			if(col.tag == "SolidierDestroy") {
				NowDeathSet("nowdeath","no");
			}
		}
		if(isAI==true) {
			if(col.tag == "MonsterDestroy") {
				NowDeathSet("nowdeath","no");
			}
		}
	}
	
	/// <summary>
	/// Scans for targets every 0.1 s while isCheckEnemy is true. Each pass first drops targets that
	/// left reach, then, if there is no unit enemy, looks for units, gates and the opposing
	/// character in that order. For AI units the window runs from x - searchXvalue up to x; for
	/// player units it runs from x up to x + searchXvalue.
	/// </summary>
	protected override IEnumerator CheckEnemy()
	{
		while(true)
		{
			if(isCheckEnemy)
			{
				
				if(isAI==true) {
					if(enemy!=null) {
						// A unit target is dropped when it changed track, died, or is no longer
						// strictly inside the window ahead of this unit.
						if(enemyScript.track != track || enemyScript.state == MonState.DEAD || enemyTrans.localPosition.x >= trans.localPosition.x ||
							enemyTrans.localPosition.x <= trans.localPosition.x-searchXvalue) {
							ClearEnemy();
						}
					}
				}
				else {
					if(enemy!=null) {
						if(enemyScript.track != track || enemyScript.state == MonState.DEAD || enemyTrans.localPosition.x <= trans.localPosition.x ||
							enemyTrans.localPosition.x >= trans.localPosition.x+searchXvalue) {
							ClearEnemy();
						}
					}
				}

				
				if(isAI==true) {
					if(helloGate)
					{
						// Empty then-branches mean the target is still in reach. Only the else
						// branch clears the flag.
						if(GameManager.Instance.gateXpos[enemyGate] > trans.localPosition.x-searchXvalue
							&& GameManager.Instance.gateXpos[enemyGate] < trans.localPosition.x) {}
						else{
							helloGate = false;
						}
					}
					if(helloPlayer)
					{
						// The opposing character counts as in reach while the window's far edge is
						// past a fixed x: -350 for AI units, and 1550 for player units in
						// aibattle.
						if(trans.localPosition.x-searchXvalue<-350f) {}
						else {
							helloPlayer = false;
						}
					}
				}
				else {
					if(helloGate)
					{
						if(GameManager.Instance.gateXpos[enemyGate] < trans.localPosition.x+searchXvalue
							&& GameManager.Instance.gateXpos[enemyGate] > trans.localPosition.x) {}
						else{
							helloGate = false;
						}
					}
					if(DataBase.Instance.selectstage=="aibattle")
					{
						if(helloAi)
						{
							if(trans.localPosition.x+searchXvalue>1550f) {}
							else {
								helloAi = false;
								}
						}
					}
				}
				
				
				if(isAI==true)
				{
					if(enemy==null)
					{
						// Takes the first living soldier in list order that is on the same track
						// and inside the window, not the nearest one. A unit target cancels any
						// gate and character target.
						for(int i=0;i < GameManager.Instance.solidierMng.aliveSolidierList.Count;i++) {
							searchTempTrans = GameManager.Instance.solidierMng.aliveSolidierScriptList[i].trans;
							// Unity's bool conversion also treats destroyed transforms as missing.
							if(searchTempTrans) {
							if(GameManager.Instance.solidierMng.aliveSolidierScriptList[i].track == track)	{
							if(GameManager.Instance.solidierMng.aliveSolidierScriptList[i].state != MonState.DEAD)	{
							if(searchTempTrans.localPosition.x > trans.localPosition.x - searchXvalue
								&& searchTempTrans.localPosition.x < trans.localPosition.x)	{
								SetEnemyAll(GameManager.Instance.solidierMng.aliveSolidierList[i]);
								helloGate = false;helloPlayer = false;helloAi = false;
								CheckAttack();break;
							}}}}
						}
					}
					
					if(enemy==null)
					{	
						if(helloGate==false) {
							for(int i=0; i < GameManager.Instance.aigateObj.Length; i++)
							{	
								
								// A gate is chosen only while its hp entry in this side's array is
								// below its max hp, and only if it lies inside the window.
								if(GameManager.Instance.gateXpos[i] > trans.localPosition.x - searchXvalue
									&& GameManager.Instance.gateXpos[i] < trans.localPosition.x && GameManager.Instance.aigatehp_enemy[i]<GameManager.Instance.aigateMaxhp[i])
								{
									helloGate = true;
									enemyGate = i;
									CheckAttack_AIGate();break;
								}
							}
						}
							
						// The character is only a fallback when no gate was chosen.
						if(helloGate==false && helloPlayer==false) {
							if(trans.localPosition.x-searchXvalue<-350f) {
								helloPlayer = true;
								CheckAttack_Player();
							}
						}
					}
				}
				else if(DataBase.Instance.selectstage=="aibattle") // player
				{
					// Player units in aibattle mirror the AI search against AI soldiers, AI gates
					// and the AI character.
					if(enemy==null)
					{
						for(int i=0;i <GameManager.Instance.solidierMng.aialiveSolidierList.Count;i++) {
							searchTempTrans = GameManager.Instance.solidierMng.aialiveSolidierScriptList[i].trans;
							if(searchTempTrans) {
							if(GameManager.Instance.solidierMng.aialiveSolidierScriptList[i].track == track)	{
							if(GameManager.Instance.solidierMng.aialiveSolidierScriptList[i].state != MonState.DEAD)	{
							if(searchTempTrans.localPosition.x < trans.localPosition.x + searchXvalue
									&& searchTempTrans.localPosition.x > trans.localPosition.x)	{
								SetEnemyAll(GameManager.Instance.solidierMng.aialiveSolidierList[i]);
								helloGate = false;helloPlayer = false;helloAi = false;
								CheckAttack();break;
							}}}}
						}
					}
					
					if(enemy==null)
					{
						if(helloGate==false) {
							for(int i=0;i < GameManager.Instance.aigateObj.Length; i++)
							{
								if(GameManager.Instance.gateXpos[i] < trans.localPosition.x + searchXvalue
									&& GameManager.Instance.gateXpos[i] > trans.localPosition.x && GameManager.Instance.aigatehp_me[i]<GameManager.Instance.aigateMaxhp[i])
								{
									helloGate = true;
									enemyGate = i;
									CheckAttack_AIGate();break;
								}
							}
						}
						
						if(helloGate==false && helloAi==false) {
							if(trans.localPosition.x+searchXvalue>1550f) {
								helloAi = true;
								CheckAttack_AIPlayer();
							}
						}
					}
				}
				
				// Player units in other stages search monsters on the same track, then check only
				// the gate whose index equals the track.
				if(isAI==false && DataBase.Instance.selectstage!="aibattle")
				{
					if(enemy==null)
					{
						for(int i=0 ; i < MonsterManager.Instance.AliveMonsterList.Count ; i++) {
							searchTempTrans = MonsterManager.Instance.AliveMonsterTransformList[i];
							if(searchTempTrans) {
							if(MonsterManager.Instance.AliveMonsterScriptList[i].track == track)	{
							if(MonsterManager.Instance.AliveMonsterScriptList[i].state != MonState.DEAD)	{
							if(searchTempTrans.localPosition.x < trans.localPosition.x + searchXvalue
									&& searchTempTrans.localPosition.x > trans.localPosition.x) {
								SetEnemyAll(MonsterManager.Instance.AliveMonsterList[i]);
								helloGate = false;helloPlayer = false;helloAi = false;
								CheckAttack();
								break;
							}}}}
						}
					}
					
					if(enemy==null) {	
						if(helloGate==false) {
							if(GameManager.Instance.gateXpos[track] < trans.localPosition.x + searchXvalue
								&& GameManager.Instance.gateXpos[track] > trans.localPosition.x ) {
								helloGate = true;
								enemyGate = track;
								CheckAttack_Gate();
							}
						}
					}
					
				}
			}
			
			// The 0.1 s wait is the scan period, so a target can be found up to 0.1 s after it
			// enters reach.
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	/// <summary>
	/// Voice for a rune: a random id from a block per unit. goblinwarrior gives 59 or 60, and
	/// mummybig gives 71 to 74, since the upper bound of Range is exclusive. Other unit names stay
	/// at 0 and play nothing.
	/// </summary>
	protected void PlayRuneSound()
	{
		playrunesound = 0;
		switch(monNameStr)
		{
		case "shieldelemental" :
			playrunesound = 57 + UnityEngine.Random.Range(0,2);
			break;
		case "goblinwarrior" :
			playrunesound = 59 + UnityEngine.Random.Range(0,2);
			break;
		case "skeletonarcher" :
			playrunesound = 61 + UnityEngine.Random.Range(0,2);
			break;
		case "goblinbig" :
			playrunesound = 63 + UnityEngine.Random.Range(0,2);
			break;
		case "gabbywarrior" :
			playrunesound = 65 + UnityEngine.Random.Range(0,3);
			break;
		case "goblinmagic" :
			playrunesound = 68 + UnityEngine.Random.Range(0,3);
			break;
		case "mummybig" :
			playrunesound = 71 + UnityEngine.Random.Range(0,4);
			break;
		case "reapermagic" :
			playrunesound = 75 + UnityEngine.Random.Range(0,2);
			break;
		}
		
		if(playrunesound!=0) {
			AudioManager.Instance.Play(playrunesound,false,"voice",3,-1,false);
		}
	}
	
	/// <summary>
	/// 1000 marks a plain attack, and SearchRuneAttack replaces it with a rune id when a rune
	/// fires. A plain attack goes to ATTACK only if attackPossible is true, while any rune id goes
	/// through SetSkillPing(3, BREATH). Once nextAttackComplete is true, calls only return to
	/// BREATH until it is reset.
	/// </summary>
	protected override void CheckAttack ()
	{
		if(nextAttackComplete==false) {
			nextAttack = 1000;
			SearchRuneAttack();
			nextAttackComplete=true;
			
			switch(nextAttack)
			{
			case 1000 :
				if(attackPossible==true)
					ChangeState(MonState.ATTACK,false);
				else
					ChangeState(MonState.BREATH,false);
				break;
			default :
				SetSkillPing(3,MonState.BREATH);
				break;
			}
		}
		else {
			ChangeState(MonState.BREATH,false);
		}
	}
	
	/// <summary>
	/// Runs every equipped defence rune against one incoming hit and returns the total reduction
	/// fraction. Unlike NormalAttackSkill, both slots may fire on the same hit. Example:
	/// DEFENCE_GOBLIN5 with attrivalue[0] 0.2 against a goblin attacker returns 0.2.
	/// </summary>
	protected float DefenceRune(BaseUnit attacker,float damage,string attackType)
	{
		tempdefreduce = 0f;
		
		for(int i=0;i <2; i++)
		{
			if(equiprune[i] == "x")
				continue;
			
			switch((RUNELIST)System.Enum.Parse(typeof(RUNELIST), equiprune[i]))
			{
			case RUNELIST.FIGHTBACK5:
				// FightBack4 and FightBack5 share one handler and differ only in their table
				// entry.
				Rune_FightBack(DataBase.Instance.runeenumlist[RUNELIST.FIGHTBACK5],attacker,damage,attackType);
				break;
			case RUNELIST.FIGHTBACK4:
				Rune_FightBack(DataBase.Instance.runeenumlist[RUNELIST.FIGHTBACK4],attacker,damage,attackType);
				break;
			case RUNELIST.AMBITIOUS:
				tempdefname = DataBase.Instance.runeenumlist[RUNELIST.AMBITIOUS];
				randf = Constants.GetRandRuneSkillPercent();
				// AMBITIOUS makes this unit invincible for attrivalue[0]. CompleteDefRune gets no
				// attacker here, so the label shows only on this unit.
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					AddBuff(UnitBuffType.INVINCIBLE,0f,DataBase.Instance.runeInfoList[tempdefname].attrivalue[0]);
					
					CompleteDefRune(null,tempdefname);
					SetDamageLabel(tempdefname,true);
				}
				break;
			case RUNELIST.DEVILPOWER5:
				Rune_DevilPower(DataBase.Instance.runeenumlist[RUNELIST.DEVILPOWER5]);
				break;
			case RUNELIST.DEVILPOWER4:
				Rune_DevilPower(DataBase.Instance.runeenumlist[RUNELIST.DEVILPOWER4]);
				break;
			case RUNELIST.DEVILPOWER3:
				Rune_DevilPower(DataBase.Instance.runeenumlist[RUNELIST.DEVILPOWER3]);
				break;
			case RUNELIST.DEVILPOWER2:
				Rune_DevilPower(DataBase.Instance.runeenumlist[RUNELIST.DEVILPOWER2]);
				break;
			case RUNELIST.DEVILPOWER1:
				Rune_DevilPower(DataBase.Instance.runeenumlist[RUNELIST.DEVILPOWER1]);
				break;
			case RUNELIST.WEAPONBREAK5:
				Rune_WeaponBreak(DataBase.Instance.runeenumlist[RUNELIST.WEAPONBREAK5],attacker);
				break;
			case RUNELIST.WEAPONBREAK4:
				Rune_WeaponBreak(DataBase.Instance.runeenumlist[RUNELIST.WEAPONBREAK4],attacker);
				break;
			case RUNELIST.WEAPONBREAK3:
				Rune_WeaponBreak(DataBase.Instance.runeenumlist[RUNELIST.WEAPONBREAK3],attacker);
				break;
			case RUNELIST.WEAPONBREAK2:
				Rune_WeaponBreak(DataBase.Instance.runeenumlist[RUNELIST.WEAPONBREAK2],attacker);
				break;
			case RUNELIST.WEAPONBREAK1:
				Rune_WeaponBreak(DataBase.Instance.runeenumlist[RUNELIST.WEAPONBREAK1],attacker);
				break;
			case RUNELIST.THORNARMOR5:
				Rune_ThornArmor(DataBase.Instance.runeenumlist[RUNELIST.THORNARMOR5]);
				break;
			case RUNELIST.THORNARMOR4:
				Rune_ThornArmor(DataBase.Instance.runeenumlist[RUNELIST.THORNARMOR4]);
				break;
			case RUNELIST.THORNARMOR3:
				Rune_ThornArmor(DataBase.Instance.runeenumlist[RUNELIST.THORNARMOR3]);
				break;
			case RUNELIST.DEFENCE_GOBLIN5:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_GOBLIN5],attacker);
				break;
			case RUNELIST.DEFENCE_GOBLIN4:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_GOBLIN4],attacker);
				break;
			case RUNELIST.DEFENCE_GOBLIN3:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_GOBLIN3],attacker);
				break;
			case RUNELIST.DEFENCE_SKELETON5:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_SKELETON5],attacker);
				break;
			case RUNELIST.DEFENCE_SKELETON4:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_SKELETON4],attacker);
				break;
			case RUNELIST.DEFENCE_SKELETON3:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_SKELETON3],attacker);
				break;
			case RUNELIST.DEFENCE_GABBY5:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_GABBY5],attacker);
				break;
			case RUNELIST.DEFENCE_GABBY4:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_GABBY4],attacker);
				break;
			case RUNELIST.DEFENCE_GABBY3:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_GABBY3],attacker);
				break;
			case RUNELIST.DEFENCE_MUMMY5:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_MUMMY5],attacker);
				break;
			case RUNELIST.DEFENCE_MUMMY4:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_MUMMY4],attacker);
				break;
			case RUNELIST.DEFENCE_MUMMY3:
				Rune_DuelTribe(DataBase.Instance.runeenumlist[RUNELIST.DEFENCE_MUMMY3],attacker);
				break;
			case RUNELIST.TWOEDGED5:
				Rune_ChangeDefPower(DataBase.Instance.runeenumlist[RUNELIST.TWOEDGED5],UnitBuffType.CHANGE_DEF_POWER);
				break;
			case RUNELIST.TWOEDGED4:
				Rune_ChangeDefPower(DataBase.Instance.runeenumlist[RUNELIST.TWOEDGED4],UnitBuffType.CHANGE_DEF_POWER);
				break;
			case RUNELIST.OVERLOAD5:
				Rune_ChangeDefPower(DataBase.Instance.runeenumlist[RUNELIST.OVERLOAD5],UnitBuffType.CHANGE_MDEF_POWER);
				break;
			case RUNELIST.OVERLOAD4:
				Rune_ChangeDefPower(DataBase.Instance.runeenumlist[RUNELIST.OVERLOAD4],UnitBuffType.CHANGE_MDEF_POWER);
				break;
			case RUNELIST.ICEARMOR:
				tempdefname = DataBase.Instance.runeenumlist[RUNELIST.ICEARMOR];
				randf = Constants.GetRandRuneSkillPercent();
				// ICEARMOR puts an ATTACKSPEED_PER buff on the attacker, built from attrivalue[1]
				// and attrivalue[0]. The cooldown starts even when no attacker is given.
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					if(attacker)
						attacker.AddBuff(UnitBuffType.ATTACKSPEED_PER,DataBase.Instance.runeInfoList[tempdefname].attrivalue[1],DataBase.Instance.runeInfoList[tempdefname].attrivalue[0]);
					
					CompleteDefRune(attacker,tempdefname);
					SetDamageLabel(tempdefname,true);
				}
				break;
			case RUNELIST.SHOUT5:
				Rune_Shout(DataBase.Instance.runeenumlist[RUNELIST.SHOUT5]);
				break;
			case RUNELIST.SHOUT4:
				Rune_Shout(DataBase.Instance.runeenumlist[RUNELIST.SHOUT4]);
				break;
			case RUNELIST.SETMINE5:
				Rune_SetMine(DataBase.Instance.runeenumlist[RUNELIST.SETMINE5]);
				break;
			case RUNELIST.SETMINE4:
				Rune_SetMine(DataBase.Instance.runeenumlist[RUNELIST.SETMINE4]);
				break;
			case RUNELIST.SETMINE3:
				Rune_SetMine(DataBase.Instance.runeenumlist[RUNELIST.SETMINE3]);
				break;
			case RUNELIST.SETMINE2:
				Rune_SetMine(DataBase.Instance.runeenumlist[RUNELIST.SETMINE2]);
				break;
			case RUNELIST.SETMINE1:
				Rune_SetMine(DataBase.Instance.runeenumlist[RUNELIST.SETMINE1]);
				break;
			case RUNELIST.MIRRORARMOR:
				tempdefname = DataBase.Instance.runeenumlist[RUNELIST.MIRRORARMOR];
				randf = Constants.GetRandRuneSkillPercent();
				// MIRRORARMOR sends the full incoming damage back to the attacker with this unit's
				// element and a null source. The branch only deals that hit when an attacker
				// exists.
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					if(attacker)
						attacker.Hit(elemental,damage,"solidier","long",attackType,null,0f,false,false,false);
					
					CompleteDefRune(attacker,tempdefname);
					SetDamageLabel(DataBase.Instance.runeenumlist[RUNELIST.MIRRORARMOR],true);
				}
				break;
			}
		}
		
		return tempdefreduce;
	}
	
	/// <summary>
	/// Shared finish for defence procs: it grows the bash effect, starts the rune's tracked
	/// cooldown, and shows the rune label on the attacker when there is one.
	/// </summary>
	protected void CompleteDefRune(BaseUnit attacker,string runename)
	{
		BashScaleUp();
		
		skillCoroutine.Add(StartCoroutine(SkillCoolCheck(runename,DataBase.Instance.runeInfoList[runename].cooltime)));
		
		if(attacker)
			attacker.SetDamageLabel(runename,false);
	}
	
	/// <summary>
	/// Chooses at most one rune attack for the coming attack and decides whether it is a chained
	/// one.
	/// </summary>
	protected void SearchRuneAttack()
	{
		if(enemy!=null) {
			searchAttackPos = enemyTrans.localPosition;
			// Height offset is (root y + half sprite height) times the enemy's x scale: root 10,
			// height 80 and scale 1 give +50.
			searchAttackPos.y += (enemyScript.moveRootTrans.localPosition.y*enemyScript.transform.localScale.x+(enemyScript.spriteHeight/2)*enemyScript.transform.localScale.x);
		}
		
		// Under NOSKILL, nextAttack keeps what the caller set, which from CheckAttack is 1000.
		if(IsBuff(UnitBuffType.NOSKILL)==true) {
			return;
		}
		
		for(int i=0;i <2; i++)
		{
			tempstr = equiprune[i];
			if(tempstr == "x") {
				continue;
			}
			
			// Only runes of type attack that are also named in RuneType_INGAME can be chosen, and
			// the enum value becomes nextAttack. The first slot that rolls under appearPer while
			// ready wins and starts its tracked cooldown.
			if(DataBase.Instance.runeInfoList[tempstr].type != "attack") {
				continue;
			}
			
			if(System.Enum.IsDefined(typeof(Constants.RuneType_INGAME), tempstr)==false)
				continue;
			
			randf = Constants.GetRandRuneSkillPercent();
			if(randf<DataBase.Instance.runeInfoList[tempstr].appearPer && skillCoolList.ContainsKey(tempstr) && skillCoolList[tempstr])
			{
				nextAttack = (int)(Constants.RuneType_INGAME)System.Enum.Parse(typeof(Constants.RuneType_INGAME),tempstr);
				skillCoroutine.Add(StartCoroutine(SkillCoolCheck(tempstr,DataBase.Instance.runeInfoList[tempstr].cooltime)));
				break;
			}
		}
		
		// Chain ids set fastattack and restart fastcount, and any other result leaves fastattack
		// false.
		fastattack=false;
		switch(nextAttack)
		{
		case 25 :
		case 26 :
		case 14 :
		case 107 :
			fastattack=true;
			fastcount=0;
			break;
		}
	}
	
	#region RUNE_DEFENCE_CALLER
	/// <summary>
	/// Mine rune: there is no chance roll, only a ready check. The label shows even when the pool
	/// has no free mine, but the cooldown only starts after a mine is placed 50 units ahead of the
	/// unit.
	/// </summary>
	protected void Rune_SetMine(string _name)
	{
		tempdefname = _name;
		if(skillCoolList.ContainsKey(tempdefname)==true && skillCoolList[tempdefname]==true)
		{
			SetDamageLabel(tempdefname,true);
			
			int mineNum = GameManager.Instance.bulletMng.ActiveBullet("object");
			if(mineNum!=-1)
			{
				Bullet_Object cc = GameManager.Instance.bulletMng.GetBulletObject(mineNum);
				if( isAI == true )
				{
					cc.Init(elemental,attackType,null,trans.localPosition + Vector3.left*50f, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"),"mine",-1,0f,false);
					// Mine damage is GetFinalPower(0) times attrivalue[0] with an Airborne effect.
					// The mine does not move, is bound to this track, and uses a 30 by 100
					// collider.
					cc.SetTargetInfo(mineNum,"Monster","NotMonsterShadow",false,GetFinalPower(0f) * DataBase.Instance.runeInfoList[tempdefname].attrivalue[0],"Airborne",0f,0f);
				}
				else
				{
					cc.Init(elemental,attackType,null,trans.localPosition + Vector3.right*50f, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"),"mine",-1,0f,false);
					cc.SetTargetInfo(mineNum,"Solidier","MonsterShadow",false,GetFinalPower(0f) * DataBase.Instance.runeInfoList[tempdefname].attrivalue[0],"Airborne",0f,0f);
				}
				cc.SetMove(false);
				cc.SetTargetTrack(track);
				cc.SetOpenCollider();
				cc.SetCollider(Vector3.zero, new Vector3(30f,100f,0f));
				CompleteDefRune(null,tempdefname);
			}
		}
	}
	
	/// <summary>
	/// FAIR has no roll. If the rune is equipped and ready, it calls AddInsteadUnit for this side
	/// and track with attrivalue[0], then starts the cooldown.
	/// </summary>
	protected void Rune_Fair()
	{
		tempdefname = DataBase.Instance.runeenumlist[RUNELIST.FAIR];
		
		if(IsEquipRune(tempdefname)==true && skillCoolList.ContainsKey(tempdefname)==true && skillCoolList[tempdefname]==true)
		{
			SetDamageLabel(tempdefname,true);
			GameManager.Instance.solidierMng.AddInsteadUnit(isAI,this,track,DataBase.Instance.runeInfoList[tempdefname].attrivalue[0]);
			CompleteDefRune(null,tempdefname);
		}
	}
	
	/// <summary>
	/// On a successful roll, Shout spawns a bomb bullet at pos, scaled by this unit's x scale, with
	/// a 220 by 60 collider and GetFinalPower(attrivalue[0]) damage with OverDue. The label and
	/// cooldown follow even if no bullet was free.
	/// </summary>
	void Rune_Shout(string _name)
	{
		tempdefname = _name;
		randf = Constants.GetRandRuneSkillPercent();
		if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
		{
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
			if(bulletNum!=-1)
			{
				Bullet_Bomb cc = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
				tempPower = GetFinalPower(0.4f);
				
				cc.Init(elemental,attackType,null,pos,Vector3.zero,GameManager.Instance.GetAtlas("gameobject"),"alpha",2,0f,true);
				
				if(isAI==true) {
					cc.SetTargetInfo(bulletNum,"Monster","SolidierShadow",true,GetFinalPower(DataBase.Instance.runeInfoList[tempdefname].attrivalue[0]),"OverDue",0f,0f);
				}
				else {
					cc.SetTargetInfo(bulletNum,"Solidier","MonsterShadow",true,GetFinalPower(DataBase.Instance.runeInfoList[tempdefname].attrivalue[0]),"OverDue",0f,0f);
				}
				cc.SetOpenCollider();
				cc.SetScale(trans.localScale.x);
				cc.SetCollider(Vector3.zero,new Vector3(220f,60f,1f));
			}
			
			SetDamageLabel(tempdefname,true);
			CompleteDefRune(null,tempdefname);
		}
	}
	
	/// <summary>
	/// Adds the conversion buff for attrivalue[0]. While the buff lasts, GetFinalPower turns the
	/// unit's remaining defence into extra power.
	/// </summary>
	void Rune_ChangeDefPower(string _name,UnitBuffType bufftype)
	{
		tempdefname = _name;
		randf = Constants.GetRandRuneSkillPercent();
		if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
		{
			AddBuff(bufftype, 0f,DataBase.Instance.runeInfoList[tempdefname].attrivalue[0],false);
			CompleteDefRune(null,tempdefname);
		}
	}
	
	/// <summary>
	/// Thorn armor passes attrivalue[0] and attrivalue[2] to SetShield. Its strength is base power
	/// times attrivalue[1], not GetFinalPower.
	/// </summary>
	void Rune_ThornArmor(string _name)
	{
		tempdefname = _name;
		randf = Constants.GetRandRuneSkillPercent();
		if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
		{
			SetShield(track, "attackshield", 9, DataBase.Instance.runeInfoList[tempdefname].attrivalue[0], 0f, power*DataBase.Instance.runeInfoList[tempdefname].attrivalue[1], true,(int)DataBase.Instance.runeInfoList[tempdefname].attrivalue[2]);
			CompleteDefRune(null,tempdefname);
			SetDamageLabel(tempdefname,true);
		}
	}
	
	/// <summary>
	/// Weapon break gives the attacker a POWER_PER buff from attrivalue[1] and attrivalue[0] and an
	/// airborne knockback of -7 from AI units or 7 from player units.
	/// </summary>
	void Rune_WeaponBreak(string _name,BaseUnit attacker)
	{
		tempdefname = _name;
		
		randf = Constants.GetRandRuneSkillPercent();
		
		if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
		{
			if(attacker)
			{
				attacker.AddBuff(UnitBuffType.POWER_PER, DataBase.Instance.runeInfoList[tempdefname].attrivalue[1], DataBase.Instance.runeInfoList[tempdefname].attrivalue[0]);
				if(isAI==true) {
					attacker.KnockbackSet(-7f,0.01f,true);
				}
				else {
					attacker.KnockbackSet(7f,0.01f,true);
				}
			}
			
			SetDamageLabel(tempdefname,true);
			CompleteDefRune(attacker,tempdefname);
		}
	}
	
	/// <summary>
	/// Tribe defence has no roll and no ready check, so it applies on every hit from a matching
	/// tribe. The prefix test matches DEFENCE_GOBLIN5 against an attacker whose tribeType prints as
	/// GOBLIN; the match adds attrivalue[0] to the returned reduction.
	/// </summary>
	void Rune_DuelTribe(string _name,BaseUnit attacker)
	{
		tempdefname = _name;
		
		if(attacker && tempdefname.StartsWith("DEFENCE_" + attacker.tribeType.ToString()))
		{
			tempdefreduce += DataBase.Instance.runeInfoList[tempdefname].attrivalue[0];
			CompleteDefRune(null,tempdefname);
			SetDamageLabel(tempdefname,true);
		}
	}
	
	/// <summary>
	/// Devil power buffs this unit's power with attrivalue[1] and its attack speed with
	/// attrivalue[2], with attrivalue[0] as the other argument of both buffs.
	/// </summary>
	void Rune_DevilPower(string _name)
	{
		tempdefname = _name;
		randf = Constants.GetRandRuneSkillPercent();
		if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
		{
			AddBuff(UnitBuffType.POWER_PER,DataBase.Instance.runeInfoList[tempdefname].attrivalue[1],DataBase.Instance.runeInfoList[tempdefname].attrivalue[0]);
			AddBuff(UnitBuffType.ATTACKSPEED_PER,DataBase.Instance.runeInfoList[tempdefname].attrivalue[2],DataBase.Instance.runeInfoList[tempdefname].attrivalue[0]);
			CompleteDefRune(null,tempdefname);
			SetDamageLabel(tempdefname,true);
		}
	}
	
	/// <summary>
	/// Fight back sends damage times attrivalue[0] back to the attacker, ignoring both defences:
	/// 200 damage with 0.5 returns 100.
	/// </summary>
	void Rune_FightBack(string _name,BaseUnit attacker,float damage,string attackType)
	{
		tempdefname = _name;
		randf = Constants.GetRandRuneSkillPercent();
		if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
		{
			if(attacker)
				attacker.Hit(elemental,damage*DataBase.Instance.runeInfoList[tempdefname].attrivalue[0],"solidier","long",attackType,null,0f,true,true);
			
			CompleteDefRune(attacker,tempdefname);
			SetDamageLabel(tempdefname,true);
		}	
	}
	#endregion
	
	/// <summary>
	/// Link tries LINK5, LINK4 and LINK3 in that order, with a separate roll for each. On success,
	/// a random same-side shieldelemental other than this unit takes damage times attrivalue[0]
	/// with no element, and this unit keeps 80 %: 100 damage with 0.3 sends 30 away and returns 80.
	/// Without a proc, the full damage is returned.
	/// </summary>
	protected float Rune_Link(float _damage,string _who,string _attackLength,string _attackType,BaseUnit _attacker)
	{
		for(int i=0; i < 3; i++)
		{
			if(i==0)
				tempdefname = "LINK5";
			else if(i==1)
				tempdefname = "LINK4";
			else if(i==2)
				tempdefname = "LINK3";
			
			if(IsEquipRune(tempdefname)==true) {
				
				randf = Constants.GetRandRuneSkillPercent();
				if(randf<DataBase.Instance.runeInfoList[tempdefname].appearPer && skillCoolList.ContainsKey(tempdefname) && skillCoolList[tempdefname])
				{
					BaseUnit target = GameManager.Instance.solidierMng.GetRandSolidier(isAI,"shieldelemental");
					if(target!=this && target!=null)
					{
						target.Hit(typeElemental.NONE,_damage*DataBase.Instance.runeInfoList[tempdefname].attrivalue[0],_who,_attackLength,_attackType,_attacker,0f,false,false);
						CompleteDefRune(_attacker,tempdefname);
						SetDamageLabel(tempdefname,true);
						return _damage*0.8f;
					}
				}
			}
		}
		
		return _damage;
	}
	
	/// <summary>
	/// Dispatch for rune ids whose attack goes through NormalAttack. The arguments are the rune's
	/// extra power, an effect state string, a lifesteal fraction and a continuing power and time,
	/// all read from the rune table.
	/// </summary>
	protected void LongRuneAttack(int runename)
	{
		switch(runename)
		{
		#region RUNE_ATTACK_CALLER
			//RUNE_ATTACK_B_TOP	
		case 1:
			// Only BLOW5 adds NoAttack, with attrivalue[1] as its time. BLOW4 to BLOW1 only add
			// power.
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.BLOW5.ToString()].attrivalue[0],"NoAttack",0f,0f,DataBase.Instance.runeInfoList[RUNELIST.BLOW5.ToString()].attrivalue[1]);
			break;
		case 2:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.BLOW4.ToString()].attrivalue[0],"",0f,0f,0f);
			break;
		case 3:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.BLOW3.ToString()].attrivalue[0],"",0f,0f,0f);
			break;
		case 4:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.BLOW2.ToString()].attrivalue[0],"",0f,0f,0f);
			break;
		case 5:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.BLOW1.ToString()].attrivalue[0],"",0f,0f,0f);
			break;
			
			//RUNE_ATTACK_LOOT_TOP
		case 6:
			// LOOTING passes attrivalue[1] as the lifesteal fraction.
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.LOOTING5.ToString()].attrivalue[0],"",DataBase.Instance.runeInfoList[RUNELIST.LOOTING5.ToString()].attrivalue[1],0f,0f);
			break;
		case 7:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.LOOTING4.ToString()].attrivalue[0],"",DataBase.Instance.runeInfoList[RUNELIST.LOOTING4.ToString()].attrivalue[1],0f,0f);
			break;
		case 8:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.LOOTING3.ToString()].attrivalue[0],"",DataBase.Instance.runeInfoList[RUNELIST.LOOTING3.ToString()].attrivalue[1],0f,0f);
			break;
		case 9:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.LOOTING2.ToString()].attrivalue[0],"",DataBase.Instance.runeInfoList[RUNELIST.LOOTING2.ToString()].attrivalue[1],0f,0f);
			break;
		case 10:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.LOOTING1.ToString()].attrivalue[0],"",DataBase.Instance.runeInfoList[RUNELIST.LOOTING1.ToString()].attrivalue[1],0f,0f);
			break;
			
			//RUNE_ATTACK_ALLBLOW_TOP
		case 11:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList["ALLBLOW5"].attrivalue[0],"Airborne",0f,0f,0f);
			break;
		case 12:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList["ALLBLOW4"].attrivalue[0],"Airborne",0f,0f,0f);
			break;
		case 13:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList["ALLBLOW3"].attrivalue[0],"Airborne",0f,0f,0f);
			break;
			
			//RUNE_ATTACK_SHEEP_TOP
		case 25:
			// Chain step: fastcount counts hits, and nextAttack is set back to 25 until
			// attrivalue[1] is reached. With a limit of 3, hits 1 and 2 keep the chain and hit 3
			// ends it.
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList["SHEEPMURDER5"].attrivalue[0],"",0f,0f,0f);
			
			fastcount++;
			if(fastcount<DataBase.Instance.runeInfoList["SHEEPMURDER5"].attrivalue[1])
			{
				nextAttack = 25;
			}
			else{
				fastattack=false;
			}
			break;
		case 26:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList["SHEEPMURDER4"].attrivalue[0],"",0f,0f,0f);
			fastcount++;
			if(fastcount<DataBase.Instance.runeInfoList["SHEEPMURDER4"].attrivalue[1])
				nextAttack = 26;
			else
				fastattack=false;
			break;
			
			//RUNE_ATTACK_DRAW_TOP	
		case 27:
			// DRAWHIT uses the EgnoreDefMdef state at every tier.
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT5.ToString()].attrivalue[0],"EgnoreDefMdef",0f,0f,0f);
			break;
		case 28:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT4.ToString()].attrivalue[0],"EgnoreDefMdef",0f,0f,0f);
			break;
		case 29:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT3.ToString()].attrivalue[0],"EgnoreDefMdef",0f,0f,0f);
			break;
		case 30:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT2.ToString()].attrivalue[0],"EgnoreDefMdef",0f,0f,0f);
			break;
		case 31:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT1.ToString()].attrivalue[0],"EgnoreDefMdef",0f,0f,0f);
			break;
			
			//RUNE_ATTACK_DEFENCESMASH_TOP
		case 15:
			// DEFENCESMASH passes attrivalue[2] as the continuing power and attrivalue[1] as the
			// time.
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[0],"mdef_def_down",0f,DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[2],DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[1]);
			break;
		case 16:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[0],"mdef_def_down",0f,DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[2],DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[1]);
			break;
		case 17:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[0],"mdef_def_down",0f,DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[2],DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[1]);
			break;
		case 18:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[0],"mdef_def_down",0f,DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[2],DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[1]);
			break;
		case 19:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[0],"mdef_def_down",0f,DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[2],DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[1]);
			break;
			
			//RUNE_ATTACK_EYETAB_TOP
		case 20:
			// EYESTAB passes NoAttack with attrivalue[1] as its time.
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB5.ToString()].attrivalue[0],"NoAttack",0,0,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB5.ToString()].attrivalue[1]);
			break;
		case 21:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB4.ToString()].attrivalue[0],"NoAttack",0,0,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB4.ToString()].attrivalue[1]);
			break;
		case 22:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB3.ToString()].attrivalue[0],"NoAttack",0,0,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB3.ToString()].attrivalue[1]);
			break;
		case 23:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB2.ToString()].attrivalue[0],"NoAttack",0,0,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB2.ToString()].attrivalue[1]);
			break;
		case 24:
			NormalAttack(elemental,attackType,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB1.ToString()].attrivalue[0],"NoAttack",0,0,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB1.ToString()].attrivalue[1]);
			break;
			
			//RUNE_ATTACK_ELEMENT_BLOW_TOP
		case 34 : case 35 : case 36 : case 37 : case 38 : 
		case 39 : case 40 : case 41 : case 42 : case 43 : 
		case 44 : case 45 : case 46 : case 47 : case 48 : 
		case 49 : case 50 : case 51 : case 52 : case 53 :
			
			// Ids 34 to 53 are four elements with five tiers each: AIR 34 to 38, EARTH 39 to 43,
			// WATER 44 to 48 and FIRE 49 to 53, tier 5 first. The attack uses the rune's element,
			// no extra power, and the state RUNE_ plus the rune name.
			string tempstr_ga = RUNELIST.AIRBLOW5.ToString();
			typeElemental typega = typeElemental.NONE;
			
			if(runename == 34) {
				typega = typeElemental.AIR;
				tempstr_ga = RUNELIST.AIRBLOW5.ToString();
			}
			else if(runename == 35) {
				typega = typeElemental.AIR;
				tempstr_ga = RUNELIST.AIRBLOW4.ToString();
			}
			else if(runename == 36) {
				typega = typeElemental.AIR;
				tempstr_ga = RUNELIST.AIRBLOW3.ToString();
			}
			else if(runename == 37) {
				typega = typeElemental.AIR;
				tempstr_ga = RUNELIST.AIRBLOW2.ToString();
			}
			else if(runename == 38) {
				typega = typeElemental.AIR;
				tempstr_ga = RUNELIST.AIRBLOW1.ToString();
			}
			else if(runename == 39) {
				typega = typeElemental.EARTH;
				tempstr_ga = RUNELIST.EARTHBLOW5.ToString();
			}
			else if(runename == 40) {
				typega = typeElemental.EARTH;
				tempstr_ga = RUNELIST.EARTHBLOW4.ToString();
			}
			else if(runename == 41) {
				typega = typeElemental.EARTH;
				tempstr_ga = RUNELIST.EARTHBLOW3.ToString();
			}
			else if(runename == 42) {
				typega = typeElemental.EARTH;
				tempstr_ga = RUNELIST.EARTHBLOW2.ToString();
			}
			else if(runename == 43) {
				typega = typeElemental.EARTH;
				tempstr_ga = RUNELIST.EARTHBLOW1.ToString();
			}
			else if(runename == 44) {
				typega = typeElemental.WATER;
				tempstr_ga = RUNELIST.WATERBLOW5.ToString();
			}
			else if(runename == 45) {
				typega = typeElemental.WATER;
				tempstr_ga = RUNELIST.WATERBLOW4.ToString();
			}
			else if(runename == 46) {
				typega = typeElemental.WATER;
				tempstr_ga = RUNELIST.WATERBLOW3.ToString();
			}
			else if(runename == 47) {
				typega = typeElemental.WATER;
				tempstr_ga = RUNELIST.WATERBLOW2.ToString();
			}
			else if(runename == 48) {
				typega = typeElemental.WATER;
				tempstr_ga = RUNELIST.WATERBLOW1.ToString();
			}
			else if(runename == 49) {
				typega = typeElemental.FIRE;
				tempstr_ga = RUNELIST.FIREBLOW5.ToString();
			}
			else if(runename == 50) {
				typega = typeElemental.FIRE;
				tempstr_ga = RUNELIST.FIREBLOW4.ToString();
			}
			else if(runename == 51) {
				typega = typeElemental.FIRE;
				tempstr_ga = RUNELIST.FIREBLOW3.ToString();
			}
			else if(runename == 52) {
				typega = typeElemental.FIRE;
				tempstr_ga = RUNELIST.FIREBLOW2.ToString();
			}
			else if(runename == 53) {
				typega = typeElemental.FIRE;
				tempstr_ga = RUNELIST.FIREBLOW1.ToString();
			}
			NormalAttack(typega,attackType,0f,"RUNE_"+tempstr_ga,0f,0f,0f);
			break;
			
			
			
			//RUNE_ATTACK_CONTINUE_TOP	
		case 14:
			// CONTINUEATTACK repeats plain attacks, with attrivalue[0] as its hit limit.
			NormalAttack(elemental,attackType,0f,"",0f,0f,0f);
			
			fastcount++;
			if(fastcount<DataBase.Instance.runeInfoList[RUNELIST.CONTINUEATTACK.ToString()].attrivalue[0])
			{
				nextAttack = 14;
			}
			else{
				fastattack=false;
			}
			break;
			
			//RUNE_ATTACK_POKTANMA_TOP
		case 54:
			// The out argument always replaces the initial enemyScript value, so the bomb goes to
			// whatever the 600-unit search returns. The coroutine runs on the target itself, with
			// attrivalue[1] and power GetFinalPower(attrivalue[2]).
			BaseUnit _target = enemyScript;
			if(isAI==true)
				GameManager.Instance.solidierMng.SearchSolidier(trans.localPosition, -1, 600f, out _target);
			else
			{
				if(DataBase.Instance.selectstage=="aibattle")
					GameManager.Instance.solidierMng.SearchAISolidier(trans.localPosition, -1, 600f, out _target);
				else
					MonsterManager.Instance.SearchTrackMonster(trans.localPosition,track,true,600,out _target);
			}
			if(_target!=null)
				_target.StartCoroutine(_target.HeadBombSet(DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[1],GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[2])));
			break;
			
		case 32:
			// Queues three coming attacks that ignore defence, which CommonAttack spends when it
			// runs.
			count_attack_egnoredef+=3;
			NormalAttack(elemental,attackType,0f,"",0f,0f,0f);
			break;
		case 33:
			count_attack_egnoremdef+=3;
			NormalAttack(elemental,attackType,0f,"",0f,0f,0f);
			break;
			#endregion
		}
	}
	
	/// <summary>
	/// Airborne knockback of 7 on the current unit enemy, or -7 when this unit is AI.
	/// </summary>
	private void EnemyKnockback()
	{
		if(enemyScript!=null) {
			if(isAI==true) {
				enemyScript.KnockbackSet(-7f,0.01f,true);
			}
			else {
				enemyScript.KnockbackSet(7f,0.01f,true);
			}
		}
	}
	
	/// <summary>
	/// Dispatch for rune ids whose attack goes through Attack directly, plus the bullet runes 100
	/// to 103. Each case deals the hit first, then applies the rune's side effect to the enemy.
	/// </summary>
	protected void ShortRuneAttack(int runename)
	{
		switch(runename)
		{
		#region ATTACK_CALLER
		
			//-------------------
			
		case 1 :
			// BLOW5 also blocks the enemy's attacks with NOATTACK for attrivalue[1].
			Attack(DataBase.Instance.runeInfoList[RUNELIST.BLOW5.ToString()].attrivalue[0]);
			
			if(enemyScript!=null) {
				enemyScript.AddBuff (UnitBuffType.NOATTACK, 0f, DataBase.Instance.runeInfoList[RUNELIST.BLOW5.ToString()].attrivalue[1]);
			}
			break;
		case 2 :
			Attack(DataBase.Instance.runeInfoList[RUNELIST.BLOW4.ToString()].attrivalue[0]);
			break;
		case 3 :
			Attack(DataBase.Instance.runeInfoList[RUNELIST.BLOW3.ToString()].attrivalue[0]);
			break;
		case 4 :
			Attack(DataBase.Instance.runeInfoList[RUNELIST.BLOW2.ToString()].attrivalue[0]);
			break;
		case 5 :
			Attack(DataBase.Instance.runeInfoList[RUNELIST.BLOW1.ToString()].attrivalue[0]);
			break;
			//-------------------
		case 6:
			// Heals from the power that Attack returned: 200 with attrivalue[1] 0.1 heals 20.
			float b = Attack(DataBase.Instance.runeInfoList[RUNELIST.LOOTING5.ToString()].attrivalue[0]);
			Heal(b*DataBase.Instance.runeInfoList[RUNELIST.LOOTING5.ToString()].attrivalue[1]);
			break;
		case 7:
			float b2 = Attack(DataBase.Instance.runeInfoList[RUNELIST.LOOTING4.ToString()].attrivalue[0]);
			Heal(b2*DataBase.Instance.runeInfoList[RUNELIST.LOOTING4.ToString()].attrivalue[1]);
			break;
		case 8:
			float b3 = Attack(DataBase.Instance.runeInfoList[RUNELIST.LOOTING3.ToString()].attrivalue[0]);
			Heal(b3*DataBase.Instance.runeInfoList[RUNELIST.LOOTING3.ToString()].attrivalue[1]);
			break;
		case 9:
			float b4 = Attack(DataBase.Instance.runeInfoList[RUNELIST.LOOTING2.ToString()].attrivalue[0]);
			Heal(b4*DataBase.Instance.runeInfoList[RUNELIST.LOOTING2.ToString()].attrivalue[1]);
			break;
		case 10:
			float b5 = Attack(DataBase.Instance.runeInfoList[RUNELIST.LOOTING1.ToString()].attrivalue[0]);
			Heal(b5*DataBase.Instance.runeInfoList[RUNELIST.LOOTING1.ToString()].attrivalue[1]);
			break;
			//-------------------
		case 11:
			// ALLBLOW adds an airborne knockback after the hit.
			Attack(DataBase.Instance.runeInfoList[RUNELIST.ALLBLOW5.ToString()].attrivalue[0]);
			EnemyKnockback();
			break;
		case 12:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.ALLBLOW4.ToString()].attrivalue[0]);
			EnemyKnockback();
			break;
		case 13:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.ALLBLOW3.ToString()].attrivalue[0]);
			EnemyKnockback();
			break;
			
			//-------------------
		case 25:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER5.ToString()].attrivalue[0]);
			
			fastcount++;
			// Same chain rule as in LongRuneAttack: the id is kept until fastcount reaches
			// attrivalue[1].
			if(fastcount<DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER5.ToString()].attrivalue[1])
				nextAttack = 25;
			else
				fastattack=false;
			break;
		case 26:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER4.ToString()].attrivalue[0]);
			
			fastcount++;
			if(fastcount<DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER4.ToString()].attrivalue[1])
				nextAttack = 26;
			else
				fastattack=false;
			break;
			
			//-------------------
		case 27:
			// DRAWHIT ignores both defences for this hit only.
			Attack_EgnoreDef(DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT5.ToString()].attrivalue[0],true,true);
			break;
		case 28:
			Attack_EgnoreDef(DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT4.ToString()].attrivalue[0],true,true);
			break;
		case 29:
			Attack_EgnoreDef(DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT3.ToString()].attrivalue[0],true,true);
			break;
		case 30:
			Attack_EgnoreDef(DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT2.ToString()].attrivalue[0],true,true);
			break;
		case 31:
			Attack_EgnoreDef(DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT1.ToString()].attrivalue[0],true,true);
			break;
			//-------------------
		case 15:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[0]);
			
			if(enemyScript) {
				// DEFENCESMASH lowers both defences on the target, using attrivalue[2] and
				// attrivalue[1] as the buff arguments.
				enemyScript.AddBuff(UnitBuffType.DEF_PER, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[1]);
				enemyScript.AddBuff(UnitBuffType.MDEF_PER, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[1]);
			}
			break;
		case 16:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[0]);
			
			if(enemyScript) {
				enemyScript.AddBuff(UnitBuffType.DEF_PER, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[1]);
				enemyScript.AddBuff(UnitBuffType.MDEF_PER, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[1]);
			}
			break;
		case 17:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[0]);
			
			if(enemyScript) {
				enemyScript.AddBuff(UnitBuffType.DEF_PER, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[1]);
				enemyScript.AddBuff(UnitBuffType.MDEF_PER, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[1]);
			}
			break;
		case 18:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[0]);
			
			if(enemyScript) {
				enemyScript.AddBuff(UnitBuffType.DEF_PER, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[1]);
				enemyScript.AddBuff(UnitBuffType.MDEF_PER, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[1]);
			}
			break;
		case 19:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[0]);
			
			if(enemyScript) {
				enemyScript.AddBuff(UnitBuffType.DEF_PER, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[1]);
				enemyScript.AddBuff(UnitBuffType.MDEF_PER, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[1]);
			}
			break;
			
			
			//-------------------
		case 20:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.EYESTAB5.ToString()].attrivalue[0]);
			
			if(enemyScript) {
				enemyScript.AddBuff (UnitBuffType.NOATTACK, 0f, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB5.ToString()].attrivalue[1]);
			}
			break;
		case 21:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.EYESTAB4.ToString()].attrivalue[0]);
			
			if(enemyScript) {
				enemyScript.AddBuff (UnitBuffType.NOATTACK, 0f, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB4.ToString()].attrivalue[1]);
			}
			break;
		case 22:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.EYESTAB3.ToString()].attrivalue[0]);
			
			if(enemyScript) {
				enemyScript.AddBuff (UnitBuffType.NOATTACK, 0f, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB3.ToString()].attrivalue[1]);
			}
			break;
		case 23:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.EYESTAB2.ToString()].attrivalue[0]);
			
			if(enemyScript) {
				enemyScript.AddBuff (UnitBuffType.NOATTACK, 0f, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB2.ToString()].attrivalue[1]);
			}
			break;
		case 24:
			Attack(DataBase.Instance.runeInfoList[RUNELIST.EYESTAB1.ToString()].attrivalue[0]);
			
			if(enemyScript) {
				enemyScript.AddBuff (UnitBuffType.NOATTACK, 0f, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB1.ToString()].attrivalue[1]);
			}
			break;
			
			
			
			//-------------------
		case 34 : case 35 : case 36 : case 37 : case 38 : 
		case 39 : case 40 : case 41 : case 42 : case 43 : 
		case 44 : case 45 : case 46 : case 47 : case 48 : 
		case 49 : case 50 : case 51 : case 52 : case 53 :
			// tp2_elem is the attack's element, and tp_elem is the element it gets a bonus
			// against: AIR over EARTH, EARTH over WATER, WATER over FIRE, FIRE over AIR. Only
			// tiers 5 and 4 set more, so only they can get the bonus.
			typeElemental tp_elem = typeElemental.NONE;
			typeElemental tp2_elem = typeElemental.NONE;
			bool more=false;
			
			string tempstr_e = RUNELIST.AIRBLOW5.ToString();
			
			if(runename == 34) {
				tp2_elem = typeElemental.AIR; tp_elem = typeElemental.EARTH;
				tempstr_e = RUNELIST.AIRBLOW5.ToString();
				more=true;
			}
			else if(runename == 35) {
				tp2_elem = typeElemental.AIR; tp_elem = typeElemental.EARTH;
				tempstr_e = RUNELIST.AIRBLOW4.ToString();
				more=true;
			}
			else if(runename == 36) {
				tp2_elem = typeElemental.AIR; tp_elem = typeElemental.EARTH;
				tempstr_e = RUNELIST.AIRBLOW3.ToString();
			}
			else if(runename == 37) {
				tp2_elem = typeElemental.AIR; tp_elem = typeElemental.EARTH;
				tempstr_e = RUNELIST.AIRBLOW2.ToString();
			}
			else if(runename == 38) {
				tp2_elem = typeElemental.AIR; tp_elem = typeElemental.EARTH;
				tempstr_e = RUNELIST.AIRBLOW1.ToString();
			}
			else if(runename == 39) {
				tp2_elem = typeElemental.EARTH; tp_elem = typeElemental.WATER;
				tempstr_e = RUNELIST.EARTHBLOW5.ToString();
				more=true;
			}
			else if(runename == 40) {
				tp2_elem = typeElemental.EARTH; tp_elem = typeElemental.WATER;
				tempstr_e = RUNELIST.EARTHBLOW4.ToString();
				more=true;
			}
			else if(runename == 41) {
				tp2_elem = typeElemental.EARTH; tp_elem = typeElemental.WATER;
				tempstr_e = RUNELIST.EARTHBLOW3.ToString();
			}
			else if(runename == 42) {
				tp2_elem = typeElemental.EARTH; tp_elem = typeElemental.WATER;
				tempstr_e = RUNELIST.EARTHBLOW2.ToString();
			}
			else if(runename == 43) {
				tp2_elem = typeElemental.EARTH; tp_elem = typeElemental.WATER;
				tempstr_e = RUNELIST.EARTHBLOW1.ToString();
			}
			else if(runename == 44) {
				tp2_elem = typeElemental.WATER; tp_elem = typeElemental.FIRE;
				tempstr_e = RUNELIST.WATERBLOW5.ToString();
				more=true;
			}
			else if(runename == 45) {
				tp2_elem = typeElemental.WATER; tp_elem = typeElemental.FIRE;
				tempstr_e = RUNELIST.WATERBLOW4.ToString();
				more=true;
			}
			else if(runename == 46) {
				tp2_elem = typeElemental.WATER; tp_elem = typeElemental.FIRE;
				tempstr_e = RUNELIST.WATERBLOW3.ToString();
			}
			else if(runename == 47) {
				tp2_elem = typeElemental.WATER; tp_elem = typeElemental.FIRE;
				tempstr_e = RUNELIST.WATERBLOW2.ToString();
			}
			else if(runename == 48) {
				tp2_elem = typeElemental.WATER; tp_elem = typeElemental.FIRE;
				tempstr_e = RUNELIST.WATERBLOW1.ToString();
			}
			else if(runename == 49) {
				tp2_elem = typeElemental.FIRE; tp_elem = typeElemental.AIR;
				tempstr_e = RUNELIST.FIREBLOW5.ToString();
				more=true;
			}
			else if(runename == 50) {
				tp2_elem = typeElemental.FIRE; tp_elem = typeElemental.AIR;
				tempstr_e = RUNELIST.FIREBLOW4.ToString();
				more=true;
			}
			else if(runename == 51) {
				tp2_elem = typeElemental.FIRE; tp_elem = typeElemental.AIR;
				tempstr_e = RUNELIST.FIREBLOW3.ToString();
			}
			else if(runename == 52) {
				tp2_elem = typeElemental.FIRE; tp_elem = typeElemental.AIR;
				tempstr_e = RUNELIST.FIREBLOW2.ToString();
			}
			else if(runename == 53) {
				tp2_elem = typeElemental.FIRE; tp_elem = typeElemental.AIR;
				tempstr_e = RUNELIST.FIREBLOW1.ToString();
			}
			
			
			// The bonus case adds attrivalue[1] to attrivalue[0]: AIRBLOW5 against an EARTH target
			// with 0.5 and 0.3 uses 0.8. Without a unit enemy, each flagged character's element is
			// checked, and both characters may be hit.
			if(enemy!=null) {
				if(enemyScript.elemental == tp_elem && more) {
					Attack_Element(tp2_elem,DataBase.Instance.runeInfoList[tempstr_e].attrivalue[0]+DataBase.Instance.runeInfoList[tempstr_e].attrivalue[1]);
				}
				else {
					Attack_Element(tp2_elem,DataBase.Instance.runeInfoList[tempstr_e].attrivalue[0]);
				}
			}
			else {
				if(helloAi) {
					if(GameManager.Instance.aichar_elemental == tp_elem && more) {
						Attack_Element(tp2_elem,DataBase.Instance.runeInfoList[tempstr_e].attrivalue[0]+DataBase.Instance.runeInfoList[tempstr_e].attrivalue[1]);
					}
					else {
						Attack_Element(tp2_elem,DataBase.Instance.runeInfoList[tempstr_e].attrivalue[0]);
					}
				}
				if(helloPlayer) {
					if(GameManager.Instance.char_elemental == tp_elem && more) {
						Attack_Element(tp2_elem,DataBase.Instance.runeInfoList[tempstr_e].attrivalue[0]+DataBase.Instance.runeInfoList[tempstr_e].attrivalue[1]);
					}
					else {
						Attack_Element(tp2_elem,DataBase.Instance.runeInfoList[tempstr_e].attrivalue[0]);
					}
				}
			}
			break;
			
			
			
			//-------------------
			
		case 14:
			Attack(0f);
			
			fastcount++;
			if(fastcount<DataBase.Instance.runeInfoList[RUNELIST.CONTINUEATTACK.ToString()].attrivalue[0])
			{
				nextAttack = 14;
			}
			else{
				fastattack=false;
			}
			break;
		// Same bomb search as case 54 in LongRuneAttack.
		case 54:
			BaseUnit _target = enemyScript;
			if(isAI==true)
				GameManager.Instance.solidierMng.SearchSolidier(trans.localPosition, -1, 600f, out _target);
			else
			{
				if(DataBase.Instance.selectstage=="aibattle")
					GameManager.Instance.solidierMng.SearchAISolidier(trans.localPosition, -1, 600f, out _target);
				else
					MonsterManager.Instance.SearchTrackMonster(trans.localPosition,track,true,600,out _target);
			}
			if(_target!=null)
				_target.StartCoroutine(_target.HeadBombSet(DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[1],GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[2])));
			break;
			
		// Same three-attack ignore queue as in LongRuneAttack, followed by a plain Attack.
		case 32:
			count_attack_egnoredef+=3;
			Attack(0f);
			break;
		case 33:
			count_attack_egnoremdef+=3;
			Attack(0f);
			break;
		#endregion
		
		
		// Ids 99, 104 and 105 do nothing.
		case 99 :	
			break;
		
		// Bullet runes fire a straight projectile from the unit toward larger x for player units
		// and smaller x for AI units, since -Vector3.left points right. The label shows even if
		// the pool has no free bullet.
		case 100: 
			SetDamageLabel(RUNELIST.GW_MOONBASH.ToString(),true);
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.Init(elemental,"p",this,trans.localPosition,trans.localPosition + (isAI==true?Vector3.left:-Vector3.left*1f),
					GameManager.Instance.GetAtlas("common_effect"),"sword_air",-1,0f,false);
				
				if(isAI==true) {
					// Damage is GetFinalPower(attrivalue[0]), and the tag pair sets what the
					// bullet can hit. AI bullets are turned 180 degrees with angle rotation off.
					bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",false,GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GW_MOONBASH.ToString()].attrivalue[0]),"Airborne",0f,0f);
					bulletStraight.SetTurn(string.Empty,180f);
					bulletStraight.SetAngleRotate(false);
				}
				else {
					bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",false,GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GW_MOONBASH.ToString()].attrivalue[0]),"Airborne",0f,0f);
				}
				bulletStraight.SetSpritePos(Vector3.up*42f);
				bulletStraight.SetScale(0.6f);
				bulletStraight.SetMoveRange(400f);
				
				// Outside aibattle and infinity, the bullet is bound to this track and set to
				// ignore gates.
				if(DataBase.Instance.selectstage!="aibattle" && DataBase.Instance.selectstage != "infinity") {
					bulletStraight.SetTargetTrack(track);
					bulletStraight.SetEgnoreGate();
				}
				// Speed is 1000 over a range of 400, with scale 0.6 and alpha 0.7, and the bullet
				// is destroyed on meeting a gate. attrivalue[1] goes to SetPass.
				bulletStraight.SetSpeed(1000f);
				bulletStraight.SetAI(isAI);
				bulletStraight.SetAlpha(0.7f);
				bulletStraight.SetGateMeetDestroy(true);
				bulletStraight.SetPass((int)DataBase.Instance.runeInfoList[RUNELIST.GW_MOONBASH.ToString()].attrivalue[1]);
				bulletStraight.SetGateTrack(track);
				bulletStraight.SetCollider(new Vector3(37f, 47f, 0f), new Vector3(138,138,1f));
			}
			break;		
		case 101 : 
			// ICEBASH applies CreateIceEarth with attrivalue[2]. This case calls neither SetPass
			// nor SetEgnoreGate.
			SetDamageLabel(RUNELIST.GW_ICEBASH.ToString(),true);
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.Init(elemental,"m",this,trans.localPosition,trans.localPosition + (isAI==true?Vector3.left:-Vector3.left*1f),
					GameManager.Instance.GetAtlas("common_effect"),"sword_water",-1,0f,false);
				
				if(isAI==true) {
					bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",false,GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GW_ICEBASH.ToString()].attrivalue[0]),
						"CreateIceEarth",0f,DataBase.Instance.runeInfoList[RUNELIST.GW_ICEBASH.ToString()].attrivalue[2]);
					bulletStraight.SetTurn(string.Empty,180f);
					bulletStraight.SetAngleRotate(false);
				}
				else {
					bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",false,GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GW_ICEBASH.ToString()].attrivalue[0]),
						"CreateIceEarth",0f,DataBase.Instance.runeInfoList[RUNELIST.GW_ICEBASH.ToString()].attrivalue[2]);
				}
				bulletStraight.SetSpritePos(Vector3.up*42f);
				bulletStraight.SetScale(0.6f);
				bulletStraight.SetMoveRange(400f);
				
				if(DataBase.Instance.selectstage!="aibattle" && DataBase.Instance.selectstage != "infinity") {
					bulletStraight.SetTargetTrack(track);
				}
				bulletStraight.SetSpeed(1000f);
				bulletStraight.SetAI(isAI);
				bulletStraight.SetAlpha(0.7f);
				bulletStraight.SetGateMeetDestroy(true);
				bulletStraight.SetGateTrack(track);
				bulletStraight.SetCollider(new Vector3(37f, 47f, 0f), new Vector3(138,138,1f));
			}
			break;		
		// FIREBASH applies Burn with 0.1 and attrivalue[2].
		case 102:
			SetDamageLabel(RUNELIST.GW_FIREBASH.ToString(),true); 
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.Init(elemental,"m",this,trans.localPosition,trans.localPosition + (isAI==true?Vector3.left:-Vector3.left*1f),
					GameManager.Instance.GetAtlas("common_effect"),"sword_fire",-1,0f,false);
				
				if(isAI==true) {
					bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",false,GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GW_FIREBASH.ToString()].attrivalue[0]),
						"Burn",0.1f,DataBase.Instance.runeInfoList[RUNELIST.GW_FIREBASH.ToString()].attrivalue[2]);
					bulletStraight.SetTurn(string.Empty,180f);
					bulletStraight.SetAngleRotate(false);
				}
				else {
					bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",false,GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GW_FIREBASH.ToString()].attrivalue[0]),
						"Burn",0.1f,DataBase.Instance.runeInfoList[RUNELIST.GW_FIREBASH.ToString()].attrivalue[2]);
				}
				bulletStraight.SetSpritePos(Vector3.up*42f);
				bulletStraight.SetScale(0.6f);
				bulletStraight.SetMoveRange(400f);
				
				if(DataBase.Instance.selectstage!="aibattle" && DataBase.Instance.selectstage != "infinity") {
					bulletStraight.SetTargetTrack(track);
					bulletStraight.SetEgnoreGate();
				}
				bulletStraight.SetSpeed(1000f);
				bulletStraight.SetAI(isAI);
				bulletStraight.SetAlpha(0.7f);
				bulletStraight.SetGateMeetDestroy(true);
				bulletStraight.SetPass((int)DataBase.Instance.runeInfoList[RUNELIST.GW_FIREBASH.ToString()].attrivalue[1]);
				bulletStraight.SetGateTrack(track);
				bulletStraight.SetCollider(new Vector3(37f, 47f, 0f), new Vector3(138,138,1f));
			}
			break;		
		// POISONBASH passes attrivalue[2] to the AI-side target info and to SetPoison, and sets no
		// move range here.
		case 103 : 
			SetDamageLabel(RUNELIST.GW_POISONBASH.ToString(),true);
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.Init(elemental,"m",this,trans.localPosition,trans.localPosition + (isAI==true?Vector3.left:-Vector3.left*1f),
					GameManager.Instance.GetAtlas("common_effect"),"sword_earth",-1,0f,false);
				
				if(isAI==true) {
					bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",false,GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GW_POISONBASH.ToString()].attrivalue[0]),
						"Poison",0f,DataBase.Instance.runeInfoList[RUNELIST.GW_POISONBASH.ToString()].attrivalue[2]);
					bulletStraight.SetTurn(string.Empty,180f);
					bulletStraight.SetAngleRotate(false);
				}
				else {
					bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",false,GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GW_POISONBASH.ToString()].attrivalue[0]),
						"Poison",0f,0f);
				}
				
				
				bulletStraight.SetPoison(-0.2f,-0.2f,DataBase.Instance.runeInfoList[RUNELIST.GW_POISONBASH.ToString()].attrivalue[2]);
				bulletStraight.SetSpritePos(Vector3.up*42f);
				bulletStraight.SetScale(0.6f);
				
				if(DataBase.Instance.selectstage!="aibattle" && DataBase.Instance.selectstage != "infinity") {
					bulletStraight.SetTargetTrack(track);
					bulletStraight.SetEgnoreGate();
				}
				bulletStraight.SetSpeed(1000f);
				bulletStraight.SetGateMeetDestroy(true);
				bulletStraight.SetAI(isAI);
				bulletStraight.SetAlpha(0.7f);
				bulletStraight.SetPass((int)DataBase.Instance.runeInfoList[RUNELIST.GW_POISONBASH.ToString()].attrivalue[1]);
				bulletStraight.SetGateTrack(track);
				bulletStraight.SetCollider(new Vector3(37f, 47f, 0f), new Vector3(138,138,1f));
			}
			break;
		
		case 104:
			break;
		case 105:
			break;
		}
		
	}	
}
