/*
 * Animates four child sprites named LightEffect0 to LightEffect3. All four fade their alpha up and
 * down. Children 2 and 3 also drift diagonally, bouncing between two vertical limits.
 */
using UnityEngine;

public class BgLightEffect : MonoBehaviour {

    float[] speed = new float[4];
    float[] alphamove = new float[4];
    float[] alphaspeed = new float[4];
    GameObject[] child = new GameObject[4];

    void Start()
    {
        for (int i = 0; i < 4; i++)
        {
            child[i] = Utility.FindChildGameObject(this.gameObject, "LightEffect" + i);
        }

        speed[0] = speed[1] = speed[2] = speed[3] = 0.08f;
        alphaspeed[0] = alphaspeed[1] = alphaspeed[2] = alphaspeed[3] = -0.003f;
    }

    void Update()
    {
        for (int i = 0; i < 4; i++)
        {
            child[i].GetComponent<UISprite>().alpha += alphaspeed[i];
            // alphamove tracks how much alpha has changed since the last turn; once it reaches
            // 0.3, which is about 100 frames at 0.003 per frame, the fade direction flips.
            alphamove[i] += Mathf.Abs(alphaspeed[i]);
            if (alphamove[i] >= 0.3)
            {
                alphamove[i] = 0f;
                alphaspeed[i] *= -1f;
            }
        }

        Vector3 L2 = child[2].transform.localPosition;
        L2.y += speed[2]; L2.x += speed[2];
        // Only y is clamped to the -130..450 range; x keeps drifting with the same signed speed
        // and turns back when y bounces.
        if (L2.y >= 450 || L2.y <= -130)
        {
            if (L2.y >= 450) L2.y = 450; else L2.y = -130;
            speed[2] *= -1;
        }
        child[2].transform.localPosition = L2;

        Vector3 L3 = child[3].transform.localPosition;
        // Child 3 mirrors child 2 along x, so the two drift apart and back together.
        L3.y += speed[3];L3.x -= speed[3];
        if (L3.y >= 450 || L3.y <= -130)
        {
            if (L3.y >= 450) L3.y = 450; else L3.y = -130;
            speed[3] *= -1;
        }
        child[3].transform.localPosition = L3;
    }
}
