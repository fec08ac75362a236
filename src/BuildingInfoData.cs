/// <summary>
/// A building kind's row of the buildinfo table (DataBase.buildinfoList holds them as
/// DataBase._tagBuildInfo). title and info come from the localized buildinfo_string table.
/// </summary>
public class BuildingInfoData
{
	public string type;
	public string attacktype;
	public int tiletype;
	public int maxlevel;
	public int atlas;
	public float x;
	public float y;
	public int anitype;
	public bool decoani;
	public string wbattri;
	public string title;
}
