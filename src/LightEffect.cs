/*
 * Drives a seven-sprite glow animation on the children named LightEffect0 to LightEffect6. LightUP
 * shows every sprite at alpha 0.6 and starts LightReturn, which fades each one to 0.15 and then
 * launches StartEffect. StartEffect sets every sprite bobbing with XEffect and starts ColorEffect2
 * for each index at staggered times. Each sprite's alpha then runs ColorEffect2, ColorEffect,
 * ColorEffect2, ColorEffect and ColorEffect3 in turn, steered by its count entry. The shared
 * returnok flag blocks LightUP from the moment LightReturn starts until XEffect for index 6
 * finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightEffect : MonoBehaviour {

    /// <summary>
    /// Sizes every per-sprite array, so each index addresses the same sprite in all of them.
    /// </summary>
    int maxEffect = 7;

    GameObject[] lightEffect;
    Transform[] tran;
    /// <summary>
    /// Set when LightReturn starts and cleared only at the end of XEffect(6), so LightUP does
    /// nothing while an animation runs.
    /// </summary>
    bool returnok = false;
    /// <summary>
    /// Working copy of each local position; XEffect moves it by steps from where the sprite
    /// started.
    /// </summary>
    Vector2[] pos;
    Color[] color;
    /// <summary>
    /// Phase per sprite: 0 before the first peak, 1 after it, and 2 sends the sprite into the final
    /// fade in ColorEffect3.
    /// </summary>
    int[] count;

	// Use this for initialization
    void Awake()
    {
        lightEffect = new GameObject[maxEffect];
        tran = new Transform[maxEffect];
        pos = new Vector2[maxEffect];
        color = new Color[maxEffect];
        count = new int[maxEffect];

        returnok = false;

        for (int i = 0; i < 7; i++)
        {
            // Transform.Find returns null for a missing child, so .gameObject throws here unless
            // all seven children exist.
            lightEffect[i] = transform.Find("LightEffect" + i).gameObject;
            tran[i] = lightEffect[i].transform;
            pos[i] = tran[i].localPosition;
            lightEffect[i].GetComponent<UISprite>().color = new Color(1, 1, 1, 0);
            // The sprite starts invisible, while the stored value holds the alpha LightUP will
            // show first.
            color[i] = new Color(1, 1, 1, 0.6f);
            count[i] = 0;
        }
    }

    public void LightUP()
    {
        if (!returnok)
        {
            for (int i = 0; i < lightEffect.Length; i++)
            {
                lightEffect[i].GetComponent<UISprite>().color = color[i];
            }
            StartCoroutine("LightReturn");
        }
    }

    IEnumerator LightReturn()
    {
        returnok = true;
        while (true)
        {
            for (int i = 0; i < lightEffect.Length; i++)
            {
                // Alpha drops 0.025 per pass while above 0.16; from 0.6 it reaches 0.15 to 0.175,
                // then the next pass pins it at exactly 0.15.
                if (color[i].a > 0.16)
                {
                    color[i].a -= 0.025f;
                    lightEffect[i].GetComponent<UISprite>().color = color[i];
                    yield return new WaitForSeconds(0.001f);
                }
                else
                {
                    color[i].a = 0.15f;
                    lightEffect[i].GetComponent<UISprite>().color = color[i];
                }
            }
            // The exact compare works because the else branch assigns the same 0.15f literal;
            // sprite 0 stands in for the whole set.
            if (color[0].a == 0.15f)
            {
                StartCoroutine("StartEffect");
                break;
            }
            yield return new WaitForSeconds(0.001f);
        }
    }

    IEnumerator StartEffect()
    {
        for (int i = 0; i < lightEffect.Length; i++)
            {
                StartCoroutine(XEffect(i));
            }
            // Brightening starts in the order 3, 5, 2, 1, 6, 0, 4, each 0.05 s after the one
            // before.
            StartCoroutine(ColorEffect2(3));
            yield return new WaitForSeconds(0.05f);
            StartCoroutine(ColorEffect2(5));
            yield return new WaitForSeconds(0.05f);
            StartCoroutine(ColorEffect2(2));
            yield return new WaitForSeconds(0.05f);
            StartCoroutine(ColorEffect2(1));
            yield return new WaitForSeconds(0.05f);
            StartCoroutine(ColorEffect2(6));
            yield return new WaitForSeconds(0.05f);
            StartCoroutine(ColorEffect2(0));
            yield return new WaitForSeconds(0.05f);
            StartCoroutine(ColorEffect2(4));
            yield return new WaitForSeconds(0.05f);
    }

    /// <summary>
    /// Dims alpha by 0.0015 per wait; at or below 0.15 it hands back to ColorEffect2, and once
    /// count exceeds 1 it hands to ColorEffect3.
    /// </summary>
    IEnumerator ColorEffect(int i)
    {
        while (true)
        {
            lightEffect[i].GetComponent<UISprite>().color = color[i];
            color[i].a -= 0.0015f;
            // WaitForSeconds(0.001f) resumes on a later frame, so each step in practice lasts
            // about one frame.
            yield return new WaitForSeconds(0.001f);
            if (count[i] > 1)
            {
                StartCoroutine(ColorEffect3(i));
                break;
            }
            else if (color[i].a <= 0.15f)
            {
                StartCoroutine(ColorEffect2(i));
                break;
            }
        }
    }

    //플러스 켜짐
    IEnumerator ColorEffect2(int i)
    {
        // Raises alpha by a random step whose range depends on the index, peaking at 0.20 on the
        // first rise (count 0) and at 0.15 on the second (count 1).
        while (true)
        {
            lightEffect[i].GetComponent<UISprite>().color = color[i];
            yield return new WaitForSeconds(0.001f);
            if (count[i] > 1)
            {
                StartCoroutine(ColorEffect3(i));
                break;
            }
            else
            {
                if (i == 0)
                {
                    color[i].a += Random.Range(0.0005f, 0.001f);
                }
                else if (i == 1)
                {
                    color[i].a += Random.Range(0.0001f, 0.0015f);
                }
                else if (i == 2)
                {
                    color[i].a += Random.Range(0.0005f, 0.0015f);
                }
                else if (i == 3)
                {
                    color[i].a += Random.Range(0.0003f, 0.0015f);
                }
                else if (i == 4)
                {
                    color[i].a += Random.Range(0.0003f, 0.001f);
                }
                else if (i == 5)
                {
                    color[i].a += Random.Range(0.0005f, 0.0015f);
                }
                else if (i == 6)
                {
                    color[i].a += Random.Range(0.0005f, 0.0015f);
                }
                // Both branches increment count, so the second peak sets it to 2 and the next
                // ColorEffect pass ends in ColorEffect3.
                if (count[i] > 0 && color[i].a >= 0.15)
                {
                    StartCoroutine(ColorEffect(i));
                    count[i]++;
                    break;
                }
                else if (color[i].a >= 0.20)
                {
                    StartCoroutine(ColorEffect(i));
                    count[i]++;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Fades alpha by 0.001 per wait to zero or below, shows that last value, then resets the
    /// stored color to alpha 0.6 and count to 0.
    /// </summary>
    IEnumerator ColorEffect3(int i)
    {
        StopCoroutine(ColorEffect(i));
        StopCoroutine(ColorEffect2(i));
        while (true)
        {
            lightEffect[i].GetComponent<UISprite>().color = color[i];
            color[i].a -= 0.001f;
            yield return new WaitForSeconds(0.001f);
            if (color[i].a <= 0)
            {
                lightEffect[i].GetComponent<UISprite>().color = color[i];
                color[i] = new Color(1, 1, 1, 0.6f);
                count[i] = 0;
                StopCoroutine(XEffect(i));
                break;
            }
        }
    }

    IEnumerator XEffect(int i)
    {
        // Each of the 7 cycles moves up 5 steps, down 10 and up 5 at (0.2, 1.2) per step and 0.08
        // s per step, about 1.6 s per cycle, ending where it began.
        for (int num = 0; num < 7; num++)
        {
            for (int j = 0; j < 5; j++)
            {
                pos[i].x += 0.2f;
                pos[i].y += 1.2f;
                tran[i].localPosition = pos[i];
                yield return new WaitForSeconds(0.08f);
            }
            for (int j = 0; j < 10; j++)
            {
                pos[i].x -= 0.2f;
                pos[i].y -= 1.2f;
                tran[i].localPosition = pos[i];
                yield return new WaitForSeconds(0.08f);
            }
            for (int j = 0; j < 5; j++)
            {
                pos[i].x += 0.2f;
                pos[i].y += 1.2f;
                tran[i].localPosition = pos[i];
                yield return new WaitForSeconds(0.08f);
            }
        }
        // Index 6 was started last in StartEffect's loop, so its end reopens LightUP.
        if (i == 6)
        {
            returnok = false;
        }
    }
}
