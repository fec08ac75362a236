/// <summary>
/// The kind of creature a unit is (BaseUnit.tribeType, WorldBattle_Character.tribeType). Kept only
/// in memory: nothing stores or sends it by number.
/// </summary>
public enum UnitTribe
{
	OTHER,
	GOBLIN,
	SKELETON,
	GABBY,
	MUMMY,
	ELEMENTAL,
	DEVIL,
	SLIME,
	BEE,
	GHOST,
	GHOUL,
	MAT,
	PUPPET,
	SQUIRREL
}
