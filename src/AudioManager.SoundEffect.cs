/// <summary>
/// The sounds the game plays by name: each value is the clip's number in the list that Play's tag
/// picks (effectlist for "effect", voicelist for "voice", bgmlist for "bgm"), as the calls by number
/// elsewhere use them. Where a call by number plays the same sound at the same place (FriendBuilding
/// beside Building, the Open and Close of the other popups, the monsters of one family), the name takes
/// that number; the others take effect numbers that no call by number uses.
/// </summary>
public partial class AudioManager
{
	public enum _soundEffect
	{
		// effectlist: buttons and popups
		se_system_btn_07 = 8,
		BUTTONCLICK_1 = 9,
		SFX_BUTTON1 = 9,
		UI_OPEN = 9,
		se_menu_open = 9,
		BUTTONCLICK_16 = 72,
		UI_CLOSE = 72,
		EFFECT_POPCLOSE = 72,
		uiEffectClose = 72,
		se_system_cancel = 72,
		EFFECT_RESULT = 81,
		se_get = 116,

		// effectlist: the village's buildings
		GROUND = 6,
		LEVELUPCOMPLETE = 18,
		AIBATTLECHARUP = 72,
		TREE = 10,
		RATMINED = 11,
		TENTMENU = 16,
		GUILD = 17,
		MYZIP = 19,
		BLACKSMITH = 20,
		BLACKZIP = 21,
		BARRACKS = 22,
		LAB = 23,
		FOODMINE = 28,
		GOLDMINE = 29,
		STORAGEENTER = 30,
		GOLDSTORAGE = 31,
		FOODSTORAGE = 32,
		TOWER2 = 61,
		DECOSELECT = 62,
		FOODPIGGET = 64,
		GOLDBOX = 66,
		DESTROY = 73,

		// effectlist: the pig race and the soldiers
		se_ok = 74,
		se_pig_gun = 78,
		reaperMagic_Attack = 58,
		reaperMagic_Walk = 79,
		attackEffect_B = 80,

		// voicelist: monsters (move, attack, hit of one family)
		GHOST_MOVE = 21,
		GHOST_ATTACK = 23,
		GHOST_HIT = 22,
		monster_idle2 = 24,
		monster_attack2 = 25,
		monster_hit2 = 26,
		WALK = 31,
		ATTACK = 32,
		HIT = 33,
		ELF_MALE_BOSS1_WAR2 = 31,
		ELF_MALE_BOSS1_WAR3 = 32,
		ELF_MALE_BOSS1_WAR4 = 33,

		// bgmlist
		EFFECT = 0,
		se_pig_bgm = 1
	}
}
