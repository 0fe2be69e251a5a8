/*
 * Drives the enemy fighter. A coroutine loop picks attacks, blocks, dodges and stance changes by
 * percentage rolls from a randomly drawn setup, while animation events decide each strike against
 * the player and per-frame polling of the animator's Idle state hands control back. The loop only
 * makes a choice while readyForAction is true. Each action clears that flag, and Update,
 * OnAnimBlock or the stance-change timer set it again, usually with a call to
 * BattleManager.NotifyEnemyIdle. Steps forward and back run in a separate coroutine that slides
 * the local z position in time with the current animation, and moveRoutine keeps two steps from
 * running at once. Hits and death reset the animator parameters and cut into that movement through
 * shared flags.
 */
using System.Collections;
using UnityEngine;

public class BattleAI : MonoBehaviour
{

    private static BattleAI _instance;
    private Animator anim;
    /// <summary>
    /// Stance the loop has asked for. Update offers it to StanceAnimationUtility every frame until
    /// a switch starts, then resets it to None.
    /// </summary>
    private StanceType stanceRequested;
    /// <summary>
    /// Multiplies the direction of every step and is passed along with it to CanMove and
    /// ConsiderMovement.
    /// </summary>
    private int stepDirection = 1;
    /// <summary>
    /// Seconds the AI keeps a block raised with no player attack or stance change before it lets
    /// go.
    /// </summary>
    private readonly float maxLeisureTime = 1f;
    private AnimatorStateInfo currentState;
    /// <summary>
    /// The two player notifications are set from outside and read only in the Defence branch of
    /// AiAlgorithm; every other ready pass clears them.
    /// </summary>
    private bool beginBlock, beginAtkStandart, beginAtkHeavy, playerAttackNotification, playerStanceNotification;
    private float defenceTimer;
    /// <summary>
    /// Deferred actions that Update carries out once the animator is back in Idle.
    /// </summary>
    private bool mustStepCloserWhenIdle, mustEnableControlsWhenIdle, mustSetAnimatorSpeed;
    /// <summary>
    /// Local z at which the current step began; MoveInDirection interpolates from it and snaps back
    /// to it when a step is abandoned.
    /// </summary>
    private float startZ;
    /// <summary>
    /// While set, Update skips all other work each frame until playerIsIdle turns true, then hands
    /// control back.
    /// </summary>
    private bool mustEnableControlsWhenPlayerIsIdle;
    /// <summary>
    /// Set by GetHit (both flags) and Die (the late one) so that one Update or LateUpdate is
    /// skipped after the forced animation.
    /// </summary>
    private bool waitOneFrame, waitOneFrameLate;
    public bool playerIsIdle;
    /// <summary>
    /// Handle of the running MoveInDirection. Non-null means a step is in progress, and every
    /// caller checks it so only one step runs.
    /// </summary>
    private Coroutine moveRoutine;
    /// <summary>
    /// Asks the running step to stop at its start z; the second flag also starts a backward step
    /// afterwards.
    /// </summary>
    private bool abandonMovement;
    private bool abandonMovementAndStepAway;
    public BattleEffects effects;
    public bool isHit;
    /// <summary>
    /// Percentages for the AI's rolls, drawn again each time the component is enabled.
    /// </summary>
    private AiSetup setup;
    public AiProcess currentAiProcess;
    /// <summary>
    /// Gate for AiAlgorithm: while it is false the loop only waits a frame.
    /// </summary>
    public bool readyForAction;
    /// <summary>
    /// Loop condition of AiAlgorithm; Die clears it so the loop ends after its current pass.
    /// </summary>
    private bool isAlive;
    private bool isFemale;
    private StanceType _currentStance;
    /// <summary>
    /// Set when the block pose is reached in OnAnimBlock, and cleared on release, on a broken block
    /// or on a hit.
    /// </summary>
    public bool blockActive;
    public bool dodgeActive;

    public static BattleAI Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BattleAI>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Setting the stance also updates the enemy stance display in the battle GUI.
    /// </summary>
    public StanceType currentStance
    {
        get { return _currentStance; }
        set
        {
            _currentStance = value;
            BattleManager.Instance.enemyGui.ShowStance(value);
        }
    }

    public enum AiProcess {
        Start, Defence, InstantDefence, InstantDodge, InstantAttack, Attack
    }

