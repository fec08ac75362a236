public class DataBase
{
	public class _tagMainMission
	{
	}
}
