// Stand-in for the game's server: the content packs. A pack is a zip made on request from the data
// files under Resources/Stage (one copy of the data in the repository); art packs are empty zips, which
// the stand-in engine answers with blank placeholders. The asset list names every pack the game asks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace GameServerStandIn
{
	public class Bundles
	{
		public const string GameVersion = "1.2.8";

		readonly string stage;
		readonly Tables tables;

		/// <summary>Text packs and the Resources/Stage folders they hold.</summary>
		static readonly Dictionary<string, string[]> TextPacks = new Dictionary<string, string[]>
		{
			{ "text_other", new[] { "other" } },
			{ "text_stage", new[] { "stage", "boss", "daily" } },
			{ "text_mainstory", new[] { "mainstory" } },
		};

		/// <summary>Blank sound clips in each sound pack: up to the highest clip number the game plays.</summary>
		static readonly Dictionary<string, int> SoundClips = new Dictionary<string, int> { { "sound_bgm", 9 }, { "sound_voice", 77 }, { "sound_effect", 117 } };

		static readonly string[] Soldiers = { "shieldelemental", "goblinwarrior", "skeletonarcher", "goblinbig", "gabbywarrior", "goblinmagic", "mummybig", "reapermagic" };
		static readonly string[] Monsters = {
			"batbig", "batsmall", "beeking", "beesmall", "beeworker", "bomb", "cannon", "devilblackbig", "devilblacksmall", "devilredbig", "devilredsmall",
			"gabbyarcher", "gabbybig", "gabbyblue", "gabbyred", "gabbywarrior", "ghost", "ghostbaby", "ghostmother", "ghoulfire", "ghoulsmallblack",
			"ghoulsmallred", "ghoulsword", "goblinbig", "goblinbigboxer", "goblinbighook", "goblinbomber", "goblinhammer", "goblinickythrow",
			"goblinickywarrior", "goblinmagic", "goblinthrow", "goblinwarrior", "goblinwing", "grave", "littleskeletonhead", "matbaby", "matfather",
			"matmother", "mummybig", "mummysmall", "puppetbigblue", "puppetbigred", "puppetsmallblue", "puppetsmallred", "reaperdeathside",
			"reapermagic", "skeletonarcher", "skeletonhead", "skeletonwarrior", "slimeair", "slimeearth", "slimefire", "slimeickyair", "slimeickyearth",
			"slimeickyfire", "slimeickywater", "slimewater", "squirrelbig", "squirrelfast", "squirrelsmall", "tutogabbyarcher", "tutogabbywarrior",
			"tutogoblinwarrior", "tutomummybig", "tutoskeletonwarrior", "bossbee", "bossdoctor", "bossgabby", "bossghoul", "bossgoblinmagic",
			"bossickyslime", "bossmat", "bossmummy", "bossskeleton", "bossslime", "bosstutogabby" };
		static readonly string[] Textures = {
			"buildiller1", "buildiller2", "buildiller3", "buildiller4", "buildiller5", "buildiller6", "buildiller7", "buildiller8", "charskill",
			"gachabox", "gachabox_eat", "game", "gameobj", "moniller1", "moniller2", "uibigicon", "uifunction1", "uifunction2", "uiguild", "uiiller",
			"uimain", "uimainstory1", "uimainstory2", "uimainstory3", "uipopup", "uishop", "worldbuildingani_tex", "worldcharacter_tex", "worldobject" };
		/// <summary>Language names that the alert texture pack is asked under (texture_uialert_ + name).</summary>
		static readonly string[] Languages = { "kr", "en", "fa", "tw", "id" };

		public Bundles(string resources, Tables tables)
		{
			stage = Path.Combine(resources, "Stage");
			this.tables = tables;
		}

		/// <summary>Every pack name: text packs, sounds, characters, soldiers, pets, monsters,
		/// backgrounds and textures, plus any monster_ name the data tables mention.</summary>
		public List<string> Names()
		{
			List<string> n = new List<string>(TextPacks.Keys) { "sound_all", "sound_bgm", "sound_effect", "sound_voice", "bg_ai" };
			n.AddRange(new[] { "hark", "frank", "miho", "drain" }.Select(c => "char_" + c));
			n.AddRange(Soldiers.Select(s => "solidier_" + s));
			n.Add("pet_jjugurijjuguri");
			foreach(string e in new[] { "water", "fire", "earth", "air" })
				foreach(string g in new[] { "lowest", "lower", "middle0", "middle1" })
					n.Add("pet_" + e + g);
			n.AddRange(Monsters.Select(m => "monster_" + m));
			for(int i = 1; i <= 10; i++) { n.Add("bg_tema" + i); n.Add("bg_infinity" + i); }
			for(int i = 1; i <= 3; i++) n.Add("bg_daily" + i);
			for(int i = 1; i <= 4; i++) n.Add("bg_dailyinner" + i);
			n.AddRange(Textures.Select(t => "texture_" + t));
			n.AddRange(Languages.Select(l => "texture_uialert_" + l));
			foreach(string t in new[] { "monsterinfo", "stagemeta", "dailymeta", "infinity_stagelist", "infinity_monster" })
				foreach(var row in tables.RowsOf(t))
					foreach(string v in row.Values)
						if(v.StartsWith("monster_") && v.IndexOf(' ') < 0) n.Add(v);
			return n.Distinct().ToList();
		}

		/// <summary>downloadAssetList.txt: a header line, "start", then name,size in KB,version.</summary>
		public string AssetList()
		{
			StringBuilder sb = new StringBuilder("name,size,version\nstart\n");
			foreach(string name in Names())
			{
				List<string> files = Files(name);
				long size = files.Sum(f => new FileInfo(f).Length);
				int version = 1 + (int)(files.Aggregate(0L, (h, f) => h * 31 + new FileInfo(f).Length + File.GetLastWriteTimeUtc(f).Ticks / TimeSpan.TicksPerSecond) & 0xFFFFF);
				sb.Append(name).Append(',').Append(Math.Max(1, size / 1024)).Append(',').Append(version).Append('\n');
			}
			return sb.ToString();
		}

		List<string> Files(string name)
		{
			string[] dirs = TextPacks.TryGetValue(name, out string[] d) ? d : new[] { name };
			return dirs.Select(x => Path.Combine(stage, x)).Where(Directory.Exists)
				.SelectMany(x => Directory.GetFiles(x, "*", SearchOption.AllDirectories)).OrderBy(f => f, StringComparer.Ordinal).ToList();
		}

		/// <summary>The pack as a zip, an entry per file named by its path under Resources/Stage; null
		/// for a name the list doesn't hold.</summary>
		public byte[] Zip(string name)
		{
			if(!Names().Contains(name)) return null;
			using(MemoryStream m = new MemoryStream())
			{
				using(ZipArchive zip = new ZipArchive(m, ZipArchiveMode.Create, true))
				{
					foreach(string f in Files(name))
					{
						ZipArchiveEntry e = zip.CreateEntry(Path.GetRelativePath(stage, f).Replace('\\', '/'));
						using(Stream s = e.Open()) s.Write(File.ReadAllBytes(f));
					}
					for(int i = 0; i < SoundClips.GetValueOrDefault(name); i++)
						zip.CreateEntry("clip" + i.ToString("000") + ".ogg");
				}
				return m.ToArray();
			}
		}
	}
}
