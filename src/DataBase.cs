using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The game's data tables and session state. The tables come from the downloaded text tables
/// (Resources/Stage/other/*.json, packed into the text_other bundle), each read by one SetX
/// parser that LoadingManager calls. Every table is JSON like the language tables:
/// {"root":{"name":[{column:value}, ...]}}, one object a row, the columns named after the fields
/// of the record it fills. "key" is the row's key in its dictionary. The tables and parsers are in
/// DataBase.Tables.cs, the rune views in DataBase.Rune.cs.
/// </summary>
public partial class DataBase
{
	private DataBase() { }

	static DataBase instance;
	public static DataBase Instance {
		get {
			if (instance == null) {
				instance = new DataBase();
			}
			return instance;
		}
	}

#region Session
	public string uid = string.Empty;
	public string id = string.Empty;
	public string usn = string.Empty;
	public string nick = string.Empty;
	public string saveid = string.Empty;
	public string savepass = string.Empty;
	public string loginsession = string.Empty;
	public string cafeurl = string.Empty;
	public DateTime serverTime = DateTime.Now;

	/// <summary>"stage", "daily", "infinity" or "aibattle": the kind of battle the Game scene plays.</summary>
	public string selectstage = "stage";

	public TYPE_LANGUAGE selectLanguage;
	public TYPE_COUNTRY selectCountry;
	public TYPE_PLATFORM selectPlatform;
	public TYPE_OS selectOS;
	public TYPE_LIVE selectLiveType;

	public TextAsset nowStageAsset;
	public TextAsset[] bossWaveAsset = new TextAsset[3];
	public TextAsset[] bossEventWaveAsset = new TextAsset[10];
	public AssetBundle bundle_stage;
	public AssetBundle bundle_mainstory;

	public List<int> killSolidier = new List<int>();
	/// <summary>Names of the requests in flight; BackGround's loading indicator shows the first.</summary>
	public List<string> loadingList = new List<string>();
#endregion

#region Downloaded packs
	public Dictionary<string, int> assetVersionList = new Dictionary<string, int>();
	public Dictionary<string, tk2dSpriteCollectionData> gameCollect = new Dictionary<string, tk2dSpriteCollectionData>();
	public Dictionary<string, AssetBundle> gameCollectAsset = new Dictionary<string, AssetBundle>();
	public Dictionary<string, tk2dSpriteCollectionData> runeImgCollect = new Dictionary<string, tk2dSpriteCollectionData>();
	public Dictionary<string, AssetBundle> runeImgCollectAsset = new Dictionary<string, AssetBundle>();
	public Dictionary<string, AssetBundle> gameTexture = new Dictionary<string, AssetBundle>();
	public List<string> monsterAssetNameList = new List<string>();
	public List<string> solidierAssetNameList = new List<string>();
	/// <summary>Atlases whose textures SetUITexture and Set2DTexture filled; the next loading detaches them.</summary>
	public List<UIAtlas> memory_nguilist = new List<UIAtlas>();
	public List<tk2dSpriteCollectionData> memory_tk2dlist = new List<tk2dSpriteCollectionData>();
#endregion

	public void AddLoadingList(string name, bool backcol = true)
	{
		loadingList.Add(name);
		BackGround.Instance.SetLoad(true, backcol);
	}

	public void DeleteLoadingList(string name)
	{
		loadingList.Remove(name);
		if (loadingList.Count == 0) {
			BackGround.Instance.SetLoad(false);
		}
	}

	public string GetXMLStringLanguageName()
	{
		switch (selectLanguage) {
		case TYPE_LANGUAGE.KOREAN: return "kr";
		case TYPE_LANGUAGE.PERSIA: return "fa";
		case TYPE_LANGUAGE.CHINATRADITIONAL: return "tw";
		case TYPE_LANGUAGE.INDONESIA: return "id";
		default: return "en";
		}
	}

	public string GetXMLStringMarketName()
	{
		switch (selectPlatform) {
		case TYPE_PLATFORM.APPLE: return "apple";
		case TYPE_PLATFORM.BAZZAR: return "bazzar";
		case TYPE_PLATFORM.ONESTORE: return "onestore";
		default: return "google";
		}
	}

