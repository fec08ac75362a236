/// <summary>
/// The element of a unit, pet, bullet or hit; NONE for the element-less. The four elements come in
/// the order of Constants.NAMELIST_ELEMENTAL. Kept only in memory: the tables give elements as names.
/// </summary>
public enum typeElemental
{
	NONE,
	AIR,
	EARTH,
	WATER,
	FIRE
}
