/*
 * Plays a stationary, frame-by-frame bomb effect whose collider opens only at chosen moments, then
 * destroys the object. Init starts Animation_SpriteLoop. The Set methods called after Init change
 * how that running loop pauses, repeats, opens the collider and ends. SetAlphaAnimation adds a
 * second coroutine that fades the sprite in, holds the animation with the collider open, then
 * fades it out and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldBattle_Bullet_Bomb : WorldBattle_Bullet_Base
{
    private Vector3 pos;
    private bool bombImgCol;
    private int colNum;

    private bool isStop;
    private int stopNum;
    private float stopTime;

    private bool deadwait;
    private float deadwaittime;

    private bool isLooping;
    private int loop_min;
    private int loop_max;

    private float alphaSpeed;
    private float alphaBringTime;
    private Color tempColor;

    private void Start()
    {
        BaseInit();
    }
    public override void Init(typeElemental elem, string _attacktype, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum, float _aniLoopTime, bool _isOnceLoop, bool _colUnder = false, bool _colBoom = false)
    {
        base.Init(elem, _attacktype, _StartPos, _TargetPos, _atlas, _spriteName, _aniMaxNum, _aniLoopTime, _isOnceLoop, _colUnder, _colBoom);
        thisCollider.enabled = false;

        isLooping = false;
        isStop = false;
        this.bombImgCol = false;
        deadwait = false;

        pos = trans.localPosition;
        // A lower y gives a higher sorting order, so effects nearer the bottom of the screen draw
        // over those above them; for example, y = -100 gives 460.
        sprite_sprite.SortingOrder = 360 - (int)pos.y;
        sprite_under.SortingOrder = 1;
        sprite_boom.SortingOrder = sprite_sprite.SortingOrder;

        StartCoroutine("Animation_SpriteLoop");
    }
    public void SetHeight(int _height)
    {
        sprite_sprite.SortingOrder -= _height;
    }
    public void SetColNumber(int _num)
    {
        this.bombImgCol = true;
        this.colNum = _num;
    }
    public void SetStop(int _num, float _time)
    {
        isStop = true;
        this.stopNum = _num;
        this.stopTime = _time;
    }
    public override void Start_Under()
    {
        base.Start_Under();
    }
    public void SetDeadTime(float _time)
    {
        deadwait = true;
        this.deadwaittime = _time;
    }
    /// <summary>
    /// Once this is set, aniNum cycles from min to max, for example 2, 3, 4, 5, 2 for (2, 5). If
    /// max is below aniMaxNum, the end of the animation is never reached, so the frame loop never
    /// destroys the object.
    /// </summary>
    public void SetLooping(int min,int max)
    {
        isLooping = true;
        this.loop_min = min;
        this.loop_max = max;
    }
    public void SetAlphaAnimation(float _alphaSpeed,float _bringTime)
    {
        alphaSpeed = _alphaSpeed;
        alphaBringTime = _bringTime;

        tempColor = sprite_sprite.color;
        // Alpha starts at 0 so that AlphaAnimation can raise it by alphaSpeed every 0.02 s; for
        // example, 0.1 reaches 1 after 10 steps.
        tempColor.a = 0;
        sprite_sprite.color = tempColor;
        StartCoroutine("AlphaAnimation");
    }
    IEnumerator AlphaAnimation()
    {
        tempColor = sprite_sprite.color;
        while (true)
        {
            tempColor.a += alphaSpeed;
            sprite_sprite.color = tempColor;
            if(tempColor.a >= 1)
            {
                if (alphaSpeed > 0)
                {
                    // Flipping the sign turns the fade-in into the fade-out, and the alphaSpeed >
                    // 0 check keeps this hold from running a second time.
                    alphaSpeed *= -1;
                    opencol = true;
                    thisCollider.enabled = true;
                    // The frame animation is frozen for the hold, and restarting it by name
                    // continues from the current aniNum. While opencol stays true, the restarted
                    // loop turns the collider back on at its next frame step.
                    StopCoroutine("Animation_SpriteLoop");
                    yield return new WaitForSeconds(alphaBringTime);
                    StartCoroutine("Animation_SpriteLoop");
                    thisCollider.enabled = false;
                }
            }
            if(alphaSpeed < 0)
            {
                if(tempColor.a <= 0)
                {
                    Destroy();
                    break;
                }
            }
            yield return new WaitForSeconds(0.02f);
        }
    }
    IEnumerator Animation_SpriteLoop()
    {
        while (true)
        {
            if (spriteName == "alpha")
            {
                sprite_sprite.SetSprite(spriteName);
            }
            else
            {
                sprite_sprite.SetSprite(spriteName + aniNum);
            }

            if (isStop)
            {
                if(aniNum == stopNum)
                {
                    yield return new WaitForSeconds(stopTime);
                }
            }


            yield return new WaitForSeconds(aniLoopTime);
            aniNum++;

            if (isLooping)
            {
                if(aniNum > loop_max)
                {
                    aniNum = loop_min;
                }
            }
            // The collider state is recomputed after every frame step. It stays on while opencol
            // is set; otherwise, when SetColNumber was used, it is on only while frame colNum is
            // shown.
            if (opencol)
            {
                thisCollider.enabled = true;
            }
            else
            {
                thisCollider.enabled = false;
            }
            if (this.bombImgCol)
            {
                if (aniNum == colNum)
                {
                    thisCollider.enabled = true;
                }
            }
            // This wait comes after aniNum reaches the last index but before that frame is drawn,
            // so it lengthens the display of the frame before it.
            if (aniNum == aniMaxNum)
            {
                if (deadwait)
                {
                    yield return new WaitForSeconds(deadwaittime);
                }
            }

            // Frames 0 to aniMaxNum are all shown, aniMaxNum + 1 in total, before a once-only
            // animation destroys the object or a repeating one restarts at 0.
            if (aniNum > aniMaxNum)
            {
                if (aniOnceLoop == true)
                {
                    StopCoroutine("Animation_SpriteLoop");
                    Destroy();
                    break;
                }
                else
                {
                    aniNum = 0;
                }
            }
        }
    }
}
