/// <summary>
/// The attacks of the skeleton head (Solidier_SkeletonHead), kept in nextAttack as numbers; -1 there
/// means none.
/// </summary>
public enum SkillIndex
{
	ACTIVE_STUN,
	BASH,
	MARIONETTE
}
