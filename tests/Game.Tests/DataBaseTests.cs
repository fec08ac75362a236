using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The downloaded text tables as the game reads them: each table parsed by DataBase's parser and
/// read back by the code that rests on it. Keys start with "t" so that they stay apart from any
/// other test's rows in the one DataBase.
/// </summary>
public class DataBaseTests
{
	static string Table(params string[] rows)
	{
		// For example, Table("{'a':1}") gives {'root':{'t':[{'a':1}]}}. The rows use single
		// quotes, which the parser must accept.
		return "{'root':{'t':[" + string.Join(",", rows) + "]}}";
	}

	static SaveLoadManager NewSaveLoad()
	{
		Player.Reset();
		return new GameObject("SaveLoadManager").AddComponent<SaveLoadManager>();
	}

	[Fact]
	public void Events_RunOnlyStrictlyInsideTheirWindow_AndNoticesAreListed()
	{
		DataBase db = DataBase.Instance;
		db.SetEventList(Table(
			"{'key':'t_sale','starttime':'2030-01-01 00:00:00','endtime':'2030-01-08 00:00:00','notice':false}",
			"{'key':'t_notice','starttime':'2030-01-01 00:00:00','endtime':'2030-01-08 00:00:00','notice':true}"));
		SaveLoadManager sl = NewSaveLoad();

		// A time inside the window counts; the end time itself and a time before the start do not.
		db.serverTime = new DateTime(2030, 1, 3);
		Assert.True(sl.isIngEvent("t_sale"));
		db.serverTime = new DateTime(2030, 1, 8);
		Assert.False(sl.isIngEvent("t_sale"));
		db.serverTime = new DateTime(2029, 12, 31);
		Assert.False(sl.isIngEvent("t_sale"));
		// Only the row with notice true is listed in gameNoticeList.
		Assert.Contains("t_notice", db.gameNoticeList);
		Assert.DoesNotContain("t_sale", db.gameNoticeList);
	}

	[Fact]
	public void DecoBuffs_CountInFullWhenPlacedAndHalfWhenStored()
	{
		DataBase db = DataBase.Instance;
		db.SetShopDeco(Table("{'key':'tflower','bufftype':'t_solhp','bufftitle':'Soldier HP','buffvalue':0.1,'price':50}"));
		SaveLoadManager sl = NewSaveLoad();
		sl.decoEnableList.Add("tflower_1", true);
		sl.decoEnableList.Add("tflower_2", false);

		// The placed flower counts its full 0.1 and the stored one half of it, 0.05, giving 0.15.
		// A buff type that no decoration has gives 0.
		Assert.Equal(0.15f, sl.GetDecoStat("t_solhp"), 4);
		Assert.Equal(0f, sl.GetDecoStat("t_other"));
		// The title and the value as a percent, 0.1 shown as +10%, on two lines.
		Assert.Equal("Soldier HP\n+10%", db.GetDecoStr("tflower", "t_solhp", 0.1f, true));
	}

	[Fact]
	public void GuildSkill_GivesItsValueInProportionToThePointsHeld()
	{
		DataBase db = DataBase.Instance;
		db.SetGuildSkill(Table(
				"{'key':'t_attack_1','type':'attack','index':1,'skillname':'t_power','maxpoint':4,'value':0.2}",
				"{'key':'t_attack_2','type':'attack','index':2,'skillname':'t_pierce','maxpoint':5,'value':0.1}"),
			Table("{'key':'t_attack_1','title':'Power +XX'}"));
		NewSaveLoad();
		SaveLoadManager.Instance.myGuildSkill.Clear();
		SaveLoadManager.Instance.myGuildSkill.Add("t_power", 2);

		// 2 of 4 points in a skill worth 0.2 give 0.2 * 2 / 4 = 0.1; a skill with no points gives
		// 0.
		Assert.Equal(0.1f, db.FindGuileSkillValue("t_power"), 4);
		Assert.Equal(0f, db.FindGuileSkillValue("t_pierce"));
		Assert.Equal("Power +XX", db.guildSkillList["t_attack_1"].title);
		// At least the two attack rows given here are counted; rows from other tests may add more.
		Assert.True(db.guildskill_attack >= 2);
	}

