/*
 * Floats a sprite and its label upward while fading both out. Init activates the object and starts
 * two coroutines that each step every 0.02 seconds. MoveY raises the local position 4 units per
 * step, and MoveA lowers alpha by 0.08 per step from white. After about 13 steps alpha reaches
 * zero and both loops end.
 */
using System.Collections;
using UnityEngine;

public class Clover : MonoBehaviour
{
    private Transform tran;
    public UISprite uisprite;
    private Vector3 pos;
    private Color color;
    public UILabel label;

    /// <summary>
    /// Start position and colour are cached once here; Init does not reset them.
    /// </summary>
    private void Awake()
    {
        tran = transform;
        pos = tran.localPosition;
        color = Color.white;
    }

    public void Init()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        StartCoroutine(MoveY());
        StartCoroutine(MoveA());
    }

    private IEnumerator MoveY()
    {
        while (true)
        {
            tran.localPosition = pos;
            yield return new WaitForSeconds(0.02f);
            pos.y += 4f;
            if (color.a <= 0f)
            {
                break;
            }
        }
        yield break;
    }

    private IEnumerator MoveA()
    {
        while (true)
        {
            uisprite.color = color;
            label.color = color;
            if (color.a <= 0f)
            {
                StopCoroutine(MoveY());
                StopCoroutine(MoveA());
                break;
            }
            yield return new WaitForSeconds(0.02f);
            color.a -= 0.080f;
        }
        yield break;
    }
}
