/*
 * Flies a pooled projectile along a parabolic arc from StartPos to TargetPos, or makes its sprite
 * hop in place with shrinking bounces. SetCircle or Bounce fills the arc values (gravity fg,
 * vertical speed fv_y, horizontal speed fv_x and the apex time fmaxtime). Update then advances
 * fTime by scaled game time and places the object from those values. With a target object, the arc
 * is recomputed every frame toward that object's current position. On landing it can start under
 * and boom effects and spawn a tornado or damage-puddle bomb; the scatter variant instead bursts
 * into straight bullets at the apex.
 */
using UnityEngine;
using System.Collections;

public class Bullet_Circle : Bullet_Base {
	public Vector3	StartPos;
	public Vector3	TargetPos;
	private float	fv_x;
	private float	fv_y;
	private float	fg;
	private float	fendtime;
	private float	fheight;
	private float	fmaxheight = 20;
	private float	fendheight;
	private float	fmaxtime;
	private float	fTime;
	private Vector3	tempTargetPos;
	private Vector3	tempStartPos;
	private float	a;
	private float	b;
	private float	c;
	private GameObject targetObj;
	private float	maxH;
	private float	maxTime;
	private float	targetH;
	private float	tempf;
	/// <summary>
	/// This offset is added to both ends of the arc, but only differences and a comparison of the
	/// shifted values are used, so it cancels out of every result.
	/// </summary>
	private Vector3	halfPos = new Vector3(640,-360,0);

	private bool	rot;
	private float	firstHeight;
	private float	initHeight;
	private float	nextHeight;
	private bool	bounce = false;
	
	private bool	createWhirl;
	private float	whirlTime;

	private bool	isPotan = false;
	private Vector3[] autoPos;

	private bool	isDamagePuddle;
	private float	damagepuddlepower;
	private float	damagepuddletime;

	private Vector3 pos;
	private Bullet_Straight bulleStraight;


	private void Start(){
		BaseInit ();
	}


	public override void Init(typeElemental elem, string _attackType, BaseUnit _enemyunit, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum = -1, float _aniLoopTime = 0f, bool _isOnceLoop = false, bool _colUnder = false, bool _colBoom = false) {
		base.Init (elem, _attackType, _enemyunit, _StartPos, _TargetPos, _atlas, _spriteName, _aniMaxNum, _aniLoopTime, _isOnceLoop, _colUnder, _colBoom);

		fTime = 0;
		fmaxtime = 0;
		isPotan = false;
		bounce = false;
		
		firstHeight = 0;
		initHeight = 0;
		nextHeight = 0;

		StartPos = _StartPos;
		TargetPos = _TargetPos;
		
		isDamagePuddle = false;
		
		targetObj = null;
		thisCollider.enabled = false;
		createWhirl = false;
		rot = true;
		trans.localEulerAngles = Vector3.zero;
		
		pos = trans.localPosition;
		sprite_sprite.SortingOrder = 360 - (int)pos.y;
		sprite_under.SortingOrder = 1;
		sprite_boom.SortingOrder = sprite_sprite.SortingOrder;

		// Scale shrinks with height: y = 180 gives tempf 0.15 and scale 0.85, while y = -180 gives
		// 1.15.
		tempf = pos.y / 360 * 0.3f;
		pos.x = 1 - tempf;
		pos.y = 1 - tempf;
		pos.z = 1;
		trans.localScale = pos;

		if(aniMaxNum > 0)
		{
			StartCoroutine("Animation_SpriteLoop");
		}
	}

	public void SetWhirl(float _time){
		createWhirl = true;
		whirlTime = _time;
	}

	public void SetRotation(bool _rot){
		rot = _rot;
	}


	IEnumerator Animation_SpriteLoop() {
		while (true) {
			if(GameManager.Instance.GetGameFinish())
			{
				break;
			}
			sprite_sprite.SetSprite (spriteName + aniNum);
			yield return new WaitForSeconds(aniLoopTime);
			aniNum ++;
			
			if(aniNum > aniMaxNum) {
				if(aniOnceLoop) {
					StopCoroutine("Animation_SpriteLoop");
					break;
				}
				else
					aniNum = 0;
			}
		}
	}
	
