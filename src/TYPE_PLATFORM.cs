/// <summary>
/// The store the build is made for (DataBase.selectPlatform, set from SplashDummyManager's inspector;
/// the first entry is the default). Kept only in memory.
/// </summary>
public enum TYPE_PLATFORM
{
	GOOGLE,
	ONESTORE,
	APPLE,
	BAZZAR
}