    /// <summary>
    /// Resets movement and defence state and draws a new setup. The decision loop is not restarted
    /// here; that needs StartAlgorithm.
    /// </summary>
    private void OnEnable()
    {
        if(anim == null)
        {
            anim = GetComponent<Animator>();
        }
        effects = GetComponent<BattleEffects>();
        moveRoutine = null;
        blockActive = false;
        dodgeActive = false;
        mustStepCloserWhenIdle = false;
        setup = AiSetupSelector.Instance.GetRandom();
        isAlive = true;
    }

    public Animator GetAnimator()
    {
        return anim;
    }

    public void SetFemale(bool yes)
    {
        isFemale = yes;
    }

    /// <summary>
    /// Starts the decision loop in the Start state with the animator at normal speed. Each call
    /// starts another loop coroutine.
    /// </summary>
    public void StartAlgorithm()
    {
        currentAiProcess = AiProcess.Start;
        readyForAction = true;
        anim.speed = 1f;
        StartCoroutine(AiAlgorithm());
    }

    /// <summary>
    /// Swaps the controller and then puts the local position and rotation back as they were, then
    /// shows the Normal stance at once with no transition.
    /// </summary>
    public void SetRuntimeAnimatorController(RuntimeAnimatorController ctrl)
    {
        var myPosition = transform.localPosition;
        var myRotation = transform.localRotation;
        anim.runtimeAnimatorController = ctrl;
        transform.localPosition = myPosition;
        transform.localRotation = myRotation;
        currentStance = StanceType.Normal;
        StanceAnimationUtility.Instance.InstantSwitch(anim, currentStance);
    }

    /// <summary>
    /// Clears isHit and tells the running step to stop at its start z. If no step is running, the
    /// flag stays set until the next MoveInDirection reads it.
    /// </summary>
    public void AbandonMovement()
    {
        isHit = false;
        abandonMovement = true;
    }

    private void Update()
    {
        // After GetHit one Update is skipped so the forced Hit state can take hold, and the speed
        // change is left to LateUpdate.
        if (waitOneFrame)
        {
            waitOneFrame = false;
            mustSetAnimatorSpeed = true;
            return;
        }
        currentState = anim.GetCurrentAnimatorStateInfo(0);
        // DODGE is cleared once the animator has left Idle, so it works as a one-time trigger.
        if (!currentState.IsName("Idle") && anim.GetBool("DODGE"))
        {
            anim.SetBool("DODGE", false);
        }
        // While the AI waits for the player after a dodge, a broken block or a blocked strike,
        // nothing else in Update runs, the stance switch below included.
        if (mustEnableControlsWhenPlayerIsIdle)
        {
            if (playerIsIdle)
            {
                Debug.Log("AI responded to Player Idle");
                playerIsIdle = false;
                mustEnableControlsWhenPlayerIsIdle = false;
                BattleManager.Instance.NotifyEnemyIdle();
                readyForAction = true;
            }
            return;
        }
        if (currentState.IsName("Idle"))
        {
            // Reaching Idle ends the hit reaction, which releases the WaitWhile(() => isHit) waits
            // in AiAlgorithm.
            if (isHit)
            {
                isHit = false;
            }
            if (!anim.GetBool("DODGE"))
            {
                dodgeActive = false;
            }
            // After a strike broke the player's block, the AI steps forward from Idle unless
            // CanMove forbids it, in which case the request is dropped. Force CHARGE is set so the
            // animator leaves Idle, which MoveInDirection waits for before it moves.
            if (mustStepCloserWhenIdle)
            {
                if (!BattleManager.Instance.CanMove(stepDirection, 1))
                {
                    mustStepCloserWhenIdle = false;
                    return;
                }
                anim.SetBool("Force CHARGE", true);
                if(moveRoutine == null)
                {
                    moveRoutine = StartCoroutine(MoveInDirection(1));
                }
            }
            else if (anim.GetBool("REWIND"))
            {
                // Back in Idle after a block release or a blocked strike: REWIND is cleared and
                // control returns to the loop and the manager.
                anim.SetBool("REWIND", false);
                readyForAction = true;
                BattleManager.Instance.NotifyEnemyIdle();
            }
            else if (mustEnableControlsWhenIdle)
            {
                // Back in Idle after the AI's own strike, a hit or a death: the speed is reset and
                // control returns.
                anim.speed = 1f;
                mustEnableControlsWhenIdle = false;
                readyForAction = true;
                BattleManager.Instance.NotifyEnemyIdle();
            }
        }
        // Force CHARGE and the step-closer request are cleared once Idle is left, so the forward
        // step starts only once.
        if (!currentState.IsName("Idle") && anim.GetBool("Force CHARGE"))
        {
            anim.SetBool("Force CHARGE", false);
            mustStepCloserWhenIdle = false;
        }
        // When SwitchToStance reports that the switch has begun, StanceIsChanging restores
        // readyForAction after secToChangeStance and the request resets to None.
        if (StanceAnimationUtility.Instance.SwitchToStance(anim, stanceRequested))
        {
            StartCoroutine(StanceIsChanging());
            currentStance = stanceRequested;
            stanceRequested = StanceType.None;
        }
    }

