/*
 * Drops a pooled effect sprite from above onto its ground spot, then triggers under and boom
 * effects. SetMeteo, called after Init, places the sprite child above the spot and optionally 250
 * or 350 to one side, then tilts it toward the spot. It then either starts the Down coroutine,
 * which moves the sprite in fixed steps while playing frames, or sets rainDown so that Update
 * glides it at speed. Landing is at meteoheight: stepped types show the under sprite and effects
 * through the downlife timer, while glided types play frames or fade out.
 */
using UnityEngine;
using System.Collections;

public class Bullet_Meteo : Bullet_Base {
	private string	meteoType;
	private int		num;
	private float	height;
	private float	straightAngle;
	private Vector3 pos;
	private float   tempf;
	private bool    totemdown;
	private float	meteoheight;
	private bool	startDown;
	private bool	rainDown;
	private bool	spriteEnable;
	private bool	leftstart;
	private bool	rightstart;
	private float	width;
	private bool	alphadestroy;
	private string	nextName;
	private Color	tempcolor;
	private bool	alphadead;

	private static System.Collections.Generic.Dictionary<string, int> apg;

	private float downtime;
	private float downmaxtime;
	private bool downlife;

	private void Start(){
		BaseInit();
	}

	public override void Init(typeElemental elem, string _attackType, BaseUnit _enemyunit, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum = -1, float _aniLoopTime = 0f, bool _isOnceLoop = false, bool _colUnder = false, bool _colBoom = false) {
		base.Init(elem, _attackType, _enemyunit, _StartPos, _TargetPos, _atlas, _spriteName, _aniMaxNum, _aniLoopTime, _isOnceLoop, _colUnder, _colBoom);
		thisCollider.enabled = false;
		totemdown = false;
		spriteEnable = true;
		alphadestroy = false;
		alphadead = false;
		nextName = string.Empty;
		meteoheight = 0;

		leftstart = false;
		rightstart = false;

		pos = trans.localPosition;
		sprite_sprite.SortingOrder = 360 - (int)pos.y;
		sprite_under.SortingOrder = 1;
		sprite_boom.SortingOrder = sprite_sprite.SortingOrder;

		tempf = pos.y / 360 * 0.3f;
		pos.x = 1 - tempf;
		pos.y = 1 - tempf;
		pos.z = 1;
		trans.localScale = pos;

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
					if(!spriteEnable)
					{
						sprite_sprite.gameObject.SetActive(false);
					}
					StopCoroutine("Animation_SpriteLoop");
					break;
				}
				else
					aniNum = 0;
			}
		}
	}

	public void SetMeteoHeight(float _hei){
		meteoheight = _hei;
	}

	public void SetMeteo(string _type, int startType = 0){
		meteoType = _type;
		startDown = true;
		// Types without a case keep startDown true and the height last set.
		switch (meteoType) {
		case "meteo" :
		case "ice" :
			downmaxtime = 0.15f;
			height = 400;
			aniLoopTime = 0.05f;
			// startType 1 starts on the left and 2 on the right; 0 resets width to 0 below.
			if(startType == 1){
				width = -250;
				leftstart = true;
			}else if(startType == 2){
				width = 250;
				rightstart = true;
			}
			break;
		case "airraid" :
			downmaxtime = 0.1f;
			height = 250;
			aniLoopTime = 0.04f;
			break;
		case "electric" :
			height = 150;
			aniLoopTime = 0.02f;
			break;

		case "charm" :
			height = 800;
			startDown = false;
			break;
		case "rain" :
		case "snow" :
			if(startType == 1){
				width = -350;
				leftstart = true;
			}else if(startType == 2){
				width = 350;
				rightstart = true;
			}
			height = 800;
			startDown = false;
			break;
		}
		if(startType == 0){
			width = 0;
		}
		sprite_sprite.transform.localPosition = new Vector3 (width, height, 0);
		if (startType != 0) {
			angle = DataBase.Instance.GetAngle (this.trans.localPosition + sprite_sprite.transform.localPosition, this.trans.localPosition) + 90;
			// Wraps the angle so that values above 180 become negative.
			if(angle > 180){
				angle -= 360;
			}
			sprite_sprite.transform.localEulerAngles = new Vector3 (0, 0, angle);
		} else {
			sprite_sprite.transform.localEulerAngles = Vector3.zero;
		}

		straightAngle = DataBase.Instance.GetAngle(this.trans.localPosition + sprite_sprite.transform.localPosition, this.trans.localPosition);

		if(startDown){
			StartCoroutine ("Down");
		}else{
			rainDown = true;
		}
	}

	public void SetMeteoNextName(string name){
		nextName = name;
	}

	private void Update() {
		BaseUpdate();
		if(rainDown)
		{
			pos = trans_sprite.localPosition;
			
			// Converts degrees to radians with 3.14 and steps speed × game time along
			// straightAngle.
			pos.x = Mathf.Cos(straightAngle / 180.0f * 3.14f) * speed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.x;
			pos.y = Mathf.Sin(straightAngle / 180.0f * 3.14f) * speed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.y;
			
			if(pos.y < meteoheight)
			{
				pos.y = meteoheight;
				// Rain lands with its frame animation, while other glided types switch to nextName
				// if it is set and fade out.
				if(meteoType == "rain")
				{
					if(aniMaxNum > 0)
					{
						StartCoroutine("Animation_SpriteLoop");
					}
					if(colNextUnder || playUnder)
					{
						Start_Under();
					}
				}
				else
				{
					if(nextName != string.Empty){
						sprite_sprite.SetSprite(nextName);
					}
					tempcolor = sprite_sprite.color;
					alphadestroy = true;
					if(colNextUnder || playUnder)
					{
						Start_Under();
					}
				}
				// With spriteEnable false, the frame loop hides the sprite when a one-shot run
				// ends.
				spriteEnable = false;
				rainDown = false;
			}
			
			trans_sprite.localPosition = pos;
		}

		if(alphadestroy){
			// Alpha drops by 1 per second of game time, so a fully opaque sprite is removed after
			// about one second.
			tempcolor.a -= Time.deltaTime * GameManager.Instance.gameTimeScale;
			sprite_sprite.color = tempcolor;
			if(tempcolor.a <= 0)
			{
				Destroy();
			}
		}

		if(downlife)
		{
			downtime += Time.deltaTime * GameManager.Instance.gameTimeScale;
			// Meteo and ice set downlife at their sixth step with downmaxtime 0.15. Airraid and
			// electric set it at the end with 0, so their effects start on the next frame.
			if(downtime >= downmaxtime)
			{
				downlife = false;
				sprite_under.gameObject.SetActive(true);
				                  
				if(playUnder){
					Start_Under();
				}
				if(playBoom){
					Start_Boom();
				}
			}
		}
	}

	private IEnumerator Down(){
		Vector3 _pos = sprite_sprite.transform.localPosition;
		float tempY = _pos.y;
		float tempX = _pos.x;
		num = 0;
		if(aniMaxNum > 0)
		{
			sprite_sprite.SetSprite(spriteName + num);
		}
		downtime = 0;
		int blinknum = 0;

		while (true) {
			if(GameManager.Instance.GetGameFinish())
			{
				break;
			}
			// Non-meteo types cover the starting height in aniMaxNum steps, while meteo and ice
			// always take 6. From a height of 400, each step drops about 66.7, and a side start of
			// 250 moves about 41.7 toward 0 on either side.
			if(meteoType != "meteo" && meteoType != "ice"){
				_pos.y -= tempY / aniMaxNum;
				if(leftstart){
					_pos.x -= tempX / aniMaxNum;
				}
				if(rightstart){
					_pos.x += tempX / aniMaxNum;
				}
			}else{
				_pos.y -= tempY / 6;
				if(leftstart){
					_pos.x -= tempX / 6;
				}
				if(rightstart){
					_pos.x -= tempX / 6;
				}
			}
			// Clamps to meteoheight and recentres x on the spot.
			if(_pos.y < meteoheight){
				_pos.y = meteoheight;
				_pos.x = 0;
			}
			sprite_sprite.transform.localPosition = _pos;
			// Electric shows each frame for two steps, visible on the first and hidden on the
			// second, so it takes twice as many steps.
			if(meteoType == "electric"){
				sprite_sprite.SetSprite(spriteName + num);
				blinknum++;
				if(blinknum == 1){
					sprite_sprite.enabled = true;
				}else{
					sprite_sprite.enabled = false;
				}
				if(blinknum == 2){
					blinknum = 0;
					num += 1;
				}
			}else{
				if(aniMaxNum > 0 && num <= aniMaxNum)
				{
					sprite_sprite.SetSprite(spriteName + num);
				}
				num += 1;
			}
			
			if(meteoType == "meteo" || meteoType == "ice")
			{
				if(num == 6)
				{
					downlife = true;
				}
			}

			// Ends after the last frame, but meteo and ice keep going until their sixth step even
			// when they have fewer frames.
			if(num > aniMaxNum && !((meteoType == "meteo" || meteoType == "ice") && num < 6)) {
				num = 0;
				StopCoroutine("Down");
				sprite_sprite.gameObject.SetActive(false);
				if(meteoType == "airraid" || meteoType == "electric"){
					downlife = true;
					downmaxtime = 0;
				}
				break;
			}
			yield return new WaitForSeconds(aniLoopTime);
		}
	}
}