	/// <summary>
	/// fmaxtime is the time to the apex, which sits maxH above the higher end. With h the rise to
	/// the apex, g = 2h/T² and v = sqrt(2gh) = 2h/T put the apex at time v/g = T. Solving v·t −
	/// g·t²/2 = end height gives g·t² − 2v·t + 2·end = 0, and the larger root is the landing time
	/// on the way down. Example: equal ends, maxH 100 and T 0.5 give g 800, v 400 and landing at 1
	/// s; a 300-wide gap then gives fv_x 300.
	/// </summary>
	public void SetCircle(GameObject _targetObj, float _maxTime, float _maxH, float _targetH) {
		TargetPos = TargetPos + Vector3.up * _targetH;
		tempTargetPos = TargetPos + halfPos; 
		tempStartPos = StartPos+halfPos;
		maxTime = _maxTime;
		maxH = _maxH;
		targetH = _targetH;
		
		targetObj = _targetObj;
		fmaxtime = _maxTime;

		if(tempStartPos.y > tempTargetPos.y) {
			fmaxheight = tempStartPos.y + _maxH;
		} else {
			fmaxheight = tempTargetPos.y + _maxH;
		}

		fendheight = tempTargetPos.y - tempStartPos.y;
		fheight = fmaxheight - tempStartPos.y;
		
		fg = 2 * fheight / (fmaxtime * fmaxtime);
		
		fv_y = Mathf.Sqrt(2 * fg * fheight);
		
		a = fg;
		b = -2 * fv_y;
		c = 2 * fendheight;
		
		fendtime = (-b + Mathf.Sqrt(b*b-4*a*c))/(2*a);
		fv_x = -(tempStartPos.x - tempTargetPos.x) / fendtime;
	}

	/// <summary>
	/// Repeats the SetCircle math with the target's current position and the original StartPos, so
	/// the running fTime continues on a reshaped arc.
	/// </summary>
	void MoveCircle() {

		TargetPos = targetObj.transform.localPosition + Vector3.up * targetH;
		tempTargetPos = TargetPos + halfPos; 
		tempStartPos = StartPos+halfPos;
		fmaxtime = maxTime;
		
		if(tempStartPos.y > tempTargetPos.y) {
			fmaxheight = tempStartPos.y + maxH;
		} else {
			fmaxheight = tempTargetPos.y + maxH;
		}
		
		fendheight = tempTargetPos.y - tempStartPos.y;
		fheight = fmaxheight - tempStartPos.y;
		
		fg = 2 * fheight / (fmaxtime * fmaxtime);
		
		fv_y = Mathf.Sqrt(2 * fg * fheight);
		
		a = fg;
		b = -2 * fv_y;
		c = 2 * fendheight;
		
		fendtime = (-b + Mathf.Sqrt(b*b-4*a*c))/(2*a);
		fv_x = -(tempStartPos.x - tempTargetPos.x) / fendtime;
	}

	public void Bounce(float _time, float _firstHeight, float _nextHeight){
		bounce = true;
		maxTime = _time;
		firstHeight = _firstHeight;
		initHeight = _firstHeight;
		nextHeight = _nextHeight;
		TargetPos = trans_sprite.localPosition;
		BounceCircle ();
	}

	/// <summary>
	/// One hop rises from 0 to TargetPos.y + firstHeight at maxTime and returns to 0 at twice that
	/// time. firstHeight is then scaled by nextHeight for the following hop.
	/// </summary>
	void BounceCircle(){
		fTime = 0;
		fmaxtime = maxTime;
		
		fmaxheight = TargetPos.y + firstHeight;
		
		fendheight = -0;
		fheight = fmaxheight;
		
		fg = 2 * fheight / (fmaxtime * fmaxtime);
		
		fv_y = Mathf.Sqrt(2 * fg * fheight);
		
		a = fg;
		b = -2 * fv_y;
		c = 2 * fendheight;
		
		fendtime = (-b + Mathf.Sqrt(b*b-4*a*c))/(2*a);
		firstHeight *= nextHeight;
	}

	public void SetPotan(Vector3[] _autoPos){
		autoPos = _autoPos;
		isPotan = true;
	}

	public void SetDamagePuddle(float dam, float time){
		isDamagePuddle = true;
		damagepuddlepower = dam;
		damagepuddletime = time;
	}

