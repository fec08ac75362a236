/// <summary>
/// A building's row of the buildstat tables at one level (DataBase.buildStatList, keyed
/// "building_level"). The main building keeps its gold and food storage in attackspeed and range.
/// </summary>
public class BuildStatData
{
	public int price_gold;
	public int time;
	public int exp;
	public int myziplevel;
	public int imglevel;
	public int charcount;
	public int storage;
	public float hp;
	public float power;
	public float attackspeed;
	public float range;
	public float height;
}
