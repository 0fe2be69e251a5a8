/*
 * Runs one fight between the player and the AI. It sets up names, bars and the round timer, either
 * after an intro or straight away, and gates the player's control buttons. It passes hits and
 * block breaks to ResourcesManager and ends a round on a knockout, a bleed-out or a timeout. The
 * intro setup waits for three separate finish calls, and the button state is shared by the press
 * handlers, a timed lock coroutine and CanMove. EndRound reads isDraw and the player's health
 * fill, then hooks the result alert's onDisable to move MainManager to the next round or the
 * battle's end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.Events;

public class BattleManager : MonoBehaviour {
    private static BattleManager _instance;
    public static BattleManager Instance {
        get {
            // Looked up lazily; while no BattleManager is in the scene this returns null and
            // repeats the search on each access.
            if (_instance == null) {
                _instance = FindObjectOfType<BattleManager>();
            }
            return _instance;
        }
    }

    [Header("UI")]
    public GameObject allControls;
    public GameObject topPanel;
    public Text alertReady;
    public GameObject alertFight;
    public Text alertBreak;
    public Text alertRoundResult;
    public GameObject tutorialPanel;

    [Header("UI/Controls")]
    public Button btnStanceUpper;
    public Button btnStanceNormal;
    public Button btnStanceLower;
    public EnemyGUI enemyGui;
    public Button btnAttackHeavy;
    public Button btnAttackStandart;
    public Button btnBlock;
    public Button btnDodge;

    [Header("UI/TopPanel")]
    public Text txtNameP1;
    public Text txtNameAI;
    public Text txtRoundTime;
    public WinsIndicator winsP1;
    public WinsIndicator winsAI;
    public GameObject bleedingP1;
    public GameObject bleedingAI;
    public Image healthFillP1;
    public Image healthFillAI;
    public Image staminaFillP1;
    public Image staminaFillAI;
    public GameObject staminaLowP1;

    [Header("Stage")]
    public float stepDistance;            // distance between each location
    public int locationBorderNegative;    // negative border/min location (including zero as location)
    public int locationBorderPositive;    // positive border/max location (including zero as location)
    /// <summary>
    /// Integer stage slots. The player starts at 1 and the enemy at -1, and ConsiderMovement never
    /// leaves either one on slot 0.
    /// </summary>
    public int playerPosition;
    public int enemyPosition;

    /// <summary>
    /// Seconds left in the round, counted down in Update only while roundOn is set.
    /// </summary>
    private float roundTimer;
    private bool roundOn;
    /// <summary>
    /// Set when a knockout arrives after the round has already stopped, and on every timeout;
    /// EndRound reads it to choose the draw path.
    /// </summary>
    private bool isDraw;
    private bool playerWon;



    [Header("Animation")]
    public RuntimeAnimatorController menuFightAnimController;
    public RuntimeAnimatorController introAnimController;


    /// <summary>
    /// Handle of the running LockAllButtons coroutine, or null when no timed lock is pending.
    /// </summary>
    private Coroutine lockerButtons;
    private float allButtonsDisabledTime;

    /// <summary>
    /// blockDown is true between an accepted block press and its release. blockDownWasIgnored marks
    /// a rejected press, so that the matching release is rejected too.
    /// </summary>
    private bool blockDownWasIgnored;
    private bool blockDown;

    /// <summary>
    /// Set when the block button is released before the block became active; Update performs the
    /// release once blockActive turns true.
    /// </summary>
    private bool playerBlockUpAsSoonAsPossible;



    /// <summary>
    /// Set by the three FinishIntro calls; CheckEveryoneFinishedIntro runs the round setup only
    /// once all of them are true.
    /// </summary>
    private bool playerFinishedIntro;
    private bool enemyFinishedIntro;
    private bool cameraFinishedIntro;



    private PlayerFollow pf;



    private void OnEnable() {
        allButtonsDisabledTime = 0;
        blockDownWasIgnored = false;
        playerBlockUpAsSoonAsPossible = false;

        // Requires the main camera to carry a PlayerFollow; it stays disabled until a fight setup
        // turns it on.
        pf = Camera.main.GetComponent<PlayerFollow>();

        playerPosition = 1;
        enemyPosition = -1;
    }

    public void StartIntro(string playerName, bool playerFemale, string enemyName, bool enemyFemale) {
        allControls.SetActive(false);
        topPanel.SetActive(false);
        txtNameP1.text = playerName;
        txtNameAI.text = enemyName;
        BattleP1.Instance.SetFemale(playerFemale);
        BattleAI.Instance.SetFemale(enemyFemale);

        // Random.Range with ints excludes its maximum, so a female gets a taunt from 0 to 3 and a
        // male from 0 to 2. The loop rerolls the AI until it differs, e.g. both male with player 2
        // leaves the AI 0 or 1; every range has at least three values, so the loop ends.
        int idP1 = Random.Range(0, playerFemale ? 4 : 3);
        int idAI;
        do {
            idAI = Random.Range(0, enemyFemale ? 4 : 3);
        } while (idAI == idP1);

        BattleP1.Instance.GetAnimator().SetInteger("tauntID", idP1);
        BattleAI.Instance.GetAnimator().SetInteger("tauntID", idAI);

        Camera.main.GetComponent<CameraIntro>().enabled = true;
    }

    public void FinishIntroPlayer() {
        playerFinishedIntro = true;
        CheckEveryoneFinishedIntro();
    }

    public void FinishIntroEnemy() {
        enemyFinishedIntro = true;
        CheckEveryoneFinishedIntro();
    }

    /// <summary>
    /// Finishing the camera also sets the player and enemy flags, so the round setup has happened
    /// by the end of this call whatever state the actors' intros are in.
    /// </summary>
    public void FinishIntroCamera() {
        cameraFinishedIntro = true;
        CheckEveryoneFinishedIntro();

        FinishIntroPlayer();    // just to stop animation in case
        FinishIntroEnemy();     // just to stop animation in case
    }

    /// <summary>
    /// Swaps both actors to the fight animator, starts camera follow, shows the panels with every
    /// button locked, refills all bars, resets the timer and the wins indicators, and shows the
    /// round alert.
    /// </summary>
    private void CheckEveryoneFinishedIntro() {
        if (playerFinishedIntro && enemyFinishedIntro && cameraFinishedIntro) {
            BattleP1.Instance.SetRuntimeAnimatorController(menuFightAnimController);
            BattleAI.Instance.SetRuntimeAnimatorController(menuFightAnimController);

            pf.player = BattleP1.Instance.transform;
            pf.enabled = true;

            topPanel.SetActive(true);
            allControls.SetActive(true);
            DisableAllButtons();

            bleedingP1.SetActive(false);
            bleedingAI.SetActive(false);

            healthFillP1.fillAmount = 1;
            healthFillAI.fillAmount = 1;
            staminaFillP1.fillAmount = 1;
            staminaFillAI.fillAmount = 1;
            staminaLowP1.SetActive(false);

            // Worked number: a roundTime of 60 gives 59.999, which CeilToInt displays as 60;
            // Update calls TimesUp once the value drops below 0.
            roundTimer = ResourcesManager.Instance.roundTime - 0.001f;
            txtRoundTime.text = Mathf.CeilToInt(roundTimer).ToString();

            winsP1.SetDefault();
            winsAI.SetDefault();

            alertReady.text = "ROUND " + MainManager.Instance.currentRound;
            alertReady.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The same setup without an intro. It also puts both actors back on slots 1 and -1, but leaves
    /// the wins indicators as they are.
    /// </summary>
    public void NoIntroStart(string playerName, bool playerFemale, string enemyName, bool enemyFemale) {
        allControls.SetActive(true);
        topPanel.SetActive(true);
        txtNameP1.text = playerName;
        txtNameAI.text = enemyName;
        BattleP1.Instance.SetRuntimeAnimatorController(menuFightAnimController);
        BattleAI.Instance.SetRuntimeAnimatorController(menuFightAnimController);

        pf.player = BattleP1.Instance.transform;
        pf.enabled = true;
        
        BattleP1.Instance.SetFemale(playerFemale);
        BattleAI.Instance.SetFemale(enemyFemale);
        // The buttons stay locked until RoundStart calls EnableAllButtons.
        DisableAllButtons();

        bleedingP1.SetActive(false);
        bleedingAI.SetActive(false);

        healthFillP1.fillAmount = 1;
        healthFillAI.fillAmount = 1;
        staminaFillP1.fillAmount = 1;
        staminaFillAI.fillAmount = 1;
        staminaLowP1.SetActive(false);

        playerPosition = 1;
        enemyPosition = -1;
        roundTimer = ResourcesManager.Instance.roundTime - 0.001f;
        txtRoundTime.text = Mathf.CeilToInt(roundTimer).ToString();

        alertReady.text = "ROUND " + MainManager.Instance.currentRound;
        alertReady.gameObject.SetActive(true);
    }

    public void AfterPlayersReady() {
        // The key defaults to 1 when absent, so the tutorial shows until AfterTutorial has stored
        // 0. A timeScale of 0 makes deltaTime 0, which freezes the round timer and any timed
        // button lock.
        if(PlayerPrefs.GetInt("NeedTutorial", 1) == 1) {
            tutorialPanel.SetActive(true);
            Time.timeScale = 0;
        } else {
            AfterTutorial();
        }
    }

    public void AfterTutorial() {
        tutorialPanel.SetActive(false);
        Time.timeScale = 1;
        PlayerPrefs.SetInt("NeedTutorial", 0);
        alertFight.SetActive(true);
    }

    /// <summary>
    /// roundOn starts the UI mirroring and countdown in Update. EnableAllButtons leaves dodge out,
    /// and EnableDodge turns it on separately.
    /// </summary>
    public void RoundStart() {
        roundOn = true;
        EnableAllButtons();

        BattleAI.Instance.StartAlgorithm();
    }

    /// <summary>
    /// Codes -1, 0 and 1 select the lower, normal and upper stance; any other value requests
    /// StanceType.None.
    /// </summary>
    public void PlayerChangeStance(int stanceCode) {
        switch (stanceCode) {
            case -1:
                BattleP1.Instance.RequestStance(StanceType.Lower);
                break;

            case 0:
                BattleP1.Instance.RequestStance(StanceType.Normal);
                break;

            case 1:
                BattleP1.Instance.RequestStance(StanceType.Upper);
                break;

            default:
                BattleP1.Instance.RequestStance(StanceType.None);
                break;
        }
    }

    /// <summary>
    /// A press is rejected while the block button is locked or a press is already held, and the
    /// flag makes the matching release rejected as well. An accepted press locks every other button
    /// and keeps block interactable, so that its release can still get through.
    /// </summary>
    public void PlayerBlockDown() {
        if(!btnBlock.interactable || blockDown) {
            blockDownWasIgnored = true;
            return;
        }

        blockDown = true;
        blockDownWasIgnored = false;

        SetAllButtonsLockState(false, btnBlock);

        BattleP1.Instance.OnButtonPressBlock();
    }

    public void PlayerBlockUp() {
        // A rejected release always clears the ignored flag, so the next press and release pair
        // starts fresh.
        if(!btnBlock.interactable || blockDownWasIgnored || !blockDown) {
            blockDownWasIgnored = false;
            return;
        }

        blockDown = false;
        blockDownWasIgnored = false;

        // The block button stays locked until the next unlock call.
        btnBlock.interactable = false;

        // A hit while blocking just drops the block, with no release animation.
        if (BattleP1.Instance.isHit) {
            BattleP1.Instance.blockActive = false;
            return;
        }

        if (BattleP1.Instance.blockActive) {
            // isBreakBlock is used up by one release, which then skips OnButtonReleaseBlock.
            if (BattleP1.Instance.isBreakBlock) {
                BattleP1.Instance.isBreakBlock = false;
                return;
            }

            BattleP1.Instance.OnButtonReleaseBlock();
        } else {
            playerBlockUpAsSoonAsPossible = true;
        }
    }

    public void PlayerAttackStandart() {
        // The stamina check uses the player's current stance and the heavy flag. On a shortage
        // only the low-stamina alert shows, and the buttons keep their state.
        if (!ResourcesManager.Instance.IsEnoughStaminaForAttackP1(BattleP1.Instance.currentStance, false)) {
            LowStaminaAlert();
            return;
        }

        // Every button is locked before the action starts; unlocking is left to EnableAllButtons,
        // EnableDodge or a timed lock.
        SetAllButtonsLockState(false);

        BattleP1.Instance.OnButtonPressAtkStandart();
    }

    public void PlayerAttackHeavy() {
        if (!ResourcesManager.Instance.IsEnoughStaminaForAttackP1(BattleP1.Instance.currentStance, true)) {
            LowStaminaAlert();
            return;
        }

        SetAllButtonsLockState(false);

        BattleP1.Instance.OnButtonPressAtkHeavy();
    }

    public void PlayerDodge() {
        if (!ResourcesManager.Instance.IsEnoughStaminaForDodgeP1()) {
            LowStaminaAlert();
            return;
        }

        SetAllButtonsLockState(false);

        BattleP1.Instance.OnButtonPressDodge();
    }

    public void EnableAllButtons() {
        SetAllButtonsLockState(true, btnDodge);
    }

    public void EnableDodge() {
        // Dodge only comes back when the standard attack is already unlocked, and stays off
        // whenever CanMove(-1, -1) reports the player at the positive border.
        if (btnAttackStandart.interactable) {
            btnDodge.interactable = true;
        }

        if (!CanMove(-1, -1)) {
            btnDodge.interactable = false;
        }
    }

    /// <summary>
    /// Besides locking, this drops any pending timed lock, so that no later EnableAllButtons undoes
    /// it.
    /// </summary>
    public void DisableAllButtons() {
        SetAllButtonsLockState(false);
        // A block held while the controls were hidden never gets its release, so its press is
        // dropped here.
        blockDown = false;

        if(lockerButtons != null) {
            StopCoroutine(lockerButtons);
            lockerButtons = null;
        }
    }

    public void DisableAllButtons(float sec) {
        // Only the newest timed lock may unlock, so any earlier one is stopped first.
        if(lockerButtons != null) {
            StopCoroutine(lockerButtons);
        }

        SetAllButtonsLockState(false);

        // Started by name, so the string must stay equal to the coroutine method's name.
        lockerButtons = StartCoroutine("LockAllButtons", sec);
    }

    /// <summary>
    /// Accumulates frame time until sec has passed, then unlocks. The counter starts from zero for
    /// each lock, so an interrupted lock leaves no time behind.
    /// </summary>
    IEnumerator LockAllButtons(float sec) {
        allButtonsDisabledTime = 0;
        yield return new WaitForEndOfFrame();

        // With sec 0.5 and a deltaTime near 0.0167, about 30 frames pass before the unlock. A sec
        // of zero or less still waits two frames, because the loop body runs once.
        do {
            allButtonsDisabledTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        } while(allButtonsDisabledTime < sec);

        allButtonsDisabledTime = 0;
        // The handle is cleared before unlocking, so DisableAllButtons sees no running lock.
        lockerButtons = null;
        EnableAllButtons();
    }

    public void ButtonsChangesWhenHit() {
        BaseEventData data = new PointerEventData(EventSystem.current);
        // Synthetic pointer-enter and pointer-up events are sent to the block button while it
        // still has its current state, so its pointer handlers react as if it were let go before
        // everything locks.
        ExecuteEvents.Execute(btnBlock.gameObject, data, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(btnBlock.gameObject, data, ExecuteEvents.pointerUpHandler);

        DisableAllButtons();
    }

    /// <summary>
    /// Sets every control button except except to interactable. Locking stops the timed lock
    /// coroutine but keeps its handle, and unlocking clears the player's dodgeActive.
    /// </summary>
    private void SetAllButtonsLockState(bool interactable, Button except=null) {
        if (!interactable && lockerButtons != null) {
            StopCoroutine(lockerButtons);
        }

        if (interactable) {
            BattleP1.Instance.dodgeActive = false;
        }

        if (btnStanceUpper != except) {
            btnStanceUpper.interactable = interactable;
        }

        if (btnStanceNormal != except) {
            btnStanceNormal.interactable = interactable;
        }

        if (btnStanceLower != except) {
            btnStanceLower.interactable = interactable;
        }

        if (btnAttackHeavy != except) {
            btnAttackHeavy.interactable = interactable;
        }

        if (btnAttackStandart != except) {
            btnAttackStandart.interactable = interactable;
        }

        if (btnBlock != except) {
            btnBlock.interactable = interactable;
        }

        if (btnDodge != except) {
            btnDodge.interactable = interactable;
        }

        // This runs after the loop over buttons, so dodge stays off at the player's positive
        // border even on an unlock that excluded nothing.
        if (!CanMove(-1, -1)) {
            btnDodge.interactable = false;
        }
    }

    private void Update() {
        // Skips everything while no player actor exists, e.g. outside a fight scene.
        if (BattleP1.Instance == null) {
            return;
        }

        if (roundOn) {
            // Front-End feedback
            bleedingP1.SetActive(ResourcesManager.Instance.IsBleedingP1());
            bleedingAI.SetActive(ResourcesManager.Instance.IsBleedingAI());

            healthFillP1.fillAmount = ResourcesManager.Instance.GetHealthP1();
            healthFillAI.fillAmount = ResourcesManager.Instance.GetHealthAI();

            staminaFillP1.fillAmount = ResourcesManager.Instance.GetStaminaP1();
            staminaFillAI.fillAmount = ResourcesManager.Instance.GetStaminaAI();

            // roundtime
            roundTimer -= Time.deltaTime;
            txtRoundTime.text = Mathf.CeilToInt(roundTimer).ToString();
            // TimesUp clears roundOn, so it fires only once per round.
            if (roundTimer < 0) {
                TimesUp();
            }
        }

        if(playerBlockUpAsSoonAsPossible && BattleP1.Instance.blockActive) {
            BattleP1.Instance.OnButtonReleaseBlock();
            playerBlockUpAsSoonAsPossible = false;
        }

        // When both actors are hit in the same frame, both abandon their current movement.
        if (BattleP1.Instance.isHit && BattleAI.Instance.isHit) {
            Debug.Log("Simultaneous Hit!");
            BattleP1.Instance.AbandonMovement();
            BattleAI.Instance.AbandonMovement();
        }
    }

    /// <summary>
    /// Reads the fill amounts that Update writes. Below 0.2 the warning plays on each physics step,
    /// and DeathP1 stops both sounds.
    /// </summary>
    private void FixedUpdate() {
        if (roundOn) {
            if (healthFillP1.fillAmount < 0.2f) {
                SoundManager.Instance.PlaySoundIfNotPlaying(SoundManager.Instance.lowHp, 1f);
            }

            if (staminaFillP1.fillAmount < 0.2f) {
                SoundManager.Instance.PlaySoundIfNotPlaying(SoundManager.Instance.lowStamina, 1f);
            }
        }
    }



    // Communication with the AI
    public void NotifyPlayerAttack() {
        // Player notifications are dropped while no AI actor exists.
        if (BattleAI.Instance == null) {
            return;
        }

        BattleAI.Instance.PlayerAttacks();
    }

    public void NotifyPlayerStance() {
        if (BattleAI.Instance == null) {
            return;
        }

        BattleAI.Instance.PlayerChangesStance();
    }

    /// <summary>
    /// Turns off the idle actor's weapon trail and sets the other side's idle flag.
    /// </summary>
    public void NotifyPlayerIdle() {
        BattleP1.Instance.effects.SetTrail(false);
        BattleAI.Instance.playerIsIdle = true;
    }

    public void NotifyEnemyIdle() {
        BattleAI.Instance.effects.SetTrail(false);
        BattleP1.Instance.enemyIsIdle = true;
    }

    /// <summary>
    /// A false stillAlive ends the round with the AI's knockout. Otherwise only sparks are
    /// shown.
    /// </summary>
    public void EnemyBreakBlock(bool isHeavy) {
        bool stillAlive;

        // The player's stance and the heavy flag decide what the AI's block costs; stillAlive
        // reports whether the AI survives it.
        ResourcesManager.Instance.ProcessBlockForAI(
            BattleP1.Instance.currentStance,
            isHeavy,
            out stillAlive
            );

        BattleAI.Instance.AiBreakBlock();

        if (stillAlive) {
            BattleP1.Instance.effects.EmitSparks();
            BattleAI.Instance.effects.EmitSparks();
        } else {
            DeathAI();
        }
    }

    /// <summary>
    /// Mirrors EnemyBreakBlock with the AI's stance. The player's break reaction always plays, and
    /// a false stillAlive ends the round with DeathP1.
    /// </summary>
    public void PlayerBreakBlock(bool isHeavy) {
        bool stillAlive;

        ResourcesManager.Instance.ProcessBlockForP1(
            BattleAI.Instance.currentStance,
            isHeavy,
            out stillAlive);

        BattleP1.Instance.OnBreakBlock();

        if (stillAlive) {
            BattleP1.Instance.effects.EmitSparks();
            BattleAI.Instance.effects.EmitSparks();
        } else {
            DeathP1();
        }
    }

    public void EnemyGetHit(bool heavy) {
        if (BattleAI.Instance == null) {
            return;
        }

        bool stillAlive;

        ResourcesManager.Instance.ApplyDamageToAI(
            BattleP1.Instance.currentStance,
            heavy,
            out stillAlive);

        // Hit reaction
        if (stillAlive) {
            BattleAI.Instance.GetHit();
        }

        // Visual Effects
        if (!heavy) {
            BattleAI.Instance.effects.EmitLittleBlood();
        } else {
            BattleAI.Instance.effects.EmitLotOfBlood();
        }

        if(!stillAlive) {
            DeathAI();
        }
    }

    /// <summary>
    /// When stillAlive comes back true the player only plays a hit reaction and the fight
    /// goes on. When it comes back false the round ends with the player's knockout. Blood is
    /// emitted in both cases.
    /// </summary>
    public void PlayerGetHit(bool heavy) {
        bool stillAlive;

        ResourcesManager.Instance.ApplyDamageToP1(
            BattleAI.Instance.currentStance,
            heavy,
            out stillAlive);

        // Hit reaction
        if (stillAlive) {
            BattleP1.Instance.GetHit();
        }

        // Visual Effects
        if (!heavy) {
            BattleP1.Instance.effects.EmitLittleBlood();
        } else {
            BattleP1.Instance.effects.EmitLotOfBlood();
        }

        if(!stillAlive) {
            DeathP1();
        }
    }

    /// <summary>
    /// Returns false while no AI actor exists, as do the next two queries.
    /// </summary>
    public bool AreWeInTheSameStance() {
        if (BattleAI.Instance == null) {
            return false;
        }

        return BattleP1.Instance.currentStance == BattleAI.Instance.currentStance;
    }

    public bool IsEnemyDodging() {
        if (BattleAI.Instance == null) {
            return false;
        }

        return BattleAI.Instance.dodgeActive;
    }

    public bool IsEnemyBlocking() {
        if (BattleAI.Instance == null) {
            return false;
        }

        return BattleAI.Instance.blockActive;
    }

    public bool IsPlayerDodging() {
        return BattleP1.Instance.dodgeActive;
    }

    public bool IsPlayerBlocking() {
        return BattleP1.Instance.blockActive;
    }

    /// <summary>
    /// Returns the speed that fits the player's current clip into the AI's remaining clip time.
    /// E.g. an AI clip of 1.2 s at normalizedTime 0.5 leaves 0.6 s, so a player clip of 0.9 s gives
    /// 1.5. With the AI clip at its end the divisor is 0, and float division yields infinity.
    /// </summary>
    public float AnimSpeedForPlayerHit() {
        AnimatorStateInfo aiState = BattleAI.Instance.GetAnimator().GetCurrentAnimatorStateInfo(0);
        float enemyRemainingAnimTime = (aiState.length - (aiState.normalizedTime * aiState.length));

        return BattleP1.Instance.GetAnimator().GetCurrentAnimatorStateInfo(0).length / enemyRemainingAnimTime;
    }

    /// <summary>
    /// Same as AnimSpeedForPlayerHit with the roles swapped.
    /// </summary>
    public float AnimSpeedForAiHit() {
        AnimatorStateInfo playerState = BattleP1.Instance.GetAnimator().GetCurrentAnimatorStateInfo(0);
        float playerRemainingAnimTime = (playerState.length - (playerState.normalizedTime * playerState.length));

        return BattleAI.Instance.GetAnimator().GetCurrentAnimatorStateInfo(0).length / playerRemainingAnimTime;
    }

    public StanceType PlayerStance() {
        return BattleP1.Instance.currentStance;
    }

    /// <summary>
    /// Takes the first stance, in the enum's declared order, that is neither None nor the AI's
    /// stance.
    /// </summary>
    public StanceType NotAiStance() {
        return System.Enum.GetValues(typeof(StanceType)).Cast<StanceType>()
              .First(stance => stance != StanceType.None && stance != BattleAI.Instance.currentStance);
    }

    /// <summary>
    /// With Upper, Normal and Lower all selectable, excluding two stances still leaves at least
    /// one, so First always finds a match.
    /// </summary>
    public StanceType FreeStance() {
        return System.Enum.GetValues(typeof(StanceType)).Cast<StanceType>()
                .First(stance => stance != StanceType.None
                    && stance != BattleP1.Instance.currentStance
                    && stance != BattleAI.Instance.currentStance);
    }

    // dodge and movement
    public bool CanMove(int faceDirection, int moveDirection) {
        // faceDirection -1 means the player and any other value the enemy. With borders -3 and 3
        // the player may occupy -2 to 3 and the enemy -3 to 2, so the border slot next to each
        // side's start stays free for the opponent.
        if (faceDirection == -1) {
            if((playerPosition == locationBorderNegative + 1 && moveDirection == 1)
                || (playerPosition == locationBorderPositive && moveDirection == -1)) {
                return false;
            }
            return true;
        } else {
            if ((enemyPosition == locationBorderPositive - 1 && moveDirection == 1)
                || (enemyPosition == locationBorderNegative && moveDirection == -1)) {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Steps by faceDirection * moveDirection without checking the borders; CanMove is the check.
    /// Slot 0 is stepped over: a player at 1 with moveDirection 1 goes to 0 and then -1.
    /// </summary>
    public void ConsiderMovement(int faceDirection, int moveDirection) {
        if(faceDirection == -1) {
            playerPosition += faceDirection * moveDirection;

            if(playerPosition == 0) {
                playerPosition += faceDirection * moveDirection;
            }
        } else {
            enemyPosition += faceDirection * moveDirection;

            if (enemyPosition == 0) {
                enemyPosition += faceDirection * moveDirection;
            }
        }
    }

    public void LowStaminaAlert() {
        // Only switched on here; the setup methods switch it off again.
        staminaLowP1.SetActive(true);
    }

    /// <summary>
    /// Bleed deaths play the "Death Bleed" animation instead of a random knockout.
    /// </summary>
    public void BleedDeathP1() {
        DeathP1(true);
    }

    public void BleedDeathAI() {
        DeathAI(true);
    }

    /// <summary>
    /// Old listeners are cleared so only one transition fires when the result alert disables. A
    /// knockout sets the loser's health fill to 0, which decides the winner here. If the winner's
    /// IsWin() is already true the battle ends; otherwise a win is recorded and the next round
    /// follows.
    /// </summary>
    public void EndRound() {
        AlertScript alert = alertRoundResult.GetComponent<AlertScript>();
        alert.onDisable.RemoveAllListeners();
        alertRoundResult.gameObject.SetActive(true);

        if (isDraw) {
            alert.onDisable.AddListener(NextRound);
        } else if (healthFillP1.fillAmount > 0) {
            if (winsP1.IsWin()) {
                alert.onDisable.AddListener(EndBattle);
                MainManager.Instance.playerWonBattle = true;
            } else {
                winsP1.SetWin();
                alert.onDisable.AddListener(NextRound);
            }
        } else {
            if (winsAI.IsWin()) {
                alert.onDisable.AddListener(EndBattle);
                MainManager.Instance.playerWonBattle = false;
            } else {
                winsAI.SetWin();
                alert.onDisable.AddListener(NextRound);
            }
        }
    }

    private void EndBattle() {
        MainManager.Instance.GoToProcess(MainManager.GameProcess.EndBattle);
    }

    private void NextRound() {
        MainManager.Instance.GoToProcess(MainManager.GameProcess.NextRound);
    }
    
    private void DeathP1(bool fromBleed=false) {
        // isDraw becomes true when the round had already stopped, e.g. the AI was knocked out
        // earlier in the same exchange, or time ran out.
        isDraw = !roundOn;
        roundOn = false;
        allControls.SetActive(false);
        healthFillP1.fillAmount = 0;

        ResourcesManager.Instance.StopRound();

        alertBreak.text = "K.O.";
        alertRoundResult.text = txtNameAI.text + " WINS";   // thats a lie if its a draw
        if (isDraw) {
            alertRoundResult.text = "DRAW";
        }
        alertBreak.gameObject.SetActive(true);

        if(fromBleed) {
            BattleP1.Instance.Die("Death Bleed", false);
            
        } else {
            // Random.Range(0, 2) picks "Death0" or "Death1".
            int deathVersion = Random.Range(0, 2);
            BattleP1.Instance.Die("Death" + deathVersion, true);
        }

        // Both warning sounds belong to the player's bars, so they are stopped when the player
        // falls.
        SoundManager.Instance.StopSound(SoundManager.Instance.lowHp);
        SoundManager.Instance.StopSound(SoundManager.Instance.lowStamina);

        BattleAI.Instance.Break(false);
    }

    /// <summary>
    /// Mirrors DeathP1 for the AI. The winner's Break(false) plays as the loser goes down.
    /// </summary>
    private void DeathAI(bool fromBleed=false) {
        isDraw = !roundOn;
        roundOn = false;
        allControls.SetActive(false);
        healthFillAI.fillAmount = 0;

        ResourcesManager.Instance.StopRound();

        alertBreak.text = "K.O.";
        alertRoundResult.text = txtNameP1.text + " WINS";        // thats a lie if its a draw
        if (isDraw) {
            alertRoundResult.text = "DRAW";
        }
        alertBreak.gameObject.SetActive(true);

        if(fromBleed) {
            BattleAI.Instance.Die("Death Bleed", false);
        } else {
            int deathVersion = Random.Range(0, 2);
            BattleAI.Instance.Die("Death" + deathVersion, true);
        }
        BattleP1.Instance.Break(false);
    }

    /// <summary>
    /// A timeout is always a draw. Both actors break with true, unlike the false a knockout passes
    /// to the winner.
    /// </summary>
    private void TimesUp() {
        isDraw = true;
        roundOn = false;
        allControls.SetActive(false);

        ResourcesManager.Instance.StopRound();

        alertBreak.text = "TIME OUT";
        alertRoundResult.text = "DRAW";
        alertBreak.gameObject.SetActive(true);

        BattleAI.Instance.Break(true);
        BattleP1.Instance.Break(true);
    }

    /// <summary>
    /// Stops LockAllButtons along with any other coroutine on this component.
    /// </summary>
    private void OnDisable() {
        StopAllCoroutines();
    }
}
