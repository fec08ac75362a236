/// <summary>
/// Indexes of the language table (Language.GetText) for the texts the gold cart shows: for each, the
/// index the other screens use for the same text at the same place.
/// </summary>
public static class EUITEXT_DICTIONARY
{
	public const int BUY = 207;
	public const int ITEM_SOCKETSUCCESS = 265;
	public const int ITEM_RUNEOPTIONCHANGE = 266;
	public const int ITEM_BUYFULL = 316;
	public const int GOLD = 339;
	public const int FOOD = 340;
	public const int CASH = 406;
	public const int CLOVER = 433;
	public const int ITEM_COUNT1 = 435;
	public const int ITEM_SKULL = 453;
	public const int ITEM_GOLDSKULL = 454;
	public const int ITEM_NOMONEY3 = 560;
	public const int ITEM_SOTANG = 642;
	public const int ITEM_NOMONEY2 = 729;
}
