/*
 * A goblin warrior monster walks left along its lane and fights through the BaseMonster state
 * machine. When hit, it may roll to summon two goblin bombers or to heal itself. Hit only records
 * the wish in flags; Update turns those flags into nextAttack codes (2 summon, 3 heal) while in
 * BREATH or WALK. Once bashping is false, Update switches to SKILL0 or SKILL1. The AnimationLoop
 * coroutine steps frames, fires the attack and the summon on fixed frames, and moves to nextState
 * when an animation ends. Healing runs as repeated HPRestore invokes; every disabling state and
 * death cancels them.
 */
using UnityEngine;
using System.Collections;

public class Monster_GoblinIckyWarrior : BaseMonster {
	/// <summary>
	/// Makes the stop at the target column happen at most once; after that the warrior keeps
	/// walking.
	/// </summary>
	private bool idleOnce;
	private float hitMove;

	/// <summary>
	/// Column whose x threshold stops the walk; 0 from SetPositionNow gives a threshold of 640.
	/// </summary>
	private int targetCol;

	/// <summary>
	/// Lanes that the two summoned bombers use, chosen from this warrior's row at the summon frame.
	/// </summary>
	private int createrow1;
	private int createrow2;

	private int skillCheckFrame;
    	
	/// <summary>
	/// callBomb is a pending summon request that Update consumes. callReady is set true only in
	/// Init and cleared when a summon is rolled, so a summon can be rolled at most once per Init.
	/// </summary>
	private bool callBomb;
	private bool callReady;

	private int idle0num;
	private int idle1num;

    	private int per_call;
    	private int per_heal;

    	/// <summary>
    	/// callheal marks a heal in progress; hpCount counts HPRestore ticks within it.
    	/// </summary>
    	private bool callheal;
    	private int hpCount;

    	/// <summary>
    	/// Pending heal request set by Hit and consumed by Update.
    	/// </summary>
    	private bool nextheal;

