/*
 * Moves a pooled sprite in a straight line at speed along angle. A parent bullet stops once x
 * passes 0 and then bursts into four child bullets, and SetLife can fade any of them out. The
 * children reuse this class with isChild set, so they keep flying.
 */
using UnityEngine;

public class Bullet_Object : Bullet_Base {
	private Vector3 pos;
	private float   tempf;
	private bool	hide;
	private Color	color;
	private Bullet_Object	bulletObj;
	private Vector3 pos2;
	private bool	isChild;
	private void Start(){
		BaseInit ();
	}

	public override void Init(typeElemental elem, string _attackType, BaseUnit _enemyunit, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum, float _aniLoopTime, bool _isOnceLoop, bool _colUnder = false, bool _colBoom = false) {
		base.Init(elem, _attackType, _enemyunit, _StartPos, _TargetPos, _atlas, _spriteName, _aniMaxNum, _aniLoopTime, _isOnceLoop, _colUnder, _colBoom);
		thisCollider.enabled = false;
		hide = false;
		isChild = false;
		color = Color.white;
		move = true;
		
		pos = trans.localPosition;
		
		tempf = pos.y / 360 * 0.3f;
		pos.x = 1 - tempf;
		pos.y = 1 - tempf;
		pos.z = 1;
		trans.localScale = pos;
		
		sprite_sprite.SortingOrder = 360 - (int)pos.y;
		sprite_under.SortingOrder = 1;
		sprite_boom.SortingOrder = sprite_sprite.SortingOrder;
	}
	/// <summary>
	/// A time of -1 means no fade; otherwise hide is set after that many seconds.
	/// </summary>
	public void SetLife(float time){
		if(time != -1)
		Invoke ("ChangeHide", time);
	}
	public void ChangeHide(){
		hide = true;
	}
	
	private void Update() {
		BaseUpdate();

		if(move)
		{
			pos = trans.localPosition;
			
			pos.x = Mathf.Cos(angle / 180.0f * 3.14f) * speed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.x ;
			pos.y = Mathf.Sin(angle/ 180.0f * 3.14f) * speed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.y ;
			trans.localPosition = pos;
			// A parent's flight ends once x passes 0, and the scatter fires 0.1 s later.
			if(!isChild && pos.x > 0){
				move = false;
				Invoke ("FrankStopBolt", 0.1f);
			}
		}
		if(hide){
			// Alpha falls by 10 per second of game time, so the fade lasts about 0.1 s.
			color.a -= 10 * Time.deltaTime * GameManager.Instance.gameTimeScale;
			
			sprite_sprite.color = color;
			if(color.a <= 0)
			{
				Destroy ();
			}
		}
	}

	/// <summary>
	/// Picks four distinct targets named X_p, where X is 5 to 8 and p = n + 3b, with n from 0 to 2
	/// and b cycling 0, 1, 2. A duplicate decrements a and b, so the same slot is drawn again with
	/// the same b. Example: X 7, n 1 and b 1 give 7_4, which is parsed into the target (7, 4).
	/// </summary>
	void FrankStopBolt(){
		int Num = 4;
		
		int count = Num;
		int res = Num / 4;
		string[] names = new string[count];
		int a =0;
		int b=0;
		while(a < count) {
			int n = Random.Range(0, 3);
			int X = Random.Range(5, 9);
			int p = n + (b)*3;
			
			names[a] = X + "_" + p;
			
			for(int i=0;i<a;i++) {
				if(names[i] == X + "_" + p) {
					a--;
					b--;
					break;
				}
			}
			
			a++;
			b++;
			if(b > 2)
			{
				b = 0;
			}
		}

		for(int i=0 ; i<count ; i++)
		{	
			string[] splitcell = names[i].Split('_');
			
			pos2 = new Vector2(int.Parse(splitcell[0]),int.Parse(splitcell[1]));
			int num2 = GameManager.Instance.bulletMng.ActiveBullet ("object");
			if(num2 != -1){
				bulletObj = GameManager.Instance.bulletMng.GetBulletObject(num2);
				bulletObj.Init (elemental, attackType, null, trans.localPosition, pos2, GameManager.Instance.GetAtlas("common_effect"), "fra_songgot", 0, 0, false, false, false);
				// Set after Init, since Init clears isChild.
				bulletObj.isChild = true;
				bulletObj.SetTargetInfo (num2, "Player", "MonsterShadow", false, power, "Airborne", 0, 0);
			}
		}
		
		Start_Boom();
	}
	public override void OnTriggerEnter(Collider col){
		base.OnTriggerEnter(col);
	}
}
