/*
 * Plays a looping flower sprite animation on a tk2dSprite, advancing one frame every 0.05 seconds.
 * ChangeState picks the state and its last frame index. The coroutine moves "out" on to the held
 * "outidle" pose and sends "in" back into the looping "idle".
 */
using UnityEngine;
using System.Collections;

public class PetHouse : MonoBehaviour {
    string state;
    int num;
    int maxnum;
    public int thisPetHouseNum;

    tk2dSprite thisSprite;
    void Start() {
        thisSprite = this.GetComponent<tk2dSprite>();
        ChangeState("idle");
        // ChangeState has just zeroed num, so this random start frame (0 to 9) staggers houses. A
        // value of 8 or 9 is past idle's last frame 7 and wraps to 0 on the first tick.
        num = Random.Range(0, 10);
        StartCoroutine("AnimationLoop");
    }

    public void ChangeState(string name) {
        state = name;
        num = 0;
        switch (name) {
            case "idle": maxnum = 7; break;
            case "in": maxnum = 7; break;
            case "out": maxnum = 7; break;
            case "outidle": maxnum = 0; break;
        }
    }

    IEnumerator AnimationLoop() {
        while (true) {
            yield return new WaitForSeconds(0.05f);

            num++;

            if (num > maxnum) {
                num = 0;
                if (state == "out") {
                    ChangeState("outidle");
                }
                if (state == "in") {
                    ChangeState("idle");
                }
            }

            // "outidle" reuses the "in" frames. Its last frame is 0, so num goes to 1, wraps to 0,
            // and it keeps showing flower_in_0.
            thisSprite.SetSprite("flower_" + (state == "outidle" ? "in" : state) + "_" + num);
        }
    }
}
