/*
 * Runs track obstacles: spikes that pop up and hurt units, springs that knock units back and then
 * cool down, tar and poison puddles that slow or damage units standing in them, and a portal whose
 * debuff changes over time. Init reads attributes from the stage table and places the obstacle by
 * row and column, while Init_infinity takes attributes directly and targets soldiers. SetType
 * picks the animation and starts the coroutine or Invoke loops for the type. Trigger enter and
 * exit add or remove effects on units whose shadow tag matches target. attri1 and attri2 mean
 * different things for each type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hurdle : MonoBehaviour
{

		public tk2dSprite sprite;
		public tk2dSprite symbol;
		//해당 장애물의 타입

		public string myType;
		public string myAniName;
		//index는 장애물들의 번호

		public int myIndex;
		//transform은 내 포지션을 가져옴

		private Transform trans;
		//내포지선은 장애물의 위치

		private Vector3 pos;
		private int maxnum;
		private BoxCollider boxcol;
//장애물 초기화 하면서 가져오는 값 1번

		private float attri1;
		//장애물 초기화 하면서 가져오는 값 2번

		private float attri2;
		private string target;
		private string debufftype;
		private int num;
		private bool isAni;
		private bool puddlechecklist;

		private GameObject colObj;
		private BaseUnit baseunit;
		private bool isPlayer;

		private List<BaseUnit> puddleList = new List<BaseUnit> ();
		//사용하는 에니메이션 속도
		private int puddlespeed = 1;
		//스프링 타입용

		private bool springcool = true;

		void Start ()
		{	
		}

		/// <summary>
		/// Outside stage mode, the attributes and target keep their defaults. With target unset, no
		/// unit tag matches. Column 0 sits at x 640, and column 2 at x 530.
		/// </summary>
		public void Init (int _row, int _col, string _name, int _index)
		{	
				myIndex = _index;
				
				if (DataBase.Instance.selectstage == "stage") {
						attri1 = DataBase.Instance.hurdleList [GameManager.Instance.stage + "_" + myIndex].attribute1;
						attri2 = DataBase.Instance.hurdleList [GameManager.Instance.stage + "_" + myIndex].attribute2;
						target = DataBase.Instance.hurdleList [GameManager.Instance.stage + "_" + myIndex].target;
				}
				
				trans = transform;
				boxcol = GetComponent<BoxCollider> ();
				
				pos.x = 640 - _col * 55;
				pos.y = GameManager.Instance.monTrackY [_row];	
				trans.localPosition = pos;
				
				SetType (_name);
		}

		public void Init_infinity (int x, string _name, int _index, float _attri1, float _attri2)
		{
				myIndex = _index;
				attri1 = _attri1;
				attri2 = _attri2;
				target = "solidier";
				
				trans = transform;
				boxcol = GetComponent<BoxCollider> ();
				
				pos.x = x;
				// Every infinity obstacle sits on the centre line of the AI track.
				pos.y = GameManager.Instance.aiTrackCenter;	
				trans.localPosition = pos;
				
				SetType (_name);
		}

		void SetType (string _name)
		{
				myType = _name;
		
				switch (_name) {
			
				case "songgot":
						myAniName = "songgot";
						maxnum = 10;
						StartCoroutine ("SonggotAni");
						break;
			
				case "tar":
						myAniName = "puddle";
						maxnum = 20;
						StartCoroutine ("PuddleAni");
						break;

				case "poison":
						myAniName = "puddle";
						maxnum = 20;
						// Poison shows a fixed frame 10. PuddleCheck and PoisonHit both reschedule
						// themselves for as long as the obstacle exists.
						sprite.SetSprite (myAniName + "_" + 10);
						PuddleCheck ();
						Invoke ("PoisonHit", 0.1f);			
						break;
			
				case "spring":
						myAniName = "spring";
						maxnum = 10;
						// Spring has no idle animation; SpringAni starts on contact.
						break;

				case "debuffpotal":
						myAniName = "potal_red";
						maxnum = 8;	
						PotalDebuffChange ();
						sprite.SortingOrder = 1000;
						StartCoroutine ("PotalAni");
						break;
				}
		}

		IEnumerator PotalAni ()
		{
				num = 0;
				while (true) {	
						if (GameManager.Instance.GetGameFinish ())
								break;

						sprite.SetSprite (myAniName + "_" + num);		
						yield return new WaitForSeconds (0.02f);
						num++;
						if (num > maxnum) {
								num = 0;
						}
				}
		}

		/// <summary>
		/// Random.Range over ints excludes 6, so all six cases can come up. The debuff changes
		/// again every attri1 seconds.
		/// </summary>
		void PotalDebuffChange ()
		{
				switch (Random.Range (0, 6)) {
				case 0:
						debufftype = "power";
						symbol.SetSprite ("symbol_down_power");
						break;
				case 1:
						debufftype = "movespeed";
						symbol.SetSprite ("symbol_down_movespeed");
						break;
						case 2:
						debufftype = "attackspeed";
						symbol.SetSprite ("symbol_down_attackspeed");
						break;
						case 3:
						debufftype = "def";
						symbol.SetSprite ("symbol_down_physhield");
						break;
						case 4:
						debufftype = "mdef";
						symbol.SetSprite ("symbol_down_magicshield");
						break;
						case 5:
						debufftype = "noskill";
						symbol.SetSprite ("symbol_seal");
						break;

				}
			
				Invoke ("PotalDebuffChange", attri1);
		}

		/// <summary>
		/// Counts up from 0 to 16, then goes back and forth between 9 and 16.
		/// </summary>
		IEnumerator PuddleAni ()
		{
				num = 0;
				puddlespeed = 1;
				while (true) {	
						if (GameManager.Instance.GetGameFinish ())
								break;
			
						sprite.SetSprite (myAniName + "_" + num);
			
						yield return new WaitForSeconds (0.05f);
			
						num += puddlespeed;

						if (puddlespeed > 0 && num > 15)	
								puddlespeed = -1;				
						else if (puddlespeed < 0 && num < 10)
								puddlespeed = 1;
				}
		}

		/// <summary>
		/// Frame 0 is held for attri1 extra seconds. The collider is on only for frames 1 through
		/// 8, when the spikes are out.
		/// </summary>
		IEnumerator SonggotAni ()
		{
				num = 0;
				while (true) {
						if (GameManager.Instance.GetGameFinish ())
								break;
								
						sprite.SetSprite (myAniName + "_" + num);
						if (num == 0)
								yield return new WaitForSeconds (attri1);
				
						if (num >= 1 && num <= 8)
								boxcol.enabled = true;
						else
								boxcol.enabled = false;
								
						yield return new WaitForSeconds (0.05f);
				
						num++;
						
						if (num > maxnum)
								num = 0;
				}
		}

		/// <summary>
		/// isAni keeps a second contact from restarting the animation. The collider stays off while
		/// frames 0 through 10 play and comes back on at frame 0.
		/// </summary>
		IEnumerator SpringAni ()
		{
				if (isAni)
						yield break;
				isAni = true;
				num = 0;
				boxcol.enabled = false;
				
				SpringCoolCheck ();
				
				while (true) {
						if (GameManager.Instance.GetGameFinish ())
								break;
								
						sprite.SetSprite (myAniName + "_" + num);
				
						yield return new WaitForSeconds (0.05f);
				
						num++;
				
						if (num > maxnum) {
								num = 0;
								isAni = false;
								boxcol.enabled = true;
								sprite.SetSprite (myAniName + "_" + num);
								break;
						}
				}
		}

		/// <summary>
		/// In stage mode attri2 also picks the knockback direction, so there the cooldown is 0 or 1
		/// second.
		/// </summary>
		void SpringCoolCheck ()
		{
				springcool = false;
				Invoke ("SpringCoolOK", attri2);
		}

		void SpringCoolOK ()
		{
				springcool = true;
		}

		/// <summary>
		/// Every 0.1 seconds this looks for a dead unit in the list, ends its puddle buff and
		/// removes it. After a removal it rescans at once, so several dead units can be cleared in
		/// one call.
		/// </summary>
		void PuddleCheck ()
		{
				puddlechecklist = true;
				for (int a = 0; a < puddleList.Count; a++) {
						if (puddleList [a].state == BaseUnit.MonState.DEAD && puddleList.Contains (puddleList [a])) {
								puddleList [a].FinishBuff (UnitBuffType.PUDDLEDAMAGE);
								puddleList.Remove (puddleList [a]);
								puddlechecklist = false;
								break;
						}
				}

				if (puddlechecklist) {
						Invoke ("PuddleCheck", 0.1f);
				} else {
						PuddleCheck ();
				}
		}

		void OnTriggerEnter (Collider col)
		{
				// target picks which shadow tags count. The BaseUnit sits on the parent of the
				// shadow collider.
				if (target == "monster" && (col.CompareTag ("MonsterShadow")) ||
			target == "solidier" && (col.CompareTag ("SolidierShadow")) ||
			target == "all" && (col.CompareTag ("MonsterShadow") || col.CompareTag ("SolidierShadow"))) {
						
						colObj = col.gameObject.transform.parent.gameObject;
						baseunit = colObj.GetComponent<BaseUnit> ();
						
						switch (myType) {
						case "songgot":
								baseunit.PerHit (typeElemental.NONE, attri2, "Monster", "short", "p", null, 0f);
								break;
								
						case "spring":	
								// In infinity mode the push is always attri1. Elsewhere, attri2 0
								// pushes by -attri1 and attri2 1 by attri1. Any other attri2 gives
								// no push, but the animation still plays.
								if (springcool && !baseunit.tempEgnoreAirborn) {
										if (DataBase.Instance.selectstage == "infinity") {
												baseunit.KnockbackSet (attri1, 0.01f, true, 0f, true);
										} else {
												if (attri2 == 0f) {
														baseunit.KnockbackSet (-attri1, 0.01f, true, 0f, false);
												} else if (attri2 == 1f) {
														baseunit.KnockbackSet (attri1, 0.01f, true, 0f, false);
												}
										}
										
										StartCoroutine ("SpringAni");
								}									
								break;
			
						case "tar":
								// Each unit gets the buff once, with duration -1; OnTriggerExit
								// removes it.
								if (!puddleList.Contains (baseunit)) {
										puddleList.Add (baseunit);
										baseunit.AddBuff (UnitBuffType.PUDDLESPEED, -attri1, -1f, true);
								}
								break;
								
						case "poison":
								if (!puddleList.Contains (baseunit)) {
										puddleList.Add (baseunit);
										baseunit.AddBuff (UnitBuffType.PUDDLEDAMAGE, -attri1, -1f, true);
								}
								break;						

						case "debuffpotal":
								// The portal's current debuff lasts attri2 seconds.
								switch (debufftype) {
								case "power":
										baseunit.AddBuff (UnitBuffType.POWER_PER, -0.2f, attri2, true);
										break;
								case "attackspeed":
										baseunit.AddBuff (UnitBuffType.ATTACKSPEED_PER, 0.5f, attri2, true);
										break;
								case "def":
										baseunit.AddBuff (UnitBuffType.DEF_PER, -0.1f, attri2, true);
										break;
								case "mdef":
										baseunit.AddBuff (UnitBuffType.MDEF_PER, -0.1f, attri2, true);
										break;
								case "noskill":
										baseunit.AddBuff (UnitBuffType.NOSKILL, 0f, attri2, true);
										break;
								case "movespeed":
										baseunit.AddBuff (UnitBuffType.MOVESPEED_PER, -0.5f, attri2, true);
										break;

								}
								break;
						}
				}

				if (target == "solidier" || target == "all") {
						// Only in infinity mode does the hero's foot collider trigger these. A
						// spike does char_maxhp times attri2, so attri2 0.1 takes 10% of max hp.
						if (col.CompareTag ("PlayerFoot") && col.gameObject.name == "foot" && DataBase.Instance.selectstage == "infinity") {
				
								switch (myType) {
								case "songgot":
										GameManager.Instance.Hit (typeElemental.NONE, null, "short", GameManager.Instance.char_maxhp * attri2, 0f, true, false, false);
										break;

								case "spring":	
										GameManager.Instance.heroScript.SetKnockback (true, 7f);
										StartCoroutine ("SpringAni");
										break;
						
								case "poison":
										// Tells PoisonHit to hurt the hero until the foot leaves.
										isPlayer = true;
										break;
								}
						}
				}
		}

		void OnTriggerExit (Collider col)
		{
				if (target == "monster" && (col.CompareTag ("MonsterShadow")) ||
			target == "solidier" && (col.CompareTag ("SolidierShadow")) ||
			target == "all" && (col.CompareTag ("MonsterShadow") || col.CompareTag ("SolidierShadow"))) {

						colObj = col.gameObject.transform.parent.gameObject;
						baseunit = colObj.GetComponent<BaseUnit> ();
			
						switch (myType) {
						case "tar":
								if (puddleList.Contains (baseunit)) {
										baseunit.FinishBuff (UnitBuffType.PUDDLESPEED);
										puddleList.Remove (baseunit);
								}
								break;

						case "poison":
								if (puddleList.Contains (baseunit)) {
										baseunit.FinishBuff (UnitBuffType.PUDDLEDAMAGE);
										puddleList.Remove (baseunit);
								}
								break;
						}
						
				}

				if (target == "solidier" || target == "all") {
						if (col.CompareTag ("PlayerFoot") && col.gameObject.name == "foot" && DataBase.Instance.selectstage == "infinity") {
				
								switch (myType) {
								case "poison":
										isPlayer = false;
										break;
								}				
						}
				}
		}

		/// <summary>
		/// First called 0.1 seconds after setup, then once a second. Each unit in the list takes
		/// attri2, and the hero does too while isPlayer is set.
		/// </summary>
		void PoisonHit ()
		{

				for (int a = 0; a < puddleList.Count; a++) {
						puddleList [a].PerHit (typeElemental.NONE, attri2, string.Empty, "short", "p", null, 0f);
				}

				if (isPlayer) {
						GameManager.Instance.Hit (typeElemental.NONE, null, "short", GameManager.Instance.char_maxhp * attri2, 0f, true, false, false);
				}
				
				Invoke ("PoisonHit", 1f);
		}
}
