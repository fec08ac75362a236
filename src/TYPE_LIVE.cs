/// <summary>
/// Whether the build runs against the live or the test servers (DataBase.selectLiveType, set from
/// SplashDummyManager's inspector; the first entry is the default). Kept only in memory.
/// </summary>
public enum TYPE_LIVE
{
	LIVE,
	TEST
}
