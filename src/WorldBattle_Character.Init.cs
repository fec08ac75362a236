/*
 * Builds one battle unit on a world battle map from a unit name, a grid cell and a side, resetting
 * every per-unit field so the same component can be set up again. Init first clears buffs, rune
 * values, status flags and effects, and places the unit on screen from its row and column. A
 * switch on the name then sets sprite offsets, frame counts, the collider, gauge positions and the
 * unit kind: hero ("char"), soldier ("solidier") or "child". The kind decides where stats come
 * from: soldier tables with a level and runes, hero tables with decoration bonuses, or a scaled
 * copy of another soldier's stats. Init then tags the body for its side, starts animation and
 * target search, and starts the repeating buff, rune and heal timers, one of which is
 * RuneSocketHeal.
 */
using UnityEngine;
using UDebug = UnityEngine.Debug;

public partial class WorldBattle_Character : MonoBehaviour
{
   
    //캐릭터(병사) 초기화 (성, 타워 초기화는 manager에서)
    public void Init(WorldBattle_Manager _menu, string name, int _row, int _col, string _enemyType = "our")
    {
        // Stops every Invoke and InvokeRepeating on this component, including the TimeCheckBuff,
        // RuneSocketHeal and GoblinWarriorCheck timers that Init registers below. Without this, a
        // second Init on the same object would run those timers twice over.
        CancelInvoke();

        // Per-life state goes first. Active buffs, the searched target, building references and
        // the movement path list are emptied so none of them carries over into the new unit.
        buffList.Clear();
        searchTrans = null;
        select_buildindex = string.Empty;
        enemyBuild = null;
        hereBuilding = null;
        enemyPostBuild = null;
        isHereing = false;
        nowottugi = 0;
        maxottugi = 0;
        dirLoadList.Clear();

        // createRow and createCol keep the spawn cell. myRow and myCol, set below, hold the same
        // values, and the screen position is computed from them.
        createRow = _row;
        createCol = _col;
        shieldlife = false;
        enemyChar = null;

        egnoreEnemy = false;

        // All rune percentages and flat values start at zero. Heroes and child units never reach
        // the RuneCheck call in the soldier branch, so for them these zeros stay unless another
        // call changes them.
        rune_blood_per = 0;
        rune_doublecall_per = 0;
        rune_bansa_per = 0;
        rune_elemental_attack_per = 0;
        rune_elemental_defence_per = 0;
        rune_doubleattack_per = 0;
        rune_hpheal_per = 0;

        // Skill cooldowns from before this call are dropped.
        skillCoolList.Clear();

        isDoubleCreate = false;

        rune_attackterm_ab = 0;
        rune_attackterm_per = 0;
        rune_movespeed_ab = 0;
        rune_movespeed_per = 0;

        rune_def_per = 0;
        rune_mdef_per = 0;

        rune_mpass_per=0;
        rune_ppass_per = 0;

        count_attack_egnoredef = 0;
        count_attack_egnoremdef = 0;

        // Bonus multipliers from runes, potions and guild start at zero.
        runepower_per = 0f;
        runepower_add = 0f;
        potionpower = 0f;

        guildpower = 0f;

        rune_ppass_per = 0f;
        rune_mpass_per = 0f;

        cooldown = 0f;
        finishGround = false;
        otherTarget = false;

        // The body sprite is shown at full opacity with a white tint, clearing any earlier tint or
        // fade. The isHide check near the end may lower the alpha again.
        sprite.gameObject.SetActive(true);
        sprite.color = Color.white;

        // Every hit, heal, status and shield effect, plus the destroy image, starts hidden.
        effect_hit.gameObject.SetActive(false);
        effect_heal.gameObject.SetActive(false);
        effect_head.gameObject.SetActive(false);
        effect_icicle.gameObject.SetActive(false);
        effect_burn.gameObject.SetActive(false);
        effect_stun.gameObject.SetActive(false);
        destroyimg.gameObject.SetActive(false);
        effect_shield.gameObject.SetActive(false);
        destroyEffect = false;

        noAttack = false;
        noMove = false;
        isHeadBomb = false;

        passdef = 0;
        passmdef = 0;
        menuMng = _menu;
        myRow = _row;
        myCol = _col;

        // _enemyType defaults to "our". "our" and "enemy" are the only values the code below
        // tests. Any other value gives soldiers level 1 and keeps the gauge sprite and tags from
        // before.
        enemyType = _enemyType;

        bashimg.gameObject.SetActive(false);
        bashsprite.gameObject.SetActive(false);

        // Status immunity flags are cleared. In the switch, gabbywarrior is the only case that
        // turns one back on.
        egnore_statebad = false;
        egnore_knockback = false;
        egnore_icicle = false;
        egnore_stun = false;
        egnore_burn = false;
        egnore_airbone = false;

        isTemper = false;
        isByeSprite = false;
        isBurn = false;
        isBuffEffecting = false;
        isInvincible = false;
        isDead = false;
        attackIndex = string.Empty;
        attackType = string.Empty;
        MAPTILE_ROW = 44;
        MAPTILE_COL = 32;
        // Both hp gauges start hidden.
        if (guage_back) guage_back.gameObject.SetActive(false);
        if (guage_in) guage_in.gameObject.SetActive(false);
        // The position tween is switched off before the position is set, so a tween still running
        // cannot move the unit away from its new cell.
        tweenPos.enabled = false;
        // Grid cell to local position: each column moves 17 units right from x 544, and each row
        // moves 14 units down from y -616. Row 2, column 3 gives (595, -644, 0).
        trans.localPosition = new Vector3(544 + (myCol * 17), -616 + (myRow * -14), 0);
        angle = 180;
        sprite.SortingOrder = (int)-trans.localPosition.y;//row 내림차순(row높을수록 물체는 아래 row낮을수록 물체는 위)
        // Continuing with row 2, the body order is 644, bashsprite is 645 and bashimg is 646, so
        // both bash layers always draw over this unit's own body.
        bashimg.SortingOrder = sprite.SortingOrder + 2;
        bashsprite.SortingOrder = sprite.SortingOrder + 1;
        sprite.transform.localScale=Vector3.one*0.7f;
        bashSpriteLife = false;
        hereClickTower = string.Empty;
        hereBuilding = null;
        // myname keeps the name passed in and drives the hero stat lookups. aniname starts equal
        // to it and may be overridden per case; reapermagic uses the "reaper" animation set.
        myname = name;
        aniname = name;
        aninum = 0;
        // The default state is idle. Soldier cases switch to walk and the skeleton case to show,
        // with spritename kept equal to the state.
        state = "idle";
        spritename = state;
        attackCheckNum = 0;
        // Melee by default; ranged cases set this back to true.
        isLongAttack = false;
        //이동방법 초기화
        AttackPossible();

        // effectHeight only picks the height and scale of destroyimg near the end. It stays 5
        // unless a case changes it, so hark and frank use the 5 setting.
        int effectHeight=5;
        nextAttack = -1;
        tribeType = UnitTribe.OTHER;
		// Each case fixes art and layout for one unit name. A name matching no case leaves type,
		// frame counts, offsets and collider as they were before this call, and the type test
		// below then follows that older type.
		switch (name)
        {
            // hark, frank, miho and drain are the hero cases. Each is type "char", ranged, plays
            // no voice, and has a 4-frame idle with 9-frame attack and walk.
            case "hark":
                tribeType = UnitTribe.OTHER;
                sprite.transform.localPosition=new Vector3(0,-11,0);
                attackCheckNum = 4;
                idlenum = 4;
                attacknum = 9;
                walknum = 9;
                type = "char";
                isLongAttack = true;
				spriteheight = 37;
                // The BoxCollider on the sprite is sized per unit. The gauges sit just above it,
                // and the stun effect sits lower on the body.
                sprite.GetComponent<BoxCollider>().center = new Vector3(0f, 48f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(44f, 68f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 58, 0f);
                guage_back.transform.localPosition = new Vector3(0, 58, 0f);

                effect_stun.transform.localPosition = new Vector3(0, 40, 0f);
                break;
			case "frank":
                tribeType = UnitTribe.OTHER;
                sprite.transform.localPosition=new Vector3(0,-13,0);
                attackCheckNum = 5;
                idlenum = 4;
                attacknum = 9;
                walknum = 9;
                type = "char";
                isLongAttack = true;
				spriteheight = 43;
                sprite.GetComponent<BoxCollider>().center = new Vector3(0f, 48f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(44f, 67f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 62, 0f);
                guage_back.transform.localPosition = new Vector3(0, 62, 0f);

                effect_stun.transform.localPosition = new Vector3(0, 47, 0f);
                break;
			case "miho":
                tribeType = UnitTribe.OTHER;
                sprite.transform.localPosition=new Vector3(0,-12,0);
                attackCheckNum = 6;
                idlenum = 4;
                attacknum = 9;
                walknum = 9;
                type = "char";
                isLongAttack = true;
				spriteheight = 36;
                sprite.GetComponent<BoxCollider>().center = new Vector3(0f, 42f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(44f, 63f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 56, 0f);
                guage_back.transform.localPosition = new Vector3(0, 56, 0f);
                effectHeight = 6;

                effect_stun.transform.localPosition = new Vector3(0, 32, 0f);
                break;

            case "drain":
                tribeType = UnitTribe.OTHER;
                sprite.transform.localPosition = new Vector3(0, -10, 0);
                attackCheckNum = 5;
                idlenum = 4;
                attacknum = 9;
                walknum = 9;
                type = "char";
                isLongAttack = true;
                spriteheight = 43;
                sprite.GetComponent<BoxCollider>().center = new Vector3(0f, 42f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(44f, 63f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 54, 0f);
                guage_back.transform.localPosition = new Vector3(0, 54, 0f);
                effectHeight = 6;
                effect_stun.transform.localPosition = new Vector3(0, 45, 0f);

                break;
            #region 병사맵 
            // Each soldier case plays a voice clip, sets the tribe and mySolNum, puts bashsprite
            // at the sprite's offset, and starts walking. All use a 3-frame idle except
            // reapermagic, which uses 2.
            case "shieldelemental":
                AudioManager.Instance.Play(43, false, "voice", 3, -1, false, 0f);
                tribeType = UnitTribe.ELEMENTAL;
                // mySolNum runs from 0 to 7 over the eight soldier cases, in the order they are
                // listed.
                mySolNum = 0;
                sprite.transform.localPosition = new Vector3(0, -13, 0);
                bashsprite.transform.localPosition = sprite.transform.localPosition;
                bashimg.transform.localPosition = new Vector3(5, 5, 0);
                attackCheckNum = 6;
                aniname = "shieldelemental";
                attacknum = 9;
                walknum = 8;
                idlenum = 3;
                state = "walk";
                spritename = "walk";
                type = "solidier";
                spriteheight = 27;
                sprite.GetComponent<BoxCollider>().center = new Vector3(0f, 34f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(42f, 48f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 41, 0f);
                guage_back.transform.localPosition = new Vector3(0, 41, 0f);
                effectHeight = 4;

                effect_stun.transform.localPosition = new Vector3(0, 21, 0f);

                break;
            case "goblinwarrior":
                AudioManager.Instance.Play(29, false, "voice", 3, -1, false, 0f);

                tribeType = UnitTribe.GOBLIN;
                mySolNum = 1;
                sprite.transform.localPosition = new Vector3(0, -16, 0);
                bashsprite.transform.localPosition = new Vector3(0, -16, 0);
                bashimg.transform.localPosition = new Vector3(3, 11, 0);
                attackCheckNum = 6;
                aniname = "goblinwarrior";
                attacknum = 9;
                walknum = 8;
                idlenum = 3;
                state = "walk";
                spritename = "walk";
                type = "solidier";
                spriteheight = 31;
                sprite.GetComponent<BoxCollider>().center = new Vector3(7f, 37f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(53f, 66f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 44, 0f);
                guage_back.transform.localPosition = new Vector3(0, 44, 0f);
                effectHeight = 5;

                effect_stun.transform.localPosition = new Vector3(0, 30, 0f);
                break;
            case "skeletonarcher":
                AudioManager.Instance.Play(44, false, "voice", 3, -1, false, 0f);

                tribeType = UnitTribe.SKELETON;
                mySolNum = 2;
                sprite.transform.localPosition = new Vector3(0, -9, 0);
                bashsprite.transform.localPosition = new Vector3(0, -9, 0);
                bashimg.transform.localPosition = new Vector3(1.5f, 12, 0);
                attackCheckNum = 7;
                aniname = "skeletonarcher";
                attacknum = 9;
                walknum = 8;
                idlenum = 3;
                state = "walk";
                spritename = "walk";
                type = "solidier";
                spriteheight = 30;
                isLongAttack = true;
                sprite.GetComponent<BoxCollider>().center = new Vector3(0, 37f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(40f, 60f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 44, 0f);
                guage_back.transform.localPosition = new Vector3(0, 44, 0f);
                effectHeight = 5;

                effect_stun.transform.localPosition = new Vector3(0, 30, 0f);
                break;
            case "goblinbig":
                AudioManager.Instance.Play(27, false, "voice", 3, -1, false, 0f);
                tribeType = UnitTribe.GOBLIN;
                mySolNum = 3;
                sprite.transform.localPosition = new Vector3(0, -39, 0);
                bashsprite.transform.localPosition = new Vector3(0, -39, 0);
                bashimg.transform.localPosition = new Vector3(1.3f, 16, 0);
                attackCheckNum = 5;
                aniname = "goblinbig";
                attacknum = 11;
                walknum = 10;
                idlenum = 3;
                state = "walk";
                spritename = "walk";
                type = "solidier";
                spriteheight = 40;
                sprite.GetComponent<BoxCollider>().center = new Vector3(-7, 85f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(57f, 68f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 37, 0f);
                guage_back.transform.localPosition = new Vector3(0, 37, 0f);
                effectHeight = 6;

                effect_stun.transform.localPosition = new Vector3(0, 34, 0f);
                // Only a goblinbig with the GB_MOVEMOVE rune equipped gets GoblinWarriorCheck,
                // called every second starting one second after Init. The CancelInvoke at the top
                // of Init stops it on the next Init.
                if (IsEquipRune(RUNELIST.GB_MOVEMOVE.ToString()))
                {
                    InvokeRepeating("GoblinWarriorCheck", 1f, 1f);
                }

                break;
            case "gabbywarrior":
                AudioManager.Instance.Play(34, false, "voice", 3, -1, false, 0f);

                tribeType = UnitTribe.GABBY;
                mySolNum = 4;
                sprite.transform.localPosition = new Vector3(0, -19, 0);
                bashsprite.transform.localPosition = new Vector3(0, -19, 0);
                bashimg.transform.localPosition = new Vector3(3, 12.5f, 0);
                attackCheckNum = 5;
                aniname = "gabbywarrior";
                attacknum = 9;
                walknum = 8;
                idlenum = 3;
                state = "walk";
                spritename = "walk";
                type = "solidier";
                spriteheight = 35;
                sprite.GetComponent<BoxCollider>().center = new Vector3(6, 52f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(40f, 60f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 54, 0f);
                guage_back.transform.localPosition = new Vector3(0, 54, 0f);
                effectHeight = 5;

                effect_stun.transform.localPosition = new Vector3(0, 34, 0f);
                // gabbywarrior is the only unit that starts with egnore_statebad set, right after
                // the reset to false above.
                egnore_statebad = true;

                break;
            case "goblinmagic":
                AudioManager.Instance.Play(28, false, "voice", 3, -1, false, 0f);

                tribeType = UnitTribe.GOBLIN;
                mySolNum = 5;
                sprite.transform.localPosition = new Vector3(0, -15, 0);
                bashsprite.transform.localPosition = new Vector3(0, -15, 0);
                bashimg.transform.localPosition = new Vector3(1, 11, 0);
                attackCheckNum = 5;
                aniname = "goblinmagic";
                attacknum = 9;
                walknum = 8;
                idlenum = 3;
                state = "walk";
                spritename = "walk";
                type = "solidier";
                spriteheight = 34;
                isLongAttack = true;
                sprite.GetComponent<BoxCollider>().center = new Vector3(0f, 37f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(52f, 74f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 53, 0f);
                guage_back.transform.localPosition = new Vector3(0, 53, 0f);
                effectHeight = 5;

                effect_stun.transform.localPosition = new Vector3(0, 34, 0f);
                break;
            case "mummybig":
                AudioManager.Instance.Play(39, false, "voice", 3, -1, false, 0f);

                tribeType = UnitTribe.MUMMY;
                mySolNum = 6;
                sprite.transform.localPosition = new Vector3(0, -21, 0);
                bashsprite.transform.localPosition = new Vector3(0, -21, 0);
                bashimg.transform.localPosition = new Vector3(0, 16, 0);
                attackCheckNum = 5;
                aniname = "mummybig";
                attacknum = 8;
                walknum = 11;
                idlenum = 3;
                state = "walk";
                spritename = "walk";
                type = "solidier";
                spriteheight = 35;
                sprite.GetComponent<BoxCollider>().center = new Vector3(0, 54f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(65f, 60f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 55, 0f);
                guage_back.transform.localPosition = new Vector3(0, 55, 0f);
                effectHeight = 6;

                effect_stun.transform.localPosition = new Vector3(0, 38, 0f);

                break;
            case "reapermagic" :
                AudioManager.Instance.Play(12, false, "voice", 3, -1, false, 0f);
                tribeType = UnitTribe.SKELETON;
                mySolNum = 7;
                sprite.transform.localPosition = new Vector3(0, -2, 0);
                bashsprite.transform.localPosition = new Vector3(0, -2, 0);
                bashimg.transform.localPosition = new Vector3(0, 27, 0);
                attackCheckNum = 5;
                aniname = "reaper";
                attacknum = 9;
                walknum = 8;
                idlenum = 2;
                state = "walk";
                spritename = "walk";
                type = "solidier";
                spriteheight = 35;
                isLongAttack = true;
                sprite.GetComponent<BoxCollider>().center = new Vector3(0, 37f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(57f, 80f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 68, 0f);
                guage_back.transform.localPosition = new Vector3(0, 68, 0f);
                effectHeight = 6;
                effect_stun.transform.localPosition = new Vector3(0, 53, 0f);
                break;
            // skeleton is the single "child" case. It starts in the 12-frame show state with no
            // idle frames, faces angle 45 instead of 180, and is melee.
            case "skeleton":
                AudioManager.Instance.Play(12, false, "voice", 45, -1, false, 0f);

                tribeType = UnitTribe.SKELETON;
                sprite.transform.localPosition = new Vector3(0, -6, 0);
                bashsprite.transform.localPosition = new Vector3(0, -6, 0);
                bashimg.transform.localPosition = new Vector3(0, 27, 0);
                attackCheckNum = 5;
                aniname = "skeleton";
                shownum = 12;
                attacknum = 7;
                walknum = 8;
                idlenum = 0;
                state = "show";
                spritename = "show";
                angle = 45;
                type = "child";
                spriteheight = 35;
                isLongAttack = false;
                sprite.GetComponent<BoxCollider>().center = new Vector3(0, 48f, 0f);
                sprite.GetComponent<BoxCollider>().size = new Vector3(57f, 52f, 1f);
                guage_in.transform.localPosition = new Vector3(0, 45, 0f);
                guage_back.transform.localPosition = new Vector3(0, 45, 0f);
                effectHeight = 6;

                effect_stun.transform.localPosition = new Vector3(0, 30, 0f);
                // Its stats are not read from a skeleton row. They are copied from reapermagic at
                // the saved reapermagic level, with power, hp, def and mdef scaled by the first
                // value of the RP_MARIONETTE rune; move and attack speed are copied unscaled.
                attackPMType = "p";
                // With a scale of 0.5 and a reapermagic hp of 200, inithp, hp and maxhp all become
                // 100. No rune bonus is added later for child units.
                float hppersent = DataBase.Instance.runeInfoList[RUNELIST.RP_MARIONETTE.ToString()].attrivalue[0];
                initpower = DataBase.Instance.solidierStatList["reapermagic_" + SaveLoadManager.Instance.GetSolidierLevel("reapermagic")].power * hppersent;
                power = initpower;
                beforepower = initpower;
                initmovespeed = DataBase.Instance.solidierStatList["reapermagic_" + SaveLoadManager.Instance.GetSolidierLevel("reapermagic")].movespeed;
                movespeed = initmovespeed;
                beforemovespeed = initmovespeed;
                initattackspeed = DataBase.Instance.solidierStatList["reapermagic_" + SaveLoadManager.Instance.GetSolidierLevel("reapermagic")].attackspeed;
                attackspeed = initattackspeed;
                beforeattackspeed = initattackspeed;
                // Range starts at 0 here; the child branch below replaces it with the melee range
                // 28.
                initrange = 0;
                range = initrange;
                beforerange = initrange;
                inithp = DataBase.Instance.solidierStatList["reapermagic_" + SaveLoadManager.Instance.GetSolidierLevel("reapermagic")].hp * hppersent;
                hp = inithp;
                maxhp = inithp;
                initdef = DataBase.Instance.solidierStatList["reapermagic_" + SaveLoadManager.Instance.GetSolidierLevel("reapermagic")].def * hppersent;
                def = initdef;

                initmdef = DataBase.Instance.solidierStatList["reapermagic_" + SaveLoadManager.Instance.GetSolidierLevel("reapermagic")].mdef * hppersent;
                mdef = initmdef;
                elemental = typeElemental.NONE;

                break;
            #endregion
         }
        //캐릭터 정보
        if (type == "solidier")
        {
            // Enemies read the soldier level from the world battle level table by soldier number,
            // and our side reads it from save data. Any other side keeps 1.
            int solLv = 1;
            if (enemyType == "enemy")
                solLv = CommonValue.Instance.worldbattle_solidier_level[CommonValue.Instance.GetSolidierNum(name)];
            else if (enemyType == "our")
                solLv = SaveLoadManager.Instance.GetSolidierLevel(name);

            // A level of 0 is raised to 1, so the stat key always carries a level of at least 1,
            // such as "goblinwarrior_1".
            if (solLv == 0) solLv = 1;

            // Soldier stats come from the row keyed name + "_" + level; at level 3, goblinmagic
            // reads "goblinmagic_3". Attack type, element and wbtype come from the info row keyed
            // by the bare name.
            attackPMType = DataBase.Instance.solidierInfoList[name].attacktype;
            initpower = DataBase.Instance.solidierStatList[name + "_" + solLv].power;
            // goblinbig's power is doubled before it is copied into power and beforepower, so all
            // three hold the doubled value.
            if (myname == "goblinbig")
            {
                initpower *= 2;
            }
            power = initpower;
            beforepower = initpower;
            initmovespeed = DataBase.Instance.solidierStatList[name + "_" + solLv].movespeed;
            movespeed = initmovespeed;
            beforemovespeed = initmovespeed;
            initattackspeed = DataBase.Instance.solidierStatList[name + "_" + solLv].attackspeed;
            attackspeed = initattackspeed;
            beforeattackspeed = initattackspeed;
            // Table range is divided by 3, so 90 becomes 30. For melee soldiers, range is replaced
            // by 28 after RuneCheck, while initrange keeps this divided value.
            initrange = (DataBase.Instance.solidierStatList[name + "_" + solLv].range) / 3;
            range = initrange;
            beforerange = range;
            inithp = DataBase.Instance.solidierStatList[name + "_" + solLv].hp;
            hp = inithp;
            maxhp = inithp;

            elemental = typeElemental.NONE;
            // An element string other than the four listed leaves the unit at NONE.
            switch (DataBase.Instance.solidierInfoList[name].elemental)
            {
                case "air":
                    elemental = typeElemental.AIR;
                    break;
                case "earth":
                    elemental = typeElemental.EARTH;
                    break;
                case "water":
                    elemental = typeElemental.WATER;
                    break;
                case "fire":
                    elemental = typeElemental.FIRE;
                    break;
            }

            initdef = DataBase.Instance.solidierStatList[name + "_" + solLv].def;
            def = initdef;

            initmdef = DataBase.Instance.solidierStatList[name + "_" + solLv].mdef;
            mdef = initmdef;

            wbtype = DataBase.Instance.solidierInfoList[name].wbtype;

            //룬체크
            RuneCheck(name);

            // Max hp is rebuilt after RuneCheck from inithp, the rune hp percentage and the flat
            // rune hp value, and hp starts full. With inithp 100, rune_hp_per 0.2 and rune_hp_ab
            // 10, maxhp and hp become 130.
            maxhp = inithp + ((inithp) * rune_hp_per + rune_hp_ab);
            hp = maxhp;
            if (!isLongAttack)
            {
                range = 28;
                beforerange = range;
            }
        }
        else if (type == "char")//기사인지 체크
        {
            // Heroes take attack type, range and element from the hero info table, and the rest
            // from the stat row myname + "_" + saved hero level.
            attackPMType = DataBase.Instance.charInfoList[myname].attacktype;
            elemental = typeElemental.NONE;
            initpower = DataBase.Instance.charStatList[myname + "_" + SaveLoadManager.Instance.GetCharLevel(myname)].power;

            // Decoration bonuses are fractions of the unmodified table power, so they add rather
            // than compound. A fire hero with base 100, hero_power 0.1 and all_power_fire 0.05
            // gets 100 + 10 + 5 = 115, and only the bonus for the hero's own element applies.
            float powerbase = initpower;
            initpower += powerbase * SaveLoadManager.Instance.GetDecoStat("hero_power");
            switch (DataBase.Instance.charInfoList[myname].elemental) {
                case "air":
                    elemental = typeElemental.AIR;
                    initpower += powerbase * SaveLoadManager.Instance.GetDecoStat("all_power_air");
                    break;
                case "earth":
                    elemental = typeElemental.EARTH;
                    initpower += powerbase * SaveLoadManager.Instance.GetDecoStat("all_power_earth");
                    break;
                case "water":
                    elemental = typeElemental.WATER;
                    initpower += powerbase * SaveLoadManager.Instance.GetDecoStat("all_power_water");
                    break;
                case "fire":
                    elemental = typeElemental.FIRE;
                    initpower += powerbase * SaveLoadManager.Instance.GetDecoStat("all_power_fire");
                    break;
            }

            power = initpower;
            beforepower = initpower;
            // Every hero moves at a fixed 80 rather than a table value.
            initmovespeed = 80;
            movespeed = initmovespeed;
            beforemovespeed = initmovespeed;
            initattackspeed = DataBase.Instance.charStatList[myname + "_" + SaveLoadManager.Instance.GetCharLevel(myname)].attackspeed;
            attackspeed = initattackspeed;
            beforeattackspeed = initattackspeed;
            // Hero range is read from the info table, not the stat row, and is divided by 3 like
            // soldier range.
            initrange = (DataBase.Instance.charInfoList[myname].range) / 3;
            range = initrange;
            beforerange = initrange;
            inithp = DataBase.Instance.charStatList[myname + "_" + SaveLoadManager.Instance.GetCharLevel(myname)].hp;

            // The hp decoration bonus is also a fraction of the base: 200 with hero_hp 0.25 gives
            // 250. Heroes get no rune hp bonus because RuneCheck is not called for them.
            float hpbase = inithp;
            inithp += hpbase * SaveLoadManager.Instance.GetDecoStat("hero_hp");

            maxhp = inithp;
            hp = maxhp;
            initdef = DataBase.Instance.charStatList[myname + "_" + SaveLoadManager.Instance.GetCharLevel(myname)].def;
            def = initdef;

            initmdef = DataBase.Instance.charStatList[myname + "_" + SaveLoadManager.Instance.GetCharLevel(myname)].mdef;
            mdef = initmdef;
            // wbtype is "near" for every hero, even though all four hero cases are ranged.
            wbtype = "near";
			
        }
        else if (type == "child")
        {
            // Child stats were already set in the switch; only the melee range 28 and wbtype are
            // added here.
            if (!isLongAttack)
            {
                range = 28;
                beforerange = range;
            }
            wbtype = "near";
        }

        // findrange is the distance used to look for targets. Ranged units look only as far as
        // they can hit. All others look 66 out, which is beyond the melee range 28, so melee units
        // notice targets before they are in reach.
        if (isLongAttack)
        {
            findrange = range;
        }
        else
        {
            findrange = 66;
        }

        // The side picks the hp gauge sprite and the tags on the "img" and "shadow" children.
        switch (enemyType)
        {
            case "our":
                guage_in.SetSprite("hp_worldyellow");
                trans.Find("img").tag = "world_solidier_body";
                trans.Find("shadow").tag = "world_solidier_shadow";
                break;

            case "enemy":
                guage_in.SetSprite("hp_worldgray");
                trans.Find("img").tag = "world_enemy_body";
                trans.Find("shadow").tag = "world_enemy_shadow";
                break;
        }

        // destroyimg height and scale follow effectHeight: 4 gives y 28 at scale 0.4, 5 gives y 35
        // at 0.5, and 6 gives y 40 at 0.6.
        if (effectHeight == 5)
        {
            destroyimg.transform.localPosition = new Vector3(0f, 35f, 0f);
            destroyimg.transform.localScale = Vector3.one * 0.5f;
        }
        else if (effectHeight == 4)
        {
            destroyimg.transform.localPosition = new Vector3(0f, 28f, 0f);
            destroyimg.transform.localScale = Vector3.one * 0.4f;
        }
        else if (effectHeight == 6)
        {
            destroyimg.transform.localPosition = new Vector3(0f, 40f, 0f);
            destroyimg.transform.localScale = Vector3.one * 0.6f;
        }

        // Symbol markers sit 16 above the gauge and start hidden. For hark, whose gauge is at 58,
        // they go to 74.
        for (int i = 0; i < symbolObj.Length; i++)
        {
            symbolObj[i].transform.localPosition = new Vector3(0, guage_in.transform.localPosition.y + 16, 0f);
            symbolObj[i].gameObject.SetActive(false);
        }
        symbolLine.gameObject.SetActive(false);

        // Runs after every per-unit offset and sorting order above is in place.
        SetSpriteOrder();

        //타겟 검출
        StartCoroutine("AnimationLoop");
        // Animation and target search start only after stats, range and findrange are final.
        SetFindTarget();

        // Setting name on a component renames its GameObject, for example to "enemy_goblinmagic".
        base.name = enemyType + "_" + myname;

        // TimeCheckBuff runs every 0.1 seconds, starting 0.1 seconds after Init, for every unit
        // kind.
        InvokeRepeating("TimeCheckBuff", 0.1f, 0.1f);

        // The head effect sits 4 units above the back gauge; for frank that is 62 + 4 = 66.
        if (effect_head)
            effect_head.transform.localPosition = guage_back.transform.localPosition + Vector3.up * 4;

        // rune_hpheal_per was reset to 0 at the top of Init, so this 3-second heal timer starts
        // only if a call made after that reset left it positive.
        if (rune_hpheal_per > 0)
            InvokeRepeating("RuneSocketHeal", 3f, 3f);


        // isHide is not reset by Init, so a unit already marked hidden is drawn at 10% opacity
        // with its shadow renderer turned off.
        if (isHide == true)
        {
            isHide = true;
            sprite.color = new Color(1, 1, 1, 0.1f);
            shadowSprite.GetComponent<MeshRenderer>().enabled = false;
        }

        // With GABY_OTTOGI equipped, the counter restarts at 0 and the limit is the rune's fourth
        // value cast to int, so 3.7 would give 3. Without the rune, both stay at the 0 set at the
        // top.
        if (IsEquipRune(RUNELIST.GABY_OTTOGI.ToString()))
        {
            //게이비 갓 갯수
            nowottugi = 0;
            maxottugi = (int)DataBase.Instance.runeInfoList[RUNELIST.GABY_OTTOGI.ToString()].attrivalue[3];
        }

        // These offsets are recorded last, after every case and adjustment, so they hold this
        // unit's own layout as baselines.
        beforeSpriteY = sprite.transform.localPosition.y;
        beforeSpritePos = sprite.transform.localPosition;
        beforePingPos = bashimg.transform.localPosition;
        beforePingScale = bashimg.transform.localScale;
    }

    /// <summary>
    /// Timer body that Init starts when rune_hpheal_per is positive. Each call skips healing while
    /// a NOSKILL buff is active, and otherwise heals a share of inithp: inithp 200 and
    /// rune_hpheal_per 0.05 give 10 per 3-second tick. It reads inithp, so the rune hp bonus added
    /// to maxhp does not raise the heal.
    /// </summary>
    protected void RuneSocketHeal()
    {
        if (IsBuff(UnitBuffType.NOSKILL))
            return;

        HealHP(inithp * rune_hpheal_per);
    }
}
