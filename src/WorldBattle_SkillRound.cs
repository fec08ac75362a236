/*
 * Applies one of five scroll spells (heal, meteo, ice, electric, tornado) to whatever units and
 * buildings overlap this object's mesh collider while the spell runs. Init clears the target
 * lists, turns on the collider, plays the spell's sound and starts the spell's animation and
 * effect chain. OnTriggerEnter and OnTriggerExit keep unitList and buildList matching what is
 * inside the volume, filtered by targetType. Most spells pair a coroutine that spawns pooled
 * bullets at random skill positions with an Invoke-driven tick that reads level stats from
 * DataBase and counts ticks to a limit. When the tick count is reached the shared flag ends the
 * visual loop and FinishScroll closes the spell, rebuilds the four scroll slots and deactivates
 * the parent object.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class WorldBattle_SkillRound : MonoBehaviour
{

    //=========================================
    // Variable(public)
    //=========================================
    public WorldBattle_Manager menuMng;
    /// <summary>
    /// Trigger volume for the spell; Init enables it and FinishScroll disables it, so the trigger
    /// callbacks only fill the lists while a scroll is running.
    /// </summary>
    public MeshCollider meshCol;
    
    //=========================================
    // Variable(private)
    //=========================================
    public List<WorldBattle_Building> buildList = new List<WorldBattle_Building>();
    /// <summary>
    /// Characters currently inside the volume, enemies or own soldiers depending on targetType;
    /// entries are null-checked in every tick.
    /// </summary>
    public List<WorldBattle_Character> unitList = new List<WorldBattle_Character>();
    
    /// <summary>
    /// Pool index returned by ActiveBullet; -1 means no free bullet, and that spawn is simply
    /// skipped.
    /// </summary>
    private int bulletNum;
    /// <summary>
    /// Loop flags for the visual coroutines: each is set true when its spell starts, cleared by its
    /// effect tick when the tick limit is hit, and cleared again by FinishScroll.
    /// </summary>
    private bool isHealing;
    private bool isMeteoing;
    private bool isIceing;
    private bool isElectring;
    /// <summary>
    /// Tick counters, reset when a spell starts and compared with att[1] (att[5] for tornado) after
    /// each tick.
    /// </summary>
    private int healcount;
    private int meteocount;
    private int icecount;
    private int electringcount;
    private int tornadocount;

    private WorldBattle_Bullet_Meteo bulletMeteo;
    private WorldBattle_Bullet_Straight bulletStraight;

    private Vector3 pos;

    /// <summary>
    /// Shared by the random position pick and by the electric stun roll.
    /// </summary>
    private int rand;

    private WorldBattle_Building tempbuild;
    /// <summary>
    /// "our" for heal and "enemy" for every other scroll; decides which collider tags the trigger
    /// callbacks accept.
    /// </summary>
    private string targetType;

    private string scrollName;
    private float scrollPower;
    /// <summary>
    /// Index of the cast scroll's slot in the manager's four-slot bar, used by FinishScroll to
    /// reset that slot.
    /// </summary>
    private int scrollNum;
    //=========================================
    // Function
    //=========================================
    public void Init(string _scrollname, int _scrollNum)
    {
        // Lists are cleared so targets from an earlier cast are not hit again, and the collider is
        // enabled so overlapping objects fire OnTriggerEnter.
        unitList.Clear();
        buildList.Clear();
        meshCol.enabled = true;

        scrollName = _scrollname;
        scrollNum = _scrollNum;

        switch (_scrollname)
        {
            case "heal":

                targetType = "our";
                AudioManager.Instance.Play(46, false, "effect", 1, -1, false, 0.0f);
                
                // StartCoroutine by string needs the exact method name; renaming a coroutine
                // without updating this string makes the spell silently never start.
                StartCoroutine("Animation_Heal");
                break;
            case "meteo":
                targetType = "enemy";
                AudioManager.Instance.Play(45, false, "effect", 1, -1, false, 0.0f);
                StartCoroutine("Animation_Meteo");
                break;
            case "ice":
                targetType = "enemy";
                AudioManager.Instance.Play(43, false, "effect", 1, -1, false, 0.0f);
                // Ice_1 must start first: StartCoroutine runs it synchronously up to its first
                // yield, which sets isIceing true before Ice_2 tests the flag; in the other order
                // Ice_2 could see a false flag and exit at once.
                StartCoroutine("Animation_Ice_1");
                StartCoroutine("Animation_Ice_2");
                break;
            case "electric":
                targetType = "enemy";
                AudioManager.Instance.Play(47, false, "effect", 1, -1, false, 0.0f);

                StartCoroutine("Scroll_Electroic_Ani");
                break;
            case "tornado":
                targetType = "enemy";
                AudioManager.Instance.Play(48, false, "effect", 1, -1, false, 0.0f);
                // Tornado has no coroutine; all bullets appear at once and the first damage tick
                // follows 0.1 s later.
                tornadocount = 0;
                Scroll_Tornado_Ani();
                Invoke("Scroll_Tornado_Effect", 0.1f);
                break;
        }
    }

    /// <summary>
    /// Spawns up to 15 stationary, deathless straight bullets at random skill positions; when the
    /// pool runs out ActiveBullet gives -1 and fewer appear. It then schedules FinishTornado and
    /// FinishScroll after att[3] seconds of the current tornado level, the same value given to
    /// SetMoveAmount and used as the NOMOVE buff duration.
    /// </summary>
    private void Scroll_Tornado_Ani()
    {
        for (int i = 0; i < 15; i++)
        {
            bulletNum = menuMng.bulletMng.ActiveBullet("straight");

            if (bulletNum != -1)
            {
                rand = Random.Range(0, menuMng.skillPosList.Count);
                pos = menuMng.skillPosList[rand];

                bulletStraight = menuMng.bulletMng.GetBulletStraight(bulletNum);
                bulletStraight.Init(typeElemental.AIR, "m", pos, pos + Vector3.right, menuMng.GetCollections("common_effect"), "tornado_", 20, 0.05f, false, false, false);
                bulletStraight.SetTargetInfo(bulletNum, string.Empty, string.Empty, true, 0, string.Empty, 0, 0);
                bulletStraight.SetDeathless();
                bulletStraight.SetSpeed(0);
                bulletStraight.SetAngleRotate(false);
                bulletStraight.SetScale(0.3f);
                bulletStraight.SetMoveAmount(0, DataBase.Instance.scrollStatList["tornado_" + SaveLoadManager.Instance.GetScrollLevel("tornado")].att[3]);
                bulletStraight.SetCollider(Vector3.zero, Vector3.zero);
            }
        }
        // Both calls are scheduled with the same delay; FinishTornado lifts NOMOVE from units
        // still listed and FinishScroll closes the scroll.
        Invoke("FinishTornado", DataBase.Instance.scrollStatList["tornado_" + SaveLoadManager.Instance.GetScrollLevel("tornado")].att[3]);
        Invoke("FinishScroll", DataBase.Instance.scrollStatList["tornado_" + SaveLoadManager.Instance.GetScrollLevel("tornado")].att[3]);
    }

    
    /// <summary>
    /// One tornado tick: scrollPower is the selected character's power at its level times att[0] of
    /// the tornado level, e.g. power 100 and att[0] 1.5 give 150 damage to each listed unit and
    /// building. Units also get NOMOVE for att[3] seconds. The tick reschedules itself every att[4]
    /// seconds until tornadocount equals att[5].
    /// </summary>
    private void Scroll_Tornado_Effect()
    {
        scrollPower = DataBase.Instance.charStatList[SaveLoadManager.Instance.GetSelectChar() + "_" + SaveLoadManager.Instance.GetCharLevel(SaveLoadManager.Instance.GetSelectChar())].power * DataBase.Instance.scrollStatList["tornado_" + SaveLoadManager.Instance.GetScrollLevel("tornado")].att[0];
        
        for (int j = 0; j < unitList.Count; j++)
        {
            if (unitList[j] == null)
                continue;

            unitList[j].GetComponent<WorldBattle_Character>().SetHp(null, null, "long", DataBase.Instance.scrollInfoList["tornado"].attacktype, scrollPower, 0, false, false);
            unitList[j].GetComponent<WorldBattle_Character>().AddBuff(UnitBuffType.NOMOVE, 0, DataBase.Instance.scrollStatList["tornado_" + SaveLoadManager.Instance.GetScrollLevel("tornado")].att[3], true, true);
        }

        for (int i = 0; i < buildList.Count; i++)
        {
            if (buildList[i] == null)
                continue;
            
            tempbuild = buildList[i].GetComponent<WorldBattle_Building>();

            // Buildings named "guild" or "movie" are never damaged by any scroll tick.
            if (tempbuild.GetBuildName() == "guild" || tempbuild.GetBuildName() == "movie")
                continue;

            tempbuild.SetHp(null, scrollPower);
        }
        
        tornadocount++;

        // Reaching att[5] ends the chain just by not rescheduling; since the counter is
        // incremented before this equality test, att[5] must be a whole number of at least 1 for
        // the ticks to stop.
        if (tornadocount == DataBase.Instance.scrollStatList["tornado_" + SaveLoadManager.Instance.GetScrollLevel("tornado")].att[5])
        {
        }
        else
        {

            Invoke("Scroll_Tornado_Effect", DataBase.Instance.scrollStatList["tornado_" + SaveLoadManager.Instance.GetScrollLevel("tornado")].att[4]);
        }
    }

    /// <summary>
    /// Removes NOMOVE from units still inside when the tornado ends; units that left earlier
    /// already lost it in OnTriggerExit.
    /// </summary>
    private void FinishTornado()
    {
        for (int i = 0; i < unitList.Count; i++)
        {
            if (unitList[i] == null)
                continue;

            unitList[i].GetComponent<WorldBattle_Character>().DeleteBuff(UnitBuffType.NOMOVE);
        }
    }

    /// <summary>
    /// Spawns an electric meteo bullet every 0.15 s while isElectring holds. The flag is cleared by
    /// Scroll_Electroic_Effect after att[1] ticks, e.g. att[1] 3 and att[2] 1 give ticks at 0.1,
    /// 1.1 and 2.1 s, after which the loop exits at its next check and calls FinishScroll.
    /// </summary>
    IEnumerator Scroll_Electroic_Ani()
    {
        isElectring = true;
        electringcount = 0;
        
        Invoke("Scroll_Electroic_Effect", 0.1f);

        while (isElectring)
        {
            bulletNum = menuMng.bulletMng.ActiveBullet("meteo");
            if (bulletNum != -1)
            {
                rand = Random.Range(0, menuMng.skillPosList.Count);
                pos = menuMng.skillPosList[rand];

                bulletMeteo = menuMng.bulletMng.GetBulletMeteo(bulletNum);
                bulletMeteo.Init(typeElemental.AIR, "m", pos, Vector3.zero, menuMng.GetCollections("common_effect"), "electric_", 13, 0.05f, true, false, false);
                bulletMeteo.SetUnder(menuMng.GetCollections("common_effect"), "under_electric_", 10, 0.05f, 1, true);
                bulletMeteo.SetScale(0.7f);
                bulletMeteo.SetMeteo("electric", 0);
                bulletMeteo.SetTargetInfo(bulletNum, string.Empty, string.Empty, true, 0, string.Empty, 0, 0);
                bulletMeteo.SetCollider(Vector3.zero, Vector3.zero);
            }

            yield return new WaitForSeconds(0.15f);
        }
        FinishScroll();
    }

    /// <summary>
    /// One electric tick: damage is power times att[0] for every listed unit and non-exempt
    /// building. Each unit then rolls 0 to 99 and is given NOATTACK for att[4] seconds when the
    /// roll is below att[6], so att[6] 30 means a 30 percent chance. Buildings get the "stun"
    /// effect for att[4] seconds without a roll.
    /// </summary>
    private void Scroll_Electroic_Effect()
    {
        scrollPower = DataBase.Instance.charStatList[SaveLoadManager.Instance.GetSelectChar() + "_" + SaveLoadManager.Instance.GetCharLevel(SaveLoadManager.Instance.GetSelectChar())].power * DataBase.Instance.scrollStatList["electric_" + SaveLoadManager.Instance.GetScrollLevel("electric")].att[0];

        for (int j = 0; j < unitList.Count; j++)
        {
            if (unitList[j] == null)
                continue;

            unitList[j].GetComponent<WorldBattle_Character>().SetHp(null, null, "long", DataBase.Instance.scrollInfoList["electric"].attacktype, scrollPower, 0, false, false);

            rand = Random.Range(0, 100);

            if (rand < DataBase.Instance.scrollStatList["electric_" + SaveLoadManager.Instance.GetScrollLevel("electric")].att[6])
            {
                unitList[j].GetComponent<WorldBattle_Character>().AddBuff(UnitBuffType.NOATTACK, 0, DataBase.Instance.scrollStatList["electric_" + SaveLoadManager.Instance.GetScrollLevel("electric")].att[4], true, true);
            }
            
        }

        for (int i = 0; i < buildList.Count; i++)
        {
            if (buildList[i] == null)
                continue;
            
            tempbuild = buildList[i].GetComponent<WorldBattle_Building>();

            if (tempbuild.GetBuildName() == "guild" || tempbuild.GetBuildName() == "movie")
                continue;

            tempbuild.SetHp(null, scrollPower);
            tempbuild.StartStunEffect(DataBase.Instance.scrollStatList["electric_" + SaveLoadManager.Instance.GetScrollLevel("electric")].att[4], "stun");
        }

        electringcount++;

        // Clearing the flag here is what ends the visual coroutine; otherwise the next tick
        // follows after att[2] seconds.
        if (electringcount == DataBase.Instance.scrollStatList["electric_" + SaveLoadManager.Instance.GetScrollLevel("electric")].att[1])
        {
            isElectring = false;
        }
        else
        {
            Invoke("Scroll_Electroic_Effect", DataBase.Instance.scrollStatList["electric_" + SaveLoadManager.Instance.GetScrollLevel("electric")].att[2]);
        }
    }

    /// <summary>
    /// Owns the ice flag and counter, schedules the first tick after 0.1 s and spawns ice-electric
    /// bullets every 0.2 s. Once the loop ends it cancels any pending ice tick before calling
    /// FinishScroll.
    /// </summary>
    IEnumerator Animation_Ice_1()
    {
        isIceing = true;
        icecount = 0;
        
        Invoke("Scroll_Ice_Effect", 0.1f);

        while (isIceing)
        {
            bulletNum = menuMng.bulletMng.ActiveBullet("meteo");
            if (bulletNum != -1)
            {
                rand = Random.Range(0, menuMng.skillPosList.Count);
                pos = menuMng.skillPosList[rand];
                
                bulletMeteo = menuMng.bulletMng.GetBulletMeteo(bulletNum);
                bulletMeteo.Init(typeElemental.WATER, "m", pos, pos, menuMng.GetCollections("common_effect"), "iceelectric_", 12, 0.05f, true, false, false);
                bulletMeteo.SetUnder(menuMng.GetCollections("common_effect"), "under_iceelectric_", 11, 0.05f,0, true);
                bulletMeteo.SetBoom(menuMng.GetCollections("common_effect"), "boom_ice_", 5, 0.1f, 0, false);
                bulletMeteo.SetBoomPos(Vector3.up * 35);
                bulletMeteo.SetTargetInfo(bulletNum, string.Empty, string.Empty, true, 0, string.Empty, 0, 0);
                bulletMeteo.SetScale(0.7f);
                bulletMeteo.SetMeteo("ice", 1);
                bulletMeteo.SetCollider(Vector3.zero, Vector3.zero);
            }

            yield return new WaitForSeconds(0.2f);
        }

        CancelInvoke("Scroll_Ice_Effect");
        FinishScroll();
    }

    /// <summary>
    /// Second ice loop that spawns snow bullets every 0.2 s at speed 800; it has no exit of its own
    /// and stops when Animation_Ice_1's ticks or FinishScroll clear isIceing.
    /// </summary>
    IEnumerator Animation_Ice_2()
    {
        while (isIceing)
        {
            bulletNum = menuMng.bulletMng.ActiveBullet("meteo");
            
            if (bulletNum != -1)
            {
                rand = Random.Range(0, menuMng.skillPosList.Count);
                pos = menuMng.skillPosList[rand];

                bulletMeteo = menuMng.bulletMng.GetBulletMeteo(bulletNum);
                bulletMeteo.Init(typeElemental.WATER, "m", pos, Vector3.zero, menuMng.GetCollections("common_effect"), "snow", -1, 0.0f, true, false, false);
                bulletMeteo.SetMeteo("snow", 1);
                bulletMeteo.SetScale(0.7f);
                bulletMeteo.SetSpeed(800);
                bulletMeteo.SetTargetInfo(bulletNum, string.Empty, string.Empty, true, 0, string.Empty, 0, 0);
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// One ice tick: damage is power times att[0] for units and non-exempt buildings, and units get
    /// StartIcicleEffect with att[2]. Ticks stop when icecount equals att[1].
    /// </summary>
    private void Scroll_Ice_Effect()
    {
        scrollPower = DataBase.Instance.charStatList[SaveLoadManager.Instance.GetSelectChar() + "_" + SaveLoadManager.Instance.GetCharLevel(SaveLoadManager.Instance.GetSelectChar())].power * DataBase.Instance.scrollStatList["ice_" + SaveLoadManager.Instance.GetScrollLevel("ice")].att[0];
        
        for (int j = 0; j < unitList.Count; j++)
        {
            if (unitList[j] == null)
                continue;

            unitList[j].GetComponent<WorldBattle_Character>().SetHp(null, null, "long", DataBase.Instance.scrollInfoList["ice"].attacktype, scrollPower, 0, false, false);
            // att[2] here is the same value used below as the delay before the next ice tick.
            unitList[j].GetComponent<WorldBattle_Character>().StartIcicleEffect(DataBase.Instance.scrollStatList["ice_" + SaveLoadManager.Instance.GetScrollLevel("ice")].att[2]);
        }

        for (int i = 0; i < buildList.Count; i++)
        {
            if (buildList[i] == null)
                continue;
            
            tempbuild = buildList[i].GetComponent<WorldBattle_Building>();

            if (tempbuild.GetBuildName() == "guild" || tempbuild.GetBuildName() == "movie")
                continue;

            tempbuild.SetHp(null, scrollPower);
        }

        icecount++;

        if (icecount == DataBase.Instance.scrollStatList["ice_" + SaveLoadManager.Instance.GetScrollLevel("ice")].att[1])
        {
            isIceing = false;
        }
        else
        {

            Invoke("Scroll_Ice_Effect", DataBase.Instance.scrollStatList["ice_" + SaveLoadManager.Instance.GetScrollLevel("ice")].att[2]);
        }
    }
    
    /// <summary>
    /// The first meteo tick is delayed 0.1 s, so it runs after isMeteoing is set true below even
    /// though it is scheduled first.
    /// </summary>
    IEnumerator Animation_Meteo()
    {
        meteocount = 0;
        
        Invoke("Scroll_Meteo_Effect", 0.1f);
        
        isMeteoing = true;

        while (isMeteoing)
        {
            bulletNum = menuMng.bulletMng.ActiveBullet("meteo");
            if (bulletNum != -1)
            {
                rand = Random.Range(0, menuMng.skillPosList.Count);
                pos = menuMng.skillPosList[rand];
                
                bulletMeteo = menuMng.bulletMng.GetBulletMeteo(bulletNum);
                bulletMeteo.Init(typeElemental.FIRE, "m", pos, Vector3.zero, menuMng.GetCollections("common_effect"), "meteo_", 11, 0.05f, true, false, false);
                bulletMeteo.SetUnder(menuMng.GetCollections("common_effect"), "under_meteo_", 12, 0.05f, 2, true);
                bulletMeteo.SetBoom(menuMng.GetCollections("common_effect"), "boom_effect_", 5, 0.1f, -1, false);
                bulletMeteo.SetBoomPos(Vector3.up * 35);
                bulletMeteo.SetMeteo("meteo", 1);
                bulletMeteo.SetScale(0.5f);
                bulletMeteo.SetTargetInfo(bulletNum, string.Empty, string.Empty, true, 0, string.Empty,0,0);
                bulletMeteo.SetCollider(Vector3.zero, Vector3.zero);
            }

            yield return new WaitForSeconds(0.15f);
        }

        FinishScroll();
    }

    /// <summary>
    /// One meteo tick: scrollPower is att[0] times the character's power. Every unit and non-exempt
    /// building takes that as direct damage and gets a burn of scrollPower times att[3] with att[4]
    /// as the second argument; e.g. power 100, att[0] 2 and att[3] 0.1 give 200 damage and a burn
    /// value of 20.
    /// </summary>
    private void Scroll_Meteo_Effect()
    {
        scrollPower = DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[0] * DataBase.Instance.charStatList[SaveLoadManager.Instance.GetSelectChar() + "_" + SaveLoadManager.Instance.GetCharLevel(SaveLoadManager.Instance.GetSelectChar())].power;

        for (int j = 0; j < unitList.Count; j++)
        {
            if (unitList[j] == null)
                continue;

            unitList[j].GetComponent<WorldBattle_Character>().SetHp(null, null, "long", DataBase.Instance.scrollInfoList["meteo"].attacktype, scrollPower, 0, false, false);
            unitList[j].GetComponent<WorldBattle_Character>().StartBurnEffect(scrollPower * DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[3], DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[4]);
        }

        for (int i = 0; i < buildList.Count; i++)
        {

            if (buildList[i] == null)
                continue;
            
            tempbuild = buildList[i].GetComponent<WorldBattle_Building>();

            if (tempbuild.GetBuildName() == "guild" || tempbuild.GetBuildName() == "movie")
                continue;

            tempbuild.SetHp(null, scrollPower);
            tempbuild.StartBurnEffect(scrollPower * DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[3], DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[4]);

            
        }

        meteocount++;

        if (meteocount == DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[1])
        {
            isMeteoing = false;
        }
        else
        {
            Invoke("Scroll_Meteo_Effect", DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[2]);
        }
    }

    /// <summary>
    /// Heal uses targetType "our", so only own soldiers enter unitList and buildings are never
    /// touched; rain bullets fall every 0.15 s until the heal ticks end.
    /// </summary>
    IEnumerator Animation_Heal()
    {
        healcount = 0;
        isHealing = true;

        Invoke("Scroll_Heal_Effect", 0.1f);
        
        while (isHealing)
        {
            bulletNum = menuMng.bulletMng.ActiveBullet("meteo");
            if (bulletNum != -1)
            {
                rand = Random.Range(0, menuMng.skillPosList.Count);
                pos = menuMng.skillPosList[rand];

                bulletMeteo = menuMng.bulletMng.GetBulletMeteo(bulletNum);
                bulletMeteo.Init(typeElemental.WATER, "m", pos, Vector3.zero, menuMng.GetCollections("chareffect"), "rain_", 3, 0.04f, true, false, false);
                bulletMeteo.SetUnder(menuMng.GetCollections("common_effect"), "under_airraid_", 11, 0.03f, 1, true);
                bulletMeteo.SetScale("under", 0.2f);
                bulletMeteo.SetMeteo("rain", 0);
                bulletMeteo.SetColor(string.Empty, Color.white);
                bulletMeteo.SetTargetInfo(bulletNum, string.Empty, string.Empty, true, 0, string.Empty, 0, 0);
            }

            yield return new WaitForSeconds(0.15f);
        }
        FinishScroll();
    }

    /// <summary>
    /// One heal tick restores power times att[0] to every listed soldier and reschedules after
    /// att[2] seconds until healcount equals att[1].
    /// </summary>
    private void Scroll_Heal_Effect()
    {
        scrollPower = DataBase.Instance.charStatList[SaveLoadManager.Instance.GetSelectChar() + "_" + SaveLoadManager.Instance.GetCharLevel(SaveLoadManager.Instance.GetSelectChar())].power * DataBase.Instance.scrollStatList["heal_" + SaveLoadManager.Instance.GetScrollLevel("heal")].att[0];
        
        for (int j = 0; j < unitList.Count; j++)
        {
            if (unitList[j] == null)
                continue;

            unitList[j].GetComponent<WorldBattle_Character>().HealHP(scrollPower);
        }

        healcount++;

        if (healcount == DataBase.Instance.scrollStatList["heal_" + SaveLoadManager.Instance.GetScrollLevel("heal")].att[1])
        {
            isHealing = false;
        }
        else
        {
            Invoke("Scroll_Heal_Effect", DataBase.Instance.scrollStatList["heal_" + SaveLoadManager.Instance.GetScrollLevel("heal")].att[2]);
        }
    }

    /// <summary>
    /// Ends any scroll: clearing every flag makes a running visual loop exit at its next check, and
    /// disabling the collider stops new targets. It then rebuilds the four scroll slots from the
    /// inventory in its enumeration order, hides the unused ones and deactivates the parent object,
    /// which also stops this object's coroutines.
    /// </summary>
    private void FinishScroll()
    {
        scrollName = string.Empty;
        meshCol.enabled = false;
        isMeteoing = false;
        isHealing = false;
        isIceing = false;
        isElectring = false;

        int length = 0;
        // The cast slot is hidden and its background reset first; the rebuild below turns its
        // image back on when the inventory still has an entry at that index.
        menuMng.scroll_img[scrollNum].enabled = false;
        menuMng.scroll_back[scrollNum].color = Color.white;
        foreach (KeyValuePair<string, string> pair in SaveLoadManager.Instance.scrollInven)
        {
            menuMng.scroll_img[length].enabled = true;
            menuMng.scroll_back[length].GetComponent<BoxCollider>().enabled = true;

            menuMng.scroll_img[length].spriteName = "scroll_" + pair.Value;
            menuMng.scrollList[length] = pair.Key;
            length++;
            // Only four slots exist, so enumeration stops after the fourth inventory entry.
            if (length == 4) break;
        }

        // Slots past the inventory count lose image, background, collider and scroll name, so an
        // empty slot cannot be tapped.
        for (int i = length; i < 4; i++)
        {
            menuMng.scroll_img[i].enabled = false;
            menuMng.scroll_back[i].enabled = false;
            
            menuMng.scroll_back[i].GetComponent<BoxCollider>().enabled = false;
            menuMng.scrollList[i] = string.Empty;
        }

        // The "not" marker is hidden on every slot except the one just cast.
        for (int i = 0; i < 4; i++)
        {
            if (i != scrollNum)
            {
                menuMng.scroll_not[i].enabled = false;
            }
        }

        transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds targets entering the volume; the character or building component is taken from the
    /// collider's parent. There is no Contains check, so a parent with two matching colliders is
    /// listed twice and hit twice per tick.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        if (targetType == "enemy")
        {
            if (col.tag == "world_enemy_shadow")
            {
                unitList.Add(col.transform.parent.GetComponent<WorldBattle_Character>());
            }
            else if (col.tag == "world_building")
            {
                buildList.Add(col.transform.parent.GetComponent<WorldBattle_Building>());
            }
        }
        else if (targetType == "our")
        {
            if (col.tag == "world_solidier_shadow")
            {
                unitList.Add(col.transform.parent.GetComponent<WorldBattle_Character>());
            }
        }
    }

    /// <summary>
    /// Mirrors OnTriggerEnter: a leaving target is removed, and during a tornado a leaving enemy
    /// also loses NOMOVE at once. List.Remove drops only the first matching entry.
    /// </summary>
    void OnTriggerExit(Collider col)
    {
        if (targetType == "enemy")
        {
            if (col.tag == "world_enemy_shadow")
            {
                if (unitList.Contains(col.transform.parent.GetComponent<WorldBattle_Character>()))
                {
                    switch (scrollName)
                    {
                        case "tornado":
                            col.transform.parent.GetComponent<WorldBattle_Character>().DeleteBuff(UnitBuffType.NOMOVE);
                            break;
                    }

                    unitList.Remove(col.transform.parent.GetComponent<WorldBattle_Character>());
                }
            }
            else if (col.tag == "world_building")
            {
                if (buildList.Contains(col.transform.parent.GetComponent<WorldBattle_Building>()))
                {
                    buildList.Remove(col.transform.parent.GetComponent<WorldBattle_Building>());
                }
            }
        }
        else if (targetType == "our")
        {
            if (col.tag == "world_solidier_shadow")
            {
                if (unitList.Contains(col.transform.parent.GetComponent<WorldBattle_Character>()))
                {
                    unitList.Remove(col.transform.parent.GetComponent<WorldBattle_Character>());
                }
            }
        }
    }
}