	[Fact]
	public void LocalizedTable_FillsItsRecordsAndTheTexts()
	{
		DataBase db = DataBase.Instance;
		db.SetBuildInfo(Table("{'key':'t_mine','type':'storage','attacktype':'x','tiletype':2,'maxlevel':3,'atlas':1,'x':0,'y':34,'anitype':0,'decoani':false,'wbattri':'x'}"),
			Table("{'key':'t_mine','title':'Mine','info':'Digs gold.'}"));

		Assert.Equal(2, db.buildinfoList["t_mine"].tiletype);
		Assert.Equal("Mine", (db.buildinfoList["t_mine"] as BuildingInfoData).title);
		Assert.Equal("Mine", db.GetText("buildInfo_title", "t_mine"));
		Assert.Equal("Digs gold.", db.GetText("buildInfo_info", "t_mine"));
		// A key with no row gives an empty text.
		Assert.Equal(string.Empty, db.GetText("buildInfo_info", "t_none"));
	}

	[Fact]
	public void StageMeta_NumbersEachStagesMonstersFromZero()
	{
		DataBase db = DataBase.Instance;
		db.StageMetaSet(Table(
			"{'stage':901,'name':'monster_a','monsterlevel':1,'pool':10}",
			"{'stage':902,'name':'monster_b','monsterlevel':2,'pool':5}",
			"{'stage':901,'name':'monster_c','monsterlevel':3,'pool':8}"));

		// Rows are counted per stage and numbered from 0 in the order given: stage 901 gets 901_0
		// for monster_a and 901_1 for monster_c, and stage 902 gets 902_0.
		Assert.Equal(2, db.stageMetaNums[901]);
		Assert.Equal(1, db.stageMetaNums[902]);
		Assert.Equal("monster_c", db.stageMetaList["901_1"].name);
		Assert.Equal(5, db.stageMetaList["902_0"].pool);
	}

	[Fact]
	public void TreeRemovals_AreAllowedByTheMainBuildingsLevel()
	{
		DataBase db = DataBase.Instance;
		db.treeDeleteList.Clear(); // the boot test may have read the shipped table first
		db.SetTreeDelete(Table("{'key':1,'time':30,'price':100,'myziplevel':1}", "{'key':2,'time':60,'price':200,'myziplevel':1}",
			"{'key':3,'time':90,'price':300,'myziplevel':2}"));

		// treeDeleteCount[level] is how many removals a myzip level allows, counting the rows
		// whose myziplevel is at most that level: 0 at level 0, 2 at level 1 and 3 at level 2.
		Assert.Equal(0, db.treeDeleteCount[0]);
		Assert.Equal(2, db.treeDeleteCount[1]);
		Assert.Equal(3, db.treeDeleteCount[2]);
		// The list is keyed by each row's key, here 1 to 3.
		Assert.Equal(200, db.treeDeleteList[2].price);
	}

	[Fact]
	public void Runes_AddTheirStatBonusesToTheSoldier()
	{
		DataBase db = DataBase.Instance;
		db.SetSolidierInfo(Table("{'key':'t_sol','elemental':'water','attacktype':'p','maxlevel':3,'supply':1,'itemname':'100','wbtype':'near','wbattri':'x'}"),
			Table("{'key':'t_sol','title':'Soldier','info':'x'}"));
		db.SetSolidierStat(Table("{'key':'t_sol_2','hp':200,'power':40,'movespeed':30,'attackspeed':1.5,'range':60,'def':0.1,'mdef':0.1}"));
		db.SetRuneInfo(Table("{'key':'T_RUNE','type':'support','grade':1,'appearPer':0,'cooltime':0,'attritype':['x','x','x','x'],'attrivalue':[0,0,0,0],"
			+ "'addtype':['hp_p','atspeed_p','x','x'],'addvalue':[0.5,-0.2,0,0]}"), Table("{'key':'T_RUNE','runename':'Rune'}"));
		NewSaveLoad();
		// The rune is set under the key solidierrune_t_sol_0 through PlayerPrefs, and the key is
		// deleted in finally so that it does not reach other tests.
		PlayerPrefs.SetString("solidierrune_t_sol_0", "T_RUNE");
		try {
			db.CheckRune("t_sol", 2, out string elemental, out string strongAgainst, out float hp, out float power, out float speed,
				out float attackterm, out float range, out float def, out float mdef, out float perHp, out float perPower,
				out float perMove, out float perAttack, out float perRange, out float perDef, out float perMdef);

			// These are the level 2 stats with the rune applied: hp 200 raised 50% to 300, attack
			// term 1.5 lowered 20% to 1.2, and power unchanged at 40. Water is strong against
			// fire.
			Assert.Equal("water", elemental);
			Assert.Equal("fire", strongAgainst);
			Assert.Equal(300f, hp, 3);
			Assert.Equal(40f, power, 3);
			Assert.Equal(1.2f, attackterm, 3);
			Assert.Equal(0.5f, perHp, 3);
			Assert.Equal("Rune", db.runeInfoList["T_RUNE"].runename);
		}
		finally {
			PlayerPrefs.DeleteKey("solidierrune_t_sol_0");
		}
	}
}