	private void Update() {
		BaseUpdate();

		if(!move)
		{
			return;
		}
		
		if(targetObj != null)
		MoveCircle ();
		

		if(bounce) {
			if(fTime > fmaxtime)
			{
				if(trans_sprite.localPosition.y <= TargetPos.y)
				{
					pos = trans_sprite.localPosition;
					pos.y = TargetPos.y;
					trans_sprite.localPosition = pos;

					// Hops continue while the next height is above a tenth of the first. Example:
					// a first height of 100 and a factor of 0.5 give hops of 100, 50, 25 and 12.5,
					// with shake strengths 20, 40 and 80 before the later three; when 6.25 comes
					// up, the sprite stays down.
					if(firstHeight > initHeight/10)
					{
						GameManager.Instance.Shake_Game.SetOption(3, initHeight/firstHeight*10);

						GameManager.Instance.Shake_Game.StartLTopRBottomShake(0.5f);
						BounceCircle();
					}
				}
			}
		} else {

			if(isPotan)
			{
				// This fires once fTime passes fmaxtime, the apex time, so the burst happens at
				// the top of the arc rather than on landing.
				if(fTime > fmaxtime)
				{
					Start_Boom ();
					sprite_sprite.gameObject.SetActive (false);
					move = false;
				
					// Each autoPos entry gets one straight bullet fired from the current position,
					// and the entry is skipped when the pool returns -1.
					for(int i=0 ; i<autoPos.Length ; i++)
					{
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("straight");
						if(bulletNum != -1){
							bulleStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
							bulleStraight.Init (elemental, attackType, null, trans.localPosition, autoPos[i], GameManager.Instance.GetAtlas("common_effect"), "fra_songgot", -1, 0, false, false, true);
							bulleStraight.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "explosion_", 9, 0.1f, 0, true);
							bulleStraight.SetTargetInfo (bulletNum, whosType, targetType, false, power, "Airborne", 0, 0);
							bulleStraight.SetCloseCollider ();
							
							bulleStraight.SetRemainUnder();
							bulleStraight.SetDeathless();
							bulleStraight.SetEgnoreGate();
							bulleStraight.SetDestroy(10f);
							bulleStraight.SetCollider (Vector3.zero, new Vector3(40,30,1));
						}
					}
				}
			}
			
			// Because fmaxtime is the apex time, this waits until the bullet is past the apex and
			// at or below the target's y before landing.
			if(fTime > fmaxtime)
			{
				if(trans.localPosition.y <= TargetPos.y)
				{
					pos = trans.localPosition;
					pos.y = TargetPos.y;
					trans.localPosition = pos;
					trans.localEulerAngles = Vector3.zero;
					sprite_sprite.gameObject.SetActive (false);
					// under 있으면 활성화
					if(playUnder){
						Start_Under();
					}
					if(playBoom){
						Start_Boom();
					}
					// The tornado bomb sits where this bullet landed and is removed after
					// whirlTime.
					if(createWhirl)
					{
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");
						if(bulletNum != -1){
							Bullet_Bomb bb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
							bb.Init (elemental, attackType, null, trans.localPosition, trans.localPosition, GameManager.Instance.GetAtlas("common_effect"), "tornado_", 20, 0.05f, false, false, false);
							bb.SetOpenCollider ();
							bb.SetTag("Tornado");
							bb.SetTargetInfo (bulletNum, whosType, targetType, true, 0, "Tornado", continuepower, 0.3f);
							bb.SetDestroy(whirlTime);
							bb.SetCollider (Vector3.zero, new Vector3(130,110,1));
						}
					}
					if(isDamagePuddle)
					{
						// This path checks for -1 the way the whirl path above does.
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
						if(bulletNum != -1){
							Bullet_Bomb bullet_bomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
							bullet_bomb.Init (elemental, attackType, null, this.transform.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "puddle_", 20, 0.12f, false, false, false);
							bullet_bomb.SetTargetInfo (bulletNum, whosType, targetType, true, 0, "DamagePuddle", damagepuddlepower, damagepuddletime);
						
							bullet_bomb.SetColor("sprite", new Color(0, 0.2509804f, 0.01176471f));
							// The puddle fades in from alpha 0 at 0.05 per step, holds for 10 s,
							// then fades out and is removed.
							bullet_bomb.SetAlphaAnimation(0.05f, 10f, true, false);
							bullet_bomb.SetDepth(1);
							bullet_bomb.SetEgnoreGate();
						
							bullet_bomb.SetCollider (Vector3.zero, new Vector3(200,90,1));
						}
					}
				
					// Removed at once only when no under or boom effect is pending.
					if(!colNextBoom && !playBoom && !colNextUnder && !playUnder){
						Destroy ();
					}
					move = false;
					return;
				}
			}
		}
		// Scaling by gameTimeScale makes the arc follow the game's speed.
		fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;

		if(bounce)
		{
			pos = trans.localPosition;
			// In bounce mode the whole object drifts sideways at speed, in the direction of
			// TargetPos.x's sign, while only the sprite child hops.
			if(TargetPos.x > 0)
			{
				pos.x += speed * Time.deltaTime * GameManager.Instance.gameTimeScale;
			}
			else
			{
				pos.x -= speed * Time.deltaTime * GameManager.Instance.gameTimeScale;
			}
			pos.z = 0;
			trans.localPosition = pos;
			pos = trans_sprite.localPosition;
			pos.y = fv_y * fTime - 0.5f * fg * fTime * fTime ;
			// Keeps the sprite from dropping below 0 once a hop has ended.
			if(pos.y < 0)
			{
				pos.y = 0;
			}
			trans_sprite.localPosition = pos;
			if(rot){
			pos = trans_sprite.localEulerAngles;
			pos.z -= 1000 * Time.deltaTime * GameManager.Instance.gameTimeScale;
			trans_sprite.localEulerAngles = pos;
			}
		}
		else
		{
		pos.x = StartPos.x + fv_x * fTime;
		pos.y = StartPos.y + fv_y * fTime - 0.5f * fg * fTime * fTime ;
		pos.z = 0;
		
		trans.localPosition = pos;
		
		// Turns z by -1000 degrees per second of game time.
		if(rot){
		pos = trans.localEulerAngles;
		pos.z -= 1000 * Time.deltaTime * GameManager.Instance.gameTimeScale;
		trans.localEulerAngles = pos;
		}
		}
}

	public void ViewUner(){
		sprite_under.gameObject.SetActive (true);
}
}
