/*
 * Drops a totem sprite from 700 units above down to a landing height set by SetTotemDirPos. When
 * it lands, it starts the ground effect, shakes the screen, opens its ground collider and starts
 * its frame loop. Init keeps the main collider closed, and SetTotem starts the fall. After
 * landing, a hit whose effect state is AttackHeal closes both colliders briefly and reopens them
 * after continuetime.
 */
using UnityEngine;
using System.Collections;

public class Bullet_Totem : Bullet_Base
{

		private int num;
		private float height;
		private Vector3 pos;
		private float tempf;
		private bool totemdown;
		private GameObject underObj;
		private MeshCollider underCol;
		private float dirY;
		private bool startDown;

		void Start ()
		{
				BaseInit ();
				// Expects a child object named "undercol" holding a MeshCollider; it stays off
				// until landing.
				underObj = trans.Find ("undercol").gameObject;
				underCol = underObj.GetComponent<MeshCollider> ();
				underCol.enabled = false;
		}

public override		void Init (typeElemental elem, string _attackType, BaseUnit _enemyunit, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum, float _aniLoopTime, bool _isOnceLoop, bool _colUnder = false, bool _colBoom = false)
		{
				base.Init (elem, _attackType, _enemyunit, _StartPos, _TargetPos, _atlas, _spriteName, _aniMaxNum, _aniLoopTime, _isOnceLoop, _colUnder, _colBoom);
				thisCollider.enabled = false;
				totemdown = false;
				callUnderCol = false;
				dirY = 0f;
				spriteName = _spriteName;
				aniMaxNum = _aniMaxNum;
				pos = trans.localPosition;
				// Lower positions draw in front. At y 100 the order is 260.
				sprite_sprite.SortingOrder = 360 - (int)pos.y;
				sprite_under.SortingOrder = 1;
				sprite_boom.SortingOrder = sprite_sprite.SortingOrder;

				// Same height-based scaling as the straight bullet: at y 180 the scale is 0.85.
				tempf = pos.y / 360f * 0.3f;
				pos.x = 1f - tempf;
				pos.y = 1f - tempf;
				pos.z = 1f;
				trans.localScale = pos;
		}

		/// <summary>
		/// Scales only the ground collider object, not the sprite.
		/// </summary>
		public void SetTotemScale (float _scale)
		{
				underCol.transform.localScale = Vector3.one * _scale;
		}

		/// <summary>
		/// Starts only on landing. It shows frames 0 through aniMaxNum and wraps, or stops after
		/// one pass.
		/// </summary>
		IEnumerator Animation_SpriteLoop ()
		{
				while (true) {
			
						if (GameManager.Instance.GetGameFinish ())
								break;
				
						sprite_sprite.SetSprite (spriteName + aniNum);
				
						yield return new WaitForSeconds (aniLoopTime);
				
						aniNum++;
				
						if (aniNum > aniMaxNum) {
				
								if (aniOnceLoop) {
										StopCoroutine ("Animation_SpriteLoop");
										break;
								} else {
										aniNum = 0;
								}
				
						}
				}
		}

/// <summary>
/// The ground collider is closed before the base teardown.
/// </summary>
public override		void Destroy ()
		{
				underCol.enabled = false;
				base.Destroy ();
		}

		public void SetTotemDirPos (float f)
		{
				dirY = f;
		}

		public void SetTotem ()
		{
				height = 700f;
				startDown = false;
				sprite_sprite.transform.localPosition = new Vector3 (0, height, 0);
				totemdown = true;
		}

		// Update is called once per frame
		void Update ()
		{	
				BaseUpdate ();
		
				if (totemdown) {

						pos = trans_sprite.localPosition;
						
						pos.y -= speed * Time.deltaTime * GameManager.Instance.gameTimeScale;
						
						// Clamps to the landing height, and totemdown is cleared so landing runs
						// only once.
						if (pos.y < dirY) {
								pos.y = dirY;
								Start_Under ();
								GameManager.Instance.Shake_Game.SetOption (3f, 1000f);
								GameManager.Instance.Shake_Game.StartLTopRBottomShake (0.5f);
								underCol.enabled = true;
								SetOpenUnder ();
								StartCoroutine ("Animation_SpriteLoop");	
				totemdown = false;
						}
						
						trans_sprite.localPosition = pos;
				}
		}

public override		void OnTriggerEnter (Collider col)
		{
				base.OnTriggerEnter (col);
				if (effectState == "AttackHeal") {
						UnderCol ();
				}
		}

		/// <summary>
		/// callUnderCol makes repeated calls do nothing until SetOpenUnder clears it. The close
		/// runs after 0.1 seconds and the reopen after continuetime.
		/// </summary>
		override protected void UnderCol ()
		{
				if (callUnderCol) {

				} else {
						callUnderCol = true;
						Invoke ("SetCloseUnder", 0.1f);
						Invoke ("SetOpenUnder", continuetime);
				}

		}

		void SetCloseUnder ()
		{		
				thisCollider.enabled = false;
				underObj.SetActive (false);
		}

		void SetOpenUnder ()
		{
				callUnderCol = false;
				thisCollider.enabled = true;
				underObj.SetActive (true);
		}
}
