/*
 * Drives one battle unit's health, death and targeting. Damage enters through SetHp, which builds
 * a reduction share from tribe runes, elemental matchups and building or name bonuses, multiplies
 * the armour terms into one factor and scales the result by the attacker's penetration. It then
 * drains any shield and either revives the unit or calls RealDeadStart, which buffs nearby kin and
 * starts the DestroyEffect coroutine that fades the unit out and deactivates it. Move orders
 * arrive through SetHereGround and end with SetFinishGround, while SetFindTarget picks a unit or
 * building by wbtype and starts the walk toward it. The methods share searchTrans and
 * searchSolScript for the unit target, select_buildindex for the building target, and grid cells
 * stored column first, row second.
 */
using System.Collections;
using UnityEngine;

public partial class WorldBattle_Character : MonoBehaviour
{

    /// <summary>
    /// Records a move order toward a building or a ground cell and starts it at once unless the
    /// unit is airborne or disabled. Units on the "enemy" side ignore the call entirely. Every flag
    /// is reset first so a new order replaces any half-finished one, including one still waiting
    /// for its move to start.
    /// </summary>
    public void SetHereGround(bool s, WorldBattle_Building _build, string _hereClickTower, int hererow, int herecol)
    {
        if (enemyType == "enemy")
            return;

        // Stays false while the order is stored but not yet started; FindHere sets it to true when
        // the move actually begins.
        callFindHere = false;

        isHereing = true;
        finishGround = false;
        hereMoveStart = false;

        hereBuilding = _build;
        hereClickTower = _hereClickTower;

        // HerePoint keeps the column at index 0 and the row at index 1, the reverse of the
        // parameter order. The wake branch in Update passes them back as HerePoint[1],
        // HerePoint[0] so the values line up again.
        HerePoint[0] = herecol;
        HerePoint[1] = hererow;
        
        // Uses Unity's object truth test, so a destroyed building counts as absent and the
        // building target fields keep their earlier values.
        if (hereBuilding)
        {
            enemyBuild = hereBuilding.gameObject;
            selectBuildScript = enemyBuild.GetComponent<WorldBattle_Building>();
        }

        // Dropping the current unit target lets the order take over from whatever the unit was
        // chasing.
        searchTrans = null;
        searchSolScript = null;

        // In these states the order stays stored and callFindHere stays false. The wake case in
        // Update re-issues the order from the stored fields once the sprite has landed.
        if (state == "sky" || state == "stun" || state == "icicle" || state == "knockback")
            return;

        FindHere();
    }

    /// <summary>
    /// Starts the stored order by stopping movement and entering "findtarget". A building takes
    /// precedence over the "ground" tag. With neither, the unit stays in "findtarget" and no move
    /// is started.
    /// </summary>
    private void FindHere()
    {
        callFindHere = true;

        SetPosZero();
        SetState("findtarget");

        if (hereBuilding != null)
            HereGoBuilding();
        else if (hereClickTower == "ground")
            HereGoGround();
    }

    /// <summary>
    /// Ends a move order by clearing its fields and setting the unit's intended state to walk. The
    /// route is only resumed right away if the current state is already "walk". In any other state
    /// the unit keeps doing what it is doing and only realstate and dirstate carry the walk.
    /// </summary>
    public void SetFinishGround()
    {
        if (enemyType == "enemy")
            return;

        isHereing = false;
        finishGround = true;

        hereBuilding = null;
        hereClickTower = string.Empty;

        realstate = "walk";
        dirstate = realstate;

        // Clearing the attack fields and the unit target before MoveRoad keeps the resumed walk
        // from re-targeting the previous foe.
        if (state == "walk")
        {
            attackType = string.Empty;
            attackIndex = string.Empty;

            searchTrans = null;
            searchSolScript = null;

            MoveRoad();
        }
    }

    /// <summary>
    /// Returns myname unless it matches one of the first four entries of Constants.NAMELIST_CHAR,
    /// in which case it returns an empty string. As a result, any two characters matching those
    /// four entries compare equal here, which matters for the kin check in RealDeadStart.
    /// </summary>
    public string GetAnimalName()
    {
        for(int i=0; i < 4; i++)
        {
            if(myname == Constants.NAMELIST_CHAR[i])
                return string.Empty;
        }
        return myname;
    }

    public void SetCounting(bool l)
    {
        isCounting = l;
    }

    public bool GetCounting()
    {
        return isCounting;
    }

    /// <summary>
    /// Stops the unit and clears the destroyEffect guard, so that DestroyEffect can run again if
    /// this object is reactivated later.
    /// </summary>
    private void OnDisable()
    {
        SetPosZero();
        destroyEffect = false;
    }

