/*
 * Plays the clickable charge-up marker that a throwing goblin spawns before attacking: it grows,
 * pulses, and then either releases the attack or is cancelled. state runs from -1 (idle) to 0
 * (grow) to 1 (pulse), then to 2 (fade after success) or 3 (cancel animation after Click). The
 * owning monster polls isAttackPossible and isCancle. All timing is scaled by
 * GameManager.Instance.tutoTime.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class Monster_GoblinThrowEffect : MonoBehaviour
{
	private UISprite sprite;
	private Transform trans;
	public float power;
	private Vector3 pos;
	private float scaleSpeed = 2f;
	private float alphaSpeed;
	private int num;
	private int allnum;
	private int state = -1;
	private float time;
	[HideInInspector]
	public bool isAttackPossible;
	[HideInInspector]
	public bool isCancle;
	private BoxCollider thiscol;
	
	public void OnceInit()
	{
		this.sprite = base.GetComponent<UISprite>();
		this.thiscol = base.GetComponent<BoxCollider>();
		this.trans = base.transform;
		base.gameObject.SetActive(false);
	}
	
	public int GetState()
	{
		return this.state;
	}
	
	public void Destroy()
	{
		base.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Resets every visual and flag for reuse and starts from zero scale in state 0.
	/// </summary>
	public void Init(float _power, Vector3 pos)
	{
		this.trans.localPosition = pos;
		this.power = _power;
		this.isAttackPossible = false;
		this.isCancle = false;
		AudioManager.Instance.Play(101, false, "effect", 3, -1, false, 0f);
		this.trans.localScale = Vector3.zero;
		this.sprite.depth = 1004;
		this.sprite.alpha = 1f;
		this.scaleSpeed = 2f;
		this.alphaSpeed = 2f;
		this.sprite.color = Color.white;
		this.thiscol.enabled = true;
		this.sprite.spriteName = "magiceffect_0";
		this.num = 0;
		this.allnum = 0;
		this.isCancle = false;
		this.isAttackPossible = false;
		this.state = 0;
	}
	
	private void Update()
	{
		if (this.state == 0)
		{
			this.pos = this.trans.localScale;
			this.pos.x += this.scaleSpeed * Time.deltaTime * GameManager.Instance.tutoTime;
			this.pos.y += this.scaleSpeed * Time.deltaTime * GameManager.Instance.tutoTime;
			this.pos.z = 1f;
			// Scale jumps from 0.1 straight to 0.7, so at scaleSpeed 2 growth takes about 0.05 s
			// to reach 0.1, then about 0.15 s more to pass 1.
			if (this.pos.x >= 0.1f && this.pos.x < 0.7f)
			{
				this.pos.x = 0.7f;
				this.pos.y = 0.7f;
			}
			if (this.pos.x > 1f)
			{
				this.pos.x = 1f;
				this.pos.y = 1f;
				this.num = 1;
				this.sprite.spriteName = "magiceffect_" + this.num;
				this.state = 1;
			}
			this.trans.localScale = this.pos;
		}
		if (this.state == 1)
		{
			this.time += Time.deltaTime * GameManager.Instance.tutoTime;
			// Eight toggles of more than 0.15 s each, about 1.2 s, form the window in which Click
			// can cancel; after the eighth toggle the attack is released and the collider turns
			// off.
			if (this.time > 0.15f && this.allnum < 8)
			{
				this.num++;
				if (this.num > 1)
				{
					this.num = 0;
				}
				if (this.num == 0)
				{
					this.trans.localScale = Vector3.one;
				}
				else
				{
					this.trans.localScale = Vector3.one * 0.9f;
				}
				this.allnum++;
				this.time = 0f;
				this.sprite.spriteName = "magiceffect_" + this.num;
				if (this.allnum == 8)
				{
					this.isAttackPossible = true;
					this.trans.localScale = Vector3.one * 1.2f;
					this.time = 0f;
					this.state = 2;
					this.sprite.spriteName = "magiceffect_8";
					this.thiscol.enabled = false;
				}
			}
		}
		if (this.state == 2)
		{
			this.pos = this.trans.localScale;
			this.pos.x += this.scaleSpeed * 0.5f * Time.deltaTime * GameManager.Instance.tutoTime;
			this.pos.y += this.scaleSpeed * 0.5f * Time.deltaTime * GameManager.Instance.tutoTime;
			this.pos.z = 1f;
			this.trans.localScale = this.pos;
			this.sprite.alpha -= this.alphaSpeed * Time.deltaTime * GameManager.Instance.tutoTime;
			// The fade slows once alpha drops below 0.2, and the object deactivates when alpha
			// reaches zero.
			if (this.sprite.alpha < 0.2f)
			{
				this.scaleSpeed = 0.5f;
				this.alphaSpeed = 1f;
			}
			if (this.sprite.alpha <= 0f)
			{
				this.Destroy();
			}
		}
		if (this.state == 3)
		{
			this.time += Time.deltaTime * GameManager.Instance.tutoTime;
			// Cancel frames run from 2 to 6 at 0.1 s each; reaching 7 flags isCancle for the
			// monster and deactivates the effect.
			if (this.time > 0.1f)
			{
				this.num++;
				this.time = 0f;
			}
			if (this.num == 7)
			{
				this.isCancle = true;
				this.Destroy();
			}
			this.sprite.spriteName = "magiceffect_" + this.num;
		}
	}
	
	public void Click()
	{
		// Only a pulsing effect can be cancelled; clicks in any other state are ignored.
		if (this.state == 1)
		{
			AudioManager.Instance.Play(102, false, "effect", 3, -1, false, 0f);
			this.thiscol.enabled = false;
			this.sprite.color = new Color(64f / 255f, 186f / 255f, 236f / 255f);
			this.num = 2;
			this.state = 3;
		}
	}
}
