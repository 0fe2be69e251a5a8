using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Player fighter. Button presses and animation events only set animator bools and flags. Update
/// and LateUpdate act on them once the animator reaches the matching state, and MoveInDirection
/// slides the fighter along local z in step with the clip.
/// </summary>
public class BattleP1 : MonoBehaviour
{
	//---------- GETTERS AND SETTERS----------

	private static BattleP1 _instance;
	Animator anim;
	StanceType stanceRequested;
	AnimatorStateInfo currentState;

	bool beginBlock;
	bool beginAtkStandart;
	bool beginAtkHeavy;
	bool mustStepCloserWhenIdle;
	bool mustEnableButtonsWhenIdle;
	public bool mustEnableButtonsWhenEnemyIsIdle;

	bool mustSetAnimatorSpeed;
	bool waitOneFrame;
	bool waitOneFrameLate;

	public bool enemyIsIdle;

	float startZ;

	Coroutine moveRoutine;

	bool abandonMovement;
	bool abandonMovementAndStepAway;

	public bool mustNotifyIdleAsSoonAsIdle;

	//public mechanics
	public BattleEffects effects;
	public StanceType currentStance;
	int stepDirection = -1;
	public bool blockActive;
	public bool dodgeActive;
	public bool isHit;
	public bool isBreakBlock;
	bool isFemale;

	public static BattleP1 Instance {
		get {
			// Looked up once and cached. A destroyed instance compares equal to null, so it is
			// searched for again.
			if (_instance == null) {
				_instance = FindObjectOfType<BattleP1> ();
			}
			return _instance;
		}
	}

	void OnEnable()
	{
		if (anim == null) {
			anim = GetComponent<Animator> ();
		}
		// Break and OnAnimBlock can leave the speed at 0, so re-enabling always resumes at normal
		// speed.
		anim.speed = 1;
		effects = GetComponent<BattleEffects> ();

		//Clear variables
		moveRoutine = null;
		blockActive = false;
		dodgeActive = false;
		mustStepCloserWhenIdle = false;
		mustSetAnimatorSpeed = false;
	}
		
	//-----------------------ANIMATIONS PUBLIC FUNCTIONS---------------
	//getter
	public Animator GetAnimator() {
		return anim;
	}
	//setters
	public void SetFemale(bool yes) {
		isFemale = yes;
	}
	public void SetRuntimeAnimatorController(RuntimeAnimatorController ctrl) {
		// The local pose is saved and restored around the controller swap so the fighter keeps its
		// arena spot.
		Vector3 tempPos = transform.localPosition;
		Quaternion tempRot = transform.localRotation;
		anim.runtimeAnimatorController = ctrl;
		transform.localPosition = tempPos;
		transform.localRotation = tempRot;

		currentStance = StanceType.Normal;
		StanceAnimationUtility.Instance.InstantSwitch (anim, currentStance);
	}
	/// <summary>
	/// The running MoveInDirection consumes this flag. If it is still waiting it stops without
	/// moving; if it is mid-slide it snaps back to startZ.
	/// </summary>
	public void AbandonMovement() {
		isHit = false;
		abandonMovement = true;
	}

