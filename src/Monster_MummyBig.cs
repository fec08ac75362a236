/*
 * A monster unit that walks left along its track, stops when an enemy or the player is found, and
 * then picks a melee attack or an ice-ground skill bullet. Update runs the per-frame movement and
 * decision logic, while AnimationLoop steps animation frames on a timer, fires damage, bullets and
 * buffs at fixed frame numbers, and switches to nextState when an animation ends. Hit may roll a
 * "return" sequence (defend, store damage taken, then throw it back as a bomb) or a "cry" buff;
 * these flags are read in Update and turned into nextAttack codes 3 and 2. OnceInit must run
 * before Init, because Init writes to knockScript, which OnceInit looks up.
 */
using UnityEngine;
using System.Collections;

public class Monster_MummyBig : BaseMonster
{
  #region кіөнҶө
  float hitMove;          //н”јкІ©мӢң м•һмқҙ лӢ№кІЁм ёмҳӨлҠ”нҡЁкіј

  /// <summary>
  /// Column given to SetPosition or SetPositionNow; with targetRow it records the spawn grid cell.
  /// </summary>
  public int targetCol;   //кё°м—ҙ лі„ мӨ‘м§ҖмўҢн‘ңм Җ         
  public int targetRow;

  //кіөкІ©кҙҖл Ё
  Vector3 dirPos;
  GameObject knockObj;
  BoxCollider knockCol;
  KnockBackCollider knockScript;

  int skillattacknum;     //мҠӨнӮ¬1кіөкІ©
  int skillidlenum;       //мҠӨнӮ¬0лҢҖкё°

  /// <summary>
  /// Centre of the SKILL1 bullet, set 150 units left of the monster at frame 7.
  /// </summary>
  Vector3 searchAttackPos;    //лҢҖмғҒмқ„ м°ҫм•„м„ң кіөкІ©н•Ё

  //л°©м–ҙкҙҖл Ё
  bool defence;             //л°©м–ҙкё°лҠҘ л°ңлҸҷ к°җм§Җ
  /// <summary>
  /// Sum of raw _damage passed to Hit while defence is true, reset to zero in ChangeSkill2; the
  /// return bomb's damage is this sum times returndamage_gob.
  /// </summary>
  float defenceDamage;      //л°©м–ҙ мӨ‘ лҚ°лҜём§Җ к°ҳмӢң

  //н”јкІ©нӣ„мқҳ мІҙнҒ¬
  int per_return;           //л°ҳнҷҳкө¬к°„ нҷ•лҘ 
  int per_cry;              //м°ёмҲҳкө¬к°„ нҷ•лҘ
  #endregion
  #region м җн”„мҷҖ л°ҳнҷҳ
  /// <summary>
  /// The next* flags mean "rolled, not yet started"; the call* flags mean "started, not finished".
  /// While any of the four is true, Hit rolls nothing new.
  /// </summary>
  bool callCry;             //м°ёмҲҳ л°ңлҸҷ
  bool nextcry;
  bool callreturn;          //л°ҳнҷҳ л°ңлҸҷ
  bool nextreturn;
  #endregion

  Bullet_Bomb bulletBomb;

