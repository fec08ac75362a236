/*
 * Flower sprite that starts hidden and is shown with a fixed sprite when Bloom is called.
 */
using UnityEngine;

public class Flower : MonoBehaviour
{
    public bool bloom;
    private Vector3 scale;

    private UISprite sprite;
    private Transform trans;

    // Use this for initialization
    void Start()
    {
        trans = transform;
        bloom = false;
        sprite = GetComponent<UISprite>();
        sprite.enabled = false;
        // Depth is 360 minus y, so lower flowers draw in front; y 100 gives depth 260.
        sprite.depth = 360-(int)trans.localPosition.y;
    }

    void Enable()
    {
        sprite.enabled = false;
    }

    public void Bloom()
    {
        bloom = true;
        sprite.spriteName = "oj_001";
        // Scale is saved before MakePixelPerfect and restored afterward, so it ends unchanged.
        scale = trans.localScale;

        sprite.MakePixelPerfect();
        sprite.enabled = true;
        trans.localScale = scale;
    }
}
