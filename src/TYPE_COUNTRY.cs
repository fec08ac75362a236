/// <summary>
/// The country the build is made for (DataBase.selectCountry, set from SplashDummyManager's
/// inspector; the first entry is the default). Kept only in memory.
/// </summary>
public enum TYPE_COUNTRY
{
	KOREA,
	TAIWAN,
	INDONESIA,
	IRAN
}