  public override void OnceInit()
  {
    base.OnceInit();

    callCheckEnemy = true;
    searchXvalue = 125f;

    airType = "short";
    tribeType = UnitTribe.MUMMY;
    attackLength = "short";

    monNameStr = "mummybig";

    //м…°мқҙлҚ”к°Җ м Ғмҡ©м•Ҳлҗҗмқҙл©ҙ м Ғмҡ©нҕ„мҡ”
    for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
    {
      DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
    }
    thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
    bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

    knockNextState = MonState.WALK;

    attackCheckFrame = 7;

    #region м• лӢҲл©”мқҙм…ҳ 
    walknum = 18;
    hitnum = 7;

    attacknum = 14;
    idlenum = 14;

    breathnum = 17;

    skillattacknum = 15;
    skillidlenum = 16;
    #endregion

    #region мҠӨн”„лқјмқҙнҠё кҫёл°Җк¸°
    spriteWidth = 184;
    spriteHeight = 179;
    width = 285;
    height = 286;
    #endregion
    #region мҪңлқјмқҙлҚ”
    // Transform.Find returns null when there is no child with this name, so the prefab must
    // contain it or this line throws.
    knockObj = moveRootTrans.Find("knockbackcollider").gameObject;

    knockCol = knockObj.GetComponent<BoxCollider>();
    knockScript = knockObj.GetComponent<KnockBackCollider>();

    knockScript.SetAI(true);
    #endregion

    deadPos = new Vector3(17f, 91f, 0f);
    per_return = (int)DataBase.Instance.monHaveList[monNameStr + "_returndamage"];
    // Example: returndamage 10 and commandcry 15 give per_return 10 and per_cry 25, so rolls 0 to
    // 9 return, 10 to 24 cry, 25 to 99 do nothing.
    per_cry = per_return + (int)DataBase.Instance.monHaveList[monNameStr + "_commandcry"];

    // The object stays inactive after one-time setup; Init prepares each spawn.
    this.gameObject.SetActive(false);
  }
  public override void Init()
  {
    base.Init();
    initloopTime = 0.05f;
    initSkillHit = true;
    defence = false;
    callCry = false;
    nextcry = false;
    callreturn = false;
    nextreturn = false;
    nextAttack = -1;
    nextAttackComplete = false;

    // Init runs after OnceInit has found knockScript, so the knockback collider can take this
    // unit's power.
    knockScript.power = power;
    nextState = MonState.WALK;

    AudioManager.Instance.Play(36);
  }
  /// <summary>
  /// Clears both cry flags so Hit can roll again; called by Invoke once the cry buff time runs out,
  /// or by StopInit.
  /// </summary>
  void FinishCry()
  {
    callCry = false;
    nextcry = false;
  }

