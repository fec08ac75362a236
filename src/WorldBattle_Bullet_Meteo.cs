/*
 * Drops a sprite child from an offset above the bullet onto the bullet's own position, then starts
 * its ground effects. SetMeteo picks the height, side offset, timing and one of two fall modes by
 * type. One mode is a stepped fall run by the Down coroutine. The other, used by rain, snow and
 * charm, is a continuous slide along straightAngle in Update. After the stepped fall, downlife
 * makes Update wait downmaxtime before starting the under or boom effect. After the slide, rain
 * plays its frame loop, while snow and charm fade out and destroy the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldBattle_Bullet_Meteo : WorldBattle_Bullet_Base
{
    private string meteoType;
    private int num;
    private float height;
    private Vector3 pos;
    private float tempf;
    private bool startDown;
    private bool rainDown;
    private bool spriteEnable;
    private bool leftstart;
    private bool rightstart;
    private float width;
    private float straightAngle;
    private bool alphadestroy;
    private string nextName;
    private Color tempcolor;

    private float downtime;
    private float downmaxtime;
    private bool downlife;

    private void Start()
    {
        BaseInit();
    }
    public override void Init(typeElemental elem, string _attacktype, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum, float _aniLoopTime, bool _isOnceLoop, bool _colUnder = false, bool _colBoom = false)
    {
        base.Init(elem, _attacktype, _StartPos, _TargetPos, _atlas, _spriteName, _aniMaxNum, _aniLoopTime, _isOnceLoop, _colUnder, _colBoom);
        thisCollider.enabled = false;
        spriteEnable = true;
        alphadestroy = false;
        nextName = string.Empty;
        leftstart = false;
        rightstart = false;
        
        pos = trans.localPosition;
        sprite_sprite.SortingOrder = 360 - (int)pos.y;
        sprite_under.SortingOrder = 1;
        sprite_boom.SortingOrder = sprite_sprite.SortingOrder;

    }

    /// <summary>
    /// Only the rain landing starts this loop, and spriteEnable is already false then, so a
    /// once-only animation hides the sprite when it ends.
    /// </summary>
    IEnumerator Animation_SpriteLoop()
    {
        while (true)
        {
            sprite_sprite.SetSprite(spriteName + aniNum);
            yield return new WaitForSeconds(aniLoopTime);
            aniNum++;

            if (aniNum > aniMaxNum)
            {
                if (aniOnceLoop)
                {
                    if (!spriteEnable)
                    {
                        sprite_sprite.gameObject.SetActive(false);
                    }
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

    public void SetMeteo(string _type,int startType = 0)
    {
        meteoType = _type;

        startDown = true;
        switch (meteoType)
        {
            case "meteo":
            case "ice":
                downmaxtime = 0.15f;
                height = 400;
                aniLoopTime = 0.05f;
                if(startType == 1)
                {
                    width = -250;
                    leftstart = true;
                }else if(startType == 2)
                {
                    width = 250;
                    rightstart = true;
                }
                break;
            case "airraid":
                downmaxtime = 0.1f;
                height = 250;
                aniLoopTime = 0.04f;
                break;
            case "electric":
                height = 150;
                aniLoopTime = 0.02f;
                break;
            case "charm":
                height = 400;
                startDown = false;
                break;
            case "rain":
            case "snow":
                if(startType == 1)
                {
                    width = -350;
                    leftstart = true;
                }else if(startType == 2)
                {
                    width = 350;
                    rightstart = true;
                }
                height = 400;
                startDown = false;
                break;
        }
        if(startType == 0)
        {
            width = 0;
        }

        // Every fall mode moves this child back toward local (0, 0), the impact point on the
        // bullet's root.
        sprite_sprite.transform.localPosition = new Vector3(width, height, 0);
        if (startType != 0)
        {
            // The result is shifted by 90 and wrapped, so values above 180 become negative before
            // the sprite is tilted.
            angle = DataBase.Instance.GetAngle(trans.localPosition + sprite_sprite.transform.localPosition, trans.localPosition) + 90;
            if (angle > 180)
            {
                angle -= 360;
            }

            sprite_sprite.transform.localEulerAngles = new Vector3(0, 0, angle);
        }
        else
        {
            sprite_sprite.transform.localEulerAngles = Vector3.zero;
        }

        straightAngle = DataBase.Instance.GetAngle(trans.localPosition + sprite_sprite.transform.localPosition, trans.localPosition);
        if (startDown)
        {
            StartCoroutine("Down");
        }
        else
        {
            rainDown = true;
        }
    }
    public void SetMeteoNextName(string name)
    {
        nextName = name;
    }
    private void Update()
    {
        BaseUpdate();
        if (rainDown)
        {
            pos = trans_sprite.localPosition;

            // 위치=방향*시간*스피드
            pos.x = Mathf.Cos((straightAngle / 180) * 3.14f) * speed * Time.deltaTime + pos.x;
            pos.y = Mathf.Sin((straightAngle / 180) * 3.14f) * speed * Time.deltaTime + pos.y;

            // Passing below 0 means the sprite has reached the root's height, and y is clamped
            // there. Only y is tested, so x ends wherever the slide left it.
            if (pos.y < 0)
            {
                pos.y = 0;

                if (meteoType == "rain")
                {
                    if (aniMaxNum > 0)
                    {
                        StartCoroutine("Animation_SpriteLoop");
                    }

                    if (colNextUnder || playUnder)
                    {
                        Start_Under();
                    }
                }
                else
                {

                    // Snow and charm land here. The sprite switches to nextName if one was given,
                    // and alpha then falls by 1 per second, so an opaque sprite is destroyed about
                    // 1 s after landing.
                    if(nextName != string.Empty)
                    {
                        sprite_sprite.SetSprite(nextName);
                    }
                    tempcolor = sprite_sprite.color;
                    alphadestroy = true;

                    if (colNextUnder || playUnder)
                    {
                        Start_Under();
                    }
                }

                spriteEnable = false;
                rainDown = false;
            }

            trans_sprite.localPosition = pos;
        }
        if (alphadestroy)
        {
            tempcolor.a -= Time.deltaTime;
            sprite_sprite.color = tempcolor;
            if(tempcolor.a <= 0)
            {
                Destroy();
            }
        }

        if (downlife)
        {
            // Down resets downtime before the fall. For meteo and ice this delay runs 0.15 s after
            // the sixth step; airraid and electric have it set to 0 by Down, so their impact fires
            // on the next Update.
            downtime += Time.deltaTime;
            if (downtime >= downmaxtime)
            {
                downlife = false;
                sprite_under.gameObject.SetActive(true);

                if (playUnder)
                {
                    Start_Under();
                }
                if (playBoom)
                {
                    Start_Boom();
                }
            }
        }
    }
    IEnumerator Down()
    {
        Vector3 _pos = sprite_sprite.transform.localPosition;

        float tempY = _pos.y;
        float tempX = _pos.x;
        num = 0;

        if (aniMaxNum > 0)
        {
            sprite_sprite.SetSprite(spriteName + num);
        }
        downtime = 0;

        int blinknum = 0;
        while (true)
        {
            // Among the types that run Down, only meteo and ice set leftstart or rightstart. In
            // this branch x therefore stays put, and y reaches 0 after aniMaxNum steps; for
            // example, electric at a height of 150 with aniMaxNum 5 falls 30 per step.
            if(meteoType != "meteo" && meteoType != "ice")
            {
                _pos.y -= tempY / aniMaxNum;
                if (leftstart)
                {
                    _pos.x -= tempX / aniMaxNum;
                }
                if (rightstart)
                {
                    _pos.x += tempX / aniMaxNum;
                }
            }
            else
            {
                // Meteo and ice fall in exactly six steps whatever their frame count. tempX
                // already carries the side's sign, so subtracting a sixth moves both starts toward
                // 0: -250 becomes -208.3 and 250 becomes 208.3.
                _pos.y -= tempY / 6;
                if (leftstart)
                {
                    _pos.x -= tempX / 6;
                }
                if (rightstart)
                {
                    _pos.x -= tempX / 6;
                }
            }


            // Once the fall passes the impact point, both axes snap to (0, 0), so steps that
            // overshoot still end exactly there.
            if (_pos.y < 0)
            {
                _pos.y = 0;
                _pos.x = 0;
            }

            sprite_sprite.transform.localPosition = _pos;

            // Each electric frame is shown for one step and hidden for the next, so num advances
            // every second step and the sequence takes twice as many steps as there are frames.
            if (meteoType == "electric")
            {
                sprite_sprite.SetSprite(spriteName + num);
                blinknum++;
                if (blinknum == 1)
                {
                    sprite_sprite.enabled = true;
                }
                else
                {
                    sprite_sprite.enabled = false;
                }

                if (blinknum == 2)
                {
                    blinknum = 0;
                    num += 1;
                }
            }
            else
            {
                if (aniMaxNum > 0 && num <= aniMaxNum)
                {
                    sprite_sprite.SetSprite(spriteName + num);
                }

                num += 1;
            }

            if(meteoType == "meteo" || meteoType == "ice")
            {
                if (num == 6)
                {
                    downlife = true;
                }
            }


            // The fall ends once every frame has played, but meteo and ice also need six steps.
            // For example, meteo with aniMaxNum 4 ends at num 6, while aniMaxNum 8 starts downlife
            // at 6 and ends at 9.
            if (num > aniMaxNum && !((meteoType == "meteo" || meteoType == "ice") && num < 6))
            {
                num = 0;
                StopCoroutine("Down");
                sprite_sprite.gameObject.SetActive(false);

                if (meteoType == "airraid" || meteoType == "electric")
                {
                    downlife = true;
                    downmaxtime = 0;
                }

                break;
            }

            yield return new WaitForSeconds(aniLoopTime);
        }
    }

}
