using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A building of the defending village in a world battle, built by WorldBattle_BuildingManager
/// from the enemy's map. It takes damage from the attacking soldiers, bullets and scrolls, gives up
/// its share of loot as it is damaged, and is destroyed at 0 hp. Towers shoot at the attackers in
/// range; a post ("postaa" .. "postdd") sends out its defenders once an attacker comes near.
/// Grid: row and col are the map cells of its top left corner, 34 px a column and 28 px a row.
/// </summary>
public class WorldBattle_Building : MonoBehaviour
{
	public tk2dSprite tile;
	public tk2dSprite tower;
	public tk2dSprite guage_back;
	public tk2dClippedSprite guage_in;
	public tk2dSprite destroyimg;
	public tk2dSprite effect_burn;
	public tk2dSprite effect_stun;
	public tk2dSprite effect_head;

	[HideInInspector] public int row;
	[HideInInspector] public int col;
	[HideInInspector] public int tiletype;
	[HideInInspector] public string myName;

	private WorldBattle_Manager menuMng;
	private Transform trans;
	private string myCode;
	private string myKind;
	private int level;
	private int size_row = 1;
	private int size_col = 1;

	private float hp;
	private float maxhp;
	private float power;
	private float range;
	private float attackspeed;
	private float attackTime;
	private bool isDead;
	private bool isStun;
	private bool isBurn;
	private bool isHeadBomb;
	private float burnDamage;
	private int bulletNum;
	private Rect r = new Rect(0, 0, 1, 1);

	// Loot: what the building holds and what has been taken from it so far.
	private int mountGold;
	private int mountFood;
	private int takenGold;
	private int takenFood;
	private int myStorage;

	// A post's defenders, sent out once.
	private List<WorldBattle_Character> postList = new List<WorldBattle_Character>();
	private bool postOpen;

	public void BaseInit(WorldBattle_Manager _menu)
	{
		menuMng = _menu;
		trans = transform;
		menuMng.buildMng.tileList.Add(tile.GetComponent<BoxCollider>());
	}

	public void BeforePosInit(int _row, int _col)
	{
		row = _row;
		col = _col;
		trans.localPosition = new Vector3(col * 34, -row * 28, 0);
	}

	/// <summary>
	/// Reads the building's stats for its level (level 0, or a stone, deco or tree, takes level 1).
	/// Only buildings with hp can be attacked; their tile carries the "world_building" tag that
	/// bullets and scrolls look for.
	/// </summary>
	public void Init(string _kind, int _tiletype, string _name, string _myCode, int _level, bool _isUpgrade)
	{
		myKind = _kind;
		tiletype = _tiletype;
		myName = _name;
		myCode = _myCode;
		level = _level < 1 ? 1 : _level;
		if (myKind == "stone" || myKind == "deco" || myKind == "tree")
			level = 1;

		switch (tiletype)
		{
		case 1: size_row = 1; size_col = 1; break;
		case 2: size_row = 2; size_col = 2; break;
		case 3: size_row = 3; size_col = 3; break;
		case 4: size_row = 4; size_col = 4; break;
		case 5: size_row = 5; size_col = 5; break;
		}

		isDead = false;
		isStun = false;
		isBurn = false;
		isHeadBomb = false;
		postOpen = false;
		postList.Clear();
		mountGold = mountFood = takenGold = takenFood = myStorage = 0;

		if (myKind == "stone" || myKind == "tree" || myKind == "deco")
		{
			tower.SetSprite(myName);
			maxhp = 0;
		}
		else
		{
			tower.SetSprite(myName + "_" + DataBase.Instance.buildStatList[myName + "_" + level].imglevel + "_default");
			maxhp = DataBase.Instance.buildStatList[myName + "_" + level].hp;
			power = DataBase.Instance.buildStatList[myName + "_" + level].power;
			range = DataBase.Instance.buildStatList[myName + "_" + level].range;
			attackspeed = DataBase.Instance.buildStatList[myName + "_" + level].attackspeed;
			tile.gameObject.tag = "world_building";
		}
		hp = maxhp;
		attackTime = attackspeed;
		tower.transform.localPosition = new Vector3(DataBase.Instance.buildinfoList[myName].x, DataBase.Instance.buildinfoList[myName].y, 0);
		tile.GetComponent<BoxCollider>().size = new Vector3(size_col * 34, size_row * 28, 1);
		tile.GetComponent<BoxCollider>().center = new Vector3(size_col * 34 / 2, -(size_row * 28) / 2, 1);

		guage_back.gameObject.SetActive(false);
		guage_in.gameObject.SetActive(false);
		destroyimg.gameObject.SetActive(false);
		effect_burn.gameObject.SetActive(false);
		effect_stun.gameObject.SetActive(false);
		effect_head.gameObject.SetActive(false);

		// A mine holds what it produced since it was last emptied, up to its storage.
		if ((myName == "goldmine" || myName == "foodmine") && SaveLoadManager.Instance.mineCreateList.ContainsKey(myName + "_" + myCode))
		{
			float sec = (float)(DataBase.Instance.serverTime - SaveLoadManager.Instance.mineCreateList[myName + "_" + myCode]).TotalSeconds;
			myStorage = (int)(range * (sec / 3600f));
			if (myStorage > (int)DataBase.Instance.buildStatList[myName + "_" + level].storage)
				myStorage = (int)DataBase.Instance.buildStatList[myName + "_" + level].storage;
			if (myStorage < 0)
				myStorage = 0;
			if (myName == "goldmine")
				mountGold = myStorage;
			else
				mountFood = myStorage;
			// A mine's rate is read from its range; it does not shoot.
			range = 0;
		}
	}

