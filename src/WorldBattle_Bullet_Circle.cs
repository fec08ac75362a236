/*
 * Flies a projectile from StartPos along a parabola that peaks maxH above the higher endpoint and
 * lands at the target height, optionally spinning. On landing it plays its under or boom effect or
 * destroys itself. SetCircle derives gravity and both velocities from the endpoints and the time
 * to the peak; with a target object, Update repeats that calculation every frame from the object's
 * current position. Position is evaluated from fTime rather than accumulated, so each
 * recalculation reshapes the remaining path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldBattle_Bullet_Circle : WorldBattle_Bullet_Base
{
    public Vector3 StartPos;
    public Vector3 TargetPos;
    private float fmaxheight = 20;
    /// <summary>
    /// The same offset is added to both endpoints, and only their differences and their comparison
    /// are used, so it cancels out of every derived value.
    /// </summary>
    private Vector3 halfPos = new Vector3(640, -360, 0);

    private float fv_x;
    private float fv_y;
    private float fg;
    private float fendtime;
    private float fheight;
    private float fendheight;
    private float fmaxtime;

    private float fTime;

    private Vector3 tempTargetPos;
    private Vector3 tempStartPos;

    private float a;
    private float b;
    private float c;

    private GameObject targetObj;
    private float maxH;
    private float maxTime;
    private float targetH;

    private float tempf;
    private bool rot;

    private Vector3 pos;

    private Bullet_Straight bulleStraight;
    
    private void Start()
    {
        BaseInit();
    }
    public override void Init(typeElemental elem, string _attacktype, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum, float _aniLoopTime, bool _isOnceLoop, bool _colUnder = false, bool _colBoom = false)
    {
        base.Init(elem, _attacktype, _StartPos, _TargetPos, _atlas, _spriteName, _aniMaxNum, _aniLoopTime, _isOnceLoop, _colUnder, _colBoom);

        fTime = 0;
        fmaxtime = 0;
        StartPos = _StartPos;
        TargetPos = _TargetPos;

        targetObj = null;
        thisCollider.enabled = false;
        rot = true;

        trans.localEulerAngles = Vector3.zero;
        pos = trans.localPosition;
        sprite_sprite.SortingOrder = 360 - (int)pos.y;
        sprite_under.SortingOrder = 1;
        sprite_boom.SortingOrder = sprite_sprite.SortingOrder;

        if(aniMaxNum > 0)
        {
            StartCoroutine("Animation_SpriteLoop");
        }
    }
    public void SetRotation(bool _rot)
    {
        rot = _rot;
    }
    IEnumerator Animation_SpriteLoop()
    {
        while (true)
        {
            sprite_sprite.SetSprite(spriteName + aniNum);
            yield return new WaitForSeconds(aniLoopTime);
            aniNum++;

            if (aniNum > aniMaxNum)
            {
                // Unlike a loop that destroys the object, a once-only animation here stops on its
                // last frame and leaves the projectile flying.
                if (aniOnceLoop)
                {
                    StopCoroutine("Animation_SpriteLoop");
                    break;
                }
                else
                {
                    aniNum = 0;
                }
            }
        }
    }
    //타겟한 대상의 localPOs , 이동할 맥스 시간 , 이동할 맥스 높이
    public void SetCircle(GameObject _targetObj,float _maxTime,float _maxH,float _targetH)
    {
        TargetPos = TargetPos + Vector3.up * _targetH;
        tempTargetPos = TargetPos + halfPos;
        tempStartPos = StartPos + halfPos;
        this.maxTime = _maxTime;
        this.maxH = _maxH;
        this.targetH = _targetH;
        this.targetObj = _targetObj;

        fmaxtime = _maxTime;
        if (tempStartPos.y > tempTargetPos.y)
        {
            fmaxheight = tempStartPos.y + _maxH;
        }
        else
        {
            fmaxheight = tempTargetPos.y + _maxH;
        }
        fendheight = tempTargetPos.y - tempStartPos.y;
        fheight = fmaxheight - tempStartPos.y;
        // With h = fheight and T = fmaxtime, rising to the peak in T needs g = 2h / T^2 and a
        // starting speed vy = sqrt(2gh) = 2h / T; for example, h = 100 and T = 0.5 give g = 800
        // and vy = 400.
        fg = (2 * fheight) / (fmaxtime * fmaxtime);
        fv_y = Mathf.Sqrt(2 * fg * fheight);
        
        a = fg;
        b = -(2 * fv_y);
        c = 2 * fendheight;
        // Solving vy*t - g*t^2/2 = fendheight gives g*t^2 - 2*vy*t + 2*fendheight = 0, and the
        // larger root is the landing on the way down. With the example above and equal heights it
        // is (800 + 800) / 1600 = 1 s. Because the peak is at least maxH above both endpoints,
        // fheight >= fendheight for a non-negative maxH, so the square root stays real.
        fendtime = ((-b) + Mathf.Sqrt(b * b - 4 * a * c)) / (2 * a);
        // Horizontal speed is constant, so x covers the whole gap in fendtime; for example, 300
        // units in 1 s gives an fv_x of 300.
        fv_x = -(tempStartPos.x - tempTargetPos.x) / fendtime;
    }

    private void MoveCircle()
    {
        TargetPos = targetObj.transform.localPosition + Vector3.up * targetH;
        tempTargetPos = TargetPos + halfPos;
        tempStartPos = StartPos + halfPos;

        fmaxtime = maxTime;
        if (tempStartPos.y > tempTargetPos.y)
        {
            fmaxheight = tempStartPos.y + maxH;
        }
        else
        {
            fmaxheight = tempTargetPos.y + maxH;
        }
        fendheight = tempTargetPos.y - tempStartPos.y;
        fheight = fmaxheight - tempStartPos.y;

        fg = (2 * fheight) / (fmaxtime * fmaxtime);
        fv_y = Mathf.Sqrt(2 * fg * fheight);

        a = fg;
        b = -(2 * fv_y);
        c = 2 * fendheight;
        fendtime = ((-b) + Mathf.Sqrt(b * b - 4 * a * c)) / (2 * a);
        fv_x = -(tempStartPos.x - tempTargetPos.x) / fendtime;
    }
    
    private void Update()
    {
        BaseUpdate();
        if (!move)
        {
            return;
        }

        // Unity's null comparison is also true for a destroyed GameObject, so a removed target
        // leaves the last computed arc in place.
        if (targetObj != null)
        {
            MoveCircle();
        }

        // Landing is tested only after the peak time, so a start at or below the target height is
        // not mistaken for arrival.
        if (fTime > fmaxtime)
        {
            if(trans.localPosition.y <= TargetPos.y)
            {
                pos = trans.localPosition;
                pos.y = TargetPos.y;
                trans.localPosition = pos;

                trans.localEulerAngles = Vector3.zero;

                sprite_sprite.gameObject.SetActive(false);
                if (playUnder)
                {
                    Start_Under();
                }
                if (playBoom)
                {
                    Start_Boom();
                }
                if(!colNextBoom && !playBoom && !colNextUnder && !playUnder)
                {
                    Destroy();
                }
                move = false;

                return;
            }
        }

        fTime += Time.deltaTime;

        pos.x = StartPos.x + fv_x * fTime;
        pos.y = StartPos.y + fv_y * fTime - 0.5f * fg * fTime * fTime;
        pos.z = 0;

        trans.localPosition = pos;

        if (rot)
        {
            pos = trans.localEulerAngles;
            pos.z -= 1000 * Time.deltaTime;
            trans.localEulerAngles = pos;
        }
    }

    public void ViewUner()
    {
        sprite_under.gameObject.SetActive(true);
    }
}