    /// <summary>
    /// Coroutine that shows the head effect for _time seconds, then spawns a "boom" bullet at the
    /// unit's position. Only one runs at a time because of the isHeadBomb guard. The animation is
    /// started by name so that the same string can stop it at the end.
    /// </summary>
    public IEnumerator HeadBombSet(float _time, float _damage)
    {
        if (isHeadBomb)
            yield break;

            isHeadBomb = true;
        
            effect_head.gameObject.SetActive(true);
            StartCoroutine("HeadBombAni");

            yield return new WaitForSeconds(_time);

            // ActiveBullet gives -1 when no bullet can be taken. In that case no explosion
            // happens, but the head effect is still hidden and the guard is cleared below.
            bulletNum = menuMng.bulletMng.ActiveBullet("boom");

            if(bulletNum != -1)
            {
                WorldBattle_Bullet_Bomb boombullet = menuMng.bulletMng.GetBulletBomb(bulletNum);

                boombullet.SetShooter("building", null, null);
                boombullet.SetEnemy(string.Empty, null, null);

                boombullet.Init(typeElemental.NONE, "p", trans.localPosition, Vector3.zero, menuMng.GetCollections("common_effect"), "explosion2_", 11, 0.05f, true, false, false);

                // The bullet is aimed at the opposite side's shadow layer. For example, a unit on
                // the "our" side hits "EnemyShadow". A side value other than "our" or "enemy"
                // leaves the target info unset.
                if(enemyType == "our")
                    boombullet.SetTargetInfo(bulletNum, "Solidier", "EnemyShadow", false, _damage, string.Empty, 0f,0f);
                else if (enemyType == "enemy")
                    boombullet.SetTargetInfo(bulletNum, "Solidier", "SolidierShadow", false, _damage, string.Empty, 0f, 0f);

                boombullet.SetScale(0.3f);
                boombullet.SetSpritePos(Vector3.up * 30f);
                boombullet.SetCollider(Vector3.zero, new Vector3(72f,40f,1f));
                
            }
        
        // Runs whether or not a bullet was spawned, so the effect and the flag always reset after
        // the wait.
        effect_head.gameObject.SetActive(false);
        StopCoroutine("HeadBombAni");

        isHeadBomb = false;
    }

    /// <summary>
    /// Loops the four head frames, 0 to 3, at 0.05 seconds each, until HeadBombSet stops it by
    /// name.
    /// </summary>
    private IEnumerator HeadBombAni()
    {
        int i = 0;
        while(true)
        {
            effect_head.SetSprite("bighook_" + i);
            yield return new WaitForSeconds(0.05f);
            i++;
            if (i > 3)
                i = 0;
        }

    }

    /// <summary>
    /// Adds heal to hp and caps it at maxhp, unless the unit is dead or has the HURT buff. For
    /// example, hp 80, maxhp 100 and heal 30 give 110, which is clamped to 100, so the gauge width
    /// becomes 1. The gauge is shown but no hide timer is scheduled here, unlike in SetHp.
    /// </summary>
    public void HealHP(float heal)
    {
        if (isDead)
            return;

        if(IsBuff(UnitBuffType.HURT))
        {
            return;
        }

        guage_back.gameObject.SetActive(true);
        guage_in.gameObject.SetActive(true);

        hp += heal;

        if (hp > maxhp)
            hp = maxhp;
        
        r.x = 0f;
        r.y = 0f;
        r.width = hp / maxhp;
        r.height = 1f;

        // Starting HealEffect only when the heal effect object is inactive keeps repeated heals
        // from stacking effect coroutines.
        if (!effect_heal.gameObject.activeSelf)
            StartCoroutine("HealEffect");


        guage_in.ClipRect = r; ;
    }