	/// <summary>
	/// A tap on the building's tile.
	/// </summary>
	void ClickBuilding()
	{
		menuMng.ClickBuilding(this);
	}

	public string GetBuildName()
	{
		return myName;
	}

	public string GetKind()
	{
		return myKind;
	}

	public string GetIndex()
	{
		return myCode;
	}

	public int GetLevel()
	{
		return level;
	}

	public bool GetDead()
	{
		return isDead;
	}

	public int GetSizeRow()
	{
		return size_row;
	}

	public int GetSizeCol()
	{
		return size_col;
	}

	/// <summary>
	/// The centre of the footprint, in the map space the soldiers move in.
	/// </summary>
	public Vector3 GetWorldCenterPos()
	{
		return new Vector3(col * 34 + size_col * 17, -row * 28 - size_row * 14, 0);
	}

	/// <summary>
	/// A gold or food storage's share of the defender's resources.
	/// </summary>
	public void SetMount(int mount)
	{
		if (myName == "foodstorage")
			mountFood = mount;
		else
			mountGold = mount;
	}

	public void SetMyZipMount(int gold, int food)
	{
		mountGold = gold;
		mountFood = food;
	}

	/// <summary>
	/// What a mine has produced and can be looted.
	/// </summary>
	public int GetMyStorage()
	{
		return myStorage;
	}

	/// <summary>
	/// Damage from a soldier (attacker), or from a bullet, scroll, bomb or burn (attacker null).
	/// Each hit takes loot in proportion to the hp it removes; the last hit takes the rest.
	/// </summary>
	public void SetHp(WorldBattle_Character attacker, float damage)
	{
		if (isDead || maxhp <= 0 || damage <= 0)
			return;

		float before = hp;
		hp -= damage;
		if (hp < 0)
			hp = 0;

		if (myName.StartsWith("post"))
			OpenPost();

		guage_back.gameObject.SetActive(true);
		guage_in.gameObject.SetActive(true);
		r.width = hp / maxhp;
		guage_in.ClipRect = r;

		if (hp <= 0)
		{
			TakeLoot(mountGold - takenGold, mountFood - takenFood);
			Dead();
		}
		else
		{
			float share = (before - hp) / maxhp;
			TakeLoot((int)(mountGold * share), (int)(mountFood * share));
		}
	}

	void TakeLoot(int gold, int food)
	{
		if (gold <= 0 && food <= 0)
			return;
		takenGold += gold;
		takenFood += food;
		menuMng.AddLoot(gold, food);
	}

	void Dead()
	{
		isDead = true;
		CancelInvoke();
		StopAllCoroutines();
		effect_burn.gameObject.SetActive(false);
		effect_stun.gameObject.SetActive(false);
		effect_head.gameObject.SetActive(false);
		guage_back.gameObject.SetActive(false);
		guage_in.gameObject.SetActive(false);
		StartCoroutine(DestroyEffect());
		menuMng.buildMng.CheckBugle();
	}

	IEnumerator DestroyEffect()
	{
		destroyimg.gameObject.SetActive(true);
		for (int i = 0; i <= 16; i++)
		{
			destroyimg.SetSprite("eff_ggang_" + i);
			yield return new WaitForSeconds(0.05f);
		}
		destroyimg.gameObject.SetActive(false);
		tower.color = Color.gray;
	}

	/// <summary>
	/// Burn: a hit of _burnDmg at once and then every second until _burnTime ends; a burn already
	/// running is not renewed.
	/// </summary>
	public void StartBurnEffect(float _burnDmg, float _burnTime)
	{
		if (isDead || isBurn)
			return;
		isBurn = true;
		burnDamage = _burnDmg;
		effect_burn.gameObject.SetActive(true);
		InvokeRepeating("BurnDamage", 0f, 1f);
		Invoke("FinishBurn", _burnTime);
	}

