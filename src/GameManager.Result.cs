/*
 * Settles a finished battle: it stops the automatic spawning, works out the rewards the player may
 * keep, reports the outcome to the server and applies the server's reply to the local save.
 * ServerData rolls one random reward from three weighted tiers and reads up to three fixed rewards
 * from the stage table. It then drops any reward that a full gold store, food store or item
 * storage would refuse, and posts everything as one form. When the reply arrives, its callback
 * writes the server's totals back and, in a continued run, hands off to SetContinueResult or
 * SetContinueInfinityResultCheck to add this battle's gains to the run totals. The rest of the
 * partial class holds atlas lookups, skill position sampling and a once-per-second check for the
 * end of an AI battle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using tk2dRuntime.TileMap;
using Newtonsoft.Json;
using UnityEngine.Advertisements;
using Random = UnityEngine.Random;
public partial class GameManager : MonoBehaviour {
    /// <summary>
    /// Coroutine that ends with a single request to the result endpoint; every reward array it
    /// fills (fixItem, oneResultItem, realfixItemCount, dropItemList) is also read by the server
    /// callback and by SetContinueResult after the reply.
    /// </summary>
    IEnumerator ServerData()
    {
        // The tutorial's battle (theme 0, stage 0) has no result on the server.
        if (tutoing) yield break;
        // Auto play and the spawning coroutines are halted first, so no soldiers are added while
        // the result is being counted and sent.
        charAuto = false;
        solAuto = false;
        aiauto = false;
        StopCoroutine("SolidierAutoSum");
        StopCoroutine("AIAuto");
        myGateCount = 0;
        enemyGateCount = 0;
        // Counts the three gates by state: a value of 2 raises enemyGateCount and a value of 1
        // raises myGateCount. myGateCount is sent later as "aigatecount".
        for (int i = 0; i < 3; i++)
        {
            if (aigateLife[i] == 2) enemyGateCount++;
            if (aigateLife[i] == 1) myGateCount++;
        }
        // In infinity mode the per-type dead soldier counts are zeroed, so the "solidier" field
        // and the run totals built from deadSolidier receive zeros for this battle.
        if (DataBase.Instance.selectstage == "infinity")
        {
            DataBase.Instance.killSolidier.Clear();
            for (int i = 0; i < 8; i++)
            {
                deadSolidier[i] = 0;
            }
        }
        // Fresh arrays every call, and every slot is reset to "x" (no item), so nothing rolled in
        // an earlier battle carries over.
        oneResultItem = new string[3];
        oneResultItemCount = new int[3];
        for (int i = 0; i < 3; i++)
        {
            fixItem[i] = "x";
            oneResultItem[i] = "x";
        }
        //보급품 얻는지 체크
        int nowstage = 0;
        int beforeTema = 0;
        int afterTema = 0;
        int beforemaxstage = 0;
        int afterstage = 0;
        int maxres = 0;
        int[] resper = new int[3];
        if (DataBase.Instance.selectstage == "stage")
        {
            bool starcheck = false;
            beforeTema = SaveLoadManager.Instance.GetMaxTema();
            playstage = SaveLoadManager.Instance.GetNowStage();
            playtema = SaveLoadManager.Instance.GetNowTema();
            // Global stage index, with 60 stages per theme: theme 2, stage 5 gives 5 + 60 * 1 =
            // 65. It is the string key into itemResultList.
            nowstage = SaveLoadManager.Instance.GetNowStage() + (60 * (SaveLoadManager.Instance.GetNowTema() - 1));
            beforemaxstage = SaveLoadManager.Instance.GetMaxStage();
            // A win (GetWin() == 0) on the furthest stage of the furthest theme unlocks the next
            // stage. Replaying an earlier stage leaves the maximum unchanged, and starcheck stays
            // false.
            if (GetWin() == 0 && beforemaxstage == SaveLoadManager.Instance.GetNowStage() && beforeTema == SaveLoadManager.Instance.GetNowTema())
            {
                CommonValue.Instance.nextStarRewardStage = SaveLoadManager.Instance.GetNowStage();
                SaveLoadManager.Instance.SetMaxStageAdd();
                starcheck = true;
                CommonValue.Instance.nextStarOpenStage = SaveLoadManager.Instance.GetMaxStage();
                // Clearing the last stage of a theme while later themes exist marks the next theme
                // for the opening view.
                if (playstage == Constants.MAX_STAGE && playtema < Constants.MAX_REALTEMA)
                {
                    CommonValue.Instance.openMode_Tema = playtema + 1;
                }
                int stageindex = playstage + (playtema - 1) * 60;
                // Stages whose table entry has story "gameclear" queue that story to play next,
                // with the theme and global stage index it belongs to.
                if (DataBase.Instance.itemResultList[stageindex.ToString()].story == "gameclear")
                {
                    CommonValue.Instance.mainstory_nextplay = true;
                    CommonValue.Instance.mainstory_replay = false;
                    CommonValue.Instance.mainstory_type = DataBase.Instance.itemResultList[stageindex.ToString()].story;
                    CommonValue.Instance.mainstory_tema = playtema;
                    CommonValue.Instance.mainstory_stage = stageindex;
                }
            }
            afterTema = SaveLoadManager.Instance.GetMaxTema();
            // When the unlock also moved the maximum theme forward (and the new theme is below 5),
            // the star display restarts at stage 1 of the new theme and no stage is marked for a
            // star reward.
            if (starcheck && beforeTema != afterTema && afterTema < 5)
            {
                CommonValue.Instance.nextStarOpenTema = afterTema;
                CommonValue.Instance.nextInfoOpenTema = afterTema;
                CommonValue.Instance.nextStarOpenStage = 1;
                CommonValue.Instance.nextStarRewardStage = -1;
            }
            afterstage = SaveLoadManager.Instance.GetMaxStage();

           
            
            // Each tier lists three candidates, and Random.Range with int arguments excludes the
            // upper bound, so one of indices 0 to 2 is picked. Each entry is "x" or "name_count",
            // and the count after the underscore is parsed into resultItemcount.
            resultItem[0] = DataBase.Instance.itemResultList[nowstage.ToString()].per60[Random.Range(0, 3)];
            resultItem[1] = DataBase.Instance.itemResultList[nowstage.ToString()].per30[Random.Range(0, 3)];
            resultItem[2] = DataBase.Instance.itemResultList[nowstage.ToString()].per10[Random.Range(0, 3)];
            if (resultItem[0] != "x")
            {
                resultItemcount[0] = int.Parse(resultItem[0].Split(new char[] { '_' })[1]);
            }
            if (resultItem[1] != "x")
            {
                resultItemcount[1] = int.Parse(resultItem[1].Split(new char[] { '_' })[1]);
            }
            if (resultItem[2] != "x")
            {
                resultItemcount[2] = int.Parse(resultItem[2].Split(new char[] { '_' })[1]);
            }
            // Each tier that holds an item adds its weight (50, 35, 15) to maxres, so the roll
            // covers only the tiers that exist. If all three are "x", maxres is 0, Unity returns 0
            // for Random.Range(0, 0), every threshold is 0 and no item is chosen.
            if (resultItem[0] != "x")
            {
                maxres += 50;
            }
            if (resultItem[1] != "x")
            {
                maxres += 35;
            }
            if (resultItem[2] != "x")
            {
                maxres += 15;
            }
            int pernum = Random.Range(0, maxres);
            if (resultItem[0] == "x")
            {
                resper[0] = 0;
            }
            else
            {
                // The thresholds are cumulative over the tiers that hold an item, each by the
                // weight it added to maxres: with all three present, 50, 85 and past 100.
                resper[0] = 50;
            }
            if (resultItem[1] == "x")
            {
                resper[1] = 0;
            }
            else
            {
                resper[1] = 35 + resper[0];
            }
            if (resultItem[2] == "x")
            {
                resper[2] = 0;
            }
            else
            {
                resper[2] = 15 + resper[0] + resper[1];
            }
            // With all three tiers present, maxres is 100: a roll of 30 is below 50 and picks tier
            // 0, and a roll of 70 is below 85 and picks tier 1. The chosen item always goes into
            // slot 0 of oneResultItem, and selectItemNum records its tier, or -1 if none.
            if (pernum < resper[0])
            {
                tempstr = resultItem[0].Split(new char[] { '_' });
                oneResultItem[0] = tempstr[0];
                oneResultItemCount[0] = int.Parse(tempstr[1]);
                selectItemNum = 0;
            }
            else if (pernum < resper[1])
            {
                tempstr = resultItem[1].Split(new char[] { '_' });
                oneResultItem[0] = tempstr[0];
                oneResultItemCount[0] = int.Parse(tempstr[1]);
                selectItemNum = 1;
            }
            else if (pernum < resper[2])
            {
                tempstr = resultItem[2].Split(new char[] { '_' });
                oneResultItem[0] = tempstr[0];
                oneResultItemCount[0] = int.Parse(tempstr[1]);
                selectItemNum = 2;
            }
            else
            {
                oneResultItem[0] = "x";
                oneResultItemCount[0] = 0;
                selectItemNum = -1;
            }
            // Fixed rewards are given regardless of the roll. Each one is "x" or "name_count". The
            // count is only stored when an item is present, so fixItemCount keeps whatever value
            // it already held in a slot that is "x".
            if (DataBase.Instance.itemResultList[nowstage.ToString()].fix1 != "x")
            {
                tempstr = DataBase.Instance.itemResultList[nowstage.ToString()].fix1.Split(new char[] { '_' });
                fixItem[0] = tempstr[0];
                fixItemCount[0] = int.Parse(tempstr[1]);
            }
            else
            {
                fixItem[0] = "x";
            }
            if (DataBase.Instance.itemResultList[nowstage.ToString()].fix2 != "x")
            {
                tempstr = DataBase.Instance.itemResultList[nowstage.ToString()].fix2.Split(new char[] { '_' });
                fixItem[1] = tempstr[0];
                fixItemCount[1] = int.Parse(tempstr[1]);
            }
            else
            {
                fixItem[1] = "x";
            }
            if (DataBase.Instance.itemResultList[nowstage.ToString()].fix3 != "x")
            {
                tempstr = DataBase.Instance.itemResultList[nowstage.ToString()].fix3.Split(new char[] { '_' });
                fixItem[2] = tempstr[0];
                fixItemCount[2] = int.Parse(tempstr[1]);
            }
            else
            {
                fixItem[2] = "x";
            }
            
            
        }
        else if (DataBase.Instance.selectstage == "aibattle")
        {
            afterTema = SaveLoadManager.Instance.GetMaxTema();
            afterstage = SaveLoadManager.Instance.GetMaxStage();
            
        }
        else if (DataBase.Instance.selectstage == "daily")
        {
            afterTema = SaveLoadManager.Instance.GetDailyTema();
            afterstage = SaveLoadManager.Instance.GetDailyStage();
            playtema = SaveLoadManager.Instance.GetDailyTema();
            playstage = SaveLoadManager.Instance.GetDailyTema();

            // Daily stages are keyed as "theme_stage" in weekStageInfo. The roll and the fixed
            // rewards below follow the same steps as the stage branch.
            string stageid = SaveLoadManager.Instance.GetDailyTema().ToString() + "_" + SaveLoadManager.Instance.GetDailyStage().ToString();
            resultItem[0] = DataBase.Instance.weekStageInfo[stageid].per60[Random.Range(0, 3)];
            resultItem[1] = DataBase.Instance.weekStageInfo[stageid].per30[Random.Range(0, 3)];
            resultItem[2] = DataBase.Instance.weekStageInfo[stageid].per10[Random.Range(0, 3)];
            if (resultItem[0] != "x")
            {
                resultItemcount[0] = int.Parse(resultItem[0].Split(new char[] { '_' })[1]);
            }
            if (resultItem[1] != "x")
            {
                resultItemcount[1] = int.Parse(resultItem[1].Split(new char[] { '_' })[1]);
            }
            if (resultItem[2] != "x")
            {
                resultItemcount[2] = int.Parse(resultItem[2].Split(new char[] { '_' })[1]);
            }
            if (resultItem[0] != "x")
            {
                maxres += 50;
            }
            if (resultItem[1] != "x")
            {
                maxres += 35;
            }
            if (resultItem[2] != "x")
            {
                maxres += 15;
            }
            int pernum = Random.Range(0, maxres);
            if (resultItem[0] == "x")
            {
                resper[0] = 0;
            }
            else
            {
                resper[0] = 50;
            }
            if (resultItem[1] == "x")
            {
                resper[1] = 0;
            }
            else
            {
                resper[1] = 35 + resper[0];
            }
            if (resultItem[2] == "x")
            {
                resper[2] = 0;
            }
            else
            {
                resper[2] = 15 + resper[0] + resper[1];
            }
            if (pernum < resper[0])
            {
                tempstr = resultItem[0].Split(new char[] { '_' });
                oneResultItem[0] = tempstr[0];
                oneResultItemCount[0] = int.Parse(tempstr[1]);
                selectItemNum = 0;
            }
            else if (pernum < resper[1])
            {
                tempstr = resultItem[1].Split(new char[] { '_' });
                oneResultItem[0] = tempstr[0];
                oneResultItemCount[0] = int.Parse(tempstr[1]);
                selectItemNum = 1;
            }
            else if (pernum < resper[2])
            {
                tempstr = resultItem[2].Split(new char[] { '_' });
                oneResultItem[0] = tempstr[0];
                oneResultItemCount[0] = int.Parse(tempstr[1]);
                selectItemNum = 2;
            }
            else
            {
                oneResultItem[0] = "x";
                oneResultItemCount[0] = 0;
                selectItemNum = -1;
            }
            if (DataBase.Instance.weekStageInfo[stageid].fix1 != "x")
            {
                tempstr = DataBase.Instance.weekStageInfo[stageid].fix1.Split(new char[] { '_' });
                fixItem[0] = tempstr[0];
                fixItemCount[0] = int.Parse(tempstr[1]);
            }
            else
            {
                fixItem[0] = "x";
            }
            if (DataBase.Instance.weekStageInfo[stageid].fix2 != "x")
            {
                tempstr = DataBase.Instance.weekStageInfo[stageid].fix2.Split(new char[] { '_' });
                fixItem[1] = tempstr[0];
                fixItemCount[1] = int.Parse(tempstr[1]);
            }
            else
            {
                fixItem[1] = "x";
            }
            if (DataBase.Instance.weekStageInfo[stageid].fix3 != "x")
            {
                tempstr = DataBase.Instance.weekStageInfo[stageid].fix3.Split(new char[] { '_' });
                fixItem[2] = tempstr[0];
                fixItemCount[2] = int.Parse(tempstr[1]);
            }
            else
            {
                fixItem[2] = "x";
            }
        }
        // The real* copies are the values that get sent and granted. The caps below may zero them,
        // while gamegold, fixItemCount and the other originals keep the earned amounts.
        realgold = gamegold;
        realfood = gamefood;
        realdarksoul = gamedarksoul;
        realResultItem = oneResultItem[0];
        realResultItemCount = oneResultItemCount[0];
        realfixItemCount[0] = fixItemCount[0];
        realfixItemCount[1] = fixItemCount[1];
        realfixItemCount[2] = fixItemCount[2];

        int ex;
        // A gold store at or above its maximum receives nothing: the gold total and every reward
        // named "gold" (fixed or rolled) are set to zero. The food check below works the same way.
        if (SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold())
        {
            realgold = 0;
            if (fixItem[0] == "gold")
            {
                realfixItemCount[0] = 0;
            }
            if (fixItem[1] == "gold")
            {
                realfixItemCount[1] = 0;
            }
            if (fixItem[2] == "gold")
            {
                realfixItemCount[2] = 0;
            }
            if (realResultItem == "gold")
            {
                realResultItemCount = 0;
            }
        }
        if (SaveLoadManager.Instance.GetProperty("food") >= SaveLoadManager.Instance.GetMaxFood())
        {
            realfood = 0;
            if (fixItem[0] == "food")
            {
                realfixItemCount[0] = 0;
            }
            if (fixItem[1] == "food")
            {
                realfixItemCount[1] = 0;
            }
            if (fixItem[2] == "food")
            {
                realfixItemCount[2] = 0;
            }
            if (realResultItem == "food")
            {
                realResultItemCount = 0;
            }
        }
        // When item storage is full, every fixed reward whose name parses as an integer is
        // removed, and every battle drop is replaced with "x". Names that do not parse, such as
        // "gold", are kept.
        if (SaveLoadManager.Instance.GetItemCount() >= SaveLoadManager.Instance.GetItemStorage())
        {
            for (int i = 0; i < fixItem.Length; i++)
            {
                if (int.TryParse(fixItem[i], out ex) == true)
                {
                    fixItem[i] = "x";
                    realfixItemCount[i] = 0;
                }
            }
            for (int i = 0; i < dropItemList.Count; i++)
            {
                dropItemList[i] = "x";
            }
        }
        // Until a "blackplace" building exists at any level above 0, any reward whose name
        // contains "r*" is removed, whether it is a fixed reward or the rolled one.
        if (SaveLoadManager.Instance.GetBuildingLevelFindMax("blackplace") == 0)
        {
            if (fixItem[0].Contains("r*"))
            {
                fixItem[0] = "x";
                realfixItemCount[0] = 0;
            }
            if (fixItem[1].Contains("r*"))
            {
                fixItem[1] = "x";
                realfixItemCount[1] = 0;
            }
            if (fixItem[2].Contains("r*"))
            {
                fixItem[2] = "x";
                realfixItemCount[2] = 0;
            }
            if (realResultItem.Contains("r*"))
            {
                realResultItem = "x";
                realResultItemCount = 0;
            }
        }
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("stagetype", DataBase.Instance.selectstage);
        // GetWin() returns 0 for a win, 1 for a loss and 2 for a draw (see the airesult switch),
        // so "iswin" is 1 only on a win.
        form.AddField("iswin", GetWin() == 0 ? 1 : 0);
        form.AddField("goldcart", isGoldCart == true ? 1 : 0);
        form.AddField("useguild", useGuild == true ? 1 : 0);

        if (DataBase.Instance.selectstage == "infinity")
        {
            form.AddField("playstage", SaveLoadManager.Instance.GetInfinityStage());
        }
        if (DataBase.Instance.selectstage == "stage")
        {
            form.AddField("playtema", playtema);
            form.AddField("playstage", playstage);
            int stageindex = playstage + (playtema - 1) * 60;
            int stage_exp = 0;            
            // Experience is scaled down when the player has outgrown the stage. With score 100 and
            // level_max 10, a player at level 13 gets 70, at level 12 gets 80, at level 11 gets 90
            // and at level 10 or below gets the full 100.
            if (DataBase.Instance.stageScoreList[stageindex].level_max <= SaveLoadManager.Instance.GetPlayerLevel() - 3)
            {
                stage_exp = (int)(DataBase.Instance.stageScoreList[stageindex].score * 0.7f);
            }
            else if (DataBase.Instance.stageScoreList[stageindex].level_max <= SaveLoadManager.Instance.GetPlayerLevel() - 2)
            {
                stage_exp = (int)(DataBase.Instance.stageScoreList[stageindex].score * 0.8f);
            }
            else if (DataBase.Instance.stageScoreList[stageindex].level_max <= SaveLoadManager.Instance.GetPlayerLevel() - 1)
            {
                stage_exp = (int)(DataBase.Instance.stageScoreList[stageindex].score * 0.9f);
            }
            else
            {
                stage_exp = DataBase.Instance.stageScoreList[stageindex].score;
            }

            // The guild skill, the experience potion and the decoration stat add up to one
            // multiplier bonus. For example, 80 experience with a total bonus of 0.2 becomes 80 +
            // 16 = 96, with the fraction truncated by the int cast.
            float _fixValue = 0;
            if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("adventureexpper"))
            {
                _fixValue += DataBase.Instance.FindGuileSkillValue("adventureexpper");
            }
            if (SaveLoadManager.Instance.IsPotingIng("potionexp"))
            {
                _fixValue += DataBase.Instance.shop_potionList["exp"].value;
            }

            _fixValue += SaveLoadManager.Instance.GetDecoStat("other_exp");

            stage_exp += (int)(stage_exp * _fixValue);
            form.AddField("exp", stage_exp);
            // The experience sent for this stage is also added to the running total of a continued
            // run.
            CommonValue.Instance.continue_get_exp += stage_exp;
        }
        form.AddField("maxtema", afterTema);
        form.AddField("maxstage", afterstage);
        // Fixed rewards are sent only on a win, as "name_count" using the capped counts. On any
        // other result, the drops, the rolled item, the fixed items and the currencies are all
        // cleared.
        if (GetWin() == 0)
        {
            if (fixItem[0] != "x")
            {
                form.AddField("fixitem1", fixItem[0] + "_" + realfixItemCount[0]);
            }
            if (fixItem[1] != "x")
            {
                form.AddField("fixitem2", fixItem[1] + "_" + realfixItemCount[1]);
            }
            if (fixItem[2] != "x")
            {
                form.AddField("fixitem3", fixItem[2] + "_" + realfixItemCount[2]);
            }
        }
        else
        {
            dropItemList.Clear();
            realResultItem = "x";
            fixItem[0] = "x"; fixItem[1] = "x"; fixItem[2] = "x";
            realgold = 0; realfood = 0; realdarksoul = 0;
        }
        // A rolled item that is not a currency and not an "r*" reward is cancelled if storage is
        // full at this point. Its count is left unchanged, but granting checks the name.
        if (realResultItem != "x" && realResultItem != "food" && realResultItem != "gold" && realResultItem != "darksoul" && realResultItem.Contains("r*") == false)
        {
            if (SaveLoadManager.Instance.GetItemCount() >= SaveLoadManager.Instance.GetItemStorage())
            {
                realResultItem = "x";
            }
        }
        // Adds this battle's dead soldiers to the run totals, indexed by the same positions as
        // Constants.NAMELIST_SOLIDIER. A missing key is created, so the dictionary ends up with
        // one entry per soldier name.
        for (int i = 0; i < deadSolidier.Length; i++)
        {
            if (CommonValue.Instance.continue_get_solidier.ContainsKey(Constants.NAMELIST_SOLIDIER[i]))
            {
                CommonValue.Instance.continue_get_solidier[Constants.NAMELIST_SOLIDIER[i]] += deadSolidier[i];
            }
            else
            {
                CommonValue.Instance.continue_get_solidier.Add(Constants.NAMELIST_SOLIDIER[i], deadSolidier[i]);
            }
        }
        form.AddField("additem", realResultItem);
        form.AddField("additemcount", realResultItemCount);
        form.AddField("gold", realgold);
        form.AddField("food", realfood);
        form.AddField("darksoul", realdarksoul);
        form.AddField("chuu", gamechuu);
        // During the "redsocks" event, a win earns an amount based on the stage's seed: daily
        // gives seed * 5, and infinity and story stages give half the seed with integer division
        // (a seed of 1 gives 1, a seed of 7 gives 3). AI battles give 1. Without the event or a
        // win, the amount is 0.
        if (SaveLoadManager.Instance.isIngEvent("redsocks") && isWin == 0)
        {
            if (DataBase.Instance.selectstage == "daily")
            {
                int seed = DataBase.Instance.weekStageInfo[SaveLoadManager.Instance.GetDailyTema().ToString() + "_" + SaveLoadManager.Instance.GetDailyStage().ToString()].seed;
                seed *= 5;
                gameredsocks = seed;
            }
            else if (DataBase.Instance.selectstage == "infinity")
            {
                int _seed = DataBase.Instance.infinity_seed[SaveLoadManager.Instance.GetInfinityStage()].seed;
                if (_seed == 1)
                {
                    gameredsocks = 1;
                }
                else
                {
                    _seed = _seed / 2;
                    gameredsocks = _seed;
                }
            }
            else if (DataBase.Instance.selectstage == "stage")
            {
                int _seed = DataBase.Instance.stageScoreList[SaveLoadManager.Instance.GetNowStage() + (60 * (SaveLoadManager.Instance.GetNowTema() - 1))].seed;
                if (_seed == 1)
                {
                    gameredsocks = 1;
                }
                else
                {
                    _seed = _seed / 2;
                    gameredsocks = _seed;
                }
            }
            else if (DataBase.Instance.selectstage == "aibattle")
            {
                gameredsocks = 1;
            }            
        }
        else
        {
            gameredsocks = 0;
        }
        form.AddField("redsocks", gameredsocks);
        form.AddField("scroll", useScrollStr);
        // The eight dead soldier counts are joined with "|" in the same index order used for the
        // run totals.
        form.AddField("solidier", deadSolidier[0] + "|" + deadSolidier[1] + "|" + deadSolidier[2] + "|" + deadSolidier[3] + "|" + deadSolidier[4] + "|" + deadSolidier[5] + "|" + deadSolidier[6] + "|" + deadSolidier[7]);
        form.AddField("contime", conTime);
        form.AddField("aigatecount", myGateCount);
        form.AddField("aichardead", aiCharDead == true ? 1 : 0);
        // Each drop still present is added as "name_count|", so the string ends with a "|" and is
        // empty when nothing dropped.
        string dropStr = string.Empty;
        for (int i = 0; i < dropItemList.Count; i++)
        {
            if (dropItemList[i] != "x")
            {
                dropStr += dropItemList[i] + "|";
            }
        }
        form.AddField("droplist", dropStr);

        // Missions are numbered from 0 in the order the dictionary enumerates them. Only the main
        // missions get a count field, and misindex holds that count after the second loop.
        int misindex = 0;
        foreach (KeyValuePair<string, int> pair in supportmissionIngame)
        {
            form.AddField("mission" + misindex, pair.Key + "_" + pair.Value);
            misindex++;
        }
        misindex = 0;
        foreach (KeyValuePair<string, int> pair in mainmissionIngame)
        {
            form.AddField("mainmission" + misindex, pair.Key + "_" + pair.Value);
            misindex++;
        }
        form.AddField("mainmissioncount", misindex);

        if (DataBase.Instance.selectstage == "aibattle")
        {
            string _result = string.Empty;
            switch (GetWin())
            {
                case 0:
                    _result = "win";
                    break;
                case 2:
                    _result = "draw";
                    break;
                case 1:
                    _result = "lose";
                    break;
            }
            form.AddField("airesult", _result);
            form.AddField("aiuser", CommonValue.Instance.game_ainame);
        }
       
        // Runs when the request finishes. iserror marks a failed request (popup code 1), and the
        // text "error" marks a refusal from the server (popup code 0). Any other reply is parsed
        // as a flat JSON object of strings.
        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (iserror == false)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("GAMERESULT", 0);
                }
                else
                {
                    var returndata = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
                    // Gold and food are overwritten with the server's totals, not added to
                    // locally, so the server's reply decides the final amounts.
                    SaveLoadManager.Instance.SetProperty("gold", int.Parse(returndata["gold"].ToString()));
                    SaveLoadManager.Instance.SetProperty("food", int.Parse(returndata["food"].ToString()));
                    if (DataBase.Instance.selectstage == "aibattle")
                    {
                        resultExp = 0;
                        ai_nowwin = int.Parse(returndata["nowwin"].ToString());
                        ai_beforescore = int.Parse(returndata["beforescore"].ToString());
                        ai_score = int.Parse(returndata["score"].ToString());
                        ai_beforerank = int.Parse(returndata["beforeranking"].ToString());
                        ai_rank = int.Parse(returndata["ranking"].ToString());
                        SaveLoadManager.Instance.SetSaveData("ai_count", returndata["aibattlecount"].ToString());
                    }
                    else if (DataBase.Instance.selectstage == "infinity")
                    {
                        SaveLoadManager.Instance.SetSaveData("clover", returndata["clover"].ToString());

                        SaveLoadManager.Instance.SetSaveData("infinitystage", returndata["maxinfinity"].ToString());
                        SaveLoadManager.Instance.SetProperty("infinitycoin", int.Parse(returndata["infinitycoin"].ToString()));
                        gameinfinitycoin = int.Parse(returndata["addinfinitycoin"].ToString());
                        if (CommonValue.Instance.GetContinueLife() == true)
                        {
                            SetContinueInfinityResultCheck();
                        }
                    }
                    else
                    {
                        // The clover and daily count keys are optional in the reply and are only
                        // saved when present. The level, experience and bonus keys below are read
                        // without a check, so int.Parse throws if one is missing.
                        if (DataBase.Instance.selectstage == "stage" && returndata.ContainsKey("clover"))
                        {
                            SaveLoadManager.Instance.SetSaveData("clover", returndata["clover"].ToString());
                        }
                        else if (DataBase.Instance.selectstage == "daily" && returndata.ContainsKey("goldskull"))
                        {
                            SaveLoadManager.Instance.SetSaveData("daily_count", returndata["goldskull"].ToString());
                        }

                        afterPlayerLevel = int.Parse(returndata["playerlevel"].ToString());
                        resultExp = int.Parse(returndata["exp"].ToString());
                        afterMaxExp = int.Parse(returndata["maxplayerexp"]);
                        if (returndata["islevelup"].ToString() == "1")
                        {
                            CommonValue.Instance.isNextLevelUp = true;
                        }
                        bunning_gold = int.Parse(returndata["bunning_gold"].ToString());
                        bunning_food = int.Parse(returndata["bunning_food"].ToString());
                        bunning_darksoul = int.Parse(returndata["bunning_darksoul"].ToString());
                        bunning_exp = int.Parse(returndata["bunning_exp"].ToString());
                        int tryint;
                        // Only rewards whose name parses as an integer go through AddItem.
                        // Currencies come from the server totals instead, and zero counts are
                        // skipped.
                        for (int i = 0; i < fixItem.Length; i++)
                        {
                            if (fixItem[i] != "x")
                            {
                                if (realfixItemCount[i] != 0)
                                {
                                    if (int.TryParse(fixItem[i], out tryint) == true)
                                    {
                                        SaveLoadManager.Instance.AddItem(fixItem[i], realfixItemCount[i]);
                                    }
                                }
                            }
                        }
                        if (realResultItem != "x")
                        {
                            if (realResultItemCount != 0)
                            {
                                if (int.TryParse(realResultItem, out tryint) == true)
                                {
                                    SaveLoadManager.Instance.AddItem(realResultItem, realResultItemCount);
                                }
                            }
                        }
                        // Each remaining drop "name_count" is granted when its count is not zero
                        // and its name parses as an integer.
                        for (int i = 0; i < dropItemList.Count; i++)
                        {
                            if (dropItemList[i] != "x")
                            {
                                if (int.Parse(dropItemList[i].Split(new char[] { '_' })[1]) != 0)
                                {
                                    if (int.TryParse(dropItemList[i].Split(new char[] { '_' })[0], out tryint) == true)
                                    {
                                        SaveLoadManager.Instance.AddItem(dropItemList[i].Split(new char[] { '_' })[0],
                                            int.Parse(dropItemList[i].Split(new char[] { '_' })[1]));
                                    }
                                }
                            }
                        }
                        // In a continued run, this battle's gains are added to the run totals only
                        // after the reply was accepted, so a failed request adds nothing.
                        if (CommonValue.Instance.GetContinueLife() == true)
                        {
                            SetContinueResult();
                        }
                    }                    
                }                                
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("GAMERESULT", 1);
            }         
        };
        // The request runs as a coroutine on BackGround, and this coroutine waits for it to finish
        // before it ends. The callback is passed along with the form.
        yield return
            BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GAME/gameResult.php",
                "gamemanager_gameresult", sv, true));        
    }

    /// <summary>
    /// Adds this battle's gains into CommonValue.Instance.continue_get_item, keyed by item or
    /// currency name. An existing key has the amount added to it, and a missing key is created. It
    /// reads the fixed counts from fixItemCount (before caps), the capped rolled item, bought
    /// items, drops and currencies, including the server's bonus amounts.
    /// </summary>
    void SetContinueResult()
    {
        for (int i = 0; i < fixItem.Length; i++)
        {
            if (fixItem[i] != "x")
            {
                if (fixItemCount[i] != 0)
                {
                    if (CommonValue.Instance.continue_get_item.ContainsKey(fixItem[i]))
                    {
                        CommonValue.Instance.continue_get_item[fixItem[i]] += fixItemCount[i];
                    }
                    else
                    {
                        CommonValue.Instance.continue_get_item.Add(fixItem[i], fixItemCount[i]);
                    }
                }
            }
        }
        if (realResultItem != "x")
        {
            if (realResultItemCount != 0)
            {
                if (CommonValue.Instance.continue_get_item.ContainsKey(realResultItem))
                {
                    CommonValue.Instance.continue_get_item[realResultItem] += realResultItemCount;
                }
                else
                {
                    CommonValue.Instance.continue_get_item.Add(realResultItem, realResultItemCount);
                }
            }
        }

        // Items bought during the battle (addBuyItemList) count toward the run totals alongside
        // the rewards.
        foreach (KeyValuePair<string, int> pair in addBuyItemList)
        {
            if (CommonValue.Instance.continue_get_item.ContainsKey(pair.Key))
            {
                CommonValue.Instance.continue_get_item[pair.Key] += pair.Value;
            }
            else
            {
                CommonValue.Instance.continue_get_item.Add(pair.Key, pair.Value);
            }
        }

        // Drops are stored as "name_count". Entries set to "x" or with a zero count are skipped,
        // and the name before the underscore is the key.
        for (int i = 0; i < dropItemList.Count; i++)
        {
            if (dropItemList[i] != "x")
            {
                if (int.Parse(dropItemList[i].Split(new char[] { '_' })[1]) != 0)
                {
                    if (CommonValue.Instance.continue_get_item.ContainsKey(dropItemList[i].Split(new char[] { '_' })[0]))
                    {
                        CommonValue.Instance.continue_get_item[dropItemList[i].Split(new char[] { '_' })[0]] += int.Parse(dropItemList[i].Split(new char[] { '_' })[1]);
                    }
                    else
                    {
                        CommonValue.Instance.continue_get_item.Add(dropItemList[i].Split(new char[] { '_' })[0],
                            int.Parse(dropItemList[i].Split(new char[] { '_' })[1]));
                    }
                }
            }
        }





        // Gold comes from two sources: the capped battle gold (zero when the store was full or the
        // battle was lost) and the server's bonus gold. Both add to the single "gold" key. Food
        // and darksoul are combined the same way.
        if (realgold > 0)
        {
            if (CommonValue.Instance.continue_get_item.ContainsKey("gold"))
            {
                CommonValue.Instance.continue_get_item["gold"] += realgold;
            }
            else
            {
                CommonValue.Instance.continue_get_item.Add("gold", realgold);
            }
        }

        if (bunning_gold > 0)
        {
            if (CommonValue.Instance.continue_get_item.ContainsKey("gold"))
            {
                CommonValue.Instance.continue_get_item["gold"] += bunning_gold;
            }
            else
            {
                CommonValue.Instance.continue_get_item.Add("gold", bunning_gold);
            }
        }

        if (realfood > 0)
        {
            if (CommonValue.Instance.continue_get_item.ContainsKey("food"))
            {
                CommonValue.Instance.continue_get_item["food"] += realfood;
            }
            else
            {
                CommonValue.Instance.continue_get_item.Add("food", realfood);
            }
        }

        if (bunning_food > 0)
        {
            if (CommonValue.Instance.continue_get_item.ContainsKey("food"))
            {
                CommonValue.Instance.continue_get_item["food"] += bunning_food;
            }
            else
            {
                CommonValue.Instance.continue_get_item.Add("food", bunning_food);
            }
        }

        if (gamedarksoul > 0)
        {
            if (CommonValue.Instance.continue_get_item.ContainsKey("darksoul"))
            {
                CommonValue.Instance.continue_get_item["darksoul"] += gamedarksoul;
            }
            else
            {
                CommonValue.Instance.continue_get_item.Add("darksoul", gamedarksoul);
            }
        }

        if (bunning_darksoul > 0)
        {
            if (CommonValue.Instance.continue_get_item.ContainsKey("darksoul"))
            {
                CommonValue.Instance.continue_get_item["darksoul"] += bunning_darksoul;
            }
            else
            {
                CommonValue.Instance.continue_get_item.Add("darksoul", bunning_darksoul);
            }
        }
    }

    

    /// <summary>
    /// Infinity runs earn only the coin amount that the server returned for this battle. Zero or
    /// negative amounts add nothing.
    /// </summary>
    void SetContinueInfinityResultCheck()
    {
        if (gameinfinitycoin > 0)
        {
            if (CommonValue.Instance.continue_get_item.ContainsKey("infinitycoin"))
            {
                CommonValue.Instance.continue_get_item["infinitycoin"] += gameinfinitycoin;
            }
            else
            {
                CommonValue.Instance.continue_get_item.Add("infinitycoin", gameinfinitycoin);
            }
        }
    }



    /// <summary>
    /// Returns the sprite collection for a type key, or null for an unknown key.
    /// </summary>
    public tk2dSpriteCollectionData GetAtlas(string _type)
    {
        tk2dSpriteCollectionData _atlas = null;
        switch (_type)
        {
            case "char":
                _atlas = char_atlas;
                break;
            case "common_effect":
                _atlas = monster_atlas[EFFECT_COMMON];
                break;
            case "gameobject":
                _atlas = monster_atlas[GAME];
                break;
            case "reaperdeathside":
                // The first "reaperdeathside" request switches every material of that collection
                // to the tk2d/BlendVertexColor shader. The flag ensures this happens only once.
                if (tempcol_reaperdeathside == false)
                {
                    for (int i = 0; i < DataBase.Instance.runeImgCollect["monster_reaperdeathside"].materials.Length; i++)
                    {
                        DataBase.Instance.runeImgCollect["monster_reaperdeathside"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
                    }
                    tempcol_reaperdeathside = true;
                }
                _atlas = DataBase.Instance.runeImgCollect["monster_reaperdeathside"];
                break;
        }
        return _atlas;          
    }

    /// <summary>
    /// Maps a type key to one of four NGUI atlases, or null for an unknown key.
    /// </summary>
    public UIAtlas GetNGUIAtlas(string _type)
    {
        UIAtlas _atlas = null;
        switch (_type)
        {
            case "bigicon":
                _atlas = bigicon_atlas;
                break;
            case "game":
                _atlas = game_atlas;
                break;
            case "function2":
                _atlas = function2_atlas;
                break;
            case "popup":
                _atlas = popup_atlas;
                break;
        }
        return _atlas;
    }



    /// <summary>
    /// Moves and scales the skill ring, then records the position of each child in order. Each
    /// child's world position is converted to the local space of tempSkillPos's parent by moving
    /// tempSkillPos there and reading its localPosition.
    /// </summary>
    public void ResetSkillPosList(Vector3 pos, float scale)
    {
        skillRoundObj.transform.localPosition = pos;
        skillRoundObj.transform.localScale = Vector3.one * scale;
        skillRoundPoints.Clear();
        foreach (Transform item in skillRoundObj.transform)
        {
            tempSkillPos.transform.position = item.position;
            skillRoundPoints.Add(tempSkillPos.transform.localPosition);
        }
    }

    /// <summary>
    /// Checks once per second by rescheduling itself with Invoke until neither side has any
    /// soldiers left, queued (amountSolidier, aisol_count) or alive. At that point aibattleTime is
    /// set to 0 and the checks stop. During the AI tutorial it does nothing and does not
    /// reschedule.
    /// </summary>
    void AIGameCheck()
    {
        if(aitutoing == false)
        {
            mysolcheck = 0;
            aisolcheck = 0;
            for (int i = 0; i < 8; i++)
            {
                mysolcheck += amountSolidier[i];
                aisolcheck += aisol_count[i];
            }
            mysolcheck += solidierMng.aliveSolidierList.Count;
            aisolcheck += solidierMng.aialiveSolidierList.Count;
            if (mysolcheck == 0 && aisolcheck == 0)
            {
                aibattleTime = 0;
            }
            else
            {
                Invoke("AIGameCheck", 1);
            }
        }        
    }
}
