/*
 * Builds and runs a multi-segment HP bar for a boss or an AI character. Init splits the HP into
 * equal segments, each a main sprite over a translucent trailing sprite, and starts two coroutines
 * that share _hp and the amount list. HPbarMove turns the damage taken since its last tick into
 * per-segment fill targets. Pursue moves the trailing sprites toward the main ones, shakes the
 * bar, and ends the fight when HP reaches zero. Hit lowers the HP, and Update drains all segments
 * once the game has ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyHPBar : MonoBehaviour
{
    public GameObject parentHPBar;

    /// <summary>
    /// Main and trailing sprites per segment. Index i in both lists is the same segment, because
    /// Init adds one to each list on every pass.
    /// </summary>
    public List<HpBarGroup> _hpGroup = new List<HpBarGroup>();
    public List<HpBarGroup> _hpAlpGroup = new List<HpBarGroup>();
    /// <summary>
    /// Target fill per segment, from 1 down to 0. HPbarMove and Update write it, and HPbarMove
    /// copies it to the main sprites.
    /// </summary>
    private List<float> amount = new List<float>();//アルファゲージの座標

    public GameObject weakback;
    public UISprite weakguage;

    private GameObject _hpbarobj;

    private int _hpBarNumber;
    /// <summary>
    /// Starts as the maximum HP, but HPbarMove sets it to _hp on every tick, so after the first
    /// tick it holds the HP as of the last tick.
    /// </summary>
    private float _Maxhp;
    private float _hp;

    private float _speed;

    public BaseUnit boss;

    private GameObject aiChar;

    /// <summary>
    /// Set when a death branch in Pursue runs. It stops Pursue and makes new shakes return at once.
    /// </summary>
    public bool isEnd;

    /// <summary>
    /// Number of shakes in progress, paired with the rest position captured when the first one
    /// starts.
    /// </summary>
    private int _shakeCount;
    private Vector3 _shakeRest;

    public struct HpBarGroup
    {
        public string name;
        public GameObject obj;
        public int number;
        public UISprite uisprite;
    }

    /// <summary>
    /// parentHPBar must be assigned, and weakback and weakguage must be assigned too when a boss
    /// monster exists. _maxnum is the segment count, and each segment gets two instances of the
    /// same prefab at one shared position.
    /// </summary>
    public void Init(int _maxhp, int _maxnum, BaseUnit _boss, GameObject AIchar = null)
    {
        _hp = _maxhp;
        _Maxhp = _maxhp;
        _hpBarNumber = _maxnum;
        _speed = 0.5f;
        boss = _boss;
        _hpbarobj = Resources.Load("UI/enemyHP") as GameObject;
        aiChar = AIchar;

        isEnd = false;

        HpBarGroup _tmp;
        GameObject _instance;

        Vector3 _Pos = new Vector3(328,-20,0);
        if (GameManager.Instance.bossMonster != null)
        {
            weakback.SetActive(true);
            weakguage.fillAmount = 0;
        }


        // Sprites are named hpbar_0, hpbar_1 and so on. With an AI character, that character's
        // element replaces the name for air, water and earth, and any other element keeps the
        // indexed name.
        for (int i = 0; i < _hpBarNumber; i++)
        {
            //アルファゲージ
            _tmp = new HpBarGroup();
            _instance = (GameObject)Instantiate(_hpbarobj);
            _instance.name = "HpAlpha" + i.ToString();
            _instance.transform.parent = parentHPBar.transform;
            _instance.transform.localScale = Vector3.one;
            _instance.transform.localPosition = _Pos;

            _tmp.uisprite = _instance.GetComponent<UISprite>();
            _tmp.uisprite.spriteName = "hpbar_" + i.ToString();

            //キャラなら、属性ゲージに変える
            if (aiChar != null)
            {
                if (DataBase.Instance.charInfoList[CommonValue.Instance.game_aichar].elemental == "air")
                {
                    _tmp.uisprite.spriteName = "hpbar_air";
                }
                else if (DataBase.Instance.charInfoList[CommonValue.Instance.game_aichar].elemental == "water")
                {
                    _tmp.uisprite.spriteName = "hpbar_water";
                }
                else if (DataBase.Instance.charInfoList[CommonValue.Instance.game_aichar].elemental == "earth")
                {
                    _tmp.uisprite.spriteName = "hpbar_earth";
                }

            }

            _tmp.name = _instance.name;
            _tmp.number = i;
            _tmp.obj = _instance;
            _hpAlpGroup.Add(_tmp);


            //ゲージ
            _tmp = new HpBarGroup();
            _instance = (GameObject)Instantiate(_hpbarobj);
            _instance.name = "Hp" + i.ToString();
            _instance.transform.parent = parentHPBar.transform;
            _instance.transform.localScale = Vector3.one;
            _instance.transform.localPosition = _Pos;

            _tmp.uisprite = _instance.GetComponent<UISprite>();
            _tmp.uisprite.spriteName = "hpbar_" + i.ToString();

            //キャラなら、属性ゲージに変える
            if (aiChar != null)
            {
                if (DataBase.Instance.charInfoList[CommonValue.Instance.game_aichar].elemental == "air")
                {
                    _tmp.uisprite.spriteName = "hpbar_air";
                }
                else if (DataBase.Instance.charInfoList[CommonValue.Instance.game_aichar].elemental == "water")
                {
                    _tmp.uisprite.spriteName = "hpbar_water";
                }
                else if (DataBase.Instance.charInfoList[CommonValue.Instance.game_aichar].elemental == "earth")
                {
                    _tmp.uisprite.spriteName = "hpbar_earth";
                }

            }

            _tmp.name = _instance.name;
            _tmp.number = i;
            _tmp.obj = _instance;
            _hpGroup.Add(_tmp);
        }
        colorGet();
        StartCoroutine(Pursue());
        StartCoroutine(HPbarMove());

        Time1 = 0;
        MaxTime = 1.0f;

        // While HP is above zero, both coroutines yield before first reading amount, so filling it
        // here still happens before its first use.
        for (int i = 0; i < _hpBarNumber; i++)
        {
            amount.Add(1.0f);
        }
    }

    /// <summary>
    /// Sets the weak gauge to _now over _max and reports whether it is full. For example, 30 of 40
    /// fills 0.75 and returns false.
    /// </summary>
    public bool SetWeakGuage(float _now, float _max)
    {
        weakguage.fillAmount = _now / _max;
        if (_now >= _max)
        {
            return true;
        }
        return false;

    }

    private float Time1;
    private float MaxTime;

    void Update()
    {
        //死亡時に減らす
        if (GameManager.Instance.GetGameEnd() == true)
        {
            // Counting at twice real time against MaxTime 1.0 takes 0.1 off every target about
            // every half second, so a full segment empties in about five seconds.
            Time1 += RealTime.deltaTime * 2;
            if (Time1 > MaxTime)
            {
                for (int i = 0; i < amount.Count; i++)
                {
                    amount[i] -= 0.1f;
                }
                Time1 = 0;
            }
        }
    }

    //色を決める
    void colorGet()
    {
        // Trailing sprites get 0.7 alpha. Depths run 6/7, 8/9, 10/11 and so on, so each main
        // sprite sits just over its own trailing one and higher segments draw over lower ones.
        int _depth = 6;
        for (int i = 0; i < _hpAlpGroup.Count; i++)
        {
            _hpAlpGroup[i].uisprite.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);
            _hpAlpGroup[i].uisprite.depth = _depth;
            _hpGroup[i].uisprite.depth = _depth + 1;
            _depth += 2;
        }
    }

    public void Hit(float _damage)
    {
        _hp -= _damage;
        _damage = 0.0f;
    }

    /// <summary>
    /// While HP is above zero, it ticks every 0.05 seconds. Otherwise a death branch sets isEnd and
    /// the next pass breaks out, so a death is handled once.
    /// </summary>
    IEnumerator Pursue( )
    {
        while (true)
        {
            if (isEnd == true)
            {
                break;
            }

            //AIキャラで死亡しない場合
            if (aiChar == null && boss.bossDead == true && _hp > 0)
            {
                Hit(_hp);
            }

            //ボス用の設定をいれる
            if (boss && _hp <= 0)
            {
                // Clears every segment and its target so HPbarMove does not refill them.
                for (int i = 0; i < _hpBarNumber; i++)
                {
                    _hpGroup[i].uisprite.fillAmount = 0.0f;
                    _hpAlpGroup[i].uisprite.fillAmount = 0.0f;
                    amount[i] = 0.0f;
                }

                GameManager.Instance.AddSupportHunt(boss.monNameStr, 1);
                GameManager.Instance.SetWin( 0);
                boss.NowDeathSet("bossdeath", string.Empty);
                isEnd = true;
            }
            //キャラの場合
            else if (_hp <= 0 && aiChar != null)
            {
                for (int i = 0; i < _hpBarNumber; i++)
                {
                    _hpGroup[i].uisprite.fillAmount = 0.0f;
                    _hpAlpGroup[i].uisprite.fillAmount = 0.0f;
                    amount[i] = 0.0f;
                }

                GameManager.Instance.aiheroScript.ChangeState(BaseHero.HeroState.DEAD);
                GameManager.Instance.SetWin(0);
                GameManager.Instance.StartCoroutine(GameManager.Instance.lastMonster(aiChar, 0.0f));
                GameManager.Instance.aiCharDead = true;
                isEnd = true;
            }

            //HPは1以上
            if (_hp > 0)
            {
                yield return new WaitForSeconds(0.05f);

                //黒ゲージが赤ゲージを追いかける処理
                for (int i = 0; i < _hpAlpGroup.Count; i++)
                {
                    float _tmpfloat = _hpAlpGroup[i].uisprite.fillAmount - _hpGroup[i].uisprite.fillAmount;
                    if (_hpGroup[i].uisprite.fillAmount < _hpAlpGroup[i].uisprite.fillAmount)
                    {
                        // The gap between trailing and main fill picks the step: above 0.6 gives
                        // 7.5, above 0.4 gives 6, above 0.2 gives 3, otherwise 0.5. For example,
                        // trailing 1.0 over main 0.3 (gap 0.7) goes to zero or below in one tick.
                        // Trailing 0.8 over main 0.7 falls to 0.3, below the main fill, which ends
                        // the chase for that segment.
                        if (_tmpfloat > 0.6)
                        {
                            _speed = 7.5f;
                        }
                        else if (_tmpfloat > 0.4)
                        {
                            _speed = 6;
                        }
                        else if (_tmpfloat > 0.2)
                        {
                            _speed = 3;
                        }
                        else
                        {
                            _speed = 0.5f;
                        }

                        _hpAlpGroup[i].uisprite.fillAmount -= _speed * 1.0f;

                        // Every step that moves a trailing sprite also starts a shake.
                        StartCoroutine("HPalpbarMove", _hpAlpGroup[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shakes the sprites' shared parent once. After 0.1 seconds it jumps to a random point within
    /// 5 units in x and y, and after another 0.1 seconds it returns to the rest position.
    /// </summary>
    IEnumerator HPalpbarMove(HpBarGroup hpbar)
    {
        if (isEnd == true)
        {
            yield break;
        }
        bool start = true;
        if (start == true)
        {
            start = false;
            GameObject hpbarroot = hpbar.uisprite.gameObject.transform.parent.gameObject;
            // The rest position is captured only when no shake is running, so overlapping shakes
            // all return to the unshaken position instead of a shaken one.
            if (_shakeCount == 0)
            {
                _shakeRest = hpbarroot.transform.localPosition;
            }
            _shakeCount++;
            Vector3 rootpos = _shakeRest;
            Vector2 pos = new Vector2(UnityEngine.Random.Range(hpbarroot.transform.localPosition.x - 5f, hpbarroot.transform.localPosition.x + 5f), UnityEngine.Random.Range(hpbarroot.transform.localPosition.y - 5f, hpbarroot.transform.localPosition.y + 5f));
            
            yield return new WaitForSeconds(0.1f);
            // Assigning a Vector2 sets the local z to zero.
            hpbarroot.transform.localPosition = new Vector2(pos.x, pos.y);
            yield return new WaitForSeconds(0.1f);
            hpbarroot.transform.localPosition = rootpos;
            _shakeCount--;
            start = true;
        }
    }

    IEnumerator HPbarMove( )
    {
        if (isEnd == true)
        {
            yield break;
        }



        //アルファゲージ

        //1つのHPゲージ分のHP
        float hpbar;

        //HPゲージの数　０からカウントする
        int barcount;

        if (_hp > 0)
        {
            // Example: 300 HP in 3 segments gives 100 HP per segment, and barcount starts at 2,
            // the top segment.
            hpbar = _Maxhp / _hpBarNumber;
            barcount = _hpBarNumber - 1;

            float _mulTmpHp = hpbar;

            while (true)
            {
                yield return new WaitForSeconds(0.1f);

                // Damage since the previous tick, because _Maxhp is reset to _hp at the end of
                // each pass.
                float hp = _Maxhp - _hp;

                for (int i = 0; i < _hpBarNumber; i++)
                {
                    // The top segment always shows its target. A lower segment shows it only once
                    // the trailing sprite of the segment above has emptied, so the segments drain
                    // one after another.
                    if (i == _hpBarNumber - 1)
                    {
                        _hpGroup[i].uisprite.fillAmount = amount[i];
                    }
                    else if (_hpAlpGroup[i + 1].uisprite.fillAmount <= 0)
                    {
                        _hpGroup[i].uisprite.fillAmount = amount[i];
                    }
                }

                //ダメージがあったら 「hpbar.cs」 で作成された floatダメージ を代入
                if ( hp > 0)
                {
                    //ダメージ　を　ゲージの数　で削っていく  //1ダメージごと
                    for (int i = 1; i <= hp; i++)
                    {
                        //ゲージがあるとき
                        if (barcount + 1 < _hpAlpGroup.Count)
                        {
                            //赤ゲージが黒ゲージより大きいとき
                            if (_hpAlpGroup[barcount + 1].uisprite.fillAmount == 0)
                            {
                                // In every branch, each whole point of damage takes 1/hpbar off
                                // the current segment's target. A fraction below one point runs no
                                // step, so 2.5 damage runs two steps.
                                amount[barcount] -= 1 / hpbar;
                            }
                            //黒ゲージが赤ゲージより大きいとき
                            else
                            {
                                amount[barcount] -= 1 / hpbar;
                                if (amount[barcount] <= 0)
                                {
                                    // This clears the main sprite directly as soon as its target
                                    // is spent.
                                    _hpGroup[barcount].uisprite.fillAmount = 0;
                                }
                            }
                        }
                        else
                        {
                            amount[barcount] -= 1 / hpbar;
                        }

                        //ダメージゲージ 1HPごとに減らす
                        _mulTmpHp--;
                        // _mulTmpHp counts the points left in the current segment. When it runs
                        // out, the target is forced to 0 and barcount moves down, never below 0.
                        // With 100 per segment, 150 damage empties amount[2] and takes amount[1]
                        // to 0.5.
                        if (0 >= _mulTmpHp)
                        {
                            amount[barcount] = 0;
                            barcount--;
                            if (barcount < 0)
                            {
                                barcount = 0;
                            }
                            _mulTmpHp = hpbar;
                        }
                    }
                }
                // Later ticks measure damage from this value.
                _Maxhp = _hp;
            }
        }
    }
}
