using UnityEngine;

/// <summary>
/// The names the game and the server share: building names (the build table's keys and its "type"
/// column), resource codes, and the server's error reply.
/// </summary>
static partial class Constants
{
	public const string CODE_GOLD = "gold";
	public const string CODE_FOOD = "food";
	public const string CODE_CASH = "cash";
	public const string CODE_CLOVER = "clover";
	public const string CODE_DARKSOUL = "darksoul";

	/// <summary>
	/// What a script answers when the request failed on the server side, as the other screens compare
	/// it ("error").
	/// </summary>
	public const string SERVER_ERROR = "error";

	public const string BUILDINGTYPE_TENT = "tent";
	public const string BUILDINGTYPE_MYZIP = "myzip";
	public const string BUILDINGTYPE_GUILD = "guild";
	public const string BUILDINGTYPE_BARRACKS = "barracks";
	public const string BUILDINGTYPE_BLACKSMITH = "blacksmith";
	public const string BUILDINGTYPE_GOLDMINE = "goldmine";
	public const string BUILDINGTYPE_FOODMINE = "foodmine";
	public const string BUILDINGTYPE_GOLDSTORAGE = "goldstorage";
	public const string BUILDINGTYPE_FOODSTORAGE = "foodstorage";
	public const string BUILDINGTYPE_ITEMSTORAGE = "itemstorage";
	public const string BUILDINGTYPE_ARROWTOWER = "arrowtower";
	public const string BUILDINGTYPE_BOOMTOWER = "boomtower";
	public const string BUILDINGTYPE_ICEMAGICTOWER = "icemagictower";
	public const string BUILDINGTYPE_THORNMAGICTOWER = "thornmagictower";
	public const string BUILDINGTYPE_FIREMAGICTOWER = "firemagictower";
	public const string BUILDINGTYPE_ELECTRICMAGICTOWER = "electricmagictower";
	public const string BUILDINGTYPE_PIG = "pig";
	public const string BUILDINGTYPE_SQUIRREL = "squirrel";
	/// <summary>
	/// Kinds of building (the build table's "type" column) rather than names.
	/// </summary>
	public const string BUILDINGTYPE_DECO = "deco";
	public const string BUILDINGTYPE_STONE = "stone";
	public const string BUILDINGTYPE_TREE = "tree";

	/// <summary>
	/// DataBase.selectLiveType of the build that runs against the live servers.
	/// </summary>
	public static class LIVETYPE
	{
		public const TYPE_LIVE WORK = TYPE_LIVE.LIVE;
	}
}
