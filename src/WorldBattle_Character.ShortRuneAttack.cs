/*
 * Performs one melee hit for a rune-enhanced attack and applies that rune's extra effect.
 * ShortRuneAttack maps an integer rune code to a RUNELIST entry and reads that entry's attrivalue
 * array from DataBase.Instance.runeInfoList. It passes a power value to ShortNormalAttack and then
 * stuns, buffs, schedules repeat hits through fastcount, nextAttack and fastattack, plants a head
 * bomb or fires a meteor bullet. It depends on target fields of the partial class, such as
 * attackType, attackIndex, searchSolScript, enemyBuild, searchTrans and enemyType, being set for
 * the current target before it runs. The _tagBuffState struct holds one buff entry and derives its
 * isHappy flag when built.
 */
using UnityEngine;

public partial class WorldBattle_Character : MonoBehaviour {

	/// <summary>
	/// Codes with no matching case do nothing, since the switch has no default. Inside each
	/// five-tier family the lowest code reads the tier-5 entry and the highest reads tier 1, so 1
	/// uses BLOW5 and 5 uses BLOW1. Unless noted, attrivalue[0] is the power given as
	/// ShortNormalAttack's third argument, and the fourth argument is 0f.
	/// </summary>
	protected void ShortRuneAttack( int runename )
	{
		switch( runename )
		{
		case 1:
			// Blow tiers 1-5: BLOW5's attrivalue[1] is the stun length, applied after the hit to
			// either a building target or a soldier target. Only code 1 adds a stun; codes 2-5
			// just hit.
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.BLOW5.ToString()].attrivalue[0] ,0f , false , false , false );
			// The building is looked up in realBuildingList by attackIndex, so an empty index
			// skips the stun instead of being used as a key.
			if( attackType == "building" && attackIndex != string.Empty )
			{
				menuMng.buildMng.realBuildingList[attackIndex].StartStunEffect( DataBase.Instance.runeInfoList[RUNELIST.BLOW5.ToString()].attrivalue[1] , "stun" );
			}
			else if( attackType == "solidier" && searchSolScript != null )
			{
				searchSolScript.StartStunEffect( DataBase.Instance.runeInfoList[RUNELIST.BLOW5.ToString()].attrivalue[1] );
			}
			break;
		case 2:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.BLOW4.ToString()].attrivalue[0] ,0f , false , false , false );
			break;
		case 3:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.BLOW3.ToString()].attrivalue[0] ,0f , false , false , false );
			break;
		case 4:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.BLOW2.ToString()].attrivalue[0] ,0f , false , false , false );
			break;
		case 5:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.BLOW1.ToString()].attrivalue[0] ,0f , false , false , false );
			break;
		case 6:
			// Looting tiers 6-10 are the only hits here that pass attrivalue[1] as the fourth
			// argument instead of 0f.
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.LOOTING5.ToString()].attrivalue[0] ,DataBase.Instance.runeInfoList[RUNELIST.LOOTING5.ToString()].attrivalue[1] , false , false , false );
			break;
		case 7:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.LOOTING4.ToString()].attrivalue[0] ,DataBase.Instance.runeInfoList[RUNELIST.LOOTING4.ToString()].attrivalue[1] , false , false , false );
			break;
		case 8:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.LOOTING3.ToString()].attrivalue[0] ,DataBase.Instance.runeInfoList[RUNELIST.LOOTING3.ToString()].attrivalue[1] , false , false , false );
			break;
		case 9:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.LOOTING2.ToString()].attrivalue[0] ,DataBase.Instance.runeInfoList[RUNELIST.LOOTING2.ToString()].attrivalue[1] , false , false , false );
			break;
		case 10:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.LOOTING1.ToString()].attrivalue[0] ,DataBase.Instance.runeInfoList[RUNELIST.LOOTING1.ToString()].attrivalue[1] , false , false , false );
			break;
		case 22:
			// Sheep-murder tiers: each hit increments fastcount, and while it stays below
			// attrivalue[1] nextAttack is set back to this code so the same rune fires again. With
			// attrivalue[1] = 3 and fastcount starting at 0, the first two hits leave 1 and 2 and
			// reschedule; the third makes 3, fails the test and clears fastattack. Only tiers 5
			// and 4 (codes 22, 23) exist here.
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER5.ToString()].attrivalue[0] ,0f , false , false , false );
			fastcount++;
			if( fastcount < DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER5.ToString()].attrivalue[1] )
			{
				nextAttack = 22;
			}
			else
			{
				fastattack = false;
			}
			break;
		case 23:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER4.ToString()].attrivalue[0] ,0f , false , false , false );
			fastcount++;
			if( fastcount < DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER4.ToString()].attrivalue[1] )
			{
				nextAttack = 23;
			}
			else
			{
				fastattack = false;
			}
			break;
		case 24:
			// Draw-hit tiers 24-28 differ from a plain blow only by passing true for
			// ShortNormalAttack's fifth and sixth flags.
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT5.ToString()].attrivalue[0] ,0f , true , true , false );
			break;
		case 25:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT4.ToString()].attrivalue[0] ,0f , true , true , false );
			break;
		case 26:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT3.ToString()].attrivalue[0] ,0f , true , true , false );
			break;
		case 27:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT2.ToString()].attrivalue[0] ,0f , true , true , false );
			break;
		case 28:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT1.ToString()].attrivalue[0] ,0f , true , true , false );
			break;
		case 12:
			// Defence-smash tiers 12-16: after the hit, the same pair of values is applied as both
			// a DEF_PER and an MDEF_PER buff, with attrivalue[2] as AddBuff's second argument and
			// attrivalue[1] as its third. Unlike the eye-stab cases, attackType is not checked, so
			// the buffs go to searchSolScript whenever it is non-null.
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[0] ,0f , false , false , false );
			if( searchSolScript != null )
			{
				searchSolScript.AddBuff( UnitBuffType.DEF_PER , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[2] , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[1]  , true , true );
				searchSolScript.AddBuff( UnitBuffType.MDEF_PER , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[2] , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[1]  , true , true );
			}
			break;
		case 13:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[0] ,0f , false , false , false );
			if( searchSolScript != null )
			{
				searchSolScript.AddBuff( UnitBuffType.DEF_PER , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[2] , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[1]  , true , true );
				searchSolScript.AddBuff( UnitBuffType.MDEF_PER , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[2] , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[1]  , true , true );
			}
			break;
		case 14:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[0] ,0f , false , false , false );
			if( searchSolScript != null )
			{
				searchSolScript.AddBuff( UnitBuffType.DEF_PER , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[2] , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[1]  , true , true );
				searchSolScript.AddBuff( UnitBuffType.MDEF_PER , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[2] , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[1]  , true , true );
			}
			break;
		case 15:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[0] ,0f , false , false , false );
			if( searchSolScript != null )
			{
				searchSolScript.AddBuff( UnitBuffType.DEF_PER , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[2] , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[1]  , true ,true );
				searchSolScript.AddBuff( UnitBuffType.MDEF_PER , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[2] , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[1]  , true , true );
			}
			break;
		case 16:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[0] ,0f , false , false , false );
			if( searchSolScript != null )
			{
				searchSolScript.AddBuff( UnitBuffType.DEF_PER , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[2] , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[1]  , true ,true );
				searchSolScript.AddBuff( UnitBuffType.MDEF_PER , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[2] , DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[1]  , true , true );
			}
			break;
		case 17:
			// Eye-stab tiers 17-21: attrivalue[1] serves as the NOATTACK buff's third argument on
			// a soldier, with 0f as its value, and as the stun length on a building. enemyBuild is
			// tested as a Unity object, so a destroyed building counts as absent. The building
			// script is fetched with GetComponent rather than from realBuildingList.
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.EYESTAB5.ToString()].attrivalue[0] ,0f , false , false , false);
			if( attackType == "solidier" && searchSolScript != null )
			{
				searchSolScript.AddBuff( UnitBuffType.NOATTACK ,0f ,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB5.ToString()].attrivalue[1] , true , true );
			}
			else if( attackType == "building" && enemyBuild)
			{
				enemyBuild.GetComponent<WorldBattle_Building>().StartStunEffect( DataBase.Instance.runeInfoList[RUNELIST.EYESTAB5.ToString()].attrivalue[1] , "stun" );
			}
			break;
		case 18:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.EYESTAB4.ToString()].attrivalue[0] ,0f , false , false , false);
			if( attackType == "solidier" && searchSolScript != null )
			{
				searchSolScript.AddBuff( UnitBuffType.NOATTACK ,0f ,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB4.ToString()].attrivalue[1] , true , true );
			}
			else if( attackType == "building" && enemyBuild)
			{
				enemyBuild.GetComponent<WorldBattle_Building>().StartStunEffect( DataBase.Instance.runeInfoList[RUNELIST.EYESTAB4.ToString()].attrivalue[1] , "stun" );
			}
			break;
		case 19:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.EYESTAB3.ToString()].attrivalue[0] ,0f , false , false , false);
			if( attackType == "solidier" && searchSolScript != null )
			{
				searchSolScript.AddBuff( UnitBuffType.NOATTACK ,0f ,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB3.ToString()].attrivalue[1] , true , true );
			}
			else if( attackType == "building" && enemyBuild)
			{
				enemyBuild.GetComponent<WorldBattle_Building>().StartStunEffect( DataBase.Instance.runeInfoList[RUNELIST.EYESTAB3.ToString()].attrivalue[1] , "stun" );
			}
			break;
		case 20:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.EYESTAB2.ToString()].attrivalue[0] ,0f , false , false , false);
			if( attackType == "solidier" && searchSolScript != null )
			{
				searchSolScript.AddBuff( UnitBuffType.NOATTACK ,0f ,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB2.ToString()].attrivalue[1] , true , true );
			}
			else if( attackType == "building" && enemyBuild)
			{
				enemyBuild.GetComponent<WorldBattle_Building>().StartStunEffect( DataBase.Instance.runeInfoList[RUNELIST.EYESTAB2.ToString()].attrivalue[1] , "stun" );
			}
			break;
		case 21:
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.EYESTAB1.ToString()].attrivalue[0] ,0f , false , false , false);
			if( attackType == "solidier" && searchSolScript != null )
			{
				searchSolScript.AddBuff( UnitBuffType.NOATTACK ,0f ,DataBase.Instance.runeInfoList[RUNELIST.EYESTAB1.ToString()].attrivalue[1] , true , true );
			}
			else if( attackType == "building" && enemyBuild)
			{
				enemyBuild.GetComponent<WorldBattle_Building>().StartStunEffect( DataBase.Instance.runeInfoList[RUNELIST.EYESTAB1.ToString()].attrivalue[1] , "stun" );
			}
			break;
		case 31:
		case 32:
		case 33:
		case 34:
		case 35:
		case 36:
		case 37:
		case 38:
		case 39:
		case 40:
		case 41:
		case 42:
		case 43:
		case 44:
		case 45:
		case 46:
		case 47:
		case 48:
		case 49:
		case 50:
			// Elemental blows 31-50 share one path. Each run of five codes picks a rune family and
			// the element elem that earns its bonus. Only the two highest tiers of each family,
			// the first two codes of the run, set elemBon.
			typeElemental elem = typeElemental.NONE;
			bool elemBon = false;
			// Every code that reaches here matches one branch below, so this starting name is
			// always replaced.
			string runeName = RUNELIST.AIRBLOW5.ToString();
			if( runename == 31 )
			{
				elem = typeElemental.EARTH;
				runeName = RUNELIST.AIRBLOW5.ToString();
				elemBon = true;
			}
			else if( runename == 32 )
			{
				elem = typeElemental.EARTH;
				runeName = RUNELIST.AIRBLOW4.ToString();
				elemBon = true;
			}
			else if( runename == 33 )
			{
				elem = typeElemental.EARTH;
				runeName = RUNELIST.AIRBLOW3.ToString();
			}
			else if( runename == 34 )
			{
				elem = typeElemental.EARTH;
				runeName = RUNELIST.AIRBLOW2.ToString();
			}
			else if( runename == 35 )
			{
				elem = typeElemental.EARTH;
				runeName = RUNELIST.AIRBLOW1.ToString();
			}
			else if( runename == 36 )
			{
				elem = typeElemental.WATER;
				runeName = RUNELIST.EARTHBLOW5.ToString();
				elemBon = true;
			}
			else if( runename == 37 )
			{
				elem = typeElemental.WATER;
				runeName = RUNELIST.EARTHBLOW4.ToString();
				elemBon = true;
			}
			else if( runename == 38 )
			{
				elem = typeElemental.WATER;
				runeName = RUNELIST.EARTHBLOW3.ToString();
			}
			else if( runename == 39 )
			{
				elem = typeElemental.WATER;
				runeName = RUNELIST.EARTHBLOW2.ToString();
			}
			else if( runename == 40 )
			{
				elem = typeElemental.WATER;
				runeName = RUNELIST.EARTHBLOW1.ToString();
			}
			else if( runename == 41 )
			{
				elem = typeElemental.FIRE;
				runeName = RUNELIST.WATERBLOW5.ToString();
				elemBon = true;
			}
			else if( runename == 42 )
			{
				elem = typeElemental.FIRE;
				runeName = RUNELIST.WATERBLOW4.ToString();
				elemBon = true;
			}
			else if( runename == 43 )
			{
				elem = typeElemental.FIRE;
				runeName = RUNELIST.WATERBLOW3.ToString();
			}
			else if( runename == 44 )
			{
				elem = typeElemental.FIRE;
				runeName = RUNELIST.WATERBLOW2.ToString();
			}
			else if( runename == 45 )
			{
				elem = typeElemental.FIRE;
				runeName = RUNELIST.WATERBLOW1.ToString();
			}
			else if( runename == 46 )
			{
				elem = typeElemental.AIR;
				runeName = RUNELIST.FIREBLOW5.ToString();
				elemBon = true;
			}
			else if( runename == 47 )
			{
				elem = typeElemental.AIR;
				runeName = RUNELIST.FIREBLOW4.ToString();
				elemBon = true;
			}
			else if( runename == 48 )
			{
				elem = typeElemental.AIR;
				runeName = RUNELIST.FIREBLOW3.ToString();
			}
			else if( runename == 49 )
			{
				elem = typeElemental.AIR;
				runeName = RUNELIST.FIREBLOW2.ToString();
			}
			else if( runename == 50 )
			{
				elem = typeElemental.AIR;
				runeName = RUNELIST.FIREBLOW1.ToString();
			}

			// The bonus attrivalue[1] is added only for a soldier target whose
			// WorldBattle_Character element equals elem, and only when elemBon is set. For code 36
			// against a WATER soldier the power is EARTHBLOW5 [0] plus [1]. Code 38 against the
			// same soldier gets just EARTHBLOW3 [0], and a building target never gets the bonus.
			float atkpower = DataBase.Instance.runeInfoList[runeName].attrivalue[0];

			if( attackType == "solidier" && searchTrans != null && searchTrans.GetComponent<WorldBattle_Character>().elemental == elem && elemBon == true )
			{
				atkpower += DataBase.Instance.runeInfoList[runeName].attrivalue[1];
			}
			// The hit itself is made with typeElemental.NONE, not this character's own elemental.
			ShortNormalAttack( typeElemental.NONE , attackPMType , atkpower ,0f , false , false , false );
			break;
		case 11:
			// Continue-attack uses the same repeat scheme as the sheep-murder cases but with zero
			// rune power, and its repeat limit comes from CONTINUEATTACK attrivalue[0] rather than
			// [1].
			ShortNormalAttack( elemental , attackPMType , 0f ,0f , false , false , false );
			fastcount++;
			if( fastcount < DataBase.Instance.runeInfoList[RUNELIST.CONTINUEATTACK.ToString()].attrivalue[0] )
			{
				nextAttack = 11;
			}
			else
			{
				fastattack = false;
			}
			break;
		case 51:
			// Head bomb: a building within radius attrivalue[0] of this character's localPosition
			// is preferred, and a soldier is searched within the same radius only if none is
			// found. The bomb coroutine runs on the target's own component, taking attrivalue[1]
			// and the power GetFinalPower(attrivalue[2]).
			WorldBattle_Building backable = menuMng.buildMng.SearchBuildingNearObj( trans.localPosition , DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[0]  ,string.Empty);
			if( backable != null )
			{
				backable.StartCoroutine( backable.HeadBombSet( DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[1] , GetFinalPower( DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[2] ) ) );
			}
			else
			{
				Transform catchsol = null;
				// The soldier search depends on enemyType; for any other value catchsol stays null
				// and no bomb is set.
				if( enemyType == "our" )
				{
					catchsol = menuMng.npcMng.SearchRangeInAISolidier( trans.localPosition , DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[0] ,0 , null);
				}
				else if( enemyType == "enemy" )
				{
					catchsol = menuMng.npcMng.SearchRangeInSolidier(trans.localPosition , DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[0] ,0 , null );
				}

				if( catchsol != null )
				{
					WorldBattle_Character ch = catchsol.GetComponent<WorldBattle_Character>();
					ch.StartCoroutine( ch.HeadBombSet( DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[1] , GetFinalPower( DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[2] ) ) );
				}
			}
			// The zero-power hit follows whether or not a bomb target was found.
			ShortNormalAttack( elemental , attackPMType , 0f ,0f , true , true , false );
			break;
		case 29:
			// Ignore-defence runes add three to their counter before making a zero-power hit; code
			// 30 does the same for the magic-defence counter.
			count_attack_egnoredef += 3;
			ShortNormalAttack( elemental , attackPMType , 0f ,0f , false , false , false );
			break;
		case 30:
			count_attack_egnoremdef += 3;
			ShortNormalAttack( elemental , attackPMType , 0f ,0f , false , false , false );
			break;
		case 90:
			// Iron-judge fills the normalAtkAddSkill name, time (attrivalue[3]) and value before
			// the hit. It is the only case that passes true as ShortNormalAttack's last flag, with
			// attrivalue[2] as the power.
			normalAtkAddSkill_name = "Stun";
			normalAtkAddSkill_time = DataBase.Instance.runeInfoList[RUNELIST.GB_IRONJUDGE.ToString()].attrivalue[3];
			normalAtkAddSkill_value = 0f;
			ShortNormalAttack( elemental , attackPMType , DataBase.Instance.runeInfoList[RUNELIST.GB_IRONJUDGE.ToString()].attrivalue[2] ,0f , false , false , true );
			break;
		case 97:
			// Sword meteor: ActiveBullet returns -1 when no meteo bullet can be activated, and
			// then this case does nothing at all, not even a melee hit. Start and end positions
			// are both searchAttackPos, and the scope count truncates attrivalue[1] to an int, so
			// 2.9 becomes 2.
			bulletNum = menuMng.bulletMng.ActiveBullet( "meteo" );
			if( bulletNum != -1 )
			{
				WorldBattle_Bullet_Meteo meteo = menuMng.bulletMng.GetBulletMeteo( bulletNum );
				meteo.SetEnemy( string.Empty,null,null);
				meteo.Init( elemental , "p" , searchAttackPos , searchAttackPos , menuMng.GetCollections("common_effect") , "sword_full_earth" , -1 ,0f , false , false , false );
				meteo.SetUnder( menuMng.GetCollections("gameobj") , "alpha" , 2 , 0f, 0 , false);
				meteo.SetMeteo( "charm" , 0 );
				meteo.SetMeteoNextName( "sword_half_earth" );
				meteo.SetScale(0.2f);
				meteo.SetSpeed(1300f);
				meteo.SetScopeCount( (int)DataBase.Instance.runeInfoList[RUNELIST.MM_KINGOFSWORD.ToString()].attrivalue[1] );
				// Target layers: a building target or enemyType "our" aims at EnemyBody, and
				// enemyType "enemy" aims at SolidierBody. If attackType or enemyType matches
				// neither value, SetTargetInfo is not called. Power is
				// GetFinalPower(attrivalue[0]) with the EgnoreDefMdef mode.
				if( attackType == "building" )
				{
					meteo.SetTargetInfo( bulletNum , "Solidier" , "EnemyBody" , true , GetFinalPower( DataBase.Instance.runeInfoList[RUNELIST.MM_KINGOFSWORD.ToString()].attrivalue[0] ) , "EgnoreDefMdef" , 0f , 0f);
				}
				else if( attackType == "solidier" )
				{
					if( enemyType == "our" )
					{
						meteo.SetTargetInfo( bulletNum , "Solidier" , "EnemyBody" , true , GetFinalPower( DataBase.Instance.runeInfoList[RUNELIST.MM_KINGOFSWORD.ToString()].attrivalue[0] ) , "EgnoreDefMdef" , 0f, 0f );
					}
					if( enemyType == "enemy" )
					{
						meteo.SetTargetInfo( bulletNum , "Solidier" , "SolidierBody" , true , GetFinalPower( DataBase.Instance.runeInfoList[RUNELIST.MM_KINGOFSWORD.ToString()].attrivalue[0] ) , "EgnoreDefMdef" , 0f,0f );
					}
				}
				
				// The hit box is 36 by 30 by 1 with zero offset.
				meteo.SetCollider( Vector3.zero , new Vector3( 36f , 30f , 1f ) );
			}
			break;
		}
	}

	private void ShieldElementalCheck( WorldBattle_Character attacker )
	{
	}
	#region Buff and Debuff

	/// <summary>
	/// Holds one buff entry. isHappy is computed from name and value by IsHappy only in the
	/// constructor, so assigning value or name later on a copy leaves isHappy unchanged.
	/// </summary>
	public struct _tagBuffState{

		public UnitBuffType name;
		public float value;
		public float time;
		public bool isHappy;
		public bool isView;
		public _tagBuffState( UnitBuffType _name , float _value , float _time , bool _isview)
		{
			isHappy = IsHappy( _name , _value );
			isView = _isview;
			name = _name;
			value = _value;
			time = _time;
		}
		

	}
	#endregion
	
}