    private void LateUpdate()
    {
        // Skips one LateUpdate after GetHit or Die, which also delays the hit speed change by a
        // frame.
        if (waitOneFrameLate)
        {
            waitOneFrameLate = false;
            return;
        }
        if(mustSetAnimatorSpeed)
        {
            // The animator speed for the hit reaction comes from BattleManager and is applied only
            // after both one-frame skips.
            mustSetAnimatorSpeed = false;
            anim.speed = BattleManager.Instance.AnimSpeedForAiHit();
        }
        if (beginBlock)
        {
            // BLK is cleared in the LateUpdate after the press, so it acts as a brief pulse rather
            // than a held flag.
            beginBlock = false;
            anim.SetBool("BLK", false);
        }
        if(beginAtkStandart)
        {
            beginAtkStandart = false;
        }
        if (beginAtkHeavy)
        {
            beginAtkHeavy = false;
        }
    }

    /// <summary>
    /// Starts a block; the loop's readiness comes back through OnAnimBlock when the block pose is
    /// reached.
    /// </summary>
    public void AiButtonPressBlock()
    {
        beginBlock = true;
        dodgeActive = false;
        anim.SetBool("BLK", true);
    }

    /// <summary>
    /// Restarts the animator that OnAnimBlock froze and sets REWIND; Update restores readiness once
    /// Idle is back.
    /// </summary>
    public void AiButtonReleaseBlock()
    {
        blockActive = false;
        anim.SetBool("REWIND", true);
        anim.speed = 1f;
    }

    /// <summary>
    /// Called when the AI's block is broken: the animator resumes, the AI steps back, and control
    /// returns only after the player reports idle.
    /// </summary>
    public void AiBreakBlock()
    {
        anim.speed = 1f;
        blockActive = false;
        playerIsIdle = false;
        mustEnableControlsWhenPlayerIsIdle = true;
        if (moveRoutine == null)
        {
            startZ = transform.localPosition.z;
            moveRoutine = StartCoroutine(MoveInDirection(-1));
        }
    }

    /// <summary>
    /// Spends stamina for the current stance before raising the attack flag; the outcome is decided
    /// later in OnAnimAtkSt.
    /// </summary>
    public void AiButtonPressAtkStandart()
    {
        ResourcesManager.Instance.UseStaminaForAttackAI(currentStance, false);
        dodgeActive = false;
        beginAtkStandart = true;
        anim.SetBool("ATK Standart", true);
    }

    /// <summary>
    /// Works like the standard press but with the heavy stamina cost and the weapon trail; the
    /// outcome is decided in OnAnimAtkHeavy.
    /// </summary>
    public void AiButtonPressAtkHeavy()
    {
        ResourcesManager.Instance.UseStaminaForAttackAI(currentStance, true);
        dodgeActive = false;
        beginAtkHeavy = true;
        effects.SetTrail(true);
        anim.SetBool("ATK Heavy", true);
    }

    /// <summary>
    /// Spends dodge stamina, marks the dodge active and steps back; control returns once the player
    /// reports idle.
    /// </summary>
    public void AiButtonPressDodge()
    {
        ResourcesManager.Instance.UseStaminaForDodgeAI();
        dodgeActive = true;
        playerIsIdle = false;
        mustEnableControlsWhenPlayerIsIdle = true;
        anim.SetBool("DODGE", true);
        if (moveRoutine == null)
        {
            startZ = transform.localPosition.z;
            moveRoutine = StartCoroutine(MoveInDirection(-1));
        }
    }