  void FinishReturn()
  {
    callreturn = false;
    nextreturn = false;
  }
  /// <summary>
  /// Runs for the unit's lifetime: each tick raises num, clamps it for states that must hold a
  /// pose, runs frame-timed actions, and at the end of an animation resets num to 0 and changes
  /// state.
  /// </summary>
  protected override IEnumerator AnimationLoop() //м• лӢҲл©”мқҙм…ҳ лЈЁн”„ лҸҢл©ҙм„ң мқҙл…ҖмҪҳ ліҖкІҪ
  {
    while (true)//лЈЁн”„~~
    {
      // loopTime is changed per state, for example 0.02 in ChangeWalk, so the same loop plays at
      // different speeds.
      yield return new WaitForSeconds(loopTime);

      num++;

      #region мҳҲмҷё мЎ°кұҙмІҙнҒ¬
      if (state == MonState.AIRBORNE)
      {
        // While airborne, airboneState 0 holds frame 5 and airboneState 1 holds the last hit
        // frame, so the pose waits for the movement to finish.
        if (num >= 5 && airboneState == 0) //кіөмӨ‘л¶Җм–‘ л””лҚём „ к°ұмқҳ м• лӢҲл©”мқҙм…ҳ мң м§Җ
        {
          num = 5;
        }

        if (num >= hitnum && airboneState == 1) //м—җм–ҙлІ н”јкІ© м• лӢҲл©”мқҙм…ҳ мң м§Җ
        {
          num = hitnum;
        }
      }

      if (state == MonState.KNOCKBACK) //л„үл°ұм—җм„  м—җм–ҙлІ н”јкІ©м• лӢҲл©”мқҙм…ҳ
      {
        if (num > 5)
          num = 5;
      }
      if (state == MonState.STUN) //мҠӨн„ҙм—җм„  м—җм–ҙлІ н”јкІ©м• лӢҲл©”мқҙм…ҳ
      {
        if (num > 5)
          num = 5;
      }
      if (state == MonState.ICICLE) //лҠҗлҰ°м—җм„  м—җм–ҙлІ н”јкІ©м• лӢҲл©”мқҙм…ҳ
      {
        if (num > 5)
          num = 5;
      }
      if (state == MonState.WATERBALL) //л„үл°ұм—җм„  м—җм–ҙлІ н”јкІ©м• лӢҲл©”мқҙм…ҳ
      {
        if (num > 5)
          num = 5;
      }
      if (state == MonState.WAKE) //мҡ”кўҲмғӨм• м—җм„ нҳ№мӢңлӘЁлҘј м§„ліёмң м§Җ
      {
        // Holds frame 5 until moveRootTrans is back at its local origin, so waking does not end
        // while the body is still displaced.
        if (num > 5 && moveRootTrans.localPosition != Vector3.zero)
        {
          num = 5;
        }
      }
      #endregion
      #region м џн”„
      if (state == MonState.SKILL0)
      {
        // At frame 8 of the cry, a def_mdef buff of 0.3 starts for commandcry_time seconds;
        // FinishCry is scheduled for the same time, so callCry blocks new rolls until the buff
        // ends.
        if (num == 8)
        {
          skillRoundObj.SetActive(true);
          Invoke("SkillRoundEnable", 1f);
          skillRound.SetBuff("def_mdef");
          skillRound.SetPower(0.3f, DataBase.Instance.monSkillData["commandcry_time"]);
          skillRound.StartBuff();

          Invoke("FinishCry", DataBase.Instance.monSkillData["commandcry_time"]);

          nextAttack = -1;
          nextAttackComplete = false;

          attackPossible = false;

          SetAttackPossibleInit();
        }

        if (num == 10)
          skillRound.FinishBuff();
      }
      #endregion

      #region кіөкІ© лҚ°лҜём§Җ ліҙлӮҙкё°
      // attackCheckFrame is 7, so damage lands on frame 7 of the 15-frame (0 to 14) attack
      // animation.
      if (state == MonState.ATTACK && num == attackCheckFrame)
      {
        AudioManager.Instance.Play(37);
        // An attack started with no choice made counts as the basic attack, code 0.
        if (nextAttack == -1)
        {
          nextAttack = 0;
        }

        if (nextAttack == 0)//кё°ліёкіөкІ©
        {
          Attack(0f);

          #region лӮңмқҙ s510019 нҸӯл°ң
          // Extra knockback chance: with _explosive at 20, rolls 0 to 19 push the current enemy,
          // unless the NOSKILL buff is on or there is no enemyScript.
          rand = Random.Range(0, 100);
          if (rand < DataBase.Instance.monHaveList[monNameStr + "_explosive"] && !IsBuff(UnitBuffType.NOSKILL) && enemyScript != null)
          {
            enemyScript.KnockbackSet(-7f, 0.01f, true);
          }
          #endregion
        }
        else if (nextAttack == 3)
        {
          AttackBuffCheck();

          bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
          // ActiveBullet returns -1 when no bomb can be taken, and then nothing is fired, but the
          // state still moves on.
          if (bulletNum != -1)
          {
            bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);

            bulletBomb.Init(elemental, attackType, this,
                               trans.localPosition + Vector3.left * 70f, Vector3.zero,
                               GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f);

            bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterShadow", true, defenceDamage * DataBase.Instance.monSkillData["returndamage_gob"]);
            bulletBomb.SetOpenCollider();
            bulletBomb.SetCollider(Vector3.zero, new Vector3(70f, 125f, 1f));
            bulletBomb.SetEgnoreGate();
          }

          nextState = MonState.WALK;
        }

        // Both branches end here: clearing the choice and attackPossible makes the next attack
        // wait for SetAttackPossibleInit and a new selection.
        nextAttack = -1;
        nextAttackComplete = false;

        attackPossible = false;

        SetAttackPossibleInit();
      }
      #endregion
      #region мҠӨнӮ¬1 лҚ°лҜём§Җмһ…нһҳ
      // SKILL1 fires at frame 7: a 0.7-scale ice-earth bullet that hits Solidier targets with
      // iceearth_power scaled by GetFinalPower and passes "CreateIceEarth" with iceearth_time.
      if (state == MonState.SKILL1 && num == 7)
      {
        searchAttackPos = trans.localPosition + Vector3.left * 150f;

        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
        if (bulletNum != -1)
        {
          bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);

          bulletBomb.Init(elemental, attackType, this,
                             searchAttackPos, Vector3.zero,
                             GameManager.Instance.GetAtlas("common_effect"), "iceearth_small_", 12, 0.03f);

          // Lowers the sprite by 102 times the 0.7 scale, so the effect's base lines up with the
          // scaled bullet.
          bulletBomb.SetSpritePos(Vector3.up * -102f * 0.7f);
          bulletBomb.SetColNumber(11);
          bulletBomb.SetUpTurn("", 180f);
          bulletBomb.SetScale(0.7f);

          bulletBomb.SetTargetInfo(bulletNum, "Solidier", "NotMonsterFoot", true, GetFinalPower(DataBase.Instance.monSkillData["iceearth_power"]), "CreateIceEarth", 0f, DataBase.Instance.monSkillData["iceearth_time"]);

          bulletBomb.SetCollider(Vector3.zero, new Vector3(103f, 90f, 1f));
          bulletBomb.SetEgnoreGate();
        }

        nextAttack = -1;
        nextAttackComplete = false;

        attackPossible = false;

        SetAttackPossibleInit();
      }
      #endregion