    	public Monster_GoblinIckyWarrior() {}
    	public override void OnceInit(){
        	base.OnceInit();
        	callCheckEnemy = true;
        	airType = "short";
		tribeType = UnitTribe.GOBLIN;
		attackLength = "short";
		monNameStr = "goblinickywarrior";
		// Sets each material of the collection to the tk2d vertex-colour blend shader before both
		// sprites use the collection.
		foreach (var material in DataBase.Instance.gameCollect["monster_" + monNameStr].materials)
        	{
			material.shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		knockNextState = MonState.WALK;
		attackCheckFrame = 5;
		skillCheckFrame = 6;
		walknum = 15;
		hitnum = 9;
		attacknum = 13;
		idle0num = 17;
		idle1num = 16;
		breathnum = 17;
		spriteWidth = 110;
		spriteHeight = 114;
		width = 175;
		height = 180;
		deadPos = new Vector3(8, 60, 0);

        // Chances are read as cumulative thresholds on a 0–99 roll. With callbomb 10 and heal 15,
        // per_heal is 25: rolls 0–9 summon and rolls 10–24 heal.
        per_call = (int) DataBase.Instance.monHaveList[monNameStr + "_callbomb"];
        per_heal = per_call + (int)DataBase.Instance.monHaveList[monNameStr + "_heal"];

        	gameObject.SetActive(false);
	}

	public override void Init(){
		base.Init();
		initloopTime = 0.05f;
		initSkillHit = true;
        	nextheal = false;
        	callheal = false;
        	hpCount = 0;
        	nextAttack = -1;
		nextAttackComplete = false;
		callBomb = false;
		// The summon can be rolled again only after a fresh Init.
		callReady = true;
		idleOnce = false;
		AudioManager.Instance.Play(24, false, "voice", 3);
	}
	protected override IEnumerator AnimationLoop(){
		while(true) {
			yield return new WaitForSeconds(loopTime);
			num++;
			//애니메이션 끝나기전 특정프레임에서 실행
			if(state == MonState.AIRBORNE) {
				// Freezes the airborne animation so it never wraps. Phase 0 holds frame 5, phase 1
				// holds the last hit frame, and the state must be left by other code.
				if(num >= 5 && airboneState == 0) num = 5;
				if(num >= hitnum && airboneState == 1) num = hitnum;
			}
			// Disabling states hold frame 5 until something else changes state. WAKE holds only
			// while the body is still displaced.
			if(state == MonState.KNOCKBACK && num > 5) num = 5;
			if(state == MonState.STUN && num > 5) num = 5;
			if(state == MonState.ICICLE && num > 5) num = 5;
			if(state == MonState.WATERBALL && num > 5) num = 5;
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) num = 5;

			// The hit lands on frame 5 of the attack animation. Bash damage comes from
			// monSkillData when bash is set; otherwise 0 is passed.
			if(state == MonState.ATTACK && num == attackCheckFrame) {							
				AudioManager.Instance.Play(25, false, "voice", 3);
				Attack(bash ? DataBase.Instance.monSkillData["bash"] : 0);
				bash = false;
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}
			if(state == MonState.SKILL0 && num == skillCheckFrame) {
				pos = trans.localPosition;
				// Rows are grouped in threes. A middle row spawns above and below: row 4 gives 3
				// and 5. A first row spawns the next two: row 6 gives 7 and 8. A last row spawns
				// the previous two: row 11 gives 10 and 9. Any other row reuses the old values.
				if(row == 1 || row == 4 || row == 7 || row == 10) {
					createrow1 = row - 1;
					createrow2 = row + 1;
				} else if(row == 0 || row == 3 || row == 6 || row == 9) {
					createrow1 = row + 1;
					createrow2 = row + 2;
				} else if(row == 2 || row == 5 || row == 8 || row == 11) {
					createrow1 = row - 1;

					createrow2 = row - 2;
				}
                		// The infinity stage ignores the row and always uses tracks 0 and 2 at
                		// level 30. Other stages use the bomber's level from levelInfo.
                		if (DataBase.Instance.selectstage == "infinity")
                		{
                    			MonsterManager.Instance.CreateMonster("monster_goblinbomber", new Vector3(pos.x, GameManager.Instance.aisolidierTrack[0]), 0, false, 30);
                    			MonsterManager.Instance.CreateMonster("monster_goblinbomber", new Vector3(pos.x, GameManager.Instance.aisolidierTrack[2]), 2, false, 30);
                		}
                		else
                		{
					MonsterManager.Instance.CreateMonster("monster_goblinbomber", new Vector3(pos.x, GameManager.Instance.monTrackY[createrow1]), createrow1, false, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_goblinbomber"]]);
					MonsterManager.Instance.CreateMonster("monster_goblinbomber", new Vector3(pos.x, GameManager.Instance.monTrackY[createrow2]), createrow2, false, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_goblinbomber"]]);
                		}
                		// Clearing the code lets the next BREATH choose afresh.
                		nextAttack = -1;
                		nextAttackComplete = false;
			}
			// When the animation ends, HIT goes to WALK with no enemy and to BREATH otherwise. All
			// other states go to nextState.
			if(num > maxnum) {
				num = 0;
				SetAttackPossibleInit();
				if(state == MonState.HIT) {
					if(enemy == null) {
						ChangeState(MonState.WALK);
					} else {
						ChangeState(MonState.BREATH);
					}
				} else {
					ChangeState(nextState);
				}
			}
			// Frame names are built as state plus index, for example "walk_3".
			thisSprite.SetSprite (stateStr + "_" + num);
			if(bashSpriteLife == true) {
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}
	/// <summary>
	/// Plays idle1 once at the target column, then resumes walking.
	/// </summary>
	public override bool ChangeIdle1(){
		ChangeStateInit();
		stateStr = "idle1";
		maxnum = idle1num;
		
		nextState = MonState.WALK;
		return true;
	}
	/// <summary>
	/// The summon state reuses the idle0 animation; AnimationLoop spawns the bombers on frame 6.
	/// </summary>
	public override bool ChangeSkill0(){
		ChangeStateInit();
		stateStr = "idle0";
		maxnum = idle0num;
		isSkillHit = false;
		BashScaleUp();
		nextState = MonState.BREATH;
		return true;
	}
	/// <summary>
	/// The heal state loops the breath animation back into SKILL1. It ends when HPRestore calls
	/// FinishHeal and switches to WALK, or when a disabling state interrupts it.
	/// </summary>
	public override bool ChangeSkill1(){
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;
		
		nextState = MonState.SKILL1;
		return true;
	}
	public override bool ChangeWalk(){
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		
		nextState = MonState.WALK;
        	nextAttack = -1;
        	nextAttackComplete = false;
		return true;
	}
	public override bool ChangeKnockBack(){
		// Returns false while already disabled, so a new knockback cannot restart one in progress.
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
		ChangeStateInit();
		base.ChangeKnockBack();
		// A knockback aborts any heal: the repeating tick is stopped and the heal flags are reset.
		CancelInvoke("HPRestore");
		if(callheal == true) FinishHeal();
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;
		return true;
	}
    	public override void HitSound()
    	{
        	AudioManager.Instance.Play(26, false, "voice", 3);
    	}
	/// <summary>
	/// Also refused while disabled. AnimationLoop chooses WALK or BREATH after HIT by enemy
	/// presence, regardless of this nextState.
	/// </summary>
	public override bool ChangeHit(){
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.BREATH;
		return true;
	}
	/// <summary>
	/// Hides the sprite and turns off the collider so the corpse no longer takes hits, stops
	/// healing, and credits one support hunt.
	/// </summary>
	public override bool ChangeDead(){
		ChangeStateInit();                
		base.ChangeDead();
		CancelInvoke("HPRestore");
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;

		//지원리스트에 추가
		GameManager.Instance.AddSupportHunt("goblinwarrior", 1);	
		
		return true;
	}
	public override bool ChangeAttack(){
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		
		bash = false;
		// nextAttack 1 was chosen by SelectAttack's bash roll.
		if(nextAttack == 1) {
			bash = true;
			BashScaleUp();
		}
		nextState = MonState.BREATH;
		return true;
	}
	public override bool ChangeBreath(){
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;
		
		nextState = MonState.BREATH;
		return true;
	}

	//에어본
	public override bool ChangeAirborne(){
		// Same disabled-state guard as the other reactions; a launch also aborts healing before
		// AirboneMove starts.
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WALK;
		CancelInvoke("HPRestore");
		if(callheal == true) FinishHeal();
		StartCoroutine("AirboneMove");
		return true;
	}
	public override bool ChangeStun(){
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		
		CancelInvoke("HPRestore");
		if(callheal == true) FinishHeal();
		nextState = MonState.WAKE;
		return true;
	}
	public override bool ChangeIcicle(){
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		
		CancelInvoke("HPRestore");
		if(callheal == true) FinishHeal();
		nextState = MonState.WAKE;
		return true;
	}
	public override bool ChangeWaterBall(){
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		
		CancelInvoke("HPRestore");
		if(callheal == true) FinishHeal();
		nextState = MonState.WAKE;
		return true;
	}
	public override bool ChangeWake(){
		// Only a repeated wake is refused, so wake can follow any disabling state.
		if(state == MonState.WAKE) return false;
		ChangeStateInit();
		base.ChangeWake();
		CancelInvoke("HPRestore");
		if(callheal == true) FinishHeal();
		return true;
	}

	//맞을때
    	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true){
        	// Rolls only when no summon, heal request or heal is pending and a summon is still
        	// available. The NOSKILL buff blocks both skills.
        	if(callReady == true && callBomb == false && nextheal == false && callheal == false) {
            		rand = Random.Range(0, 100);
            		if(rand < per_call && IsBuff(UnitBuffType.NOSKILL) == false) {
                		callReady = false;
                		callBomb = true;
            		}
            		else if(rand < per_heal && hp < maxhp && IsBuff(UnitBuffType.NOSKILL) == false) {
                		nextheal = true;
            		}
        	}
        	// Damage is applied whatever the roll.
        	base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
    	}
	/// <summary>
	/// Per-frame decisions are made only in BREATH and WALK; other states are driven by
	/// AnimationLoop and the base class.
	/// </summary>
	private void Update() {
		BaseUpdate ();
		switch (state) {
		case MonState.BREATH:
                	if(callBomb == true) {
                    		callBomb = false;
                    		nextAttack = 2;
                    		nextAttackComplete = true;
                    		isSkillHit = false;
                    		SetSkillPing(3);
                	}
                	else if(nextheal == true) {
                    		callheal = true;
                    		nextheal = false;
                    		nextAttack = 3;
                    		nextAttackComplete = true;
                    		isSkillHit = false;
                    		SetSkillPing(3);
                	}
                	else {
                    		// A value of -1 means no action is queued yet, so an attack is chosen
                    		// here when one is possible.
                    		if(nextAttack == -1) {
                        		if(attackPossible == true) {
                            			if(helloPlayer == true) ChangeState(MonState.ATTACK);
                            			else if(enemy == null) { nextState = MonState.WALK; }
                            			else SelectAttack();
                        		}
                        		else if(enemy == null && helloPlayer == false) ChangeState(MonState.WALK);
                    		}
                    		else if(nextAttack == 1){
                        		if(bashping == false) ChangeState(MonState.ATTACK);
                    		}
                    		else if(nextAttack == 2){
                        		if(bashping == false) ChangeState(MonState.SKILL0);
                    		}
                    		else if(nextAttack == 3){
                        		if(bashping == false) {
                            			// Started once, just before leaving BREATH. The first tick
                            			// comes after 0.1 s, then one per second.
                            			InvokeRepeating("HPRestore", 0.1f, 1);
                            			ChangeState(MonState.SKILL1);
                        		}
                    		}
                    		else if(nextAttack == 0){
                        		if(attackPossible == true) ChangeState(MonState.ATTACK);
                    		}
                	}
                	break;
		case MonState.WALK:
                	// Meeting an enemy or the player hands control to BREATH, where pending skills
                	// are also handled.
                	if(enemy != null || helloPlayer == true) {
                    		ChangeState(MonState.BREATH);
                	}
                	else if(callBomb == true) {
                    		callBomb = false;
                    		nextAttack = 2;
                    		nextAttackComplete = true;
                    		isSkillHit = false;
                    		SetSkillPing(3, MonState.BREATH);
                	}
                	else if(nextheal == true) {
                    		callheal = true;
                    		nextheal = false;
                    		nextAttack = 3;
                        	nextAttackComplete = true;
                    		isSkillHit = false;
                    		SetSkillPing(3, MonState.BREATH);
                	}
                	else {
				pos = trans.localPosition;
				// Stops at x = 640 − 55·targetCol; targetCol 3 gives 475.
				if(pos.x <= 640 - 55 * targetCol && idleOnce == false) {
					idleOnce = true;
					ChangeState(MonState.IDLE1);
				}
				else {
					// Speed is scaled by frame time and the game time scale.
					pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
					// Outside the infinity stage the walk is clamped at x = −350.
					if(DataBase.Instance.selectstage != "infinity" && pos.x < -350)	//보스 스테이지일때는 한계 주자
						pos.x = -350;
					trans.localPosition = pos;
				}
			}
			break;
		}
	}
	/// <summary>
	/// The pos argument is replaced by the grid position. idleOnce is set so this unit never plays
	/// the column stop.
	/// </summary>
	public override void SetPositionNow(Vector3 pos, int _row, int _colx) {
		pos = GetSetPos (_row, _colx);
		row = _row;
		targetCol = 0;
		idleOnce = true;
		trans.localPosition = pos;
		SetSpriteDepth (false);
		SetTrack(row);

		SetEffect ("dead");
		StartCoroutine ("HitAnimation");
		SetTrackScale(pos);
	}
	/// <summary>
	/// Track scale is left alone while airborne, so the launch motion is not overwritten.
	/// </summary>
	public override void SetPosition(int _row, int _col) {
		pos = GetSetPos (_row, _col);
		row = _row;
		SetTrack (row);
		targetCol = _col;
		trans.localPosition = pos;
		SetSpriteDepth (false);
		if(state != MonState.AIRBORNE)
			SetTrackScale(pos);
	}

    	/// <summary>
    	/// nextAttackComplete limits the choice to one roll per cycle. A bash (nextAttack 1) waits
    	/// for the skill ping and returns to BREATH, where Update starts the attack. helloPlayer is
    	/// cleared on every call.
    	/// </summary>
    	private void SelectAttack()
    	{
        	if(nextAttackComplete == false) {
            		rand = Random.Range(0, 100);
            		if(rand < DataBase.Instance.monHaveList[monNameStr + "_bash"] && IsBuff(UnitBuffType.NOSKILL) == false) nextAttack = 1;	//배시공격
            		else nextAttack = 0;
            		nextAttackComplete = true;
            		switch(nextAttack) {
            		case 0:
                		if(attackPossible == true) ChangeState(MonState.ATTACK);
                		else ChangeState(MonState.BREATH);
                		break;
            		case 1:
                		SetSkillPing(3, MonState.BREATH);
                		break;
            		}
        	}
        	else {
            		ChangeState(MonState.BREATH);
        	}
        	helloPlayer = false;
    	}
    	/// <summary>
    	/// Resets the heal and the queued action so the next BREATH picks a fresh one.
    	/// </summary>
    	private void FinishHeal()
    	{
        	nextAttack = -1;
        	nextAttackComplete = false;
        	hpCount = 0;
        	nextheal = false;
        	callheal = false;
        	CancelInvoke("HPRestore");
    	}
    	/// <summary>
    	/// Each tick heals 10% of maxhp and stops after three ticks or at full hp, clamping any
    	/// overshoot. With maxhp 500, ticks add 50 each, at most 150.
    	/// </summary>
    	private void HPRestore()
    	{
        	Heal(maxhp * 0.1f);
        	hpCount++;
        	if(hpCount >= 3 || hp >= maxhp) {
            		if(hp > maxhp) hp = maxhp;
            		FinishHeal();
            		ChangeState(MonState.WALK);
        	}
    	}
	/// <summary>
	/// The base attack check is routed to this class's bash/normal roll.
	/// </summary>
	override protected void CheckAttack() {
		SelectAttack ();
	}
}
