/*
 * Runs a clickable magic-circle effect through a state machine in Update. State 0 grows it in, and
 * state 1 pulses it while its collider accepts Click. State 2 marks it able to attack and fades it
 * out, and state 3 plays the burst after a click. Other code reads the outcome from
 * isAttackPossible and isCancle. Init relies on OnceInit having cached the sprites, collider and
 * transform.
 */
using UnityEngine;

public class Monster_GhostNormalEffect : MonoBehaviour{
	/// <summary>
	/// Stays -1 until Init, and Update does nothing while it is -1.
	/// </summary>
	int state = -1;
	UISprite sprite;
	UISprite attackeffect;
	Transform trans;
	public float power;
	Vector3 pos;
	float scaleSpeed = 2f;
	float alphaSpeed;
	int num;
	int allnum;
	
	float time;
	
	[HideInInspector]
	public bool isAttackPossible;
	[HideInInspector]
	public bool isCancle;
	
	BoxCollider thiscol;
	
	public void OnceInit(){
		sprite = GetComponent<UISprite>();
		thiscol = GetComponent<BoxCollider>();
		trans = transform;
		attackeffect = trans.Find("attackeffect").GetComponent<UISprite>();
		sprite = GetComponent<UISprite>();
		
		gameObject.SetActive(false);
	}
	
	void OnDisable(){
		gameObject.SetActive(false);
	}
	
	public void Destroy(){
		gameObject.SetActive(false);
	}
	
	public void Init(float _power, Vector3 _pos){
		trans.localPosition = _pos;
		power = _power;
		attackeffect.gameObject.SetActive(false);
		
		AudioManager.Instance.Play(101, false, "effect", 3, -1, false, 0f);
		
		isAttackPossible = false;
		isCancle = false;
		
		trans.localScale = Vector3.zero;
		trans.localScale = Vector3.zero;
		
		sprite.alpha = 1f;
		
		scaleSpeed = 2f;
		alphaSpeed = 2f;
		
		sprite.color = Color.white;
		thiscol.enabled = true;
		
		sprite.spriteName = "magiceffect_0";
		num = 0;
		allnum = 0;
		
		isCancle = false;
		isAttackPossible = false;
		
		state = 0;
	}
	
	void Update(){
		//나타날때
		if(state == 0){
			pos = trans.localScale;
			pos.x += scaleSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale;
			pos.y += scaleSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale;
			pos.z = 1f;
			
			// Example at scaleSpeed 2: scale passes 0.1 after about 0.05 s and snaps to 0.7. About
			// 0.15 s later it exceeds 1, is clamped, and the state switches to 1.
			if(pos.x >= 0.1f && pos.x < 0.7f){
				pos.x = 0.7f;
				pos.y = 0.7f;
			}
			
			if(pos.x > 1f){
				pos.x = 1f;
				pos.y = 1f;
				num = 1;
				sprite.spriteName = "magiceffect_" + num;
				state = 1;
			}
			trans.localScale = pos;
		}
		//대기할때
		if(state == 1){
			time += Time.deltaTime * GameManager.Instance.gameTimeScale;
			
			// Toggles frames 0 and 1 every 0.15 s. After eight toggles (about 1.2 s) the effect
			// can no longer be clicked and becomes able to attack.
			if(time > 0.15f && allnum < 8){
				num ++;
				if(num > 1) num = 0;
				
				if(num == 0) trans.localScale = Vector3.one;
				else trans.localScale = Vector3.one * 0.9f;
				
				allnum ++;
				time = 0f;
				sprite.spriteName = "magiceffect_" + num;
				
				if(allnum == 8){
					isAttackPossible = true;
					trans.localScale = Vector3.one * 1.2f;
					time = 0f;
					state = 2;
					
					attackeffect.gameObject.SetActive(true);
					attackeffect.spriteName = "ghostnormaleffect_0";
					sprite.spriteName = "magiceffect_8";
					
					thiscol.enabled = false;
				}
			}
		}
		
		if(state == 2){
			pos = trans.localScale;
			pos.x += scaleSpeed * 0.5f * Time.deltaTime * GameManager.Instance.gameTimeScale;
			pos.y += scaleSpeed * 0.5f * Time.deltaTime * GameManager.Instance.gameTimeScale;
			pos.z = 1f;
			trans.localScale = pos;
			
			sprite.alpha -= alphaSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale;
			
			// Once alpha drops below 0.2, growth and fading slow to 0.5 and 1 per second.
			if(sprite.alpha < 0.2f){
				scaleSpeed = 0.5f;
				alphaSpeed = 1f;
			}
		}
		
		//터질떄
		if(state == 3){
			time += Time.deltaTime * GameManager.Instance.gameTimeScale;
			if(time > 0.1f){
				num ++;
				time = 0f;
			}
			// Frames run from 2 to 7 at 0.1 s each; reaching frame 7 sets isCancle and hides the
			// object.
			if(num == 7){
				isCancle = true;
				Destroy();
			}
			sprite.spriteName = "magiceffect_" + num;
		}
	}
	
	public void Click(){
		// Only the pulsing state accepts a click. The click disables the collider, tints the
		// sprite and starts the burst from frame 2.
		if(state == 1){
			AudioManager.Instance.Play(102, false, "effect", 3, -1, false, 0f);
			thiscol.enabled = false;
			sprite.color = new Color(64f / 255f, 186f / 255f, 236f / 255f);
			num = 2;
			state = 3;
		}
	}
}
