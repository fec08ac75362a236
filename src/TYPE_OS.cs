/// <summary>
/// The device system the build is made for (DataBase.selectOS, set from SplashDummyManager's
/// inspector; the first entry is the default). Kept only in memory.
/// </summary>
public enum TYPE_OS
{
	ANDROID,
	IPHONE
}