	//---------------------UPDATE---------------------
	void Update() {

		//inertia: when first enable anim, that frame and the following frame dont have enough info
		// so render 2 frames idle first before setting anim speed values
		// also cannot play through to the end of the frame when late update
		if (waitOneFrame) {
			// Set by GetHit. This Update is skipped, and LateUpdate skips this frame too, so the
			// hit speed is applied one frame later.
			waitOneFrame = false;
			mustSetAnimatorSpeed = true;
			return;
		}

		currentState = anim.GetCurrentAnimatorStateInfo(0);
		// One-shot, armed by OnBreakBlock and cleared as soon as Idle is seen.
		if (mustNotifyIdleAsSoonAsIdle && currentState.IsName("Idle")) {
			Debug.Log("Notifying Player Idle ASAP");
			mustNotifyIdleAsSoonAsIdle = false;
			BattleManager.Instance.NotifyPlayerIdle();
		}

		//if moved by other action, then not idle: true until next frame
		if (!currentState.IsName ("Idle") && anim.GetBool ("DODGE")) {
			// DODGE acts as a trigger: it is cleared once the animator has left Idle.
			anim.SetBool ("DODGE", false);
		}

		//she should wait until enemy is idle before enabling the Buttons
		if (mustEnableButtonsWhenEnemyIsIdle) {
			// While waiting for the enemy, all idle handling and stance switching below is
			// skipped.
			if (enemyIsIdle) {
				enemyIsIdle = false;
				mustEnableButtonsWhenEnemyIsIdle = false;
				BattleManager.Instance.EnableAllButtons ();
			}
			return;
		}

		//---------- MANAGING IDLE STATES ------------
		//any time idle
		if (currentState.IsName ("Idle")) {
			if (isHit) {
				isHit = false;
			}

			if (mustStepCloserWhenIdle) {
				//checking if boundaries met
				if (!BattleManager.Instance.CanMove(stepDirection, 1)) {
					mustStepCloserWhenIdle = false;
					return;
				}

				anim.SetBool ("Force CHARGE", true);
				// Force CHARGE is re-set every idle frame, but only one slide may run at a time.
				if (moveRoutine == null) {
					moveRoutine = StartCoroutine (MoveInDirection (1)); // ATK slide
				}
			} else if (anim.GetBool ("REWIND")) {
				// REWIND comes from a block release or a blocked attack. Reaching Idle ends it and
				// hands control back.
				anim.SetBool ("REWIND", false);
				dodgeActive = false;
				BattleManager.Instance.EnableAllButtons ();
				BattleManager.Instance.NotifyPlayerIdle ();
			} else if (mustEnableButtonsWhenIdle) {
				// Undoes the speed that LateUpdate set for the hit.
				anim.speed = 1;
				mustEnableButtonsWhenIdle = false;

				dodgeActive = false;
				BattleManager.Instance.EnableAllButtons ();
				BattleManager.Instance.NotifyPlayerIdle ();
			}
		}

		//not idle anymore
		if (!currentState.IsName ("Idle") && anim.GetBool("Force CHARGE")) {
			//ex when stepping closer interrupted by another action
			//(only other action is dodge, which steps closer too, but since the player have control it would turn up not rewind)
			anim.SetBool("Force CHARGE", false);
			// The step request is abandoned together with the bool, so it is not retried on the
			// next idle.
			mustStepCloserWhenIdle = false;
		}

		//---------- CHANGE STANCE IF IDLE AND SWITCH REQUESTED ------------
		if (StanceAnimationUtility.Instance.SwitchToStance(anim, stanceRequested)) {
			// Buttons stay locked for the length of the stance change. The request is reset to
			// None so the switch is not applied again.
			BattleManager.Instance.DisableAllButtons(StanceAnimationUtility.Instance.secToChangeStance);
			currentStance = stanceRequested;
			stanceRequested = StanceType.None;
			BattleManager.Instance.NotifyPlayerStance();
		}
	}

	void LateUpdate() {
		//the inertia: speed variables need 1 more frame to become effective
		if (waitOneFrameLate) {
			// Armed by GetHit and Die, so the speed change and input handling wait one more frame.
			waitOneFrameLate = false;
			return;
		}

		if (mustSetAnimatorSpeed) {
			mustSetAnimatorSpeed = false;
			anim.speed = BattleManager.Instance.AnimSpeedForPlayerHit ();
		}

		//----------BUTTON PRESS STUFF ------------------
		//consume inputs after all the grunt stuff done in the update above
		//in case the State of the Hero was just hit moments earlier

		//Begin block act
		if (beginBlock) {
			// Cleared after the animator has evaluated this frame, so BLK is seen for a single
			// evaluation.
			beginBlock = false;
			anim.SetBool ("BLK", false);
		}

		// Standard and heavy attacks send the same notification.
		if (beginAtkStandart) {
			beginAtkStandart = false;
			BattleManager.Instance.NotifyPlayerAttack ();
		}
		if (beginAtkHeavy) {
			beginAtkHeavy = false;
			BattleManager.Instance.NotifyPlayerAttack ();
		}
	}

