/*
 * Applies shields to units whose shadow collider overlaps this trigger, reaching the unit through
 * the shadow's parent BaseUnit. When not AI it affects "SolidierShadow" objects, and when AI it
 * affects "MonsterShadow" objects. The object's own tag picks a plain shield or a hammer shield,
 * which also carries power and the unit's track.
 */
using UnityEngine;

public class SkillRound : MonoBehaviour {

    public float power;
    public float hp;
    public float time;

    bool isAI;
    BaseUnit unit;

	void Start() {
		
	}

    /// <summary>
    /// Retags this object, which selects the shield kind in OnTriggerStay; the tag must be defined
    /// in the project.
    /// </summary>
    public void SetSkill(bool _isAI, string _tag, float _power, float _hp, float _time)
    {
        tag = _tag;
        isAI = _isAI;
        power = _power;
        hp = _hp;
        time = _time;
    }

    /// <summary>
    /// Runs on every physics step while overlapping, so SetShield is called repeatedly during
    /// contact.
    /// </summary>
    void OnTriggerStay(Collider col) {
        if (!isAI) {
            if (col.CompareTag("SolidierShadow")) {
                unit = col.gameObject.transform.parent.GetComponent<BaseUnit>();
                if (this.CompareTag("SolidierShield")) {
                    unit.SetShield(-1, "shield", 7, time, hp, 0, false, 0);
                }
                else if (this.CompareTag("SolidierShieldHammer")) {
                    unit.SetShield(unit.track, "attackshield", 9, time, hp, power, false, 5);
                }
            }
        }
        else {
            if (col.CompareTag("MonsterShadow")) {
                unit = col.gameObject.transform.parent.GetComponent<BaseUnit>();
                if (this.CompareTag("SolidierShield")) {
                    unit.SetShield(-1, "shield", 7, time, hp, 0, false, 0);
                }
                else if (this.CompareTag("SolidierShieldHammer")) {
                    unit.SetShield(unit.track, "attackshield", 9, time, hp, power, false, 5);
                }
            }
        }
    }
}
