// Stand-in for the game's server: the table of endpoints and the helpers the handlers share. Each
// handler reads the form the game posts and answers in the format the game's callback parses; the
// plain words ("error", "money", "already" ...) are the replies those callbacks check for.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GameServerStandIn
{
	/// <summary>The server's own amounts that no data table of the game holds.</summary>
	static class Rules
	{
		public const int PetbookGift = 10, AttendWeekCash = 50, MovieCash = 5;
		public const int AnimalGain = 100, AnimalRespawn = 60, TreedeleteGold = 100, SmithMaxcount = 10;
		public const int DailymissionGold = 300, SupportmissionCount = 1, SupportmissionGold = 500;
		/// <summary>The day's count each daily mission needs, by the dailymission table's key: battles
		/// count toward dm_stage, upgrades toward dm_build.</summary>
		public static readonly Dictionary<string, int> DailymissionGoal = new Dictionary<string, int> { { "dm_stage", 3 }, { "dm_build", 1 } };
		public const int AibattleJoinprice = 1, WorldbattleSearchprice = 100, GuildSupportmax = 50;
		/// <summary>The AI battle's rank reward in cash, paid for a day's ranking: ranks 1, 2, 3 and the rest.</summary>
		public static readonly int[] AibattleRankprice = { 50, 30, 20, 10 };
		/// <summary>World battle: bugles won by a win and lost by a defeat, and the rank bonus in
		/// percent of the loot.</summary>
		public const int BugleWin = 10, BugleLose = 5, TearPercent = 10;
		/// <summary>The community page the options open.</summary>
		public const string CafeLink = "https://community.example/village";
		/// <summary>The coupons handed out: code to the reward's kind and count, each usable once per player.</summary>
		public static readonly Dictionary<string, KeyValuePair<string, int>> Coupons = new Dictionary<string, KeyValuePair<string, int>> {
			{ "WELCOME100", new KeyValuePair<string, int>("cash", 100) }, { "GOLD2000", new KeyValuePair<string, int>("gold", 2000) } };
		/// <summary>How a rune draw picks the grade, in weights for grades 1 to 5: the gold gacha and the
		/// gold ticket low grades, the cash ones every grade, the 5-star ticket grade 5 (Language 1614).</summary>
		public static readonly Dictionary<string, int[]> RuneGrades = new Dictionary<string, int[]> {
			{ "gold", new[] { 60, 30, 10, 0, 0 } }, { "runegold", new[] { 60, 30, 10, 0, 0 } },
			{ "cash", new[] { 40, 30, 18, 9, 3 } }, { "runecash", new[] { 40, 30, 18, 9, 3 } }, { "rune5", new[] { 0, 0, 0, 0, 1 } } };
	}

	public partial class Handlers
	{
		readonly Store store;
		readonly Tables tables;
		readonly Random random = new Random();

		public Handlers(Store store, Tables tables)
		{
			this.store = store;
			this.tables = tables;
		}

		State S { get { return store.State; } }

		public Dictionary<string, Func<Req, string>> Table()
		{
			return new Dictionary<string, Func<Req, string>>
			{
				{ "USER/getServerTime.php", r => Store.Now },
				{ "USER/checkLoginTime.php", CheckLoginTime },
				{ "USER/checkNickname.php", CheckNickname },
				{ "USER/setConnectSec.php", SetConnectSec },
				{ "USER/setConnectTime.php", SetConnectTime },
				{ "USER/setTutorial.php", SetTutorial },
				{ "USER/getCafeLink.php", r => Uri.EscapeDataString(Rules.CafeLink) },

				{ "MYZIP/getInventory.php", GetInventory },
				{ "MYZIP/getBuilding.php", GetBuilding },
				{ "MYZIP/getMakeWait.php", GetMakeWait },
				{ "MYZIP/selectChar.php", SelectChar },
				{ "MYZIP/equipPet.php", EquipPet },
				{ "MYZIP/getPigTimeList.php", GetPigTimeList },
				{ "MYZIP/getPetBook.php", GetPetBook },
				{ "MYZIP/getRuneBook.php", GetRuneBook },
				{ "MYZIP/getGiftBook.php", GetGiftBook },
				{ "MYZIP/bringPetBook.php", BringPetBook },
				{ "MYZIP/bringRuneBook.php", BringRuneBook },
				{ "MYZIP/getAttendWeekPresent.php", GetAttendWeekPresent },
				{ "MYZIP/getMovieTime.php", GetMovieTime },
				{ "MYZIP/bringCoupon.php", BringCoupon },
				{ "MYZIP/getSecretStoreList.php", GetSecretStoreList },
				{ "MYZIP/setSecretBuyList.php", SetSecretBuyList },
				{ "MYZIP/AddAICount.php", r => AddCount(r, "ai_count", "ai_counttime") },
				{ "MYZIP/AddDailyCount.php", r => AddCount(r, "daily_count", "daily_counttime") },
				{ "MYZIP/selectDailyMission.php", SelectDailyMission },
				{ "MYZIP/completeDailyMission.php", CompleteDailyMission },
				{ "MYZIP/selectSupportMission.php", SelectSupportMission },
				{ "MYZIP/completeSupportMission.php", CompleteSupportMission },

				{ "BUILD/CreateWorldBuilding.php", CreateWorldBuilding },
				{ "BUILD/decobuild_enable.php", DecoEnable },
				{ "BUILD/decobuild_disable.php", DecoDisable },
				{ "BUILD/deleteBuilding.php", DeleteBuilding },
				{ "BUILD/deleteFinishBuilding.php", DeleteFinishBuilding },
				{ "BUILD/bringMine.php", BringMine },
				{ "BUILD/LevelUpBuilding.php", LevelUpBuilding },
				{ "BUILD/LevelUpFinishWorldBuilding.php", LevelUpFinishBuilding },
				{ "BUILD/MoveWorldBuilding.php", MoveBuilding },
				{ "BUILD/pigDelete.php", PigDelete },
				{ "BUILD/rematchBuilding.php", RematchBuilding },

				{ "LAB/levelUpChar.php", r => LabLevelUp(r, "char", r["selectchar"]) },
				{ "LAB/levelUpPet.php", r => LabLevelUp(r, "pet", r["code"]) },
				{ "SOLIDIER/levelUpSolidier.php", r => LabLevelUp(r, "solidier", r["name"]) },
				{ "LAB/addPet.php", AddPet },
				{ "LAB/evolutionPet.php", EvolutionPet },
				{ "LAB/FinishLab.php", FinishLab },
				{ "LAB/levelUpScroll.php", LevelUpScroll },
				{ "LAB/FinishSmithLab.php", FinishSmithLab },
				{ "LAB/createScroll.php", CreateScroll },
				{ "LAB/createScrollNow.php", CreateScrollNow },
				{ "LAB/deleteScrollWait.php", DeleteScrollWait },
				{ "LAB/addScroll.php", AddScroll },
				{ "SOLIDIER/createSolidier.php", CreateSolidier },
				{ "SOLIDIER/CreateSolidierNow.php", CreateSolidierNow },
				{ "SOLIDIER/killSolidier.php", KillSolidier },
				{ "SOLIDIER/dischargeSolidier.php", DischargeSolidier },

				{ "RUNE/deleteRune.php", DeleteRune },
				{ "RUNE/addGachaRune.php", AddGachaRune },
				{ "RUNE/setEquipRune.php", SetEquipRune },
				{ "RUNE/rootUpRune.php", RootUpRune },
				{ "RUNE/setSocketRune.php", SetSocketRune },
				{ "RUNE/addRuneInven.php", AddRuneInven },
				{ "RUNE/runeOptionChange.php", RuneOptionChange },

				{ "SHOP/AutoAddClover.php", r => AddCount(r, "clover", "clovertime") },
				{ "SHOP/addGachaItem.php", AddGachaItem },
				{ "SHOP/adviewResult_movie.php", AdviewResult },
				{ "SHOP/bringMyLevelupPresent.php", BringLevelupPresent },
				{ "SHOP/buyCash.php", BuyCash },
				{ "SHOP/buyDeco.php", BuyDeco },
				{ "SHOP/buyOtherItem.php", BuyOtherItem },
				{ "SHOP/buyPackage.php", BuyPackage },
				{ "SHOP/buyStage.php", BuyStage },
				{ "SHOP/deleteItem.php", DeleteItem },
				{ "SHOP/getMyLevelPackage.php", GetMyLevelPackage },
				{ "SHOP/getMyMonthPackage.php", GetMyMonthPackage },
				{ "SHOP/getSeasonShopCount.php", r => ShopCounts(r, "season") },
				{ "SHOP/usePotion.php", UsePotion },
				{ "INFINITY/getInfinityShopCount.php", r => ShopCounts(r, "infinity") },

				{ "GAME/buyGameItem.php", BuyGameItem },
				{ "GAME/startGame.php", StartGame },
				{ "GAME/gameResult.php", GameResult },
				{ "GAME/getBossStage.php", GetBossStage },
				{ "GAME/getInfinityStage.php", GetInfinityStage },
				{ "GAME/sotangResult.php", SotangResult },
				{ "DAILY/getDailyStage.php", GetDailyStage },
				{ "MISSION/AgreeMission.php", AgreeMission },
				{ "MISSION/completeMainMission.php", CompleteMainMission },
				{ "MISSION/getMainMission.php", GetMainMission },
				{ "MISSION/questMobDelete.php", QuestMobDelete },

				{ "BBS/getMailList.php", GetMailList },
				{ "BBS/deleteMail.php", DeleteMail },
				{ "BBS/bringAllMail.php", BringAllMail },
				{ "BBS/getBBS.php", GetBbs },
				{ "BBS/sendBBS.php", SendBbs },
				{ "BBS/commandBBS.php", CommandBbs },
				{ "BBS/deleteBBS.php", DeleteBbs },
				{ "BBS/sendQA.php", SendQA },

				{ "FRIEND/askFriend.php", AskFriend },
				{ "FRIEND/getFriendList.php", GetFriendList },
				{ "FRIEND/getEgnoreList.php", GetIgnoreList },
				{ "FRIEND/getFriendMap.php", GetFriendMap },
				{ "FRIEND/sendHelpFriend.php", SendHelpFriend },

				{ "GUILD/loadMyGuild.php", LoadMyGuild },
				{ "GUILD/loadMember.php", LoadMember },
				{ "GUILD/refreshGuild.php", RefreshGuild },
				{ "GUILD/exitGuild.php", ExitGuild },
				{ "GUILD/donation.php", Donation },
				{ "GUILD/createGuild.php", CreateGuild },
				{ "GUILD/randLoadGuild.php", r => GuildList(S.Guilds.Values.Take(10)) },
				{ "GUILD/searchGuild_Term.php", r => GuildList(S.Guilds.Values.Where(g => g.LevelLimit <= r.Int("level") && g.BugleLimit <= r.Int("boogle"))) },
				{ "GUILD/searchGuild_ID.php", r => GuildList(S.Guilds.Values.Where(g => r["guildname"] != string.Empty && g.Name.Contains(r["guildname"]))) },
				{ "GUILD/askJoin.php", AskJoin },
				{ "GUILD/joinGuild.php", JoinGuild },
				{ "GUILD/joinOK.php", JoinOK },
				{ "GUILD/joinNO.php", JoinNO },
				{ "GUILD/changeMemberGrade.php", ChangeMemberGrade },
				{ "GUILD/outMember.php", OutMember },
				{ "GUILD/upgradeGuild.php", UpgradeGuild },
				{ "GUILD/skillCommit.php", SkillCommit },
				{ "GUILD/askSolidier.php", AskSolidier },
				{ "GUILD/solidierSupport.php", SolidierSupport },

				{ "AI/getAIUserList.php", r => Json(Opponents(Me(r)).Select(o => AiUser(o, Me(r)))) },
				{ "AI/refreshList.php", RefreshList },
				{ "AI/getClickUserInfo.php", r => store.Find(r["targetuid"]) == null ? "error" : Json(new[] { AiUser(store.Find(r["targetuid"]), null) }) },
				{ "AI/aiRanking.php", AiRanking },
				{ "AI/getMyRanking.php", GetMyRanking },
				{ "AI/getMyAIResult.php", GetMyAIResult },
				{ "AI/aiBattleList.php", AiBattleList },

				{ "WORLDBATTLE/searchUser.php", SearchUser },
				{ "WORLDBATTLE/getEnemyMap.php", GetEnemyMap },
				{ "WORLDBATTLE/startAttack.php", StartAttack },
				{ "WORLDBATTLE/endAttack.php", EndAttack },
				{ "WORLDBATTLE/exchange.php", Exchange },
				{ "WORLDBATTLE/loadBattleList.php", LoadBattleList },
				{ "WORLDBATTLE/bringBattleReward.php", BringBattleReward },
				{ "WORLDBATTLE/checkRevenge.php", CheckRevenge },

				{ "PIGRACE/getPigRacer.php", GetPigRacer },
				{ "PIGRACE/getPigRaceInfo.php", GetPigRaceInfo },
				{ "PIGRACE/getPigTicket.php", GetPigTicket },
				{ "PIGRACE/getPigTicketAllCount.php", r => string.Join("|", PigTotals(r.Int("inning"))) },
				{ "PIGRACE/addPigTicketCount.php", AddPigTicket },
				{ "PIGRACE/deletePigTicketCount.php", SellPigTicket },
			};
		}

		/// <summary>The calling user, by whichever field the game names it with.</summary>
		User Me(Req r)
		{
			foreach(string k in new[] { "uid", "useruid", "myuid", "owneruid" })
			{
				User u = store.Find(r[k]);
				if(u != null) return u;
			}
			throw new ArgumentException("no such user");
		}

		static string Json(object o) { return JsonConvert.SerializeObject(o); }

		static string[] SoldierNames = { "shieldelemental", "goblinwarrior", "skeletonarcher", "goblinbig", "gabbywarrior", "goblinmagic", "mummybig", "reapermagic" };
		static string[] Currencies = { "gold", "food", "cash", "darksoul", "chuu", "sotang", "socketsuccess", "runeoptionchange", "infinitycoin", "redsocks" };

		/// <summary>Takes price of a currency (or clover); false when the user holds too little.</summary>
		bool Pay(User u, string kind, int price)
		{
			if(price < 0 || u.I(kind) < price) return false;
			u.Add(kind, -price);
			return true;
		}

		/// <summary>Gold and food storage: the main house's attackspeed and range columns plus the
		/// storages' storage column, as SaveLoadManager.GetMaxGold/GetMaxFood count it.</summary>
		int MaxOf(User u, string kind)
		{
			int max = 0;
			foreach(Building b in u.Buildings.Where(b => b.Level > 0))
			{
				if(b.Type == "myzip") max += Tables.Int(tables.Row("buildstat", "myzip", b.Level), kind == "gold" ? "attackspeed" : "range", 5000);
				if(b.Type == kind + "storage") max += Tables.Int(tables.Row("buildstat", b.Type, b.Level), "storage", 5000);
			}
			return max;
		}

		string AddCount(Req r, string counter, string time)
		{
			User u = Me(r);
			store.Refill(u);
			return u.S(counter) + "|" + u.S(time);
		}

		/// <summary>Gives a reward kind: currencies and counters add to the user's values, potions and
		/// items to the inventories. Returns the reply piece the mail and shop callbacks read.</summary>
		string Give(User u, string kind, int count)
		{
			switch(kind)
			{
				case "clover": u.Add("clover", count); return "clover_" + u.S("clover") + "_" + u.S("clovertime");
				case "goldskull": u.Add("daily_count", count); return "goldskull_" + u.S("daily_count") + "_" + u.S("daily_counttime");
				case "whiteskull": u.Add("ai_count", count); return "whiteskull_" + u.S("ai_count") + "_" + u.S("ai_counttime");
				case "rune6": case "rune5": case "runegold": case "runecash":
					return string.Join("|", Enumerable.Range(0, Math.Max(1, count)).Select(i => { Rune n = NewRune(u, kind); return kind + "#" + n.Uid + "&" + n.Name + "&" + n.S1 + "&" + n.S2; }));
				case "itemgacha":
					return "itemgacha#" + string.Join("&", Enumerable.Range(0, Math.Max(1, count)).Select(i => { string it = RandomItem(); u.AddItem(it, 1); return it + "_1"; }));
				case "battleshield":
				{
					Potion p = Shield(u, count);
					return "battleshield_" + p.Start + "_" + p.End;
				}
			}
			if(Currencies.Contains(kind)) { u.Add(kind, count); return kind + "_" + u.S(kind); }
			if(kind.StartsWith("potion"))
			{
				if(!u.Potions.ContainsKey(kind)) u.Potions[kind] = new Potion();
				u.Potions[kind].Count += count;
				return kind + "_" + u.Potions[kind].Count;
			}
			u.AddItem(kind, count);
			return kind + "_" + u.Item(kind);
		}

		/// <summary>A world battle shield of count hours, added to a running one.</summary>
		Potion Shield(User u, int hours)
		{
			if(!u.Potions.ContainsKey("battleshield")) u.Potions["battleshield"] = new Potion();
			Potion p = u.Potions["battleshield"];
			bool running = p.End != string.Empty && Store.P(p.End) > DateTime.Now;
			if(!running) p.Start = Store.Now;
			p.End = Store.T((running ? Store.P(p.End) : DateTime.Now).AddHours(hours));
			return p;
		}

		/// <summary>A rune drawn from the public rune tables (those that appear) with bare sockets: a grade
		/// by the draw's weights (Rules.RuneGrades, by the gacha's price kind or the ticket), then one
		/// rune of that grade; a soldier's own rune (the rune6 ticket's) from the soldiers' own rows.</summary>
		Rune NewRune(User u, string kind = "cash")
		{
			List<Dictionary<string, string>> rows = tables.RowsOf("runeinfo_public").Where(x => Tables.Int(x, "appearPer", 0) > 0).ToList();
			int[] weights = Rules.RuneGrades.TryGetValue(kind, out int[] w) ? w : Rules.RuneGrades["cash"];
			int[] grades = Enumerable.Range(1, 5).Where(g => weights[g - 1] > 0 && rows.Any(x => Tables.Int(x, "grade", 0) == g)).ToArray();
			int pick = grades.Length > 0 ? random.Next(grades.Sum(g => weights[g - 1])) : 0;
			int grade = grades.FirstOrDefault(g => (pick -= weights[g - 1]) < 0);
			List<string> names = kind == "rune6" ? tables.Column("runeinfo_private", "key")
				: rows.Where(x => Tables.Int(x, "grade", 0) == grade).Select(x => x["key"]).ToList();
			string name = names.Count > 0 ? names[random.Next(names.Count)] : "GW_CALL";
			string[] codes = { "ATK", "DEF", "SUP" };
			Rune r = new Rune { Uid = store.NextId(), Name = name, S1 = codes[random.Next(3)], S2 = codes[random.Next(3)] };
			u.Runes.Add(r);
			u.RuneBook.Add(name);
			CountMain(u, "att1", "rune", 1);
			return r;
		}

		string RandomItem()
		{
			List<string> items = tables.Column("iteminfo", "key");
			return items.Count > 0 ? items[random.Next(items.Count)] : "400";
		}
	}
}