    public void OnAnimEquipSword()
    {
        effects.EquipSword();
    }

    public void OnAnimReadyToFight()
    {
        BattleManager.Instance.FinishIntroEnemy();
    }

    /// <summary>
    /// Animation event at the block pose. Speed 0 freezes the animator to hold the pose, and
    /// readiness lets the loop poll its Defence branch.
    /// </summary>
    public void OnAnimBlock()
    {
        blockActive = true;
        dodgeActive = false;
        readyForAction = true;
        anim.speed = 0f;
    }

    /// <summary>
    /// Animation event at the moment of impact, with three outcomes. A block in the same stance is
    /// broken and the AI rewinds, then steps closer if CanMove allows or else waits for the
    /// player's idle. A dodge is a miss, and anything else hits the player. A miss and a hit both
    /// step forward and return control at Idle.
    /// </summary>
    public void OnAnimAtkSt()
    {
        anim.SetBool("ATK Standart", false);
        if (BattleManager.Instance.AreWeInTheSameStance() && BattleManager.Instance.IsPlayerBlocking())
        {
            BattleManager.Instance.PlayerBreakBlock(false);
            startZ = transform.localPosition.z;
            anim.SetBool("REWIND", true);
            if (!BattleManager.Instance.CanMove(stepDirection, 1))
            {
                playerIsIdle = false;
                mustEnableControlsWhenPlayerIsIdle = true;
            }
            else mustStepCloserWhenIdle = true;
        }
        else if (BattleManager.Instance.IsPlayerDodging())
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.miss, 1f);
            mustEnableControlsWhenIdle = true;
            if (moveRoutine == null)
            {
                startZ = transform.localPosition.z;
                moveRoutine = StartCoroutine(MoveInDirection(1));
            }
        }
        else
        {
            BattleManager.Instance.PlayerGetHit(false);
            mustEnableControlsWhenIdle = true;
            if (moveRoutine == null)
            {
                startZ = transform.localPosition.z;
                moveRoutine = StartCoroutine(MoveInDirection(1));
            }
        }
    }

    /// <summary>
    /// Heavy counterpart of OnAnimAtkSt with the same three outcomes. It passes true to the player
    /// calls and plays a voice sound chosen through SetFemale.
    /// </summary>
    public void OnAnimAtkHeavy()
    {
        anim.SetBool("ATK Heavy", false);
        SoundManager.Instance.PlaySound(isFemale ? SoundManager.Instance.heavyFemale : SoundManager.Instance.heavyMale, SoundManager.Instance.enemyVolume);
        if (BattleManager.Instance.AreWeInTheSameStance() && BattleManager.Instance.IsPlayerBlocking())
        {
            BattleManager.Instance.PlayerBreakBlock(true);
            startZ = transform.localPosition.z;
            anim.SetBool("REWIND", true);
            if (!BattleManager.Instance.CanMove(stepDirection, 1))
            {
                playerIsIdle = false;
                mustEnableControlsWhenPlayerIsIdle = true;
            }
            else mustStepCloserWhenIdle = true;
        }
        else if (BattleManager.Instance.IsPlayerDodging())
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.miss, 1f);
            mustEnableControlsWhenIdle = true;
            if (moveRoutine == null)
            {
                startZ = transform.localPosition.z;
                moveRoutine = StartCoroutine(MoveInDirection(1));
            }
        }
        else
        {
            BattleManager.Instance.PlayerGetHit(true);
            startZ = transform.localPosition.z;
            mustEnableControlsWhenIdle = true;
            if (moveRoutine == null)
            {
                moveRoutine = StartCoroutine(MoveInDirection(1));
            }
        }
    }

    /// <summary>
    /// Forces the Hit state and clears every action flag so no queued transition fires afterwards.
    /// The AI steps back; if a step is already running, that step snaps to its start and a backward
    /// step replaces it. The loop then resumes in the Attack state.
    /// </summary>
    public void GetHit()
    {
        anim.Play("Hit");
        anim.speed = 1f;
        isHit = true;
        anim.SetBool("ATK Standart", false);
        anim.SetBool("ATK Heavy", false);
        anim.SetBool("BLK", false);
        anim.SetBool("DODGE", false);
        anim.SetBool("Force CHARGE", false);
        anim.SetBool("REWIND", false);
        waitOneFrame = true;
        waitOneFrameLate = true;
        blockActive = false;
        dodgeActive = false;
        currentAiProcess = AiProcess.Attack;//react attack
        mustEnableControlsWhenIdle = true;
        if (moveRoutine == null)
        {
            startZ = transform.localPosition.z;
            moveRoutine = StartCoroutine(MoveInDirection(-1));
        }
        else
        {
            abandonMovementAndStepAway = true;
        }

    }

    /// <summary>
    /// Plays the given death clip and ends the loop through isAlive. isHit stays true until Update
    /// sees Idle, so any WaitWhile in the loop keeps waiting. With shouldMove false the backward
    /// step is skipped.
    /// </summary>
    public void Die(string animClip, bool shouldMove = true)
    {
        isAlive = false;
        isHit = true;
        anim.Play(animClip);
        anim.speed = 1f;
        waitOneFrameLate = true;
        startZ = transform.localPosition.z;
        BattleManager.Instance.ButtonsChangesWhenHit();
        mustEnableControlsWhenIdle = true;
        SoundManager.Instance.PlaySound(isFemale ? SoundManager.Instance.deathFemale : SoundManager.Instance.deathMale, SoundManager.Instance.enemyVolume);
        if (!shouldMove) return;
        if (moveRoutine == null)
        {
            moveRoutine = StartCoroutine(MoveInDirection(-1));
        }
        else
        {
            abandonMovementAndStepAway = true;
        }
    }

    /// <summary>
    /// Stops every coroutine on this component, the decision loop and any step included, and then
    /// either freezes or resumes the animator.
    /// </summary>
    public void Break(bool stopAnim = false)
    {
        anim.speed = stopAnim ? 0 : 1;
        StopAllCoroutines();
        moveRoutine = null;
    }

    public void OnAnimDeath()
    {
    }

    public void PlayerAttacks()
    {
        playerAttackNotification = true;
    }

    public void PlayerChangesStance()
    {
        playerStanceNotification = true;
    }

    /// <summary>
    /// Moves one step in direction (1 forward, -1 back) in time with the animation that leaves
    /// Idle. It waits for that state to begin and interpolates z over the first third of the
    /// state's remaining normalized time. When Idle returns it reports the move to
    /// ConsiderMovement. If CanMove refuses, nothing moves.
    /// </summary>
    private IEnumerator MoveInDirection(int direction)
    {
        yield return new WaitForEndOfFrame();
        if (!BattleManager.Instance.CanMove(stepDirection, direction))
        {
            StopCoroutine(moveRoutine);
            moveRoutine = null;
            yield break;
        }
        // Waits for the animation that carries the step to start before measuring its progress.
        yield return new WaitWhile(() => anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        if (abandonMovement)
        {
            abandonMovement = false;
            StopCoroutine(moveRoutine);
            moveRoutine = null;
            yield break;
        }
        var currentState = anim.GetCurrentAnimatorStateInfo(0);
        // Progress already made when the state was first seen; the step is spread over the rest.
        // For example, 0.4 gives a divisor of 0.2, so the full step is reached at normalizedTime
        // 0.6.
        float initialStateTime = currentState.IsName("Idle") ? 0 : currentState.normalizedTime;
        while (true)
        {
            currentState = anim.GetCurrentAnimatorStateInfo(0);
            if (currentState.IsName("Idle"))
            {
                // Idle with DODGE or Force CHARGE still set means the next action has not begun
                // yet, so the step waits instead of finishing.
                if (anim.GetBool("DODGE") || anim.GetBool("Force CHARGE"))
                {
                    //Do not mess up with movements while dodging
                    yield return new WaitForEndOfFrame();
                    continue;
                }
                break;
            }
            // Until the state has run past 0.01 of its length, the start z and time are taken
            // again each frame, so the step begins where the animation really starts.
            if (initialStateTime < 0.01f)
            {
                startZ = transform.localPosition.z;
                initialStateTime = currentState.normalizedTime;
            }
            // An abandoned step snaps back to its start z and ends without calling
            // ConsiderMovement.
            if (abandonMovement)
            {
                abandonMovement = false;
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, startZ);
                StopCoroutine(moveRoutine);
                moveRoutine = null;
                yield break;
            }
            // A hit during a step snaps back to the start z and restarts as a backward step.
            if (abandonMovementAndStepAway)
            {
                abandonMovementAndStepAway = false;
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, startZ);
                StopCoroutine(moveRoutine);
                moveRoutine = StartCoroutine(MoveInDirection(-1));
                yield break;
            }

            // Mathf.Lerp clamps t to 1. With initialStateTime 0 the divisor is 1/3: normalizedTime
            // 1/6 gives half a step, and 1/3 gives the full step, held until Idle.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, Mathf.Lerp(startZ, startZ + direction * stepDirection * BattleManager.Instance.stepDistance,
                (currentState.normalizedTime - initialStateTime) / ((1f - initialStateTime) / 3f)));
            yield return new WaitForEndOfFrame();
        }
        BattleManager.Instance.ConsiderMovement(stepDirection, direction);
        StopCoroutine(moveRoutine);
        moveRoutine = null;
    }

    /// <summary>
    /// Tries a heavy attack first, then a standard one, as stamina allows. Random.Range(0, 100) on
    /// ints returns 0 to 99, so a toHeavyAttack of 30 passes on 30 of 100 rolls. On success the
    /// player may dodge and the loop moves on to Attack; false means neither attack could be paid
    /// for.
    /// </summary>
    private bool AttackProcedure()
    {
        if (setup.toHeavyAttack > Random.Range(0, 100) && ResourcesManager.Instance.IsEnoughStaminaForAttackAI(currentStance, true))
        {
            AiButtonPressAtkHeavy();
        }
        else if (ResourcesManager.Instance.IsEnoughStaminaForAttackAI(currentStance, false))
        {
            AiButtonPressAtkStandart();
        }
        else return false;
        BattleManager.Instance.EnableDodge();
        readyForAction = false;
        currentAiProcess = AiProcess.Attack;
        return true;
    }

    /// <summary>
    /// Runs for as long as isAlive is true. Each ready pass either polls the block in Defence or
    /// carries out one choice and clears readiness, which other code later restores.
    /// </summary>
    private IEnumerator AiAlgorithm()
    {
        do
        {
            if (readyForAction == false)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                // While blocking, each frame checks the player notifications. A stance change ends
                // the block, and an attack leads to a dodge or to a counter in Attack. With
                // neither, the block is held for up to maxLeisureTime.
                if(currentAiProcess == AiProcess.Defence)
                {
                    if (playerStanceNotification)
                    {
                        AiButtonReleaseBlock();
                        currentAiProcess = AiProcess.Start;
                    }
                    else if (playerAttackNotification)
                    {
                        // A dodge needs the roll, enough dodge stamina and room to step back in
                        // direction -1.
                        if(setup.toDodgeInsteadOfBlock > Random.Range(0, 100) && ResourcesManager.Instance.IsEnoughStaminaForDodgeAI() && BattleManager.Instance.CanMove(stepDirection, -1))
                        {
                            AiButtonReleaseBlock();
                            currentAiProcess = AiProcess.InstantDodge;
                        }
                        else
                        {
                            currentAiProcess = AiProcess.Attack;
                        }
                    }
                    else
                    {
                        // defenceTimer adds up frame times; with maxLeisureTime 1, about 60 frames
                        // at 60 fps end the block.
                        defenceTimer += Time.deltaTime;
                        if (defenceTimer > maxLeisureTime)
                        {
                            AiButtonReleaseBlock();
                            currentAiProcess = AiProcess.Start;
                        }
                        else
                        {
                            yield return new WaitForEndOfFrame();
                            continue;
                        }
                    }
                    readyForAction = false;
                }
                else
                {
                    // Notifications that arrived outside Defence are dropped, so only those that
                    // come during a block count.
                    playerAttackNotification = false;
                    playerStanceNotification = false;

                    switch (currentAiProcess)
                    {
                        case AiProcess.Start:
                        {
                            yield return new WaitForSeconds(0.5f);
                            // A hit during the wait holds the choice until the Hit animation is over.
                            yield return new WaitWhile(() => isHit);
                            // Same stance as the player: attack by toAttackAfterRepeatStance,
                            // otherwise block. An attack that cannot be paid for falls through to
                            // InstantDefence right away.
                            if (BattleManager.Instance.AreWeInTheSameStance())
                            {
                                if(setup.toAttackAfterRepeatStance > Random.Range(0, 100))
                                {
                                    if (!AttackProcedure())
                                    {
                                        // break leaves the switch without clearing readyForAction,
                                        // so InstantDefence runs on the next pass.
                                        currentAiProcess = AiProcess.InstantDefence;
                                        readyForAction = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    AiButtonPressBlock();
                                    currentAiProcess = AiProcess.Defence;
                                    defenceTimer = 0f;
                                }
                            }
                            else
                            {
                                // Different stance: copy the player's stance by toRepeatStance.
                                // Otherwise, half the time, take a free stance and attack next;
                                // else attack now. 1 > Random.Range(0, 2) is true only for a roll
                                // of 0.
                                if (setup.toRepeatStance > Random.Range(0, 100))
                                {
                                    RequestStance(BattleManager.Instance.PlayerStance());
                                }
                                else if(1 > Random.Range(0, 2))
                                {
                                    RequestStance(BattleManager.Instance.FreeStance());
                                    currentAiProcess = AiProcess.InstantAttack;                                    
                                }
                                else
                                {
                                    if (!AttackProcedure())
                                    {
                                        currentAiProcess = AiProcess.InstantDefence;
                                        readyForAction = true;
                                        break;
                                    }
                                }

                            }
                            // Stance requests also end here; StanceIsChanging sets readiness again
                            // after the switch time.
                            readyForAction = false;
                        }
                            break;

                        case AiProcess.InstantDefence:
                        {
                            // Instant states wait only until the end of the frame instead of the
                            // half-second pause.
                            yield return new WaitForEndOfFrame();
                            AiButtonPressBlock();
                            currentAiProcess = AiProcess.Defence;
                            defenceTimer = 0f;
                            readyForAction = false;
                        }
                        break;

                        case AiProcess.InstantDodge:
                        {
                            yield return new WaitForEndOfFrame();
                            AiButtonPressDodge();
                            // After the dodge the loop carries on in Attack, the counter-attack
                            // state.
                            currentAiProcess = AiProcess.Attack;
                            readyForAction = false;
                        }
                            break;

                        case AiProcess.InstantAttack:
                        {
                            yield return new WaitForEndOfFrame();
                            if (!AttackProcedure())
                            {
                                currentAiProcess = AiProcess.InstantDefence;
                                readyForAction = true;
                            }
                            else
                            {
                                readyForAction = false;
                            }
                        }
                            break;

                        case AiProcess.Attack:
                        {
                            yield return new WaitForSeconds(0.5f);
                            // A hit during the wait holds the choice until the Hit animation is over.
                            yield return new WaitWhile(() => isHit);
                            // After an exchange, toStanceResponseAfterAttack sends the AI back to
                            // Start. Otherwise it may switch to a stance other than its own, then
                            // it attacks.
                            if (setup.toStanceResponseAfterAttack > Random.Range(0, 100))
                            {
                                currentAiProcess = AiProcess.Start;
                            }
                            else
                            {
                                if (setup.toChangeStanceBeforeAttack > Random.Range(0, 100))
                                {
                                    RequestStance(BattleManager.Instance.NotAiStance());
                                    // With a stance change pending, readiness waits for
                                    // StanceIsChanging; without one it stays true and
                                    // InstantAttack runs on the next pass.
                                    readyForAction = false;
                                }
                                currentAiProcess = AiProcess.InstantAttack;
                            }
                        }
                        break;
                    }

                }
            }
        }
        while (isAlive);
    }

    /// <summary>
    /// Adds up frame time at the end of each frame until secToChangeStance has passed, then lets
    /// the loop act again.
    /// </summary>
    private IEnumerator StanceIsChanging()
    {
        var timer = 0f;
        do
        {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
        }
        while (timer < StanceAnimationUtility.Instance.secToChangeStance);
        readyForAction = true;        
    }

    public void RequestStance(StanceType targetStance)
    {
        // Only records the target; Update starts the switch.
        stanceRequested = targetStance;
    }

    private void OnDisable()
    {
        // Stops the decision loop and any step along with the component.
        StopAllCoroutines();
    }

}
