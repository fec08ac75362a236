/*
 * Places a static tomb that never animates and, ten seconds after each Init, spawns a skeleton
 * head at its own position and row before removing itself.
 */
using System.Collections;
using UnityEngine;

public class Monster_Grave : BaseMonster
{
	private Vector3 searchAttackPos;

	public Monster_Grave()
	{
	}

	public override void OnceInit()
	{
		base.OnceInit();
		this.callCheckEnemy = false;
		this.searchXvalue = 100f;
		this.airType = "short";
		this.tribeType = UnitTribe.OTHER;
		this.attackLength = "short";
		this.monNameStr = "grave";
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		// A single fixed tomb sprite is used; no frame counts are set.
		this.thisSprite.SetSprite("ingame_tomb total");
		this.bashSprite.SetSprite("ingame_tomb total");
		this.knockNextState = BaseUnit.MonState.WALK;
		this.width = 150;
		this.height = 151;
		base.gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();
		this.initloopTime = 0.05f;
		this.initSkillHit = true;
		this.egnore_statebad = true;
		this.thisSprite.gameObject.SetActive(true);
		this.thisSprite.color = Color.white;
		this.bodyCollider.enabled = true;
		// The head spawn is scheduled ten seconds after each Init.
		this.Invoke("CreateSkeletonHead", 10f);
	}

	/// <summary>
	/// There is no frame animation: the coroutine ends on its first step.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		for (;;)
		{
			yield break;
		}
	}

	public override bool ChangeWalk()
	{
		this.ChangeStateInit();
		this.nextState = BaseUnit.MonState.WALK;
		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(63, false, "effect", 3, -1, false, 0f);
	}

	public override bool ChangeHit()
	{
		// Hits change no animation; only the state bookkeeping is reset.
		this.ChangeStateInit();
		return true;
	}

	public override bool ChangeDead()
	{
		this.ChangeStateInit();
		base.ChangeDead();
		this.thisSprite.gameObject.SetActive(false);
		this.bodyCollider.enabled = false;
		return true;
	}

	private void CreateSkeletonHead()
	{
		// The head gets level 30 in infinity, otherwise the stage's level for that monster;
		// NowDeathSet then removes the grave.
		if (DataBase.Instance.selectstage == "infinity")
		{
			MonsterManager.Instance.CreateMonster("monster_skeletonhead", this.trans.localPosition, this.row, true, 30);
		}
		else
		{
			MonsterManager.Instance.CreateMonster("monster_skeletonhead", this.trans.localPosition, this.row, true, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_skeletonhead"]]);
		}
		this.NowDeathSet("nowdeath", string.Empty);
	}

	private void Update()
	{
		this.BaseUpdate();
	}

	public override void SetPositionNow(Vector3 _pos, int _row, bool _reserv)
	{
		// Uses the given position as is, unlike SetPosition, which derives it from row and column.
		this.row = _row;
		this.pos = _pos;
		this.SetTrack(this.row);
		this.trans.localPosition = _pos;
		this.SetTrack();
		this.SetSpriteDepth(false, -1);
		this.SetTrackScale(this.pos);
	}

	public override void SetPosition(int _row, int _col)
	{
		this.pos = this.GetSetPos(_row, _col);
		this.row = _row;
		this.SetTrack(this.row);
		this.trans.localPosition = this.pos;
		this.SetTrack();
		this.SetSpriteDepth(false, -1);
		if (this.state != BaseUnit.MonState.AIRBORNE)
		{
			this.SetTrackScale(this.pos);
		}
	}
}