	//-------------- BUTTON EVENTS -------------------
	//getting pressed first time
	public void OnButtonPressBlock() {
		beginBlock = true; //consume in the late frame
		dodgeActive = false;
		anim.SetBool("BLK", true);
	}


	//getting released
	public void OnButtonReleaseBlock() {
		blockActive = false;
		// REWIND sends the animator back to Idle. Speed 1 undoes the freeze from OnAnimBlock.
		anim.SetBool ("REWIND", true);
		anim.speed = 1;
	}


	/// <summary>
	/// Pushed back one step. Buttons stay locked until the enemy is idle, and idle is reported once
	/// this fighter is idle again.
	/// </summary>
	public void OnBreakBlock() {
		anim.speed = 1;
		isBreakBlock = true;
		BattleManager.Instance.ButtonsChangesWhenHit();
		blockActive = false;
		enemyIsIdle = false;
		mustNotifyIdleAsSoonAsIdle = true;
		mustEnableButtonsWhenEnemyIsIdle = true;
		if (moveRoutine == null) {
			// startZ is only captured when a new slide starts; a slide already running keeps its
			// own origin.
			startZ = transform.localPosition.z;
			moveRoutine = StartCoroutine (MoveInDirection (-1)); // move back
		}
	}

	//attack buttons
	public void OnButtonPressAtkStandart() {
		// Stamina is spent at the press, before the attack animation plays.
		ResourcesManager.Instance.UseStaminaForAttackP1 (currentStance, false);

		dodgeActive = false;
		beginAtkStandart = true;
		anim.SetBool ("ATK Standart", true);
	}

	public void OnButtonPressAtkHeavy() {
		ResourcesManager.Instance.UseStaminaForAttackP1 (currentStance, true);

		dodgeActive = false;
		beginAtkHeavy = true;
		effects.SetTrail (true);
		anim.SetBool ("ATK Heavy", true);
	}

	//dodge
	public void OnButtonPressDodge() {
		ResourcesManager.Instance.UseStaminaForDodgeP1 ();

		anim.SetBool("DODGE", true);
		dodgeActive = true;
		enemyIsIdle = false;
		mustEnableButtonsWhenEnemyIsIdle = true;
		if (moveRoutine == null) {
			startZ = transform.localPosition.z;
			moveRoutine = StartCoroutine (MoveInDirection (-1));
		}
	}

	//---------- ANIMATION EVENTS --------------
	public void OnAnimEquipSword() {
		effects.EquipSword ();
	}

	public void OnAnimReadyToFight() {
		BattleManager.Instance.FinishIntroPlayer ();
	}

	public void OnAnimBlock() {
		blockActive = true;
		dodgeActive = false;
		// Holds the block pose until release. OnButtonReleaseBlock restores the speed.
		anim.speed = 0f;
	}

