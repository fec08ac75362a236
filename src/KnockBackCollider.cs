/*
 * Turns a trigger contact into a hit report through GameManager or a knockback on the touched
 * unit, then runs the optional callback. Start finds the owning unit, whose BaseUnit supplies
 * attackType. isAI picks the targets: Player and SolidierShadow when true, AIPlayer and
 * MonsterShadow when false.
 */
using UnityEngine;

public class KnockBackCollider : MonoBehaviour {
	public float power;
	public int track;

	public delegate void CallBack();
	private CallBack callback;

	private Transform parent;
	private BaseUnit parentScript;
	public bool isJumping;
	private bool isRotate;

	private bool isAI = true;

	private BaseUnit enemy;

	// Use this for initialization
	void Start () {
		if (!isJumping) {
			// Non-jumping colliders sit two levels below their unit, jumping ones one level.
			parent = transform.parent.parent;
		}
		else {
			parent = transform.parent;
		}
		parentScript = parent.GetComponent<BaseUnit>();
	}

	public void SetAI (bool _ai) {
		isAI = _ai;
	}

	public void SetCallBack (CallBack _call) {
		callback = _call;
	}

	public void SetRotate (bool _isRotate) {
		isRotate = _isRotate;
	}

	void OnTriggerEnter(Collider col) {
		if (isAI && col.CompareTag("Player")) {

			GameManager.Instance.Hit(typeElemental.NONE, parentScript, parentScript.attackType,power,0, true, false,false);
			if (callback != null) {
				callback();
			}
		}
		if (!isAI && col.CompareTag("AIPlayer")) {
			
			GameManager.Instance.AIHit(typeElemental.NONE, parentScript, parentScript.attackType,power,0, true, false,false);
			if (callback != null) {
				callback();
			}
		}

		if (isAI && col.CompareTag("SolidierShadow")) {
			// Shadows are knocked back only when they are left of this unit and on the same track.
			if (col.transform.parent.transform.localPosition.x < parent.localPosition.x) {
				enemy = col.gameObject.transform.parent.GetComponent<BaseUnit>();
				if (enemy.track == track) {
					// isRotate flips the push direction: 7 becomes -7.
					enemy.KnockbackSet(isRotate ? 7 : -7,0.01f,true,power,false);
					if (callback != null) {
						callback();
					}
				}
			}
		}

		if (!isAI && col.CompareTag("MonsterShadow")) {
			if (col.transform.parent.transform.localPosition.x > parent.localPosition.x) {
				enemy = col.gameObject.transform.parent.GetComponent<BaseUnit>();
				if (enemy.track == track) {
					enemy.KnockbackSet(7,0.01f,true,power,false);
					if (callback != null) {
						callback();
					}
				}
			}
		}



	}
}