      // Since num is reset to 0 and then drawn, an animation shows frames 0 to maxnum; walk with
      // walknum 18 plays 19 frames.
      if (num > maxnum)//м• лӢҲк°Җ лҒқлӮ¬мңјл©ҙ мғҲлЎң м„ёнҢ…н•ҙмЈјкі  л°”лҒјмӨҢ л°ҳліө
      {
        num = 0;
        SetAttackPossibleInit();

        // When the return attack ends, both return flags are cleared so Hit can roll again, and
        // nextState, set to WALK at the damage frame, is used.
        if (state == MonState.ATTACK && callreturn) //л°ҳнҷҳмқҙл©ҙ лӢӨмһЈм§Җ мҠӨн‚¬лЎң м•ҲлӮҳмҳӨкІҢн•Ё.
        {
          callreturn = false;
          nextreturn = false;
          ChangeState(nextState);
        }
        else if (state == MonState.HIT) //н”јкІ© лӘЁмҠӨлҒқлӮҳл©ҙ м–ҙлҚ®м°°лһҳ
        {
          if (enemy == null)//м—ҶмңјлҜವ©ҙ кұём–ҙлқј
            ChangeState(MonState.WALK);
          else
            ChangeState(MonState.BREATH);
        }
        else
          ChangeState(nextState);
      }
      // The sprite name is the state prefix plus the frame, for example "walk_3"; the bash sprite
      // follows only while bashSpriteLife is true.
      thisSprite.SetSprite(stateStr + "_" + num);
      if (bashSpriteLife)
        bashSprite.SetSprite(stateStr + "_" + num);
    }
  }
  /// <summary>
  /// Called when the unit is disabled by knockback, airborne, stun, icicle or waterball: it cancels
  /// the defence and cry timers, clears all return and cry flags and hides the buff ring, so no
  /// skill survives the interruption.
  /// </summary>
  void StopInit()
  {
    knockCol.enabled = false;
    FinishCry();
    FinishReturn();
    CancelInvoke("FinishDefence");
    CancelInvoke("FinishCry");
    FinishDefence();

    skillRoundObj.SetActive(false);
  }
  #region м„ёнҢ…
  public override bool ChangeIdle0()  //лӢӨлҰ¬лҘј мӘј лІҢлҰ¬кі  м„ңмһҲлҠ”лӢӨ
  {
    ChangeStateInit();

    stateStr = "idle";
    maxnum = idlenum;

    knockCol.enabled = false;
    nextState = MonState.WALK;

    return true;
  }
  public override bool ChangeWalk()
  {
    ChangeStateInit();

    stateStr = "walk";
    maxnum = walknum;
    loopTime = 0.02f;

    nextAttack = -1;
    nextAttackComplete = false;

    knockCol.enabled = false;
    nextState = MonState.WALK;

    return true;
  }
  public override bool ChangeSkill1()
  {
    ChangeStateInit();

    stateStr = "skillattack";
    maxnum = skillattacknum;

    isSkillHit = false;

    nextState = MonState.WALK;

    return true;
  }

  /// <summary>
  /// Like the other disabling changes, it refuses while the unit is already airborne, waking,
  /// knocked back, stunned, iced or in a waterball, so one control effect cannot restart another.
  /// </summary>
  public override bool ChangeKnockBack()
  {
    if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

    ChangeStateInit();
    base.ChangeKnockBack();

    stateStr = "hit";
    maxnum = hitnum;

    #region мҠӨнғ‘
    StopInit();
    #endregion
    // Each disabling state ends through WAKE, and ChangeWake then points knockNextState at WALK.
    nextState = MonState.WAKE;

    return true;
  }
  public override void HitSound()
  {
    AudioManager.Instance.Play(38);
  }
  public override bool ChangeHit()
  {
    if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

    ChangeStateInit();

    stateStr = "hit";
    maxnum = hitnum;

    knockCol.enabled = false;
    nextState = MonState.BREATH;

    return true;
  }

  public override bool ChangeDead()
  {
    ChangeStateInit();
    base.ChangeDead();

    thisSprite.gameObject.SetActive(false);

    knockCol.enabled = false;

    GameManager.Instance.AddSupportHunt("mummybig", 1);

    return true;
  }

  public override bool ChangeAttack()
  {
    if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

    ChangeStateInit();

    stateStr = "attack";
    maxnum = attacknum;

    knockCol.enabled = false;

    // Code 3 means this attack releases the stored return damage, so the bash sprite is enlarged
    // for it.
    if (nextAttack == 3)
    {
      isSkillHit = false;
      BashScaleUp();
    }

    nextAttackComplete = false;
    nextState = MonState.BREATH;

    return true;
  }
  public override bool ChangeSkill0()
  {
    if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

    ChangeStateInit();

    isSkillHit = false;

    stateStr = "skillidle";
    maxnum = skillidlenum;

    BashScaleUp();

    nextState = MonState.BREATH;

    return true;
  }
  /// <summary>
  /// Starts the defence phase of the return sequence: it plays the idle animation, clears
  /// defenceDamage, sets defence, and adds a DEF_PER buff with the same 5 used by the timer below.
  /// nextState SKILL2 makes each idle loop end with ChangeState(SKILL2) until FinishDefence sets
  /// ATTACK.
  /// </summary>
  public override bool ChangeSkill2()
  {
    ChangeStateInit();

    stateStr = "idle";
    maxnum = idlenum;

    nextState = MonState.SKILL2;

    isSkillHit = false;

    defenceDamage = 0f;
    defence = true;

    AddBuff(UnitBuffType.DEF_PER, 0.5f, 5f, true);

    BashScaleUp();

    Invoke("FinishDefence", 5f);

    return true;
  }

  /// <summary>
  /// After 5 seconds, Hit stops storing damage and the current idle loop hands over to the attack
  /// that throws the stored damage back.
  /// </summary>
  void FinishDefence()
  {
    defence = false;

    nextState = MonState.ATTACK;
  }

  public override bool ChangeBreath()
  {
    ChangeStateInit();

    stateStr = "breath";
    maxnum = breathnum;

    knockCol.enabled = false;
    nextState = MonState.BREATH;

    return true;
  }
  public override bool ChangeAirborne()
  {
    if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

    ChangeStateInit();

    stateStr = "hit";
    maxnum = hitnum;

    nextState = MonState.WALK;

    #region мҠӨн…Н
    StopInit();
    #endregion

    StartCoroutine("AirboneMove");

    return true;
  }

  public override bool ChangeStun()//кё°м Ҳмғҹкё°лҠ”м• лӢҲмҡ©
  {
    if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

    ChangeStateInit();

    stateStr = "hit";
    maxnum = hitnum;

    #region мҠӨн…Н
    StopInit();
    #endregion
    nextState = MonState.WAKE;

    return true;
  }
  public override bool ChangeIcicle()//кё°м Ҳмғҹкё°лҠ”м• лӢҲмҡ©
  {
    if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

    ChangeStateInit();

    stateStr = "hit";
    maxnum = hitnum;

    #region мҠӨн…Н
    StopInit();
    #endregion
    nextState = MonState.WAKE;

    return true;
  }

  public override bool ChangeWaterBall()//кё°м Ҳмғҹкё°лҠ”м• лӢҲмҡ©
  {
    if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

    ChangeStateInit();

    stateStr = "hit";
    maxnum = hitnum;

    #region мҠӨн…Н
    StopInit();
    #endregion

    nextState = MonState.WAKE;

    return true;
  }



  /// <summary>
  /// Only a repeat WAKE is refused; any other state may move into waking.
  /// </summary>
  public override bool ChangeWake()
  {
    if (state == MonState.WAKE)
      return false;

    ChangeStateInit();
    base.ChangeWake();

    knockCol.enabled = false;
    knockNextState = MonState.WALK;

    return true;
  }

  /// <summary>
  /// Marks the choice as made and calls SetSkillPing with 3 and BREATH, the same call SelectAttack
  /// uses for SKILL1; skills 1 to 3 then wait in BREATH until bashping is false.
  /// </summary>
  void SetSkill()
  {
    isSkillHit = false;

    nextAttackComplete = true;

    SetSkillPing(3, MonState.BREATH);
  }
  #endregion

  void Update()
  {
    BaseUpdate();

    // Only BREATH and WALK are handled here; attacks, skills and disabling states advance only
    // through AnimationLoop.
    switch (state)
    {
      case MonState.BREATH:
        // A pending cry is checked before a pending return, and both before normal attack choice,
        // so a rolled skill takes the next decision.
        if (nextcry)
        {
          nextAttack = 2;
          nextAttackComplete = true;
          nextcry = false;
          callCry = true;
          SetSkill();
        }
        else if (nextreturn)
        {
          nextAttack = 3;
          nextAttackComplete = true;
          callreturn = true;
          nextreturn = false;
          SetSkill();
        }
        else
        {
          // With no choice made: once an attack is allowed, a present player is attacked at once
          // and an enemy leads to SelectAttack; with no target the unit walks.
          if (nextAttack == -1)
          {
            if (attackPossible)
            {
              if (helloPlayer)
              {
                ChangeState(BaseUnit.MonState.ATTACK);
              }
              else
              {
                if (enemy == null)//м—ҶмңјлҜವ©ҙ кұём–ҙлқј
                  nextState = BaseUnit.MonState.WALK;
                else
                  SelectAttack();
              }
            }
            else
            {
              if (enemy == null && !helloPlayer)//м—ҶмңјлҜವ©ҙ кұём–ҙлқј
                ChangeState(BaseUnit.MonState.WALK);
            }
          }
          else if (nextAttack == 1)
          {
            if (!bashping)
              ChangeState(BaseUnit.MonState.SKILL1);
          }
          else if (nextAttack == 2)
          {
            if (!bashping)
              ChangeState(BaseUnit.MonState.SKILL0);
          }
          else if (nextAttack == 3)
          {
            if (!bashping)
              ChangeState(BaseUnit.MonState.SKILL2);
          }
          else if (nextAttack == 0)
          {
            if (attackPossible)
              ChangeState(BaseUnit.MonState.ATTACK);
          }
        }
        break;

      case BaseUnit.MonState.WALK:
        // Any enemy or the player stops the walk; the cry and return checks run only while nothing
        // is in reach.
        if (enemy || helloPlayer) //м ҒмқҙлӮҳмҷҖл•Ң м •м§Җ
        {
          ChangeState(MonState.BREATH);
        }
        else
        {
          if (nextcry)
          {
            callCry = true;
            nextcry = false;
            nextAttack = 2;
            nextAttackComplete = true;
            SetSkill();
            break;
          }
          else if (nextreturn)
          {
            callreturn = true;
            nextreturn = false;
            nextAttack = 3;
            nextAttackComplete = true;
            SetSkill();
          }
          else
          {
            pos = trans.localPosition;
            pos.x -= UnityEngine.Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
            // Outside the "infinity" stage, x is kept from going below -350.
            if (DataBase.Instance.selectstage != "infinity" && pos.x < -350f)
              pos.x = -350f;

            trans.localPosition = pos;
            SetTrackScale(pos);
          }
        }
        break;
    }
  }

  #region кіөмқҙлҸҷ кҙҖл Ё
  /// <summary>
  /// Places the unit at once on its grid cell: x = 640 - col * 55, so column 4 gives x 420, and y
  /// comes from the track height table for the row.
  /// </summary>
  public override void SetPositionNow(int _row, int _col) //нҠёлһҷмқҙ лӘҮлӘҮмқём§Җ м•ҢкІҢлҗҳмһҲмңјлҜҖлЎң
  {

    pos = Vector3.zero;
    pos.x = 640 - _col * 55;
    pos.y = GameManager.Instance.monTrackY[_row];

    row = _row;
    SetTrack(row);

    targetCol = _col;

    trans.localPosition = pos;
    SetSpriteDepth();
    SetTrackScale(pos);

  }


  public override void SetPosition(int _row, int _col) //нҠёлһҷмқҙ лӘҮлӘҮмқём§Җ м•ҢкІҢлҗҳмһҲмңјлҜҖлЎң
  {
    pos = GetSetPos(_row, _col);

    row = _row;
    targetRow = _row;

    targetCol = _col;

    SetTrack(row);
    // Integer division groups three rows into one track: rows 6 to 8 give targetTrack 2.
    targetTrack = targetRow / 3;


    trans.localPosition = pos;
    SetSpriteDepth();
    SetTrackScale(pos);
  }


  #endregion

  #region н”јкІ©
  /// <summary>
  /// Damage is added to defenceDamage before base.Hit applies any reduction, so the stored sum is
  /// the raw incoming amount. One roll decides return or cry, and only when no return or cry is
  /// pending or running and NOSKILL is off.
  /// </summary>
  public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
  {
    if (defence)//м Ҳл°ҳлҚ°лҜём§ҖмІҙнҒ¬
    {
      defenceDamage += _damage;
    }

    if (!nextreturn && !callreturn && !callCry && !nextcry)
    {
      rand = Random.Range(0, 100);
      if (rand < per_return && !IsBuff(UnitBuffType.NOSKILL))
      {
        nextreturn = true;
      }
      else if (rand < per_cry && !IsBuff(UnitBuffType.NOSKILL))
      {
        nextcry = true;
      }
    }
    base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
  }
  #endregion
  #region кіөкІ©нҢҗм •
  /// <summary>
  /// Rolls once per choice: below the _iceearth value picks code 1, otherwise code 0. If a choice
  /// is already made, it only returns to BREATH. helloPlayer is always cleared at the end.
  /// </summary>
  void SelectAttack()
  {
    if (!nextAttackComplete)
    {
      rand = Random.Range(0, 100);
      if (rand < DataBase.Instance.monHaveList[monNameStr + "_iceearth"] && !IsBuff(UnitBuffType.NOSKILL))
      {
        nextAttack = 1;
      }
      else
      {
        nextAttack = 0;
      }
      nextAttackComplete = true;
      switch (nextAttack)
      {
        case 0:
          // With the basic attack chosen but not yet allowed, the unit waits in BREATH, where code
          // 0 starts the attack once attackPossible turns true.
          if (attackPossible)
          {
            ChangeState(MonState.ATTACK);
          }
          else
            ChangeState(MonState.BREATH);
          break;
        case 1:
          SetSkillPing(3, MonState.BREATH);
          break;
      }
    }
    else
      ChangeState(MonState.BREATH);
    helloPlayer = false;
  }

  protected override void CheckAttack()
  {
    SelectAttack();
  }
  #endregion
}