    /// <summary>
    /// Applies one hit. The raw damage is multiplied by a defence factor and then by one plus the
    /// attacker's penetration, the result is taken from the shield first and then from hp, and
    /// lethal damage runs through the revive chances before death. Invincible or dead units, and
    /// any call while loadResult is set, take nothing.
    /// </summary>
    public void SetHp(WorldBattle_Character attacker, WorldBattle_Building attackbuild, string _attackLength, string _attackPMType, float damage, float damagereduce, bool egnoredef, bool egnoremdef)
    {
        
        if(isDead || menuMng.loadResult || isInvincible)
            return;

        // Any hit clears the CHAOS buff through DeleteBuffTimeZero before the damage is worked
        // out.
        DeleteBuffTimeZero(UnitBuffType.CHAOS);

        // A unit on the "our" side drops a dead remembered foe and then remembers its attacker as
        // enemyChar. SetFindTarget later prefers that attacker, unless egnoreEnemy was set by the
        // storagetower strategy.
        if (enemyType == "our")
        {
            if (targetEnemy && enemyChar != null && enemyChar.GetDead())
            {
                targetEnemy = false;
                enemyChar = null;
            }

            if (attacker != null)
            {
                if (attacker.enemyType == "enemy" && !egnoreEnemy)
                {
                    enemyChar = attacker;
                }
            }
        }
        
        // Random.Range with integer bounds returns 0 or 1 here, so each of the two hit sounds
        // plays about half the time.
        rand = Random.Range(0, 2);
        if (rand == 0)
            AudioManager.Instance.Play(70, false, "effect", 3, -1, false, 0f);
        else
            AudioManager.Instance.Play(71, false, "effect", 3, -1, false, 0f);


        // Cancelling first restarts the five-second hide timer, so the gauge stays visible until
        // five seconds after the last hit.
        CancelInvoke("DisableGuage");
        EnableGuage();
        Invoke("DisableGuage", 5f);

        // pdef collects extra reduction shares. It enters the factor below as (1 - (pdef +
        // damagereduce)), so a positive value lowers damage and a negative value raises it.
        float pdef = 0f;
        

        if(attacker != null)
        {
            // Only the highest equipped rank of the attacker's duel rune for this unit's tribe
            // counts, because the checks go from rank 5 down and stop at the first match. Its
            // attrivalue[0] is added to pdef, and the sign of that value decides which way it
            // moves damage.
            switch(tribeType)
            {
                case UnitTribe.GOBLIN:
                    if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_GOBLIN5]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_GOBLIN5]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_GOBLIN4]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_GOBLIN4]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_GOBLIN3]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_GOBLIN3]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_GOBLIN2]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_GOBLIN2]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_GOBLIN1]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_GOBLIN1]].attrivalue[0];
                    break;

                case UnitTribe.SKELETON:
                    if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_SKELETON5]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_SKELETON5]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_SKELETON4]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_SKELETON4]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_SKELETON3]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_SKELETON3]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_SKELETON2]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_SKELETON2]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_SKELETON1]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_SKELETON1]].attrivalue[0];
                    break;

                case UnitTribe.GABBY:
                    if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_GABBY5]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_GABBY5]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_GABBY4]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_GABBY4]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_GABBY3]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_GABBY3]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_GABBY2]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_GABBY2]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_GABBY1]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_GABBY1]].attrivalue[0];
                    break;

                case UnitTribe.MUMMY:
                    if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_MUMMY5]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_MUMMY5]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_MUMMY4]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_MUMMY4]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_MUMMY3]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_MUMMY3]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_MUMMY2]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_MUMMY2]].attrivalue[0];
                    else if (attacker.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.DUEL_MUMMY1]))
                        pdef += DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.DUEL_MUMMY1]].attrivalue[0];
                    break;

            }

            // An elemental advantage sets _elementalReduce to -0.2, which makes the factor (1 -
            // (-0.2)) = 1.2. A disadvantage sets it to +0.2, which gives 0.8. Advantages run AIR
            // over EARTH, EARTH over WATER, FIRE over AIR and WATER over FIRE. In either matchup
            // the attacker's rune_elemental_attack_per is subtracted from pdef.
            _elementalReduce = 0f;

            switch(attacker.elemental)
            {
                case typeElemental.AIR:
                    if (elemental == typeElemental.EARTH)
                    {
                        _elementalReduce -= 0.2f;
                        if (attacker)
                            pdef -= attacker.rune_elemental_attack_per;
                    }

                    if (elemental == typeElemental.FIRE)
                    {
                        _elementalReduce += 0.2f;
                        if (attacker)
                            pdef -= attacker.rune_elemental_attack_per;
                    }
                    break;

                case typeElemental.EARTH:
                    if (elemental == typeElemental.WATER)
                    {
                        _elementalReduce -= 0.2f;
                        if (attacker)
                            pdef -= attacker.rune_elemental_attack_per;
                    }

                    if (elemental == typeElemental.AIR)
                    {
                        _elementalReduce += 0.2f;
                        if (attacker)
                            pdef -= attacker.rune_elemental_attack_per;
                    }
                    break;

                case typeElemental.FIRE:
                    if (elemental == typeElemental.AIR)
                    {
                        _elementalReduce -= 0.2f;
                        if (attacker)
                            pdef -= attacker.rune_elemental_attack_per;
                    }

                    if (elemental == typeElemental.WATER)
                    {
                        _elementalReduce += 0.2f;
                        if (attacker)
                            pdef -= attacker.rune_elemental_attack_per;
                    }
                    break;

                case typeElemental.WATER:
                    if (elemental == typeElemental.FIRE)
                    {
                        _elementalReduce -= 0.2f;
                        if (attacker)
                            pdef -= attacker.rune_elemental_attack_per;
                    }

                    if (elemental == typeElemental.EARTH)
                    {
                        _elementalReduce += 0.2f;
                        if (attacker)
                            pdef -= attacker.rune_elemental_attack_per;
                    }
                    break;
            }

            // The defender's elemental defence rune applies to any elemental matchup, favourable
            // or not, but not to a neutral one.
            if (_elementalReduce != 0f)
                pdef += rune_elemental_defence_per;

            // GB_FIGHT takes its second attribute, attrivalue[1], off pdef, which makes the hit
            // stronger when that value is positive.
            if (attacker.IsEquipRune("GB_FIGHT"))
            {
                pdef -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_FIGHT]].attrivalue[1];
            }

        }

        // goblinbig gains 0.2 of reduction only against arrowtower and boomtower hits, while
        // mummybig gains 0.15 against every hit.
        if (myname == "goblinbig" && attackbuild != null)
        {
            if (attackbuild.GetBuildName() == "arrowtower" || attackbuild.GetBuildName() == "boomtower")
                pdef += 0.2f;
        }

        if (myname == "mummybig")
            pdef += 0.15f;

        // The factor stays 1, meaning no reduction, when the attack type is neither "m" nor "p",
        // when the matching defence is ignored, or when the CHANGE_DEF_POWER or CHANGE_MDEF_POWER
        // buff is active. As an example with def 0.3, rune_def_per 0.1, guild and buff shares 0,
        // pdef plus damagereduce 0.05 and an elemental advantage, the factor is 0.7 × 0.9 × 0.95 ×
        // 1.2, which is about 0.718.
        float tempconn = 1f;
        if (_attackPMType == "m" && !egnoremdef && !IsBuff(UnitBuffType.CHANGE_MDEF_POWER))
        {
            tempconn = ((1f - mdef) * ((1f - rune_mdef_per) * (1f - guild_mdef_per) * (1f - (buff_damagereduce_per + buff_mdef_per)) * (1f - (pdef + damagereduce)) * (1f - _elementalReduce)));
        }
        else if (_attackPMType == "p" && !egnoredef && !IsBuff(UnitBuffType.CHANGE_DEF_POWER))
        {
            // The physical branch multiplies in buff_def_per, while the magic branch above
            // multiplies in buff_mdef_per.
            tempconn = ((1f - def) * ((1f - rune_def_per) * (1f - guild_def_per) * (1f - (buff_damagereduce_per + buff_def_per)) * (1f - (pdef + damagereduce)) * (1f - _elementalReduce)));
        }

        // Penetration from the attacker scales the reduced damage up by (1 + passdef). Continuing
        // the example, 100 damage times 0.718 times 1.1 is about 79.
        float passdef = 0f;
        if (attacker != null)
        {
            if (_attackPMType == "m")
            {
                passdef += attacker.passmdef + attacker.rune_mpass_per;
            }
            else if (_attackPMType == "p")
            {
                passdef += attacker.passdef + attacker.rune_ppass_per;
            }
        }

        // A multiplier of exactly zero means full reduction, so no damage is dealt.
        if(tempconn != 0)
            damage *= tempconn * (1f + passdef);
        else
            damage = 0;

        // Defence runes see the final damage before the shield or hp is touched.
        DefenceRune(attacker, attackbuild, damage, _attackPMType);

        // The shield absorbs damage first. If it breaks, the overflow carries on as the new
        // damage. For example, shieldhp 30 against 50 damage leaves -20, so 20 reaches hp once
        // FinishShield has ended the shield.
        if (shieldlife)
        {
            shieldhp -= damage;
            if (shieldhp <= 0f)
            {
                damage = -shieldhp;
                FinishShield();
                CancelInvoke("FinishShield");
            }
        }

        // hp only drops when no shield is active at this point. If the shield absorbed the whole
        // hit, damage keeps its full value for the reflection below but hp is untouched.
        if (!shieldlife)
        {
            hp -= damage;

            // Lethal damage is checked against the revive chances in a fixed order: isTemper
            // leaves the unit at 1 hp, then isByeSprite restores a share of maxhp, then the ottugi
            // counter restores attrivalue[nowottugi] of maxhp. Each of the first two flags is
            // cleared when used. With maxottugi 2, the third lethal hit after those two revives
            // kills.
            if (hp <= 0)
            {
                if (isTemper)
                {
                    isTemper = false;
                    hp = 1;
                }
                else if(isByeSprite)
                {
                    isByeSprite = false;
                    hp = (maxhp * DataBase.Instance.runeInfoList[RUNELIST.BYESPRIT.ToString()].attrivalue[0]);
                }
                else
                {
                    if (nowottugi < maxottugi)
                    {
                        BashScaleUp();
                        hp = (maxhp * DataBase.Instance.runeInfoList[RUNELIST.GABY_OTTOGI.ToString()].attrivalue[nowottugi]);

                        if (!effect_heal.gameObject.activeSelf)
                            StartCoroutine("HealEffect");
                        nowottugi++;
                    }
                    else
                    {
                        // isDead is set before RealDeadStart so that later hits, HealHP and
                        // DisableGuage all treat the unit as dead from this point on.
                        isDead = true;
                        RealDeadStart();
                    }
                }
                
            }

            // The clamp keeps a revive share above 1 from pushing hp past maxhp.
            if (hp > maxhp)
                hp = maxhp;
        }

        // Reflected damage is passed with a null attacker, so the reflected hit cannot itself be
        // reflected back and no ping-pong chain can form. The amount is damage × rune_bansa_per,
        // using the value after any shield overflow.
        if (attacker != null)
        {
            if (rune_bansa_per > 0f)
            {
                rand = Random.Range(0, 100);
                if (rune_bansa_per < rand)
                {
                    attacker.SetHp(null, null, "long", attackPMType, damage * rune_bansa_per, 0f, false, false);
                }
            }
        }

        // The gauge clip is set last so that its width matches hp after shield, revive and clamp.
        // For example, hp 25 of maxhp 100 gives width 0.25.
        StartHitEffect();

        r.x = 0f;
        r.y = 0f;
        r.width = hp / maxhp;
        r.height = 1f;

        guage_in.ClipRect = r;

    }

    public bool GetHide()
    {
        return isHide;
    }

    public bool GetDead()
    {
        return isDead;
    }

    /// <summary>
    /// Death animation. It plays frames 0 to 16 of the destroy image at 0.05 seconds each, about
    /// 0.85 seconds in all, while lowering the sprite alpha by 0.0625 per frame. The destroyEffect
    /// guard keeps a second call from running it twice.
    /// </summary>
    IEnumerator DestroyEffect()
    {
        if (destroyEffect)
            yield break;

        destroyEffect = true;
        destroyimg.gameObject.SetActive(true);
        // The destroy image is drawn just above the unit sprite so that it covers it.
        destroyimg.SortingOrder = sprite.SortingOrder + 1;

        guage_back.gameObject.SetActive(false);
        guage_in.gameObject.SetActive(false);
        int deadnum = 0;

        Color color = Color.white;

        while (true)
        {
            color.a -= 0.0625f;
            sprite.color = color;
            destroyimg.SetSprite("eff_ggang_" + deadnum);
            yield return new WaitForSeconds(0.05f);
            deadnum++;
            if(deadnum > 16)
            {
                destroyimg.gameObject.SetActive(false);
                break;
            }
        }

        // The post building is told about the death before the object is deactivated.
        if(enemyPostBuild != null)
        {
            enemyPostBuild.DeadPostSolidier(this);
        }

        // StopAllCoroutines also ends this coroutine. Deactivating the object then triggers
        // OnDisable, which clears destroyEffect.
        StopAllCoroutines();
        
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts death. It enters the "dead" state, clears the path, ends stun, burn and shield,
    /// applies KINDLOVE to nearby kin, hides the sprite and starts DestroyEffect. The gauge is
    /// shown here and stays up, because DisableGuage refuses to hide it for a dead unit;
    /// DestroyEffect hides it itself.
    /// </summary>
    public void RealDeadStart()
    {

        EnableGuage();

        SetState("dead");

        dirLoadList.Clear();

        SetPosZero();

        FinishStun();
        FinishBurn();
        FinishShield();

        // KINDLOVE gives a POWER_PER buff, using attrivalue[0] and attrivalue[1], to each other
        // unit on the same side whose GetAnimalName matches this one's and which is within range.
        // The unit lists and their transform lists are read with the same index, so they must stay
        // in the same order.
        if(IsEquipRune(RUNELIST.KINDLOVE.ToString()))
        {
            if (enemyType == "our")
            {
                for(int i=0; i < menuMng.npcMng.solidierList.Count; i++)
                {
                    if(menuMng.npcMng.solidierList[i] != this && menuMng.npcMng.solidierList[i].GetAnimalName() == GetAnimalName())
                    {
                        if(Vector3.Distance(trans.localPosition, menuMng.npcMng.solidierTransList[i].localPosition) < range)
                        {
                            menuMng.npcMng.solidierList[i].AddBuff(UnitBuffType.POWER_PER, DataBase.Instance.runeInfoList[RUNELIST.KINDLOVE.ToString()].attrivalue[0], DataBase.Instance.runeInfoList[RUNELIST.KINDLOVE.ToString()].attrivalue[1],true,true);
                        }

                    }

                }
            }
            else if (enemyType == "enemy")
            {

                for (int i = 0; i < menuMng.npcMng.AIsolidierList.Count; i++)
                {
                    if (menuMng.npcMng.AIsolidierList[i] != this && menuMng.npcMng.AIsolidierList[i].GetAnimalName() == GetAnimalName())
                    {
                        if (Vector3.Distance(trans.localPosition, menuMng.npcMng.AIsolidierTransList[i].localPosition) < range)
                        {
                            menuMng.npcMng.AIsolidierList[i].AddBuff(UnitBuffType.POWER_PER, DataBase.Instance.runeInfoList[RUNELIST.KINDLOVE.ToString()].attrivalue[0], DataBase.Instance.runeInfoList[RUNELIST.KINDLOVE.ToString()].attrivalue[1], true, true);
                        }

                    }

                }
            }
        }

        sprite.gameObject.SetActive(false);
        StartCoroutine("DestroyEffect");
    }

    /// <summary>
    /// Hide callback scheduled by SetHp. It does nothing during death so that a pending timer
    /// cannot hide the gauge while the death effect is still running.
    /// </summary>
    public void DisableGuage()
    {
        if (isDead || state == "deadyield" || state == "dead")
            return;

        if (guage_back)
            guage_back.gameObject.SetActive(false);
        if (guage_in)
            guage_in.gameObject.SetActive(false);
    }

    public void EnableGuage()
    {
        if(guage_back)
            guage_back.gameObject.SetActive(true);
        if (guage_in)
            guage_in.gameObject.SetActive(true);
    }

    /// <summary>
    /// When loadResult is set, only the draw order is kept up. Otherwise the current state chooses
    /// the per-frame work.
    /// </summary>
    void Update()
    {
        if(menuMng != null && menuMng.loadResult)
        {
            SetSpriteOrder();
            return;
        }

        switch (state)
        {
            case "walk":
                SetSpriteOrder();
                break;


            case "attackidle":
                CheckAttack();
                break;

            // The sprite falls at 5 units per second until it reaches beforeSpriteY, where it is
            // snapped to that height. The unit then resumes a stored move order or goes idle.
            case "wake":
                thisLocalPos = sprite.transform.localPosition;
                thisLocalPos.y -= (Time.deltaTime * 5f);

                if(thisLocalPos.y <= beforeSpriteY)
                {
                    thisLocalPos.y = beforeSpriteY;

                    if (hereBuilding != null || hereClickTower != string.Empty)
                    {
                        SetHereGround(false, hereBuilding, hereClickTower, HerePoint[1], HerePoint[0]);
                    }
                    else
                    {
                        SetState("idle");
                    }
                }

                sprite.transform.localPosition = thisLocalPos;
                break;

        }
    }

    /// <summary>
    /// Sets draw order from the vertical position so that units lower on screen draw on top. For
    /// example, y -300 gives sprite order 300, bashsprite 301, bashimg 302, gauge back 301, gauge
    /// fill 302 and head effect 303.
    /// </summary>
    void SetSpriteOrder()
    {
        sprite.SortingOrder = (int)(-trans.localPosition.y);
        bashsprite.SortingOrder = sprite.SortingOrder + 1;
        bashimg.SortingOrder = sprite.SortingOrder + 2;

        if (guage_back)
            guage_back.SortingOrder = sprite.SortingOrder + 1;

        if (guage_in)
            guage_in.SortingOrder = sprite.SortingOrder + 2;

        if (effect_head)
            effect_head.SortingOrder = sprite.SortingOrder + 3;

        for (int i = 0; i < symbolObj.Length; i++)
            symbolObj[i].SortingOrder = sprite.SortingOrder + 1;

        symbolLine.SortingOrder = sprite.SortingOrder + 1;
    }

    /// <summary>
    /// Picks the nearest opposing unit into searchTrans and searchSolScript. The temp fields are
    /// cleared first, so a failed search leaves the current target as it was.
    /// </summary>
    void SearchNearSolidier()
    {
        tempSearchTrans = null;
        tempsearchSolScript = null;

        if (enemyType == "our")
        {

            tempSearchTrans = menuMng.npcMng.SearchAISolidier(trans.localPosition, findrange);
            if (tempSearchTrans != null)
            {
                tempsearchSolScript = tempSearchTrans.GetComponent<WorldBattle_Character>();

                // When a building is selected, the found unit's grid cell is mapped to a local
                // position. For example, column 10 and row 5 give (714, -686). If that position
                // lies within findrange of build_pos, the building target is dropped in favour of
                // the unit.
                if(select_buildindex != string.Empty)
                {
                    tempSearchPos = new Vector3(544f + (tempsearchSolScript.GetMyCol() * 17f), 
                                            -616f + (tempsearchSolScript.GetMyRow() * -14f), 0f);

                    if(Vector3.Distance(tempSearchPos,build_pos) < findrange)
                    {
                        select_buildindex = string.Empty;
                        enemyBuild = null;

                        searchTrans = tempSearchTrans;
                        searchSolScript = tempsearchSolScript;
                        return;
                    }
                }

                searchTrans = tempSearchTrans;
                searchSolScript = tempsearchSolScript;
            }
        }
        else if (enemyType == "enemy")
        {
            // Units on the "enemy" side search with a range of 10000 and have no building check.
            tempSearchTrans =  menuMng.npcMng.SearchRangeInSolidier(trans.localPosition, 10000f);
            if (tempSearchTrans != null)
            {
                tempsearchSolScript = tempSearchTrans.GetComponent<WorldBattle_Character>();
                searchTrans = tempSearchTrans;
                searchSolScript = tempsearchSolScript;
            }
        }
    }

    /// <summary>
    /// Routes toward the current unit target, with cells stored column first and row second.
    /// realEndPoint keeps the target's real cell, because AStartHard may move endPoint closer. If
    /// there is no target the unit goes idle.
    /// </summary>
    void AttackUnit()
    {
        if(searchTrans != null)
        {
            startPoint[0] = myCol;
            startPoint[1] = myRow;

            buildrow = searchTrans.GetComponent<WorldBattle_Character>().GetMyRow();
            buildcol = searchTrans.GetComponent<WorldBattle_Character>().GetMyCol();

            targetEnemyRow = buildrow;
            targetEnemyCol = buildcol;

            endPoint[0] = buildcol;
            endPoint[1] = buildrow;
            
            SetAttackInfo("solidier");

            dirstate = "attack";
            realstate = "attack";
            realEndPoint[0] = buildcol;
            realEndPoint[1] = buildrow;

            AStartHard();

            SetDirPos(new WorldBattle_AStar(menuMng.worldmap.charmap, startPoint, endPoint, "DiagonalFree").result, dirstate, "walk");
        }
        else
        {
            SetState("idle");
        }
    }
    

    /// <summary>
    /// Limits a path to about 11 cells. When the straight distance is longer, endPoint moves onto
    /// the line at the share 11/allload, for example 11/50 = 0.22 of each axis offset, and dirstate
    /// becomes "refind". Otherwise dirstate takes realstate.
    /// </summary>
    void AStartHard()
    {
        startDir.x = startPoint[0];
        startDir.y = startPoint[1];
        endDir.x = endPoint[0];
        endDir.y = endPoint[1];

        dirValueX = (int)(Mathf.Abs(endDir.x - startDir.x));
        dirValueY = (int)(Mathf.Abs(endDir.y - startDir.y));
        allload = Vector3.Distance(startDir, endDir);
        startval = 11;
        float fval = -1f;
        
        if (allload > startval)
        {
            dirstate = "refind";

            loadper = startval / allload;

                buildangle = DataBase.Instance.GetAngle(startDir, endDir);
                dirSpeedX = Mathf.Cos(buildangle / 180f * 3.14f);
                dirSpeedY = Mathf.Sin(buildangle / 180f * 3.14f);
                tempStartX = (int)(startDir.x + (dirSpeedX * (loadper * dirValueX)));
                tempStartY = (int)(startDir.y + (dirSpeedY * (loadper * dirValueY)));

                // A non-zero charmap cell cannot be stood on. Each retry lowers allload by one,
                // which raises the share and pushes the candidate further along the line. The
                // direction flips once allload reaches zero. If the candidate leaves the map, the
                // loop ends and endPoint stays at the real target.
                while (true)
                {
                    if (menuMng.worldmap.charmap[tempStartY, tempStartX] == 0)
                    {
                        endPoint[0] = tempStartX;
                        endPoint[1] = tempStartY;

                        break;
                    }
                    else
                    {
                        allload += (fval);
                        if (allload <= 0f && fval < 0f)
                            fval *= -1;
                        loadper = startval / allload;
                        tempStartX = (int)(startDir.x + (dirSpeedX * (loadper * dirValueX)));
                        tempStartY = (int)(startDir.y + (dirSpeedY * (loadper * dirValueY)));

                        if (tempStartX >= menuMng.worldmap.charmap_maxcol || tempStartY >= menuMng.worldmap.charmap_maxrow ||
                            tempStartX < 0 || tempStartY < 0)
                        {
                            break;
                        }

                    }
                }

        }
        else
        {
            dirstate = realstate;
        }

    }

    /// <summary>
    /// Sends the unit back to its creation cell. isExit makes SetFindTarget return early from then
    /// on, so no new target can interrupt the exit.
    /// </summary>
    public void ExitCreatePos()
    {
        isExit = true;

        startPoint[0] = myCol;
        startPoint[1] = myRow;
        endPoint[0] = createCol;
        endPoint[1] = createRow;
        dirstate = "exit";
        realstate = "exit";
        realEndPoint[0] = createCol;
        realEndPoint[1] = createRow;

        AStartHard();

        SetDirPos(new WorldBattle_AStar(menuMng.worldmap.charmap, startPoint, endPoint, "DiagonalFree").result, dirstate, "walk"); ;
    }

    /// <summary>
    /// Chooses what to attack next and starts the walk toward it, or goes idle. The unit's path and
    /// movement are reset first, and a dead unit target is dropped.
    /// </summary>
    public void SetFindTarget()
    {
        if (isDead || state == "dead")
            return;

        if (isExit)
            return;

        dirLoadList.Clear();

        isGoAttack = false;

        SetPosZero();

        if (searchSolScript != null)
        {
            if (searchSolScript.GetDead())
            {
                searchTrans = null;
                searchSolScript = null;
            }
        }

        findlife = false;

        // Units on the "our" side first go back to the foe remembered from SetHp, unless they are
        // following a move order. If there is no such foe, or it is dead or on the same side, the
        // wbtype strategy below is used instead.
        if (enemyType == "our")
        {
            if (enemyChar != null)
            {
                if (enemyChar.GetDead() || enemyChar.enemyType == "our")
                {
                    enemyChar = null;
                }
                else
                {
                    if (!isHereing)
                    {
                        searchTrans = enemyChar.transform;
                        if (searchTrans != null)
                        {
                            targetEnemy = true;
                            searchSolScript = enemyChar;
                            findlife = true;
                            isGoAttack = true;
                            GoAttackSolidier();
                        }

                    }
                }
            }

            if (!findlife)
            {
                switch(wbtype)
                {
                    // "near" searches both kinds of target. When both are found, the closer one
                    // wins. For example, a building at 120 and a unit at 90 means the unit is
                    // attacked.
                    case "near":
                        FindSolidier();
                        FindBuilding(string.Empty);
                        if (searchTrans != null && select_buildindex == string.Empty)
                        {
                            isGoAttack = true;
                            GoAttackSolidier();
                        }
                        else if (select_buildindex != string.Empty && searchTrans != null)
                        {
                            buildDis = Vector3.Distance(trans.localPosition, selectbuild_pos);
                            solDis = Vector3.Distance(trans.localPosition, searchTrans.localPosition);
                            if (buildDis < solDis)
                            {
                                isGoAttack = true;
                                GoAttackBuilding();
                            }
                            else
                            {
                                isGoAttack = true;
                                GoAttackSolidier();
                            }
                        }
                        else if (select_buildindex != string.Empty)
                        {
                            isGoAttack = true;
                            GoAttackBuilding();
                        }
                        break;

                    // "solidier" looks for units first and searches buildings only when none is
                    // found.
                    case "solidier":
                        otherTarget = true;
                        FindSolidier();
                        if (searchTrans != null)
                        {
                            isGoAttack = true;
                            GoAttackSolidier();
                        }
                        else
                        {
                            FindBuilding(string.Empty);
                            if (select_buildindex != string.Empty)
                            {
                                isGoAttack = true;
                                GoAttackBuilding();
                            }
                        }
                        
                        break;

                    // "attacktower" searches attack buildings and units. A found unit wins over
                    // the building.
                    case "attacktower":
                        otherTarget = true;
                        FindBuilding("attack");
                        FindSolidier();

                        if (searchTrans != null)
                        {
                            isGoAttack = true;
                            GoAttackSolidier();
                        }
                        else if (select_buildindex != string.Empty)
                        {
                            isGoAttack = true;
                            GoAttackBuilding();
                        }
                        break;
                    // "storagetower" attacks a first-choice storage building ahead of any unit. It
                    // also sets egnoreEnemy, which stops SetHp from remembering attackers, so hits
                    // do not pull the unit away from the building.
                    case "storagetower":
                        otherTarget = true;
                        egnoreEnemy = false;
                        FindSolidier();
                        FindBuilding("storage");

                        if (firstselect_buildindex != string.Empty)
                        {
                            egnoreEnemy = true;
                            searchTrans = null;
                            searchSolScript = null;
                            isGoAttack = true;
                            GoAttackBuilding();
                        }
                        else
                        {
                            if (searchTrans != null)
                            {

                                isGoAttack = true;
                                GoAttackSolidier();
                            }
                            else if (select_buildindex != string.Empty)
                            {
                                isGoAttack = true;
                                GoAttackBuilding();
                            }
                        }

                        break;
                    // "tower" uses the same order as "solidier": units first, buildings as the
                    // fallback.
                    case "tower":
                        otherTarget = true;
                        FindSolidier();

                        if (searchTrans != null)
                        {
                            isGoAttack = true;
                            GoAttackSolidier();
                        }
                        else
                        {
                            FindBuilding(string.Empty);
                            if (select_buildindex != string.Empty)
                            {
                                isGoAttack = true;
                                GoAttackBuilding();
                            }
                        }
                        break;
                }
            }

            


        }
        else if (enemyType == "enemy")
        {

            // Units on the "enemy" side only ever look for units here.
            FindSolidier();

            if (searchTrans)
            {
                isGoAttack = true;
                GoAttackSolidier();
            }
        }


        // isGoAttack stays false when no branch found a target, and the unit then goes idle.
        if (!isGoAttack)
        {
            SetState("idle");
        }

    }

}
