/// <summary>
/// The language of the texts (DataBase.selectLanguage, set from SplashDummyManager's inspector; the
/// first entry is the default). Language.cs reads each from its own column of the language tables.
/// SaveLoadManager saves the number under "selectlanguage", so an entry keeps its number: new ones go
/// at the end.
/// </summary>
public enum TYPE_LANGUAGE
{
	KOREAN,
	ENGLISH,
	PERSIA,
	CHINATRADITIONAL,
	INDONESIA
}