	/// <summary>
	/// Loads the NGUI atlas prefab at path and gives its material the texture downloaded as
	/// textureName, once. With isMemory the atlas is listed for the next loading to detach.
	/// </summary>
	public void SetUITexture(out UIAtlas atlas, string path, string textureName, bool isMemory = true)
	{
		atlas = (Resources.Load(path) as GameObject).GetComponent<UIAtlas>();
		if (atlas.spriteMaterial != null && atlas.spriteMaterial.mainTexture == null && gameTexture.ContainsKey(textureName)) {
			atlas.spriteMaterial.mainTexture = gameTexture[textureName].mainAsset as Texture;
			gameTexture[textureName].Unload(false);
		}
		if (isMemory) {
			memory_nguilist.Add(atlas);
		}
	}

	/// <summary>
	/// The tk2d form of SetUITexture. A multi-material collection takes textureName + "1",
	/// textureName + "2" ... in material order.
	/// </summary>
	public void Set2DTexture(out tk2dSpriteCollectionData data, string path, string textureName, bool isMulti, bool isMemory)
	{
		data = (Resources.Load(path) as GameObject).GetComponent<tk2dSpriteCollectionData>();
		for (int i = 0; data.materials != null && i < data.materials.Length; i++) {
			string name = isMulti ? textureName + (i + 1) : textureName;
			if (data.materials[i] != null && data.materials[i].mainTexture == null && gameTexture.ContainsKey(name)) {
				data.materials[i].mainTexture = gameTexture[name].mainAsset as Texture;
				gameTexture[name].Unload(false);
			}
		}
		if (isMemory) {
			memory_tk2dlist.Add(data);
		}
	}

	/// <summary>Angle in degrees of the direction from start to target, counterclockwise from +x.</summary>
	public float GetAngle(Vector3 start, Vector3 target)
	{
		return (float)(Math.Atan2(target.y - start.y, target.x - start.x) * 180.0 / Math.PI);
	}

	/// <summary>Asks the server for the community page's address; cafeurl keeps it escaped.</summary>
	public void GetCafeLink()
	{
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if (iserror == false && wwwtext != "error") {
				cafeurl = wwwtext;
			}
		};
		BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(null, "USER/getCafeLink.php", "getcafelink", sv, false));
	}

#region Texts
	/// <summary>Localized texts of the tables, by kind ("charInfo_name", "mainmission_title" ...) and row key.</summary>
	Dictionary<string, Dictionary<string, string>> textList = new Dictionary<string, Dictionary<string, string>>();

	void AddText(string kind, string key, string text)
	{
		if (!textList.ContainsKey(kind)) {
			textList.Add(kind, new Dictionary<string, string>());
		}
		textList[kind][key] = text;
	}

	/// <summary>The text of a row of a localized table; kind is the table's kind and the column, as "petInfo_story".</summary>
	public string GetText(string kind, string key)
	{
		if (textList.ContainsKey(kind) && textList[kind].ContainsKey(key)) {
			return textList[kind][key];
		}
		return string.Empty;
	}
#endregion

#region Table reading
	/// <summary>The rows of a table: the array under the one property of "root".</summary>
	static List<JObject> Rows(string text)
	{
		JProperty table = ((JObject)JObject.Parse(text)["root"]).Properties().First();
		return table.Value.Children<JObject>().ToList();
	}

	/// <summary>Reads every row into a T and keys it by its "key" column.</summary>
	static void ReadTable<T>(string text, Dictionary<string, T> list)
	{
		foreach (JObject row in Rows(text)) {
			list[row["key"].ToString()] = row.ToObject<T>();
		}
	}

	static void ReadTable<T>(string text, Dictionary<int, T> list)
	{
		foreach (JObject row in Rows(text)) {
			list[(int)row["key"]] = row.ToObject<T>();
		}
	}

	/// <summary>
	/// Reads a localized table beside a data table: each column becomes the text kind + "_" +
	/// column of the row's key ("title" is also the bare kind), and fills the same-named fields of
	/// that key's record.
	/// </summary>
	void ReadInfoText<T>(string kind, string text, Dictionary<string, T> list)
	{
		foreach (JObject row in Rows(text)) {
			string key = row["key"].ToString();
			foreach (JProperty p in row.Properties()) {
				if (p.Name == "key") continue;
				AddText(kind + "_" + p.Name, key, p.Value.ToString());
				if (p.Name == "title") AddText(kind, key, p.Value.ToString());
			}
			if (list != null && list.ContainsKey(key)) {
				JsonConvert.PopulateObject(row.ToString(), list[key]);
			}
		}
	}
#endregion
}
