using UnityEngine;
using System.Linq;

/// <summary>
/// Single pause menu, reached through comp; it shows itself when pause state changes and wires the
/// pause and exit-confirm popups.
/// </summary>
public class PauseMenu : CustomMonoBehaviour, IBroadcastListener
{
	// A reference to this script which will be the only instance ever of PauseMenu
	// Access this from anywhere with: PauseMenu.comp
	private static PauseMenu m_Component;
	private static UnityEngine.GameObject m_GameObject = null;
	
	bool IBroadcastListener.Listen(IBroadcast broadcast)
	{
		if (broadcast.name == "PauseStateChangedBroadcast")
		{
			bool activeState = (bool)broadcast.content;
			// The broadcast content is the new pause state as a bool.
			gameObject.SetActiveRecursively( activeState );
			
			if (activeState)
			{
				// to stop multiple popups being opened
				if (PopupBox.isActivePopupBox == false)
				{
					StuntCommon.comp.pausePopupBox.Open();
				}
			}
			else
			{
			}
		}

		// Always returns false, whichever broadcast arrives.
		return false;
	}

	// Accessor for m_GameObject
	public static UnityEngine.GameObject go
	{
		get
		{
			return m_GameObject;
		}
	}
	
	public static PauseMenu comp
	{
		get 
		{
			return m_Component;
		}
	}
	
	/////////////// Monobehaviour functions /////////////////
	
	protected virtual void Start()
	{
		// Statics are set in Start, so comp and go are null for any caller before the first frame.
		m_GameObject = gameObject;
		
		// Initialise m_Component to this instance
		m_Component = this;
	
		// The helper is attached at once, so this listener is live even after the object is
		// deactivated below.
		m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new string[] {"StuntBroadcast", "PauseStateChangedBroadcast"});
		m_BroadcastListenerHelper.Attach();

		// Hidden at start; PauseStateChangedBroadcast turns it back on.
		gameObject.SetActiveRecursively( false );
	
		// set up popupbox delegates for use
		StuntCommon.comp.pausePopupBox.onBack += delegate
		{
			// make popupbox inactive
			StuntCommon.comp.pausePopupBox.Close();
			// now broadcast the back message
			BroadcastManager.comp.QueueBroadcast(new PauseMenuBroadcast(PauseMenuBroadcast.Content.Continue));
		};
		// Restart records the current goal or stunt as last played and adds to its failed count,
		// as leaving to the main menu does.
		StuntCommon.comp.pausePopupBox.onRestart += delegate
		{
			// make popupbox inactive
			StuntCommon.comp.pausePopupBox.Close();
			// now broadcast the restart message
			BroadcastManager.comp.QueueBroadcast(new PauseMenuBroadcast(PauseMenuBroadcast.Content.Restart));
			
			if (Game.comp.IsPlayingGoal())
			{
				PlayerProgress.SetLastGoalPlayed(Game.comp.selectedGoal);
				PlayerProgress.UpdateLastGoalFailedCount(Game.comp.selectedGoal);
			}
			else
			{
				PlayerProgress.SetLastStuntPlayed((int)Game.comp.selectedStunt);
				PlayerProgress.UpdateLastStuntFailedCount((int)Game.comp.selectedStunt, (int)Game.comp.selectedChallenge);
			}
				
			AnalyticsAbortMessage();
		};
		StuntCommon.comp.pausePopupBox.onSettings += delegate
		{
			// make popupbox inactive
			StuntCommon.comp.pausePopupBox.Close();
			// now broadcast the settings message
			BroadcastManager.comp.QueueBroadcast(new PauseMenuBroadcast(PauseMenuBroadcast.Content.Settings));
		};
		// Car setup and main menu do not leave at once; they go through the exit-confirm popup,
		// which reads content to know where to go.
		StuntCommon.comp.pausePopupBox.onCarSetup += delegate
		{
			// make popupbox inactive
			StuntCommon.comp.pausePopupBox.Close();
			// copy this info to the exit popup dialog
			StuntCommon.comp.pauseExitConfirmPopupBox.content = PauseExitConfirmPopupBox.Content.CarSetup;
			StuntCommon.comp.pauseExitConfirmPopupBox.Open();
		};
		StuntCommon.comp.pausePopupBox.onMainMenu += delegate
		{
			// make popupbox inactive
			StuntCommon.comp.pausePopupBox.Close();
			// copy this info to the exit popup dialog
			StuntCommon.comp.pauseExitConfirmPopupBox.content = PauseExitConfirmPopupBox.Content.MainMenu;
			StuntCommon.comp.pauseExitConfirmPopupBox.Open();
		};
		StuntCommon.comp.pauseExitConfirmPopupBox.onOk += delegate
		{
			// make exit popup inactive
			StuntCommon.comp.pauseExitConfirmPopupBox.Close();
			
			// Only main menu updates play progress; going to the garage sends only the abort
			// analytics.
			if (StuntCommon.comp.pauseExitConfirmPopupBox.content == PauseExitConfirmPopupBox.Content.MainMenu)
			{
				BroadcastManager.comp.QueueBroadcast(new PauseMenuBroadcast(PauseMenuBroadcast.Content.MainMenu));
				AnalyticsAbortMessage();
				
				if (Game.comp.IsPlayingGoal())
				{
					PlayerProgress.SetLastGoalPlayed(Game.comp.selectedGoal);
					PlayerProgress.UpdateLastGoalFailedCount(Game.comp.selectedGoal);
				}
				else
				{
					PlayerProgress.SetLastStuntPlayed((int)Game.comp.selectedStunt);
					PlayerProgress.UpdateLastStuntFailedCount((int)Game.comp.selectedStunt, (int)Game.comp.selectedChallenge);
				}
			}
			else if (StuntCommon.comp.pauseExitConfirmPopupBox.content == PauseExitConfirmPopupBox.Content.CarSetup)
			{
				BroadcastManager.comp.QueueBroadcast(new PauseMenuBroadcast(PauseMenuBroadcast.Content.Garage));
				AnalyticsAbortMessage();
			}
		};
		// Backing out of the confirm popup reopens the pause popup.
		StuntCommon.comp.pauseExitConfirmPopupBox.onBack += delegate
		{
		  // make exit popup inactive
			StuntCommon.comp.pauseExitConfirmPopupBox.Close();
			// now open pause menu
			StuntCommon.comp.pausePopupBox.Open();
		};
	}

	protected virtual void OnDestroy()
	{
		m_BroadcastListenerHelper.Detach();
	}
	
	protected virtual void OnEnable()
	{
	}
	
	protected virtual void OnDisable()
	{
	}
	
	/// <summary>
	/// Reports an abort for the goal being played, otherwise for the current stunt and challenge.
	/// </summary>
	private static void AnalyticsAbortMessage()
	{
		if (Game.comp.IsPlayingGoal())
		{
			Game.comp.analytics.GoalAbort(Goals.GetGoalTitleString(Game.comp.selectedGoal), Game.comp.selectedGoal);
		}
		else
		{
			int stuntType = (int)Game.comp.selectedStunt;
			int challengeType = (int)Game.comp.selectedChallenge;
			string stuntName = StuntDataManager.GetStuntName( stuntType );
			Game.comp.analytics.StuntAbort(stuntName, stuntType, challengeType);
		}
	}
}