	/// <summary>
	/// Animation event at the hit frame. The checks run in order: block break (same stance and
	/// enemy blocking), then miss on dodge, then hit. A broken block queues a step closer for the
	/// next idle instead of sliding now.
	/// </summary>
	public void OnAnimAtkSt() {

		anim.SetBool ("ATK Standart", false);

		//check if enemy succesfully block out of time window
		if (BattleManager.Instance.AreWeInTheSameStance () && BattleManager.Instance.IsEnemyBlocking ()) {
			BattleManager.Instance.EnemyBreakBlock (false);
			startZ = transform.localPosition.z;
			anim.SetBool ("REWIND", true);
			mustStepCloserWhenIdle = true;
			return;
		}

		if (BattleManager.Instance.IsEnemyDodging ()) {
			// miss! also play "miss" this effect will stop "heavy if was"
			SoundManager.Instance.PlaySound(SoundManager.Instance.miss);

			mustEnableButtonsWhenIdle = true;
			if (moveRoutine == null) {
				startZ = transform.localPosition.z;
				moveRoutine = StartCoroutine (MoveInDirection (1)); // ATK slide
			}
			return;
		} else {
			BattleManager.Instance.EnemyGetHit (false);

			startZ = transform.localPosition.z;
			mustEnableButtonsWhenIdle = true;
			if (moveRoutine == null) {
				startZ = transform.localPosition.z;
				moveRoutine = StartCoroutine (MoveInDirection (1)); // ATK slide
			}
		}
	}

	/// <summary>
	/// Same order as OnAnimAtkSt, with the heavy variants of the enemy calls.
	/// </summary>
	public void OnAnimAtkHeavy() {
		anim.SetBool ("ATK Heavy", false);
		SoundManager.Instance.PlaySound(isFemale ? SoundManager.Instance.heavyFemale : SoundManager.Instance.heavyMale);

		//check if enemy succesfully block out of time window
		if (BattleManager.Instance.AreWeInTheSameStance () && BattleManager.Instance.IsEnemyBlocking ()) {
			BattleManager.Instance.EnemyBreakBlock (true);
			startZ = transform.localPosition.z;
			anim.SetBool ("REWIND", true);
			mustStepCloserWhenIdle = true;
			return;
		}

		if (BattleManager.Instance.IsEnemyDodging ()) {
			// miss! also play "miss" this effect will stop "heavy if was"
			SoundManager.Instance.PlaySound(SoundManager.Instance.miss);

			mustEnableButtonsWhenIdle = true;
			if (moveRoutine == null) {
				startZ = transform.localPosition.z;
				moveRoutine = StartCoroutine (MoveInDirection (1)); // ATK slide
			}
			return;
		} else {
			BattleManager.Instance.EnemyGetHit (true);

			mustEnableButtonsWhenIdle = true;
			if (moveRoutine == null) {
				startZ = transform.localPosition.z;
				moveRoutine = StartCoroutine (MoveInDirection (1)); //ATK slide
			}
		}
	}

	public void GetHit() {

		//accual get hit
		anim.Play ("Hit");
		anim.speed = 1;
		isHit = true;


		anim.SetBool ("ATK Standart", false);
		anim.SetBool ("ATK Heavy", false);
		anim.SetBool ("BLK", false);
		anim.SetBool ("DODGE", false);
		anim.SetBool ("Force CHARGE", false);
		anim.SetBool ("REWIND", false);

		startZ = transform.localPosition.z;

		BattleManager.Instance.ButtonsChangesWhenHit ();
		mustEnableButtonsWhenIdle = true;
		blockActive = false;
		dodgeActive = false;
		waitOneFrame = true;
		waitOneFrameLate = true;
		if (moveRoutine == null) {
			// Only one slide may exist. A running one is told to stop on its next frame and start
			// a backward step instead.
			moveRoutine = StartCoroutine (MoveInDirection (-1));
		} else {
			abandonMovementAndStepAway = true;
		}
	}

	public void Die(string animClip, bool shouldMove = true) {
		anim.Play (animClip);
		anim.speed = 1;
		isHit = true;

		startZ = transform.localPosition.z;

		waitOneFrameLate = true;

		BattleManager.Instance.ButtonsChangesWhenHit ();
		mustEnableButtonsWhenIdle = true;
		SoundManager.Instance.PlaySound(isFemale ? SoundManager.Instance.deathFemale : SoundManager.Instance.deathMale);

		// The death clip plays in place.
		if (!shouldMove) {
			//tho in this case the move method (with the abort feat) wont be called at anyway
			//even with abort abilities
			return;
		}
		if (moveRoutine == null) {
			moveRoutine = StartCoroutine (MoveInDirection (-1));
		} else {
			abandonMovementAndStepAway = true;
		}
	}

