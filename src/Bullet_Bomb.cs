/*
 * Plays a pooled sprite effect in place. Init resets the per-use flags, sets the draw order from
 * height and starts the frame-loop coroutine; setters called afterwards can add a stop frame, a
 * looped frame range, a collider frame, a timed removal or a fade. The frame loop and the fade
 * coroutine share aniNum, opencol and the collider. When the fade reaches full alpha, it pauses
 * the frame loop and opens the collider, then restarts the loop and fades out to removal.
 */
using UnityEngine;
using System.Collections;

public class Bullet_Bomb : Bullet_Base {
	private Vector3	pos;
	private bool	bombImgCol;
	private int		colNum;
	private bool	isStop;
	private int     stopNum;
	private float	stopTime;
	private bool	isLooping;
	private int		loop_min;
	private int		loop_max;
	private bool	isAlphaAni;
	private float	alphaSpeed;
	private float	alphaBringTime;
	private Color	tempColor;
	private bool	alphaBringCol = false;
	private void Start(){
		BaseInit ();
	}
	public override void Init(typeElemental elem, string _attackType, BaseUnit _enemyunit, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum = -1, float _aniLoopTime = 0f, bool _isOnceLoop = true, bool _colUnder = false, bool _colBoom = false) {
		base.Init (elem, _attackType, _enemyunit, _StartPos, _TargetPos, _atlas, _spriteName, _aniMaxNum, _aniLoopTime, _isOnceLoop, _colUnder, _colBoom);
		thisCollider.enabled = false;
		isAlphaAni = false;
		isLooping = false;
		isStop = false;
		bombImgCol = false;
		pos = trans.localPosition;
		// Smaller y gives a larger order: y = 100 gives 260 and y = -200 gives 560.
		sprite_sprite.SortingOrder = 360 - (int)pos.y;
		sprite_under.SortingOrder = 1;
		sprite_boom.SortingOrder = sprite_sprite.SortingOrder;

		StartCoroutine ("Animation_SpriteLoop");
	}
	public void SetHeight(int _height){
		// Init overwrites this order, so this only has effect when called after Init.
		sprite_sprite.SortingOrder -= _height;
	}
	public void SetColNumber(int _num){
		bombImgCol = true;
		colNum = _num;
	}
	public void SetStop(int _num, float _time){
		isStop = true;
		stopNum = _num;
		stopTime = _time;
	}
	public override void Start_Under() {
		base.Start_Under();
	}
	public void SetDeadTime(float _time){
		Invoke ("Destroy", _time);
	}
	public void SetLooping(int min, int max){
		isLooping = true;
		loop_min = min;
		loop_max = max;
	}
	public void SetCloseLooping(){
		isLooping = false;
	}
	public void SetAlphaAnimation(float _alphaSpeed, float _bringTime, bool _zerostart, bool _bringcol){
		alphaBringCol = _bringcol;
		isAlphaAni = true;
		alphaSpeed = _alphaSpeed;
		alphaBringTime = _bringTime;
		tempColor = sprite_sprite.color;
		if(_zerostart)
		{
			tempColor.a = 0;
		}
		else
		{
			tempColor.a = 1;
		}
		sprite_sprite.color = tempColor;
		StartCoroutine ("AlphaAnimation");
	}
	/// <summary>
	/// Each 0.02 s step adds alphaSpeed to alpha. From 0 at speed 0.05 it takes about 20 steps to
	/// reach 1; then the sign flips and a similar count of steps fades it back to 0, where the
	/// bullet is destroyed.
	/// </summary>
	IEnumerator AlphaAnimation(){
		tempColor = sprite_sprite.color;

		while (true) {
			if(GameManager.Instance.GetGameFinish())
			{
				break;
			}

			tempColor.a += alphaSpeed;

			sprite_sprite.color = tempColor;
			if(tempColor.a >= 1 && alphaSpeed > 0)
			{
				alphaSpeed *= -1;
				opencol = true;
				if(!closecol){
					thisCollider.enabled = true;
				}
				// The frame loop is held for alphaBringTime, plus stopTime when it is on the stop
				// frame, and then restarted; it resumes from the current aniNum because that is a
				// shared field.
				StopCoroutine("Animation_SpriteLoop");
				yield return new WaitForSeconds(alphaBringTime);
				if(isStop && aniNum == stopNum){
					yield return new WaitForSeconds(stopTime);
				}

				if(alphaBringCol)
				{
					opencol = false;
					thisCollider.enabled = false;
				}
				StartCoroutine ("Animation_SpriteLoop");
				// The collider stays off here until the restarted loop sets it from opencol after
				// its first wait.
				thisCollider.enabled = false;
			}
			if(alphaSpeed < 0 && tempColor.a <= 0)
			{
				Destroy();
				isAlphaAni = false;
				break;
			}
			yield return new WaitForSeconds (0.02f);
		}
	}

	

	IEnumerator Animation_SpriteLoop() {
		while (true) {
			if(GameManager.Instance.GetGameFinish())
			{
				break;
			}

			// A sprite named alpha, or an aniMaxNum of -1, means a single static frame, so no
			// frame number is appended.
			if(spriteName == "alpha" || aniMaxNum == -1)
			{
				sprite_sprite.SetSprite (spriteName);
			}
			else
			{
				sprite_sprite.SetSprite (spriteName + aniNum);
			}

			if(isStop && aniNum == stopNum){
				yield return new WaitForSeconds(stopTime);
			}
			yield return new WaitForSeconds(aniLoopTime);
			aniNum ++;

			if(isLooping && aniNum > loop_max)
			{
				aniNum = loop_min;
			}

			// The collider follows opencol at each step, and the colNum frame can open it for that
			// one step unless closecol is set.
			if(opencol)
			{
				thisCollider.enabled = true;
			}
			else
			{
				thisCollider.enabled = false;
			}

			if(bombImgCol)
			{
				if(aniNum == colNum){
					if(!closecol){
						thisCollider.enabled = true;
					}
				}
			}
			// While a fade runs, the count is neither wrapped nor ended here, so the fade alone
			// decides removal.
			if(aniNum > aniMaxNum && !isAlphaAni) {
				if(aniOnceLoop) {
					StopCoroutine("Animation_SpriteLoop");
					Destroy();
					break;
				}
				else
					aniNum = 0;
			}
		}
	}
}
