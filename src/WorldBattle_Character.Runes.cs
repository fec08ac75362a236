/*
 * Builds a soldier's battle modifiers from its two rune slots before combat. For each slot it
 * takes the rune id from per-soldier tables when the unit is an enemy, or from the player's save
 * data otherwise. It then starts that rune's cooldown tracking and adds the rune's table values
 * into the character's percentage, immunity and element fields. A second pass reads the two
 * sockets of each rune and adds their named bonuses. Player units then get decoration, potion and
 * guild-skill bonuses, and the elemental decoration bonus depends on the element chosen in the
 * first pass. The method ends by clamping max HP and attack speed to floor values.
 */
using UnityEngine;

public partial class WorldBattle_Character : MonoBehaviour {

	/// <summary>
	/// Every stat write here uses += or sets a flag to true, so results stack onto whatever the
	/// fields already hold. A second call adds each bonus again and starts another cooldown
	/// coroutine per rune. solname is read only for player units, to look up their equipped runes
	/// and sockets in save data.
	/// </summary>
	void RuneCheck(string solname) {
		string rune = "x";
		// i is the rune slot, 0 or 1. Enemies map slot 0 to the rune1 table and slot 1 to the
		// rune2 table, both indexed by mySolNum.
		for( int i = 0; i < 2; i++ ){

			rune = "x";
			// Only the exact string "enemy" selects the table path; any other enemyType reads save
			// data.
			if( enemyType == "enemy" ){
				if( i == 0 ){
					rune = CommonValue.Instance.worldbattle_solidier_rune1[mySolNum];
				}
				else if( i == 1 ){
					rune = CommonValue.Instance.worldbattle_solidier_rune2[mySolNum];
				}
			}
			else {
				// For player units the slot's rune id comes from save data, keyed by the soldier
				// name and the slot index.
				rune = SaveLoadManager.Instance.GetEquipRune(solname, i);
			}
			// "x" marks an empty slot: nothing below runs for it, so it gets no cooldown entry, no
			// coroutine and no stat change.
			if( rune == "x" ){
				continue;
			}
			
			//스킬 항목별 스킬,룬 쿨타임 넣기
			if(skillCoolList.ContainsKey(rune) == false)
			{
				// A rune equipped in both slots is entered once, because the key is checked first;
				// an existing entry keeps its current value rather than being set back to true.
				skillCoolList.Add(rune,true);
			}
			// The coroutine starts for every non-empty slot even when the entry already existed,
			// so a rune in both slots gets two coroutines. The rune id must be a key of
			// runeInfoList, or this lookup throws before any stat is applied.
			StartCoroutine(SkillCoolCheck(rune, DataBase.Instance.runeInfoList[rune].cooltime));

			// The id must match a RUNELIST member name exactly, because this Enum.Parse overload
			// is case-sensitive and throws on an unknown name. A parsed value with no case below
			// falls through with no stat change.
			switch( ((RUNELIST) System.Enum.Parse( typeof( RUNELIST ), rune )) ) {
			case RUNELIST.SH_RUNSHIELD:
				// addvalue and attrivalue are per-rune arrays from runeInfoList, and each case
				// reads only the indices it uses, so the arrays must be at least that long. Here
				// the single value addvalue[0] raises both the physical and magical defence
				// percentages.
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].addvalue[0];
				break;
			case RUNELIST.SH_FRONTMOVE:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0];
				break;
			case RUNELIST.SH_SKYSOLDIER:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				// Index order carries meaning: for this rune addvalue[0] goes to HP and
				// addvalue[1] to move speed, so reordering the table row swaps the two bonuses.
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.SH_ICESHIELD:
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].addvalue[0];
				break;
			case RUNELIST.SH_PUSHSHIELD:
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[0];
				break;
			case RUNELIST.SH_IRONWILL:
				// Along with its HP bonus this rune sets egnore_statebad, and nothing in this
				// method clears it.
				egnore_statebad = true;
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.SH_ALCHEMY:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0];
				break;
			case RUNELIST.SH_BIGSHIELD:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[2]; 
				break;
			case RUNELIST.GW_TOTHESKY:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GW_MOONBASH:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GW_ICEBASH:
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GW_FIREBASH:
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GW_POISONBASH:
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GW_TEARDOWN:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GW_GROUPMIND:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GW_CALL:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_ppass_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.SK_FRONTMOVE:
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.SK_ICEARROW:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.SK_RAPIDSHOT:
				rune_attackterm_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			// This case, GM_MEDITATION and RP_CONCENTRATION share one layout: attrivalue[0] goes
			// to attack range, addvalue[0] to magic pass, and attrivalue[1] to cooldown.
			case RUNELIST.SK_SHOOT:
				rune_attackrange_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[0];
				// cooldown takes attrivalue[1] as a plain addition, not through one of the
				// percentage fields.
				cooldown += DataBase.Instance.runeInfoList[rune].attrivalue[1];
				break;
			case RUNELIST.SK_LASTSHOT:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.SK_CRITICALSHOT:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GB_IRONJUDGE:
				rune_ppass_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GB_CHEERUP:
				rune_ppass_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.GB_BEASTMASTER:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GB_WARCRY:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_ppass_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.GB_NATURE:
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GB_FIGHT:
				rune_attackterm_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GB_FIGHTFOOD:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_ppass_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[2]; 
				break;
			case RUNELIST.GB_MOVEMOVE:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.GABY_OTTOGI:
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.GABY_GABYSHAPE:
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GABY_MADNESS:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_ppass_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.GABY_ICEBLOW:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GABY_SPEEDING:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GABY_WAROFGOD:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GABY_HIDE:
				// Besides adding HP, this rune sets isHide.
				isHide = true;
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GABY_VAMFIRE:
				rune_attackterm_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_ppass_per += DataBase.Instance.runeInfoList[rune].addvalue[1];
				// rune_blood_per reads attrivalue[0], while this rune's other two bonuses come
				// from addvalue.
				rune_blood_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				break;
			case RUNELIST.GM_FIRECHARMER:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GM_METEO:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GM_POTENTIALUP:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GM_CONFUSION:
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.GM_MEDITATION:
				rune_attackrange_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[0];
				cooldown += DataBase.Instance.runeInfoList[rune].attrivalue[1];
				break;
			case RUNELIST.GM_HANDSHIELD:
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.GM_INTENSIVECAR:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[2]; 
				break;
			case RUNELIST.GM_HELLFIRE:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.GM_PHOENIX:
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.MM_KINGOFSWORD:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.MM_CRIMETHORN:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[2]; 
				break;
			case RUNELIST.MM_FLAG:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.MM_CROUCH:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.MM_BODYGUARD:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[2]; 
				break;
			case RUNELIST.MM_TABLEBROKEN:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_ppass_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[2]; 
				break;
			case RUNELIST.MM_FEAR:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[2]; 
				break;
			case RUNELIST.RP_ICECHARMER:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.RP_MARIONETTE:
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.RP_DEATHANGEL:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.RP_STORM:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.RP_ICESTORM:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				break;
			case RUNELIST.RP_WEAKNESS:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].addvalue[2]; 
				rune_def_per += DataBase.Instance.runeInfoList[rune].addvalue[3]; 
				break;
			case RUNELIST.RP_ELECTRICSHOCK:
				runepower_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_attackterm_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.RP_SEAL:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			case RUNELIST.RP_CONCENTRATION:
				rune_attackrange_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].addvalue[0];
				cooldown += DataBase.Instance.runeInfoList[rune].attrivalue[1];
				break;
			case RUNELIST.RP_POISON:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].addvalue[0]; 
				rune_hp_per += DataBase.Instance.runeInfoList[rune].addvalue[1]; 
				break;
			// From here on most cases read only attrivalue. Tiered ids such as SPEEDINESS1 to
			// SPEEDINESS5 share one case body, so the tier changes only which table row is read,
			// not the code path.
			case RUNELIST.WEAPONTIGHTEN5:
				runepower_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				rune_attackterm_per += DataBase.Instance.runeInfoList[rune].attrivalue[1];
				break;
			case RUNELIST.WEAPONTIGHTEN4:
				runepower_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				break;
			case RUNELIST.FATALLY5:
			case RUNELIST.FATALLY4:
				rune_ppass_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].attrivalue[1];
				break;
			case RUNELIST.CONCENTRATION:
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				break;
			case RUNELIST.SPEEDINESS5:
			case RUNELIST.SPEEDINESS4:
			case RUNELIST.SPEEDINESS3:
			case RUNELIST.SPEEDINESS2:
			case RUNELIST.SPEEDINESS1:
				rune_attackterm_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				break;
			case RUNELIST.AGGRESSION5:
			case RUNELIST.AGGRESSION4:
			case RUNELIST.AGGRESSION3:
			case RUNELIST.AGGRESSION2:
			case RUNELIST.AGGRESSION1:
				runepower_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].attrivalue[1];
				break;
			case RUNELIST.PULVERIZE5:
			case RUNELIST.PULVERIZE4:
			case RUNELIST.PULVERIZE3:
				runepower_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				rune_ppass_per += DataBase.Instance.runeInfoList[rune].attrivalue[1];
				break;
			case RUNELIST.TARGETMARK5:
			case RUNELIST.TARGETMARK4:
			case RUNELIST.TARGETMARK3:
				runepower_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				rune_mpass_per += DataBase.Instance.runeInfoList[rune].attrivalue[1];
				break;
			// POKTANMA, HURT, ADDHITCURSE and KINDLOVE change no field here; their only effect in
			// this method is the cooldown entry and coroutine started above.
			case RUNELIST.POKTANMA:
				break;
			case RUNELIST.RESIST5:
			case RUNELIST.RESIST4:
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				break;
			case RUNELIST.GOGIBADY5:
			case RUNELIST.GOGIBADY4:
				rune_def_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				break;
			case RUNELIST.ALLARMED:
				rune_mdef_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				rune_def_per += DataBase.Instance.runeInfoList[rune].attrivalue[1];
				break;
			// The ENERGY runes overwrite elemental instead of adding to it, so with element runes
			// in both slots the slot 1 rune wins. The decoration switch further down reads this
			// value, so this loop must finish before that switch runs.
			case RUNELIST.ENERGY_AIR:
				elemental = typeElemental.AIR;
				break;
			case RUNELIST.ENERGY_EARTH:
				elemental = typeElemental.EARTH;
				break;
			case RUNELIST.ENERGY_WATER:
				elemental = typeElemental.WATER;
				break;
			case RUNELIST.ENERGY_FIRE:
				elemental = typeElemental.FIRE;
				break;
			case RUNELIST.LOWERTRAIN5:
			case RUNELIST.LOWERTRAIN4:
				rune_movespeed_per += DataBase.Instance.runeInfoList[rune].attrivalue[0];
				break;
			case RUNELIST.CENTERMASS:
				// Each of these four runes sets one immunity flag, and the flags are only ever set
				// to true here.
				egnore_airbone = true;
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
			case RUNELIST.TEMPER:
				// rand is a member, not a local, and BYESPRIT reuses it; the cast drops any
				// fraction of the roll. With a roll of 37 and an appearPer of 40, 37 < 40 sets
				// isTemper, but a roll of 40 does not.
				rand = (int)Constants.GetRandRuneSkillPercent();
				// appearPer is looked up by the enum's own name, which equals rune here because
				// rune parsed to TEMPER.
				if(rand < DataBase.Instance.runeInfoList[RUNELIST.TEMPER.ToString()].appearPer)
				{
					isTemper = true;
				}
				break;
			case RUNELIST.HURT:
				break;
			case RUNELIST.ADDHITCURSE:
				break;
			case RUNELIST.KINDLOVE:
				break;
			case RUNELIST.BYESPRIT:
				// This uses a fresh roll, independent of TEMPER's, and the same strict less-than
				// test against this rune's own appearPer.
				rand = (int)Constants.GetRandRuneSkillPercent();
				if(rand < DataBase.Instance.runeInfoList[RUNELIST.BYESPRIT.ToString()].appearPer)
				{
					isByeSprite = true;
				}
				break;
			}
		}

		//20130719 배율 및 가산 조정 - 원래대로
		string itemk;
		// itemn and itemv are assigned on every path through the nested loops before the switch
		// reads them. itemk is needed only on the player path.
		string itemn;
		float itemv;
		// In this second pass i is again the rune slot and id the socket, giving four socket reads
		// per unit. This pass does not test for the "x" empty marker.
		for( int i = 0; i < 2; i++ ){
			for( int id = 0; id < 2; id++ ){ 
				if( enemyType == "enemy" ) {
					if( i == 0 ){
						if( id == 0 ){
							// Enemy socket names and values come from parallel tables for each
							// rune slot and socket, all indexed by mySolNum.
							itemn = CommonValue.Instance.worldbattle_solidier_rune1_socket1[mySolNum] ;
							itemv = CommonValue.Instance.worldbattle_solidier_rune1_value1[mySolNum] ;
						}
						else {
							itemn = CommonValue.Instance.worldbattle_solidier_rune1_socket2[mySolNum] ;
							itemv = CommonValue.Instance.worldbattle_solidier_rune1_value2[mySolNum] ; 
						}
					}
					else {
						if( id == 0 ){
							itemn = CommonValue.Instance.worldbattle_solidier_rune2_socket1[mySolNum] ;
							itemv = CommonValue.Instance.worldbattle_solidier_rune2_value1[mySolNum] ;
						}
						else {
							itemn = CommonValue.Instance.worldbattle_solidier_rune2_socket2[mySolNum] ;
							itemv = CommonValue.Instance.worldbattle_solidier_rune2_value2[mySolNum] ;
						}
					}
				}
				else {
					itemk = SaveLoadManager.Instance.GetEquipRuneUID(solname, i);
					// The save-data socket lookups are 1-based, hence id + 1: socket 1 is read
					// when id is 0.
					itemn = SaveLoadManager.Instance.GetRuneSocketName(itemk, (id + 1));
					itemv = SaveLoadManager.Instance.GetRuneSocketValue(itemk, (id + 1));
				}
				// Each recognised socket name adds its value to one field, and any other name
				// leaves every field unchanged. Sockets with the same name stack: two ATK_POWER_PE
				// sockets of 5 and 3 add 8 to runepower_per.
				switch( itemn ){
				case "ATK_POWER_AB" :
					// ATK_POWER_AB and DEF_HPUP_AB feed runepower_add and rune_hp_ab, which are
					// separate from the percentage fields the rune cases fill.
					runepower_add += itemv;
					break;
				case "ATK_POWER_PE" :
					runepower_per += itemv;
					break;
				case "DEF_HPUP_AB" :
					rune_hp_ab += itemv;
					break;
				case "DEF_HPUP_PE" :
					rune_hp_per += itemv;
					break;
				case "SUP_MVSP_PE" :
					rune_movespeed_per += itemv;
					break;
				case "SUP_ATSP_PE" :
					// This is the only subtraction in the socket pass: a value of 10 lowers
					// rune_attackterm_per by 10. That matches the speed potion below, while the
					// rune cases above that touch this field all add to it.
					rune_attackterm_per -= itemv;
					break;
				case "DEF_PDE_PE" :
					rune_def_per += itemv;
					break;
				case "DEF_MDE_PE" :
					rune_mdef_per += itemv;
					break;
				case "ATK_PPASS_PE" :
					// The pass sockets feed passdef and passmdef rather than rune_ppass_per or
					// rune_mpass_per. The passper guild skill below adds to the same two fields.
					passdef += itemv;
					break;
				case "ATK_MPASS_PE" :
					passmdef += itemv;
					break;
				case "ATK_EPASS_PE" :
					rune_elemental_attack_per += itemv;
					break;
				case "DEF_EDE_PE" :
					rune_elemental_defence_per += itemv;
					break;
				case "DEF_BANSA_PE" :
					rune_bansa_per += itemv;
					break;
				case "SUP_DRHP_PE" :
					rune_blood_per += itemv;
					break;
				case "SUP_DUALCALL_PE" :
					rune_doublecall_per += itemv;
					break;
				case "ATK_DOUBLEATTACK_PE" :
					rune_doubleattack_per += itemv;
					break;
				case "SUP_MYHEAL_PE" :
					rune_hpheal_per += itemv;
					break;
				}
			}
		}

		
		// Enemy units skip this whole block, so decoration, potion and guild bonuses reach only
		// the player's soldiers.
		if (enemyType != "enemy")
		{
			//꾸미기 공격력
			runepower_per += SaveLoadManager.Instance.GetDecoStat("sol_power"); 
			//꾸미기 체력
			rune_hp_per += SaveLoadManager.Instance.GetDecoStat("sol_hp");
			//꾸미기 이동
			rune_movespeed_per += SaveLoadManager.Instance.GetDecoStat("sol_movespeed");
			
			//꾸미기 공격력 (속성별)
			switch (elemental)
			{
			// Only one element bonus applies, chosen by the elemental value the ENERGY runes set
			// above. Any other elemental value matches no case and adds nothing.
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
			
			//20130709 포션 삭감, 속도 버프
			if(SaveLoadManager.Instance.IsPotingIng("potionattack"))
			{
				// A potion counts only if IsPotingIng reports it active when this method runs. Its
				// amount comes from shop_potionList.
				runepower_per += DataBase.Instance.shop_potionList["attack"].value;
			}
			if(SaveLoadManager.Instance.IsPotingIng("potionspeed"))
			{
				// The speed potion uses one value twice: a value of 10 adds 10 to move speed and
				// subtracts 10 from the attack-term percentage.
				rune_movespeed_per += DataBase.Instance.shop_potionList["speed"].value;
				//공격 텀 감소
				rune_attackterm_per -= DataBase.Instance.shop_potionList["speed"].value;
			}
			if(SaveLoadManager.Instance.IsPotingIng("potionshield"))
			{
				// The shield potion adds one value to both defence percentages.
				rune_def_per += DataBase.Instance.shop_potionList["shield"].value;
				rune_mdef_per += DataBase.Instance.shop_potionList["shield"].value;
			}
			
			//20130719 위치 이동 10레벨
			if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("passper"))
			{
				// Each guild skill applies only if its key is in myGuildSkill, and its amount
				// comes from FindGuileSkillValue with the same key. passper adds the same amount
				// to both pass fields.
				passdef += DataBase.Instance.FindGuileSkillValue("passper");
				passmdef += DataBase.Instance.FindGuileSkillValue("passper");
			}
			
			//20130719 솔저 강화 5레벨
			if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierattackper"))
			{
				// The attack guild skill goes into guildpower, which is kept apart from
				// runepower_per.
				guildpower += DataBase.Instance.FindGuileSkillValue("solidierattackper");
			}
			
			//20130719 솔저대응초활성 9레벨
			if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierdoubleattackper"))
			{
				rune_doubleattack_per += DataBase.Instance.FindGuileSkillValue("solidierdoubleattackper");
			}
			
			//20130719 솔저 체력강화 2레벨
			if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierhpper"))
			{
				rune_hp_per += DataBase.Instance.FindGuileSkillValue("solidierhpper");
			}
			
			//20130719 솔저 방어강화 3레벨
			if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierdefper"))
			{
				// The defence guild skill likewise fills guild_def_per and guild_mdef_per, not
				// rune_def_per and rune_mdef_per.
				guild_def_per += DataBase.Instance.FindGuileSkillValue("solidierdefper");
				guild_mdef_per += DataBase.Instance.FindGuileSkillValue("solidierdefper");
			}
			
			//20130719 솔저대응호출승대 10레벨
			if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierdoublecallper"))
			{
				rune_doublecall_per += DataBase.Instance.FindGuileSkillValue("solidierdoublecallper");
			}

		}
		// These clamps test maxhp and beforeattackspeed as they stand and read none of the fields
		// computed above. A maxhp of 0 becomes 1 and hp is set to 1; hp is untouched when maxhp is
		// already 1 or more.
		if( maxhp < 1 ){
			maxhp = 1;
			hp = maxhp;
		}
		// A beforeattackspeed of 0.3 sets both it and attackspeed to 0.5; at 0.5 or more,
		// attackspeed is left unchanged.
		if( beforeattackspeed < 0.5f ){
			beforeattackspeed = 0.5f;
			attackspeed = 0.5f;
		}
	}
}
