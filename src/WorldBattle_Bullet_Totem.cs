/*
 * Drops a totem sprite from 700 units above its spot down to dirY, then turns on its ground
 * collider and frame animation. Init sizes and layers the totem by its y position, and SetTotem
 * starts the fall that Update carries out. A heal hit closes the colliders for a moment and
 * reopens them after continuetime.
 */
using UnityEngine;
using System.Collections;

public class WorldBattle_Bullet_Totem : WorldBattle_Bullet_Base
{
	int		num = 0;
	float	height = 0.0f;
	Vector3	pos = Vector3.zero;
	float	tempf = 0.0f;
	bool	totemdown = false;

	GameObject		underObj = null;
	MeshCollider	underCol = null;

	float	dirY = 0.0f;
	bool	startDown = false;

	void Start()
	{
		BaseInit();

		underObj = trans.Find("undercol").gameObject;

		underCol = underObj.GetComponent<MeshCollider>();
		underCol.enabled = false;
	}

	public override void Init(typeElemental elem, string _attacktype, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum, float _aniLoopTime, bool _isOnceLoop, bool _colUnder = false, bool _colBoom = false)
	{
		base.Init(elem, _attacktype, _StartPos, _TargetPos, _atlas, _spriteName, _aniMaxNum, _aniLoopTime, _isOnceLoop, _colUnder, _colBoom);

		thisCollider.enabled = false;
		totemdown = false;

		callUnderCol = false;

		dirY = 0.0f;

		pos = trans.localPosition;

		// Lower objects draw in front and look larger: at y 180 the order is 180 and the scale is
		// 1 - 0.15 = 0.85, while at y 0 the scale stays 1.
		sprite_sprite.SortingOrder = 360 - (int)pos.y;

		sprite_under.SortingOrder = 1;
		sprite_boom.SortingOrder = sprite_sprite.SortingOrder;

		tempf = (pos.y / 360.0f) * 0.3f;

		pos.x = 1.0f - tempf;
		pos.y = 1.0f - tempf;
		pos.z = 1.0f;

		trans.localScale = pos;
	}

	public void SetTotemScale(float _scale)
	{
		underCol.transform.localScale = Vector3.one * _scale;
	}

	IEnumerator Animation_SpriteLoop()
	{
		while (true)
		{
			sprite_sprite.SetSprite(spriteName + aniNum);
			
			yield return new WaitForSeconds(aniLoopTime);

			aniNum++;

			if (aniNum > aniMaxNum)
			{
				if (aniOnceLoop == true)
				{
					StopCoroutine("Animation_SpriteLoop");

					break;
				}
				else
				{
					aniNum = 0;
				}
			}
		}
	}

	public override void Destroy()
	{
		underCol.enabled = false;

		base.Destroy();
	}

	public void SetTotemDirPos(float f)
	{
		dirY = f;
	}

	public void SetTotem()
	{
		height = 700.0f;
		startDown = false;

		sprite_sprite.transform.localPosition = new Vector3(0, height, 0);
		totemdown = true;
	}

	void Update()
	{
		BaseUpdate();

		// The sprite falls at speed per second until it passes dirY. It is then clamped there, and
		// the ground effect, under collider and frame loop start once.
		if (totemdown == true)
		{
			pos = trans_sprite.localPosition;

			pos.y -= speed * Time.deltaTime;

			if (pos.y < dirY)
			{
				pos.y = dirY;
				Start_Under();
				underCol.enabled = true;
				SetOpenUnder();

				StartCoroutine("Animation_SpriteLoop");

				totemdown = false;
			}

			trans_sprite.localPosition = pos;
		}
	}

	public override void OnTriggerEnter(Collider col)
	{
		base.OnTriggerEnter(col);

		if (effectState == "AttackHeal")
		{
			UnderCol();
		}
	}

	/// <summary>
	/// callUnderCol keeps repeated heal hits from stacking timers: the colliders close 0.1 seconds
	/// after a hit and reopen after continuetime, which also clears the flag.
	/// </summary>
	protected override void UnderCol()
	{
		if (callUnderCol == true)
		{
			return;
		}

		callUnderCol = true;

		Invoke("SetCloseUnder", 0.1f);
		Invoke("SetOpenUnder", continuetime);
	}

	void SetCloseUnder()
	{
		thisCollider.enabled = false;
		underObj.SetActive(false);
	}

	void SetOpenUnder()
	{
		callUnderCol = false;

		thisCollider.enabled = true;
		underObj.SetActive(true);
	}
}
