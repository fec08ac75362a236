/*
 * Fades a UISprite's alpha from 0.5 up to 1 and then down to 0 at 1.5 units per unscaled second.
 * It deactivates the object when the alpha reaches 0.
 */
using UnityEngine;


public class flash : MonoBehaviour {
    bool check = false;
    float a = 0.5f;
    float speed = 1.5f;


	void Start () {
	
	}

	void Update () {
        if (check==false)
        {
            this.GetComponent<UISprite>().color = new Color(1, 1, 1, a);
            a += RealTime.deltaTime * speed;
            if (a >= 1)
            {
                check = true;
            }

        }
        // This is not an else, so on the frame alpha reaches 1 the fade-down begins immediately.
        if (check == true)
        {
            this.GetComponent<UISprite>().color = new Color(1, 1, 1,a);
            a -= RealTime.deltaTime * speed;
            if (a <= 0)
            {
                this.gameObject.SetActive(false);
            }

        }
	}
}