	void BurnDamage()
	{
		SetHp(null, burnDamage);
	}

	void FinishBurn()
	{
		CancelInvoke("BurnDamage");
		effect_burn.gameObject.SetActive(false);
		isBurn = false;
	}

	/// <summary>
	/// A stunned building holds its fire (and its post its defenders) for _time seconds.
	/// </summary>
	public void StartStunEffect(float _time, string _kind)
	{
		if (isDead)
			return;
		isStun = true;
		effect_stun.gameObject.SetActive(true);
		CancelInvoke("FinishStun");
		Invoke("FinishStun", _time);
	}

	void FinishStun()
	{
		isStun = false;
		effect_stun.gameObject.SetActive(false);
	}

	/// <summary>
	/// A bomb put on the building: after _time seconds it deals _damage. One bomb at a time.
	/// </summary>
	public IEnumerator HeadBombSet(float _time, float _damage)
	{
		if (isHeadBomb || isDead)
			yield break;
		isHeadBomb = true;
		effect_head.gameObject.SetActive(true);
		yield return new WaitForSeconds(_time);
		effect_head.gameObject.SetActive(false);
		isHeadBomb = false;
		SetHp(null, _damage);
	}

	/// <summary>
	/// A post sends out its troop once, the first time an attacker comes in range or hits it:
	/// the soldier kind of the post, as many as its stat gives, below the building.
	/// </summary>
	void OpenPost()
	{
		if (postOpen || isStun)
			return;
		postOpen = true;
		string solname = PostSolidier();
		int count = Mathf.Max(1, (int)attackspeed);
		for (int i = 0; i < count; i++)
		{
			WorldBattle_Character ch = menuMng.npcMng.CreateOur(row, col, size_row, Mathf.Max(1, size_col - 1), solname);
			if (ch == null)
				break;
			ch.SetPostBuild(this);
			postList.Add(ch);
		}
	}

	string PostSolidier()
	{
		switch (myName)
		{
		case "postaa": return "shieldelemental";
		case "postbb": return "goblinwarrior";
		case "postcc": return "skeletonarcher";
		default: return "goblinmagic";
		}
	}

	/// <summary>
	/// A defender of this post died.
	/// </summary>
	public void DeadPostSolidier(WorldBattle_Character ch)
	{
		postList.Remove(ch);
	}

	/// <summary>
	/// Towers (attack buildings with a power) shoot the nearest attacker in range once every
	/// attackspeed seconds; posts watch their range for the first attacker.
	/// </summary>
	void Update()
	{
		if (menuMng == null || isDead || isStun || menuMng.loadResult || range <= 0)
			return;

		if (myName.StartsWith("post"))
		{
			if (!postOpen && menuMng.npcMng.SearchRangeInSolidier(GetWorldCenterPos(), range) != null)
				OpenPost();
			return;
		}
		if (myKind != "attack" || power <= 0)
			return;

		attackTime -= Time.deltaTime;
		if (attackTime > 0)
			return;
		Transform target = menuMng.npcMng.SearchRangeInSolidier(GetWorldCenterPos(), range);
		if (target == null)
			return;
		attackTime = attackspeed;
		Shoot(target);
	}

	void Shoot(Transform target)
	{
		bulletNum = menuMng.bulletMng.ActiveBullet("straight");
		if (bulletNum == -1)
			return;

		WorldBattle_Bullet_Straight bullet = menuMng.bulletMng.GetBulletStraight(bulletNum);
		bullet.SetShooter("building", this, null);
		bullet.SetEnemy("unit", null, target.gameObject);
		bullet.Init(TowerElemental(), DataBase.Instance.buildinfoList[myName].attacktype, GetWorldCenterPos() + Vector3.up * (size_row * 28), target.localPosition,
			menuMng.GetCollections("common_effect"), "bullet_" + myName + "_", 0, 0f, false, false, false);
		bullet.SetTargetInfo(bulletNum, "Building", "SolidierBody", myName == "boomtower", power, string.Empty, 0f, 0f);
		bullet.SetCollider(Vector3.zero, new Vector3(12, 3, 1));
	}

	typeElemental TowerElemental()
	{
		switch (myName)
		{
		case "firemagictower": return typeElemental.FIRE;
		case "icemagictower": return typeElemental.WATER;
		case "electricmagictower": return typeElemental.AIR;
		case "thornmagictower": return typeElemental.EARTH;
		default: return typeElemental.NONE;
		}
	}
}
