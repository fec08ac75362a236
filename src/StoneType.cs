/// <summary>
/// The element of a pet's house (PetManager.petWhere). The numbers are the ones PetManager writes
/// for the AI's pets by hand: fire 0, water 1, air 2, earth 3, jjuguri 4.
/// </summary>
public enum StoneType
{
	FIRE,
	WATER,
	AIR,
	EARTH,
	LOWEST
}