	/// <summary>
	/// Stops every coroutine, including a slide in progress. stopAnim freezes the current pose.
	/// </summary>
	public void Break(bool stopAnim = false) {
		anim.speed = stopAnim ? 0 : 1;
		StopAllCoroutines ();
		moveRoutine = null;
	}

	public void OnAnimDeath() {
	}

	//----------------------SUPPORT FUNCTIONS--------------
	System.Collections.IEnumerator MoveInDirection(int direction) {
		yield return new WaitForEndOfFrame();

		if (!BattleManager.Instance.CanMove(stepDirection, direction)) {
			//example: ATK near the corner (stepDirection), the enemy get pushed back (stepDirection)
			//then using the CHARGE UP on the opposite direction would call this movement method
			//the condition of CanMove is nolonger true
			//this is supposed to also return to idle after this
			StopCoroutine(moveRoutine);
			moveRoutine = null;
			yield break;
		}

		// Timing comes from the action's clip, so the slide waits until the animator has left
		// Idle.
		yield return new WaitWhile (() => anim.GetCurrentAnimatorStateInfo (0).IsName ("Idle"));
		if (abandonMovement) {
			abandonMovement = false;
			StopCoroutine (moveRoutine);
			moveRoutine = null;
			yield break;
		}


		// anim still playing, use anim normalized time to calculate next position
		AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo(0);

		float initialStateTime = currentState.IsName ("Idle") ? 0 : currentState.normalizedTime;
		while (true) {
			currentState = anim.GetCurrentAnimatorStateInfo(0);
			if (currentState.IsName ("Idle")) {
				//idle found, but what idle?
				if (anim.GetBool ("DODGE")
					|| anim.GetBool ("Force CHARGE")) {
					//oh this dodge anim SLIDE back into idle! never mind i would wait
					//ok bzw this dancing is neccesary because at the end of this slide
					//even though you tried to force charge or dodge, inevitably it returns back to idle
					//so then this moving trail will always fail because the CanMove climbed up by 1 step
					yield return new WaitForEndOfFrame();
					continue;
				} else {
					//oh it's real
					break;
				}
			}

			// A clip that is just starting rebases both the origin and the time offset.
			if(initialStateTime < 0.01f)
			{
				//new start animation main movement
				startZ = transform.localPosition.z;
				initialStateTime = currentState.normalizedTime;
			}

			if (abandonMovement) {
				Debug.Log ("abandonMovement");
				abandonMovement = false;
				transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y, startZ);
				StopCoroutine (moveRoutine);
				moveRoutine = null;
				yield break;
			}
			if (abandonMovementAndStepAway) {
				Debug.Log ("abandonMovementAndStepAway");
				abandonMovementAndStepAway = false;
				transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y, startZ);
				StopCoroutine (moveRoutine);
				moveRoutine = StartCoroutine (MoveInDirection (-1));
				yield break;
			}

			//normalizedTime make sure no FPS latency lol
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y,
				Mathf.Lerp (startZ, startZ + direction * stepDirection * BattleManager.Instance.stepDistance,
					(currentState.normalizedTime - initialStateTime) / ((1f - initialStateTime) / 3.5f))); 
			yield return new WaitForEndOfFrame (); //the only thing preventing infinite loop during the play of "ATK or block animation"
		}

		//when back to idle, steps gain/lost should be consider (ex dodge + step back when player lost a step)
		BattleManager.Instance.ConsiderMovement(stepDirection, direction);
		StopCoroutine (moveRoutine);
		moveRoutine = null;
	}

	public void RequestStance(StanceType targetStance) {
		stanceRequested = targetStance;
	}

	void OnDisable() {
		// A stopped slide leaves moveRoutine set; OnEnable clears it.
		StopAllCoroutines ();
	}
}
