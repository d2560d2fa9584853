/*
 * Runs the in-stunt heads-up display. It listens for broadcasts about challenges, popups, pausing,
 * settings and stunt phases, and for each one changes what StuntCommon's inStuntHud shows or
 * allows. Start links the HUD's button events to car input and special-use calls, and reads the
 * selected stunt's measure and type once. While the HUD is visible, Update refreshes permits,
 * damage, the speed needle and the score from the current challenge each frame. Coroutines play
 * the success and fail endings and the timed Hire the Stig offer, and a Play or Restart broadcast
 * stops them all.
 */
using UnityEngine;
using System.Collections;

public class StuntHUD : CustomMonoBehaviour, IBroadcastListener
{
/// <summary>
/// Localised text shown instead of a number when the permit count is one million or more; Start
/// fills it in.
/// </summary>
private string unlimitedstring = string.Empty;

/// <summary>
/// Static handle set in Start and cleared in OnDestroy, so comp and go are null before Start and
/// after the object is destroyed.
/// </summary>
private static StuntHUD m_Component;
private static GameObject m_GameObject = null;

/// <summary>
/// Intro and Update use this with m_Stunttype to decide whether the extra bar and its two extra
/// values are used.
/// </summary>
private Stunt.Measure m_Measure;
private Stunt.StuntType m_Stunttype;
private Challenge m_Challenge;

/// <summary>
/// Title bar height saved at Intro; Play and Restart put it back after FailCoroutine has slid the
/// bar down.
/// </summary>
private float m_TitleBarY;

/// <summary>
/// Routes each broadcast by its name; names not listed here fall through, and every path returns
/// false.
/// </summary>
bool IBroadcastListener.Listen(IBroadcast broadcast)
{
	if (broadcast.name == "ChallengeManagerBroadcast")
	{
		ChallengeManagerBroadcast.Content content = (ChallengeManagerBroadcast.Content)(int)broadcast.content;
		// The zero value takes the challenge now current in ChallengeManager, so Update starts
		// reading its measurements; DeactivatedChallenge clears it, and score updates stop.
		if ((int)content == 0)
		{
			m_Challenge = ChallengeManager.comp.currentChallenge;
		}
		else if (content == ChallengeManagerBroadcast.Content.DeactivatedChallenge)
		{
			m_Challenge = null;
		}
	}
	else if (broadcast.name == "PopupBoxBroadcast") // Challenge Select
	{
		PopupBoxBroadcast.Content content = (PopupBoxBroadcast.Content)broadcast.content;

		// While a popup is open (action zero) the HUD is disabled; Closed enables it again.
		if ((int)content.action == 0)
		{
			StuntCommon.comp.inStuntHud.disabled = true;
		}
		else if (content.action == PopupBoxBroadcast.Action.Closed)
		{
			StuntCommon.comp.inStuntHud.disabled = false;
		}
	}
	else if (broadcast.name == "PauseStateChangedBroadcast")
	{
		bool paused = (bool)broadcast.content;
		if (paused == false) //run
		{
			// On unpause only, the digital buttons are shown again exactly when the control type
			// is TouchButtons.
			StuntCommon.comp.inStuntHud.showDigitalButtons = Settings.comp.controlType == Settings.ControlType.TouchButtons;
		}
	}
	else if (broadcast.name == "StuntBroadcast") // Stunt Intro
	{
		StuntBroadcast.Content content = (StuntBroadcast.Content)(int)broadcast.content;
		if (content == StuntBroadcast.Content.Intro)
		{
			this.UpdateTitle();
			this.UpdatePermits();
			this.UpdateBest();
			// Intro shows the bars without the driving controls; Play and Restart turn this back
			// off.
			StuntCommon.comp.inStuntHud.showBarsOnly = true;
			if (m_Measure == Stunt.Measure.points)
			{
				//make sure what we are seeing is whats being updated. (Collecting challenge category)
				if (m_Stunttype == Stunt.StuntType.Collectemup)
				{
					// In a collecting stunt the extra bar holds a time label and a pickups label;
					// Update fills extra2 and extra4 from measurement slots 2 and 3.
					StuntCommon.comp.inStuntHud.showExtraBar = true;
					StuntCommon.comp.inStuntHud.extra1 = Dravevia.TextHandler.GetString("timeMess");
					StuntCommon.comp.inStuntHud.extra3 = Dravevia.TextHandler.GetString("cogsMess");

					// Stunts 25 and 26 replace only the pickups label; the time label stays.
					if (Game.comp.selectedStunt == 25)//halloween
						StuntCommon.comp.inStuntHud.extra3 = Dravevia.TextHandler.GetString("pumpkinpickupsMess");
					if (Game.comp.selectedStunt == 26)//christmas
						StuntCommon.comp.inStuntHud.extra3 = Dravevia.TextHandler.GetString("presentpickupsMess");
				}
				else
				{
					StuntCommon.comp.inStuntHud.showExtraBar = false;
				}
			}
			else
			{
				StuntCommon.comp.inStuntHud.showExtraBar = false;
			}

			StuntCommon.comp.inStuntHud.hidden = false;
			// Saved once the HUD is visible; FailCoroutine slides the bar down from this value,
			// and the next Play restores it.
			m_TitleBarY = StuntCommon.comp.inStuntHud.titleBarY;
		}
		if (content == StuntBroadcast.Content.Play || content == StuntBroadcast.Content.Restart)
		{
			this.UpdateTitle();
			this.UpdatePermits();
			this.UpdateBest();
			StuntCommon.comp.inStuntHud.showBarsOnly = false;
			StuntCommon.comp.inStuntHud.showDigitalButtons = Settings.comp.controlType == Settings.ControlType.TouchButtons;
			StuntCommon.comp.inStuntHud.showPedalButtons = true;
			StuntCommon.comp.inStuntHud.showPauseButton = true;
			// Clears any Success or Fail result left from the last attempt.
			StuntCommon.comp.inStuntHud.result = InStuntHud.Result.None;
			StuntCommon.comp.inStuntHud.titleBarY = m_TitleBarY;

			UpdateSpecialButton();
			// The special button starts disabled even when it is shown; the start lights' onGreen
			// handler enables it.
			StuntCommon.comp.inStuntHud.specialButtonDisabled = true;

			// Cancels any ending, delayed-hide or Hire the Stig coroutine left from the previous
			// attempt, so none of them can hide or change the HUD of the new run.
			StopAllCoroutines();
			int numPasses = PlayerProgress.GetHireTheStigCount();
			// The Hire the Stig offer needs at least one pass and needs PlayerProgress to report
			// that offering one is appropriate.
			if (numPasses > 0 && PlayerProgress.IsItAppropriateToPresentALevelPass() == true)
				StartCoroutine(HireTheStigButtonCoroutine());
			
			StuntCommon.comp.inStuntHud.hidden = false;
		}

		if (content == StuntBroadcast.Content.Completed)
		{
			// In goal play, a completed stunt plays the fail ending unless the last reward was for
			// beating the standard goal.
			if ( Game.comp.IsPlayingGoal() == true && RewardHandler.GetLastReward() != RewardHandler.rewardFlags.R_BEATENSTANDARDGOAL )
				StartCoroutine(FailCoroutine());
			else
				StartCoroutine(SuccessCoroutine());						
		}
		else if (content == StuntBroadcast.Content.Failed)
		{
			StartCoroutine(FailCoroutine());
		}
	}
	else if (broadcast.name == "SettingsMenuBroadcast")
	{
		SettingsMenuBroadcast.Content content = (SettingsMenuBroadcast.Content)(int)broadcast.content;

		// As with popups, the zero value disables the HUD and Closed enables it; other values
		// change nothing.
		if ((int)content == 0)
		{
			StuntCommon.comp.inStuntHud.disabled = true;
		}
		else if (content == SettingsMenuBroadcast.Content.Closed)
		{
			StuntCommon.comp.inStuntHud.disabled = false;
		}
		else
		{
		}
	}

	return false;
}

public static GameObject go
{
	get
	{
		return m_GameObject;
	}
}

public static StuntHUD comp
{
	get
	{
		return m_Component;
	}
}

protected virtual void Start()
{
	// Registers this instance as the static one; a later instance's Start would overwrite it.
	m_GameObject = this.gameObject;
	m_Component = this;

	// The broadcast names that Listen handles.
	this.broadcasts = new string[]
	{
		"SettingsMenuBroadcast",
		"ChallengeManagerBroadcast",
		"PopupBoxBroadcast",
		"StuntBroadcast",
		"PauseStateChangedBroadcast"
	};
	this.listenToBroadcasts = true;

	unlimitedstring = Dravevia.TextHandler.GetString("infiniteMess");

	//register inStuntHud clicking..
	StuntCommon.comp.inStuntHud.onPauseButtonReleased += delegate()
	{
		//switch to pause menu
		BroadcastManager.comp.QueueBroadcast(new StuntHUDBroadcast(StuntHUDBroadcast.Content.Pause));
	};

	// Pedals are ignored while flying under Accelerometer control; otherwise they set full forward
	// or reverse vertical input, and the accelerator also tells EnginePlayer.
	StuntCommon.comp.inStuntHud.onAcceleratorButtonDown += delegate()
	{
		if (Settings.comp.controlType != Settings.ControlType.Accelerometer || !Car.comp.isFlying)
		{
			Car.comp.inputVertical = 1f;
			EnginePlayer.SetAccelerating(true);
		}
	};

	StuntCommon.comp.inStuntHud.onAcceleratorButtonReleased += delegate()
	{
		if (Settings.comp.controlType != Settings.ControlType.Accelerometer || !Car.comp.isFlying)
		{
			Car.comp.inputVertical = 0f;
			EnginePlayer.SetAccelerating(false);
		}
	};

	StuntCommon.comp.inStuntHud.onBrakeButtonDown += delegate()
	{
		if (Settings.comp.controlType != Settings.ControlType.Accelerometer || !Car.comp.isFlying)
			Car.comp.inputVertical = -1f;
	};

	StuntCommon.comp.inStuntHud.onBrakeButtonReleased += delegate()
	{
		if (Settings.comp.controlType != Settings.ControlType.Accelerometer || !Car.comp.isFlying)
			Car.comp.inputVertical = 0f;
	};

	// One press begins use of all four equipped special slots, each with its own control value
	// from PlayerProgress.
	StuntCommon.comp.inStuntHud.onSpecialButtonPressed += delegate()
	{
		// Attempt to start the special sequences...
		SpecialType.comp.BeginUse( 0, PlayerProgress.m_SpecialType[0], PlayerProgress.m_SpecialTypeControlVar[0] );
		SpecialType.comp.BeginUse( 1, PlayerProgress.m_SpecialType[1], PlayerProgress.m_SpecialTypeControlVar[1] );
		SpecialType.comp.BeginUse( 2, PlayerProgress.m_SpecialType[2], PlayerProgress.m_SpecialTypeControlVar[2] );
		SpecialType.comp.BeginUse( 3, PlayerProgress.m_SpecialType[3], PlayerProgress.m_SpecialTypeControlVar[3] );
	};

	StuntCommon.comp.inStuntHud.onSpecialButtonDown += delegate()
	{
		// In case special needs continued input
		SpecialType.comp.ContinueUse();
	};

	// Release ends use, then hides the button after half a second unless slot 0 holds S_Ram.
	StuntCommon.comp.inStuntHud.onSpecialButtonReleased += delegate()
	{
		SpecialType.comp.EndUse();

		// Apply this transition only if the current special is an appropriate one...
		bool doHide = true;
		if(PlayerProgress.m_SpecialType[0] == CarPartData.specialType.S_Ram)
			doHide = false;

		if (doHide == true)
			StartCoroutine(HideSpecialButtonAfterDelay(0.5f));
	};

	// The steering buttons set horizontal input to -1 or 1, and release sets it back to 0, whether
	// or not the car is flying.
	StuntCommon.comp.inStuntHud.onLeftButtonDown += delegate()
	{
		Car.comp.inputHorizontal = -1f;
	};

	StuntCommon.comp.inStuntHud.onLeftButtonReleased += delegate()
	{
		Car.comp.inputHorizontal = 0f;
	};

	StuntCommon.comp.inStuntHud.onRightButtonDown += delegate()
	{
		Car.comp.inputHorizontal = 1f;
	};

	StuntCommon.comp.inStuntHud.onRightButtonReleased += delegate()
	{
		Car.comp.inputHorizontal = 0f;
	};

	// Up and down act only while flying, and they write the same inputVertical as the pedals.
	StuntCommon.comp.inStuntHud.onUpButtonDown += delegate()
	{
		if (Car.comp.isFlying)
			Car.comp.inputVertical = 1f;
	};

	StuntCommon.comp.inStuntHud.onUpButtonReleased += delegate()
	{
		if (Car.comp.isFlying)
			Car.comp.inputVertical = 0f;
	};

	StuntCommon.comp.inStuntHud.onDownButtonDown += delegate()
	{
		if (Car.comp.isFlying)
			Car.comp.inputVertical = -1f;
	};

	StuntCommon.comp.inStuntHud.onDownButtonReleased += delegate()
	{
		if (Car.comp.isFlying)
			Car.comp.inputVertical = 0f;
	};

	//	register start lights events..
	StuntCommon.comp.startLights.onRedAmber += delegate()
	{
	};

	// Enables the special button at green only if UpdateSpecialButton decided to show it.
	StuntCommon.comp.startLights.onGreen += delegate()
	{
		if (StuntCommon.comp.inStuntHud.showSpecialButton == true)
			StuntCommon.comp.inStuntHud.specialButtonDisabled = false;
	};

	StuntCommon.comp.startLights.onSequenceEnded += delegate()
	{
		StuntCommon.comp.startLights.Hide();
	};

	// A tap removes the offer and spends one pass through HireTheStig.
	StuntCommon.comp.inStuntHud.onHireStigButtonReleased += delegate()
	{
		StuntCommon.comp.inStuntHud.showHireStigButton = false;
		HireTheStig();
	};

	// Both values stay fixed from here on; changing the selected stunt later does not update them.
	m_Measure = StuntDataManager.GetStuntMeasure( (int)Game.comp.selectedStunt );
	m_Stunttype = StuntDataManager.GetStuntType( (int)Game.comp.selectedStunt ); //used for collecting challenges (10 cogs photo one may require two values 1.cogs 2.timer)
}

protected virtual void Update()
{
	// Nothing is refreshed while the HUD is hidden, for example two seconds into SuccessCoroutine.
	if (StuntCommon.comp.inStuntHud.hidden == false)
	{
		this.UpdatePermits();

		// update damage bar
		{
			// Read as a percentage: 50 gives "50%" and a colour halfway between none and full, and
			// values over 100 keep the full colour.
			float damage = Car.comp.GetCarDamagePercentage();
			StuntCommon.comp.inStuntHud.damage = damage.ToString("F0") + "%";
			StuntCommon.comp.inStuntHud.damageColour = Color.Lerp(Dravevia.UIColours.DAMAGE_NONE, Dravevia.UIColours.DAMAGE_FULL, Mathf.Clamp01(damage*0.01f));
		}

		// update speed needle
		{
			float speed = Car.comp.carSpeed.kilometresPerHour;
			float maxSpeed = 360f;
			// 180 km/h gives 0.5 and a rotation of -135 degrees; 360 km/h and above pin the needle
			// at -270.
			float normSpeed = Mathf.Clamp01(speed / maxSpeed);
			float rotation = Mathf.Lerp(0,-270f,normSpeed);
			StuntCommon.comp.inStuntHud.needleRotation = rotation;
		}
		
		// Update player score..
		if(m_Challenge != null)
		{
			// Every branch shows measurement[0] as the score; collecting stunts also copy slots 2
			// and 3 into the extra values.
			if( m_Measure == Stunt.Measure.points )
			{
				//make sure what we are seeing is whats being updated. (Collecting challenge category)
				if (m_Stunttype == Stunt.StuntType.Collectemup)
				{
					StuntCommon.comp.inStuntHud.score = m_Challenge.stuntMechanism.measurement[0];
					StuntCommon.comp.inStuntHud.extra2 = m_Challenge.stuntMechanism.measurement[2];
					StuntCommon.comp.inStuntHud.extra4 = m_Challenge.stuntMechanism.measurement[3];
				}
				else
				{
					StuntCommon.comp.inStuntHud.score = m_Challenge.stuntMechanism.measurement[0];
				}
			}
			else
			{
				StuntCommon.comp.inStuntHud.score = m_Challenge.stuntMechanism.measurement[0];
			}
		}
	}
}

protected virtual void OnDestroy()
{
	// Stops listening and clears the statics, so comp and go return null afterwards.
	this.listenToBroadcasts = false;
	m_GameObject = null;
	m_Component = null;
}

/// <summary>
/// A Play or Restart broadcast cancels a pending hide through StopAllCoroutines.
/// </summary>
IEnumerator HideSpecialButtonAfterDelay(float delay)
{
	yield return new WaitForSeconds(delay);
	StuntCommon.comp.inStuntHud.showSpecialButton = false;
}

/// <summary>
/// Takes one from the pass count, records the pass use, opens the confirmation popup and queues a
/// HireTheStig broadcast for other listeners.
/// </summary>
void HireTheStig()
{
	int numPasses = PlayerProgress.GetHireTheStigCount();
	PlayerProgress.SetHireTheStigCount(numPasses-1);
	PlayerProgress.ActOnUseOfLevelPass();
	StuntCommon.comp.levelPassUsedPopup.Open();
	BroadcastManager.comp.QueueBroadcast(new StuntHUDBroadcast(StuntHUDBroadcast.Content.HireTheStig));
}

/// <summary>
/// Returns 0 when StuntCommon or its lights are gone, which UpdatePermits treats the same as the
/// start of the sequence.
/// </summary>
public static float GetStartLightStage()
{
	// This item may already be destroyed while exiting the stunt, since its objects are re-used...
	if ((StuntCommon.comp != null) && (StuntCommon.comp.startLights != null))
		return StuntCommon.comp.startLights.stage;

	return 0;
}
/// <summary>
/// Shows the lights, resets the sequence and starts it, in that order.
/// </summary>
public static void ZeroStartLights()
{
	StuntCommon.comp.startLights.Show();
	StuntCommon.comp.startLights.ResetSequence();
	StuntCommon.comp.startLights.StartSequence();
}

/// <summary>
/// Hides every control and shows Success, then after two seconds hides the whole HUD, which also
/// stops Update's refresh.
/// </summary>
IEnumerator SuccessCoroutine()
{
	StuntCommon.comp.inStuntHud.showHireStigButton = false;
	StuntCommon.comp.inStuntHud.showDigitalButtons = false;
	StuntCommon.comp.inStuntHud.showPedalButtons = false;
	StuntCommon.comp.inStuntHud.showSpecialButton = false;
	StuntCommon.comp.inStuntHud.showPauseButton = false;
	StuntCommon.comp.inStuntHud.result = InStuntHud.Result.Success;
	yield return new WaitForSeconds(2.0f);
	StuntCommon.comp.inStuntHud.hidden = true;
}

/// <summary>
/// Hides the controls and shows Fail, but the HUD stays visible; after half a second the title bar
/// eases 80 units down from m_TitleBarY over about one second of frame time.
/// </summary>
IEnumerator FailCoroutine()
{
	StuntCommon.comp.inStuntHud.showHireStigButton = false;
	StuntCommon.comp.inStuntHud.showDigitalButtons = false;
	StuntCommon.comp.inStuntHud.showPedalButtons = false;
	StuntCommon.comp.inStuntHud.showSpecialButton = false;
	StuntCommon.comp.inStuntHud.showPauseButton = false;
	StuntCommon.comp.inStuntHud.result = InStuntHud.Result.Fail;
	yield return new WaitForSeconds(0.5f);

	float t = 0;
	while (t < 1)
	{
		StuntCommon.comp.inStuntHud.titleBarY = Mathf.SmoothStep(m_TitleBarY, m_TitleBarY - 80.0f, t);
		t += Time.deltaTime;
		yield return null;
	}
	yield return null;
}

/// <summary>
/// Shows the offer with the pass count, such as "x3", for four seconds, then hides it.
/// </summary>
IEnumerator HireTheStigButtonCoroutine()
{
	// display Hire the Stig button
	StuntCommon.comp.inStuntHud.showHireStigButton = true;
	int count = PlayerProgress.GetHireTheStigCount();
	StuntCommon.comp.inStuntHud.hireStigCount = "x" + count;
	yield return new WaitForSeconds(4.0f);

	StuntCommon.comp.inStuntHud.showHireStigButton = false;
}

/// <summary>
/// Sets the HUD title to the target string in upper case.
/// </summary>
void UpdateTitle()
{
	// use self to show which challenge
	string target = StuntDataManager.GetTargetString();
	StuntCommon.comp.inStuntHud.title = target.ToUpper();
}

/// <summary>
/// Passes the text, display time and colour to the HUD's above-car text.
/// </summary>
public void InitialiseAboveCarText(string text, float time, Color col)
{
	StuntCommon.comp.inStuntHud.abovecartextstring = text;
	StuntCommon.comp.inStuntHud.abovecartexttime = time;
	StuntCommon.comp.inStuntHud.abovecartextcolor = col;
}

/// <summary>
/// Shows the unlimited text at one million permits or more; otherwise shows the count, one higher
/// until the start lights are far enough along.
/// </summary>
void UpdatePermits()
{
	int numPermits = PlayerProgress.GetRacePermits();

	if (numPermits >= 1000000)
	{
		StuntCommon.comp.inStuntHud.permits = unlimitedstring;
	}
	else
	{
		int racepermits = (int)PlayerProgress.GetRacePermits();
		float startlightstage = GetStartLightStage();

		// The stage is shifted down by 1, clamped at 0, scaled by 1.5 and capped at 1: stage 1.4
		// gives 0.6, so the count shown is one higher, while stage 2 gives 1, so the real count is
		// shown. The switch happens near stage 1.67.
		startlightstage--;
		if (startlightstage < 0)
			startlightstage = 0;
		
		startlightstage *= 1.5f;
		if (startlightstage>1)
			startlightstage = 1;
		if (startlightstage != 1)
			racepermits+=1;

		StuntCommon.comp.inStuntHud.permits = "x" + racepermits;
	}
}

/// <summary>
/// Hides the best in goal and FC play; otherwise shows the personal best for the selected stunt and
/// challenge in upper case.
/// </summary>
void UpdateBest()
{
	// use self to show which stunt
	if (Game.comp.IsPlayingGoal() == true || Game.comp.IsPlayingFC())
	{
		StuntCommon.comp.inStuntHud.showBest = false;
	}
	else
	{
		string currentPersonalBest = StuntDataManager.GetCurrentPersonalBestString(Game.comp.selectedStunt, Game.comp.selectedChallenge);

		StuntCommon.comp.inStuntHud.best = currentPersonalBest.ToUpper();
		StuntCommon.comp.inStuntHud.showBest = true;
	}
}

/// <summary>
/// Shows the special button if any of the four equipped slots needs one; the checks stop at the
/// first slot that does.
/// </summary>
void UpdateSpecialButton()
{
	bool showSpecialButton = SpecialType.NeedsButton(PlayerProgress.m_SpecialType[0]);  // refers to the first equipped special type.
	if (showSpecialButton == false)
	{
		showSpecialButton = SpecialType.NeedsButton(PlayerProgress.m_SpecialType[1]);
		if (showSpecialButton == false)
		{
			showSpecialButton = SpecialType.NeedsButton(PlayerProgress.m_SpecialType[2]);
			if (showSpecialButton == false)
			{
				showSpecialButton = SpecialType.NeedsButton(PlayerProgress.m_SpecialType[3]);
			}
		}
	}
	
	StuntCommon.comp.inStuntHud.showSpecialButton = showSpecialButton;
}
}
