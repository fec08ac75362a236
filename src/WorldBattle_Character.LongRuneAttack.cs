public partial class WorldBattle_Character : UnityEngine.MonoBehaviour {
	/// <summary>
	/// Dispatches one rune or skill by its numeric id, with all tuning numbers read from
	/// DataBase.Instance.runeInfoList keyed by the RUNELIST member's name. Most ids end in a single
	/// LongNormalAttack call. Ids 51 and 92/93 act on another object first, and ids 84, 91, 99 and
	/// 100 fire a pooled bullet instead. An id with no matching case does nothing, because the
	/// switch has no default.
	/// </summary>
	protected void LongRuneAttack(int runename) {
	// Tiers run backwards against the ids inside each family: id 1 is BLOW5 and id 5 is BLOW1, and
	// the same holds for LOOTING, DRAWHIT, DEFENCESMASH, EYESTAB and the elemental blows.
	switch (runename) {
		case 1:
			// BLOW5 alone of its family adds the "Stun" tag in both string slots and passes its
			// second value, attrivalue[1], as the last argument. The lower BLOW tiers pass only
			// attrivalue[0].
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.BLOW5.ToString()].attrivalue[0], "Stun", "Stun", 0, 0, DataBase.Instance.runeInfoList[RUNELIST.BLOW5.ToString()].attrivalue[1]);
			break;
		case 2:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.BLOW4.ToString()].attrivalue[0], string.Empty, string.Empty, 0, 0, 0);
			break;
		case 3:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.BLOW3.ToString()].attrivalue[0], string.Empty, string.Empty, 0, 0, 0);
			break;
		case 4:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.BLOW2.ToString()].attrivalue[0], string.Empty, string.Empty, 0, 0, 0);
			break;
		case 5:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.BLOW1.ToString()].attrivalue[0], string.Empty, string.Empty, 0, 0, 0);
			break;
		case 6:
			// LOOTING tiers put attrivalue[1] in the sixth argument, where the other rune families
			// pass 0.
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.LOOTING5.ToString()].attrivalue[0], string.Empty, string.Empty, DataBase.Instance.runeInfoList[RUNELIST.LOOTING5.ToString()].attrivalue[1], 0, 0);
			break;
		case 7:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.LOOTING4.ToString()].attrivalue[0], string.Empty, string.Empty, DataBase.Instance.runeInfoList[RUNELIST.LOOTING4.ToString()].attrivalue[1], 0, 0);
			break;
		case 8:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.LOOTING3.ToString()].attrivalue[0], string.Empty, string.Empty, DataBase.Instance.runeInfoList[RUNELIST.LOOTING3.ToString()].attrivalue[1], 0, 0);
			break;
		case 9:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.LOOTING2.ToString()].attrivalue[0], string.Empty, string.Empty, DataBase.Instance.runeInfoList[RUNELIST.LOOTING2.ToString()].attrivalue[1], 0, 0);
			break;
		case 10:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.LOOTING1.ToString()].attrivalue[0], string.Empty, string.Empty, DataBase.Instance.runeInfoList[RUNELIST.LOOTING1.ToString()].attrivalue[1], 0, 0);
			break;
		// Id 22 repeats itself. Each call bumps fastcount and, while the count is still below
		// attrivalue[1], sets nextAttack back to 22. With a limit of 3 and fastcount starting at
		// 0, the first two calls queue another hit and the third clears fastattack.
		case 22:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER5.ToString()].attrivalue[0], string.Empty, string.Empty, 0, 0, 0);
			fastcount++;
			if (fastcount < DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER5.ToString()].attrivalue[1]) {
				nextAttack = 22;
			}
			else {
				fastattack = false;
			}
			break;
		// Same self-repeating pattern as id 22, but it reads the SHEEPMURDER4 row for both damage
		// and repeat limit.
		case 23:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER4.ToString()].attrivalue[0], string.Empty, string.Empty, 0, 0, 0);
			fastcount++;
			if (fastcount < DataBase.Instance.runeInfoList[RUNELIST.SHEEPMURDER4.ToString()].attrivalue[1]) {
				nextAttack = 23;
			}
			else {
				fastattack = false;
			}
			break;
		case 24:
			// All DRAWHIT tiers differ only in the table row. Each passes the fixed
			// "EgnoreDefMdef" tag with no extra numbers.
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT5.ToString()].attrivalue[0], "EgnoreDefMdef", string.Empty, 0, 0, 0);
			break;
		case 25:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT4.ToString()].attrivalue[0], "EgnoreDefMdef", string.Empty, 0, 0, 0);
			break;
		case 26:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT3.ToString()].attrivalue[0], "EgnoreDefMdef", string.Empty, 0, 0, 0);
			break;
		case 27:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT2.ToString()].attrivalue[0], "EgnoreDefMdef", string.Empty, 0, 0, 0);
			break;
		case 28:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.DRAWHIT1.ToString()].attrivalue[0], "EgnoreDefMdef", string.Empty, 0, 0, 0);
			break;
		case 12:
			// The DEFENCESMASH indices are crossed. attrivalue[2] goes to the seventh argument and
			// attrivalue[1] to the eighth, so swapping them in the table changes which slot each
			// value feeds.
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[0], "mdef_def_down", string.Empty, 0, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH5.ToString()].attrivalue[1]);
			break;
		case 13:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[0], "mdef_def_down", string.Empty, 0, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH4.ToString()].attrivalue[1]);
			break;
		case 14:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[0], "mdef_def_down", string.Empty, 0, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH3.ToString()].attrivalue[1]);
			break;
		case 15:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[0], "mdef_def_down", string.Empty, 0, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH2.ToString()].attrivalue[1]);
			break;
		case 16:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[0], "mdef_def_down", string.Empty, 0, DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.DEFENCESMASH1.ToString()].attrivalue[1]);
			break;
		case 17:
			// EYESTAB puts "NoAttack" in both tag slots and attrivalue[1] in the last argument,
			// the same layout BLOW5 uses with "Stun".
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB5.ToString()].attrivalue[0], "NoAttack", "NoAttack", 0, 0, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB5.ToString()].attrivalue[1]);
			break;
		case 18:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB4.ToString()].attrivalue[0], "NoAttack", "NoAttack", 0, 0, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB4.ToString()].attrivalue[1]);
			break;
		case 19:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB3.ToString()].attrivalue[0], "NoAttack", "NoAttack", 0, 0, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB3.ToString()].attrivalue[1]);
			break;
		case 20:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB2.ToString()].attrivalue[0], "NoAttack", "NoAttack", 0, 0, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB2.ToString()].attrivalue[1]);
			break;
		case 21:
			LongNormalAttack(elemental, attackPMType, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB1.ToString()].attrivalue[0], "NoAttack", "NoAttack", 0, 0, DataBase.Instance.runeInfoList[RUNELIST.EYESTAB1.ToString()].attrivalue[1]);
			break;
		// Twenty ids share one branch: five tiers each for AIRBLOW (31-35), EARTHBLOW (36-40),
		// WATERBLOW (41-45) and FIREBLOW (46-50). The tier again descends as the id rises; for
		// example 43 resolves to WATERBLOW3.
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
			// The initial value also covers id 31. Every other id in 31-50 overwrites it in the
			// chain below, so cmd is never left on the wrong row.
			string cmd = RUNELIST.AIRBLOW5.ToString();
			if (runename == 31)
				cmd = RUNELIST.AIRBLOW5.ToString();
			else if (runename == 32)
				cmd = RUNELIST.AIRBLOW4.ToString();
			else if (runename == 33)
				cmd = RUNELIST.AIRBLOW3.ToString();
			else if (runename == 34)
				cmd = RUNELIST.AIRBLOW2.ToString();
			else if (runename == 35)
				cmd = RUNELIST.AIRBLOW1.ToString();
			else if (runename == 36)
				cmd = RUNELIST.EARTHBLOW5.ToString();
			else if (runename == 37)
				cmd = RUNELIST.EARTHBLOW4.ToString();
			else if (runename == 38)
				cmd = RUNELIST.EARTHBLOW3.ToString();
			else if (runename == 39)
				cmd = RUNELIST.EARTHBLOW2.ToString();
			else if (runename == 40)
				cmd = RUNELIST.EARTHBLOW1.ToString();
			else if (runename == 41)
				cmd = RUNELIST.WATERBLOW5.ToString();
			else if (runename == 42)
				cmd = RUNELIST.WATERBLOW4.ToString();
			else if (runename == 43)
				cmd = RUNELIST.WATERBLOW3.ToString();
			else if (runename == 44)
				cmd = RUNELIST.WATERBLOW2.ToString();
			else if (runename == 45)
				cmd = RUNELIST.WATERBLOW1.ToString();
			else if (runename == 46)
				cmd = RUNELIST.FIREBLOW5.ToString();
			else if (runename == 47)
				cmd = RUNELIST.FIREBLOW4.ToString();
			else if (runename == 48)
				cmd = RUNELIST.FIREBLOW3.ToString();
			else if (runename == 49)
				cmd = RUNELIST.FIREBLOW2.ToString();
			else if (runename == 50)
				cmd = RUNELIST.FIREBLOW1.ToString();
			// The element argument is forced to typeElemental.NONE instead of the character's own
			// elemental. The tag is built from the raw id, so id 43 sends "RUNE_43" rather than
			// the RUNELIST name.
			LongNormalAttack(typeElemental.NONE, attackPMType, DataBase.Instance.runeInfoList[cmd].attrivalue[0], "RUNE_" + runename, string.Empty, 0, 0, 0);
			break;
		// Continuous attack deals its normal hit, with 0 in the third slot. Unlike ids 22, 23 and
		// 85, its repeat limit sits in attrivalue[0], not attrivalue[1].
		case 11:
			LongNormalAttack(elemental, attackPMType, 0, string.Empty, string.Empty, 0, 0, 0);
			fastcount++;
			if (fastcount < DataBase.Instance.runeInfoList[RUNELIST.CONTINUEATTACK.ToString()].attrivalue[0])
				nextAttack = 11;
			else
				fastattack = false;
			break;
		case 51://포크탄마
			// Buildings take priority. A building within attrivalue[0] of this unit is always
			// chosen, and soldiers are searched only when no building is found.
			WorldBattle_Building building = menuMng.buildMng.SearchBuildingNearObj(trans.localPosition, DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[0], string.Empty);
			if (building != null) {
				// The coroutine is started on the target's own MonoBehaviour, so it runs under
				// that object rather than under this character. attrivalue[1] is passed raw, while
				// attrivalue[2] is scaled through GetFinalPower first.
				building.StartCoroutine(building.HeadBombSet(DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[1], GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[2])));
			}
			else {
				// Which soldier list is searched depends on enemyType. "our" looks among AI
				// soldiers and "enemy" among the other soldier list. Any other enemyType leaves
				// temp_trans null, so no bomb is placed.
				UnityEngine.Transform temp_trans = null;
				if (enemyType == "our") {
					temp_trans = menuMng.npcMng.SearchRangeInAISolidier(trans.localPosition, DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[0], 0, null);
				}
				else if (enemyType == "enemy") {
					temp_trans = menuMng.npcMng.SearchRangeInSolidier(trans.localPosition, DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[0], 0, null);
				}
				if (temp_trans != null) {
					// GetComponent is not null-checked. The found transform is expected to carry a
					// WorldBattle_Character.
					WorldBattle_Character enemy_char = temp_trans.GetComponent<WorldBattle_Character>();
					enemy_char.StartCoroutine(enemy_char.HeadBombSet(DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[1], GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.POKTANMA.ToString()].attrivalue[2])));
				}
			}
			// The ordinary attack runs whether or not a bomb target was found.
			LongNormalAttack(elemental, attackPMType, 0, string.Empty, string.Empty, 0, 0, 0);
			break;
		case 29:
			// Ids 29 and 30 add 3 to a per-character counter and then make a plain attack.
			// Repeated casts stack, so two casts of id 29 add 6 in total.
			count_attack_egnoredef += 3;
			LongNormalAttack(elemental, attackPMType, 0, string.Empty, string.Empty, 0, 0, 0);
			break;
		case 30:
			count_attack_egnoremdef += 3;
			LongNormalAttack(elemental, attackPMType, 0, string.Empty, string.Empty, 0, 0, 0);
			break;
		case 84:
			// The bullet comes from a shared pool. A result of -1 means none was available, and
			// then the whole skill is skipped with no fallback attack.
			bulletNum = menuMng.bulletMng.ActiveBullet("straight");
			if (bulletNum != -1) {
				bulletStraight = menuMng.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.SetShooter("unit", null, this);
				// The enemy is set according to attackType. If attackType is neither "building"
				// nor "solidier", SetEnemy is not called for this bullet.
				if (attackType == "building") {
					bulletStraight.SetEnemy("building", enemyBuild, null);
				}
				else if (attackType == "solidier") {
					bulletStraight.SetEnemy("unit", null, searchTrans.gameObject);
				}
				// The bullet starts at this unit's position plus StartBulletPos() and heads for
				// searchAttackPos. That value is whatever the last target search left behind.
				bulletStraight.Init(elemental, "m", (trans.localPosition + StartBulletPos()), searchAttackPos, menuMng.GetCollections("common_effect"), "whitearrow_", 0, 0, false, false, false);
				bulletStraight.SetCover(menuMng.GetCollections("common_effect"), new UnityEngine.Vector3(-9, 0, 0), "arrow_ice_", 10, 0.1f);
				bulletStraight.SetScale(0.2f);
				bulletStraight.SetSpeed(200);
				// Building hits carry damage only. Soldier hits also pass the "CreateIce" tag with
				// attrivalue[1].
				if (attackType == "building") {
					bulletStraight.SetTargetInfo(bulletNum, "Solidier", "EnemyBody", false, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.SK_ICEARROW.ToString()].attrivalue[0]), string.Empty, 0, 0);
				}
				else if (attackType == "solidier") {
					// The third argument depends on enemyType: "our" shooters target "EnemyBody"
					// and "enemy" shooters target "SolidierBody". The two ifs cannot both match,
					// because enemyType holds one string.
					if (enemyType == "our") {
						bulletStraight.SetTargetInfo(bulletNum, "Solidier", "EnemyBody", false, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.SK_ICEARROW.ToString()].attrivalue[0]), "CreateIce", 0, DataBase.Instance.runeInfoList[RUNELIST.SK_ICEARROW.ToString()].attrivalue[1]);
					}
					if (enemyType == "enemy") {
						bulletStraight.SetTargetInfo(bulletNum, "Solidier", "SolidierBody", false, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.SK_ICEARROW.ToString()].attrivalue[0]), "CreateIce", 0, DataBase.Instance.runeInfoList[RUNELIST.SK_ICEARROW.ToString()].attrivalue[1]);
					}
				}
				bulletStraight.SetCollider(UnityEngine.Vector3.zero, new UnityEngine.Vector3(12, 3, 1));
			}
			break;
		case 85://래피드샷
			// Rapid shot passes "m" directly instead of attackPMType. It then repeats like id 22,
			// with attrivalue[1] as the repeat limit.
			LongNormalAttack(elemental, "m", DataBase.Instance.runeInfoList[RUNELIST.SK_RAPIDSHOT.ToString()].attrivalue[0], string.Empty, string.Empty, 0, 0, 0);
			fastcount++;
			if (fastcount < DataBase.Instance.runeInfoList[RUNELIST.SK_RAPIDSHOT.ToString()].attrivalue[1])
				nextAttack = 85;
			else
				fastattack = false;
			break;
		case 91:
			// The meteor is both launched and aimed at searchAttackPos, so start and end points
			// are the same. It draws from the same pool-and-skip rule as id 84.
			bulletNum = menuMng.bulletMng.ActiveBullet("meteo");
			if (bulletNum != -1) {
				WorldBattle_Bullet_Meteo meteo = menuMng.bulletMng.GetBulletMeteo(bulletNum);
				meteo.SetShooter("unit", null, this);
				meteo.SetEnemy(string.Empty, null, null);
				meteo.Init(typeElemental.FIRE, "m", searchAttackPos, searchAttackPos, menuMng.GetCollections("common_effect"), "meteo_", 11, 0.05f, true, false, false);
				meteo.SetUnder(menuMng.GetCollections("common_effect"), "under_meteo_", 12, 0.05f, 2, true);
				meteo.SetBoom(menuMng.GetCollections("common_effect"), "boom_effect_", 5, 0.1f, -1, false);
				meteo.SetBoomPos(UnityEngine.Vector3.up * 35);
				meteo.SetMeteo("meteo", 1);
				meteo.SetScale(0.5f);
				// The cast to int truncates toward zero, so a table value of 3.7 gives a scope
				// count of 3.
				meteo.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.GM_METEO.ToString()].attrivalue[2]);
				if (enemyType == "our") {
					// Shadow-named layers are passed here where id 84 used body layers. The stun
					// value comes from attrivalue[1], and the damage from attrivalue[0] scaled by
					// GetFinalPower.
					meteo.SetTargetInfo(bulletNum, "Solidier", "EnemyShadow", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GM_METEO.ToString()].attrivalue[0]), "Stun", 0, DataBase.Instance.runeInfoList[RUNELIST.GM_METEO.ToString()].attrivalue[1]);
				}
				if (enemyType == "enemy") {
					meteo.SetTargetInfo(bulletNum, "Solidier", "SolidierShadow", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GM_METEO.ToString()].attrivalue[0]), "Stun", 0, DataBase.Instance.runeInfoList[RUNELIST.GM_METEO.ToString()].attrivalue[1]);
				}
				meteo.SetCollider(UnityEngine.Vector3.zero, new UnityEngine.Vector3(72, 72, 0));
			}
			break;
		// Ids 92 and 93 share a target search for the most injured unit within range, where injury
		// is judged by hp divided by maxhp. They then either shield that unit (92) or heal it
		// (93).
		case 92:
		case 93:
			WorldBattle_Character char_obj = null;
			// The scan uses the list opposite to the one id 51 searches for targets. For "our"
			// that is solidierList, and for "enemy" it is AIsolidierList.
			if (enemyType == "our") {
				for (int i = 0; i < menuMng.npcMng.solidierList.Count; i++) {
					WorldBattle_Character s_char = menuMng.npcMng.solidierList[i];
					if (UnityEngine.Vector3.Distance(trans.localPosition, s_char.trans.localPosition) < range) {
						// Units at full health are skipped, so they can never be picked even when
						// they are the only ones in range.
						if (s_char.hp == s_char.maxhp)
							continue;
						if (char_obj == null)
							char_obj = s_char;
						else {
							// The comparison is strict. When two units have the same ratio, the
							// one earlier in the list is kept.
							if (char_obj.hp / char_obj.maxhp > s_char.hp / s_char.maxhp)
								char_obj = s_char;
						}
					}
				}
			}
			else if (enemyType == "enemy") {
				for (int i = 0; i < menuMng.npcMng.AIsolidierList.Count; i++) {
					WorldBattle_Character s_char = menuMng.npcMng.AIsolidierList[i];
					if (UnityEngine.Vector3.Distance(trans.localPosition, s_char.trans.localPosition) < range) {
						if (s_char.hp == s_char.maxhp)
							continue;
						if (char_obj == null)
							char_obj = s_char;
						else {
							if (char_obj.hp / char_obj.maxhp > s_char.hp / s_char.maxhp)
								char_obj = s_char;
						}
					}
				}
			}
			// With no injured unit in range, or an enemyType matching neither branch, the caster
			// targets itself.
			if (char_obj == null)
				char_obj = this;
			if (char_obj != null) {
				if (runename == 93)
					char_obj.HealHP(power * DataBase.Instance.runeInfoList[RUNELIST.GM_INTENSIVECAR.ToString()].attrivalue[0]);
				else if (runename == 92) {
					// The shield strength is power times attrivalue[0]. attrivalue[1] goes in the
					// second argument, and the shield is stored under the fixed name "runeshield".
					char_obj.SetShield("runeshield", DataBase.Instance.runeInfoList[RUNELIST.GM_HANDSHIELD.ToString()].attrivalue[1], (power * DataBase.Instance.runeInfoList[RUNELIST.GM_HANDSHIELD.ToString()].attrivalue[0]), 0, false);
				}
			}
			break;
		case 99:
			// Ice storm reuses the meteor bullet with ice effect sprites. It still passes
			// typeElemental.FIRE to Init. Unlike id 91 it never calls SetScopeCount.
			bulletNum = menuMng.bulletMng.ActiveBullet("meteo");
			if (bulletNum != -1) {
				WorldBattle_Bullet_Meteo meteo = menuMng.bulletMng.GetBulletMeteo(bulletNum);
				meteo.SetShooter("unit", null, this);
				meteo.SetEnemy(string.Empty, null, null);
				meteo.Init(typeElemental.FIRE, "m", searchAttackPos, searchAttackPos, menuMng.GetCollections("common_effect"), "iceelectric_", 12, 0.05f, true, false, false);
				meteo.SetUnder(menuMng.GetCollections("common_effect"), "under_iceelectric_", 11, 0.05f, 2, true);
				meteo.SetBoom(menuMng.GetCollections("common_effect"), "boom_ice_", 5, 0.1f, -1, false);
				meteo.SetBoomPos(UnityEngine.Vector3.up * 35);
				meteo.SetMeteo("ice", 1);
				meteo.SetScale(0.5f);
				if (enemyType == "our") {
					// Hits apply the "CreateIce" tag with attrivalue[1], in the slot where the
					// meteor passes its stun value.
					meteo.SetTargetInfo(bulletNum, "Solidier", "EnemyShadow", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_ICESTORM.ToString()].attrivalue[0]), "CreateIce", 0, DataBase.Instance.runeInfoList[RUNELIST.RP_ICESTORM.ToString()].attrivalue[1]);
				}
				if (enemyType == "enemy") {
					meteo.SetTargetInfo(bulletNum, "Solidier", "SolidierShadow", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_ICESTORM.ToString()].attrivalue[0]), "CreateIce", 0, DataBase.Instance.runeInfoList[RUNELIST.RP_ICESTORM.ToString()].attrivalue[1]);
				}
				meteo.SetCollider(UnityEngine.Vector3.zero, new UnityEngine.Vector3(72, 72, 0));
			}
			break;
		case 100:
			// Electric shock is set up without SetBoom or SetBoomPos, so only the falling and
			// under effects are configured. It uses a larger scale of 0.7.
			bulletNum = menuMng.bulletMng.ActiveBullet("meteo");
			if (bulletNum != -1) {
				WorldBattle_Bullet_Meteo meteo = menuMng.bulletMng.GetBulletMeteo(bulletNum);
				meteo.SetShooter("unit", null, this);
				meteo.SetEnemy(string.Empty, null, null);
				meteo.Init(typeElemental.FIRE, "m", searchAttackPos, searchAttackPos, menuMng.GetCollections("common_effect"), "electric_", 13, 0.05f, true, false, false);
				meteo.SetUnder(menuMng.GetCollections("common_effect"), "under_electric_", 10, 0.05f, 1, true);
				meteo.SetMeteo("electric", 0);
				meteo.SetScale(0.7f);
				// The scope count is read from attrivalue[3], and the stun value below from
				// attrivalue[2]. This row uses a different index layout from GM_METEO, which keeps
				// them at 2 and 1.
				meteo.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.RP_ELECTRICSHOCK.ToString()].attrivalue[3]);
				if (enemyType == "our") {
					meteo.SetTargetInfo(bulletNum, "Solidier", "EnemyShadow", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_ELECTRICSHOCK.ToString()].attrivalue[0]), "Stun", 0, DataBase.Instance.runeInfoList[RUNELIST.RP_ELECTRICSHOCK.ToString()].attrivalue[2]);
				}
				if (enemyType == "enemy") {
					meteo.SetTargetInfo(bulletNum, "Solidier", "SolidierShadow", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.RP_ELECTRICSHOCK.ToString()].attrivalue[0]), "Stun", 0, DataBase.Instance.runeInfoList[RUNELIST.RP_ELECTRICSHOCK.ToString()].attrivalue[2]);
				}
				meteo.SetCollider(UnityEngine.Vector3.zero, new UnityEngine.Vector3(72, 72, 0));
			}
			break;
		}
	}
}
