/*
 * Debug page with a column of text buttons that open all progress, wipe saved preferences, reset
 * spin-the-wheel state and quit the app, plus the system language shown at the top right. Start
 * sets the broadcast names and listening flag before base.Start. Listen disables input while a
 * popup is open and leaves the page on Back.
 */
using UnityEngine;
using System;
using Dravevia;

public class DebugMenuPage : NewMenuPage
{
	public NuiControlRenderer m_FontRenderer;
	
	private NuiContainer m_RootContainer;
	private NuiTextButton m_OpenAll;
	private NuiTextButton m_ResetSaveData;
	private NuiTextButton m_DecreasePermits;
	
	protected override void Start()
	{
		// Broadcast names are given here as string literals, and listening is switched on before
		// base.Start runs.
		broadcasts = new string[] { "WidgetBarBroadcast", "PopupBoxBroadcast" };
		listenToBroadcasts = true;
	
		CreatePage();
		
		base.Start();
	}
	
	protected override void OnDestroy()
	{
		listenToBroadcasts = false;
	}

	private void CreatePage()
	{
		// Each text button gets these three colours.
		Color[] colours = new Color[] { Color.white, Color.red, Color.black };
	
		float xPos = 0f;
		// The buttons step down by 110 from y = 280, landing at 280, 170, 60 and -50.
		float yPos = 280f;
		float yGap = 110f;		
		float scale = 1.3f;
		
		m_OpenAll = NuiTextButton.Create( null, m_FontRenderer, new Vector2(xPos, yPos ), "(OPEN EVERYTHING)", scale, colours, UIDEPTH.T );
		m_OpenAll.parent = m_Root;
		m_OpenAll.onTouchEnded += delegate(NuiTextButton a, CustomTouch b) { PlayerProgress.SetEverythingOpen(1); };
		yPos -= yGap;
		
		m_ResetSaveData = NuiTextButton.Create( null, m_FontRenderer, new Vector2(xPos, yPos ), "(RESET SAVE DATA)", scale, colours, UIDEPTH.T );
		m_ResetSaveData.parent = m_Root;
		m_ResetSaveData.onTouchEnded += delegate(NuiTextButton a, CustomTouch b) 
		{
			// The two text-file keys are read with -1 as the default and written back after
			// DeleteAll only if they are non-negative, so these two values survive the wipe while
			// everything else is cleared; progress is then reinitialised.
			int prev = PlayerPrefs.GetInt(Game.comp.textFiles.prefsKey_LastRequested, -1);
			int prevDl = PlayerPrefs.GetInt(Game.comp.textFiles.prefsKey_LastDownloaded, -1);
			
			PlayerPrefs.DeleteAll();
			
			if (prev >= 0)
			{
				PlayerPrefs.SetInt(Game.comp.textFiles.prefsKey_LastRequested, prev);
			}
			if (prevDl >= 0)
			{
				PlayerPrefs.SetInt(Game.comp.textFiles.prefsKey_LastDownloaded, prevDl);
			}
			
			PlayerProgress.InitialisePlayerProgress();
			PlayerProgress.SetNeedToSave( 65535 );
		};
		yPos -= yGap;
		
		NuiTextButton btn = NuiTextButton.Create( null, m_FontRenderer, new Vector2(xPos, yPos ), "(RESET STW)", scale, colours, UIDEPTH.T );
		btn.parent = m_Root;
		btn.onTouchEnded += delegate(NuiTextButton a, CustomTouch b) 
		{ 
			PlayerProgress.SetSpinTheWheelWhichPrizeOn(0);
			PlayerProgress.SetSpinTheWheelNumberOfTokens(0);
		};
		yPos -= yGap;
		
		btn = NuiTextButton.Create( null, m_FontRenderer, new Vector2(xPos, yPos ), "(QUIT APP)", scale, colours, UIDEPTH.T );
		btn.parent = m_Root;
		btn.onTouchEnded += delegate(NuiTextButton a, CustomTouch b) 
		{ 
			Application.Quit();
		};
		yPos -= yGap;
		
		string str = Game.systemLanguage;
		
		// Shows the system language right-anchored at (512, 300).
		NuiText txt = NuiText.Create(null, m_FontRenderer, new Vector2(512f,300f), str, 0.45f, Color.yellow, UIDEPTH.T);
		txt.parent = m_Root;
		txt.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
		txt.spacing = -2f;
		
		
	}
	
	private void UpdatePage()
	{
	}
	
	public override void Enable()
	{
		base.Enable();
		UpdatePage();
	}
	
	public override void Disable()
	{
		base.Disable();
		
	}
	
	
	/// <summary>
	/// An opening popup disables page input until it closes, and Back returns to the previous page.
	/// This always returns false.
	/// </summary>
	public override bool Listen( IBroadcast broadcast )
	{
		
		if( broadcast.name == PopupBoxBroadcast.Name )
		{
			PopupBoxBroadcast.Content content = (PopupBoxBroadcast.Content)broadcast.content;
			
			switch( content.action )
			{
				case PopupBoxBroadcast.Action.Opening : m_Root.disabledRecursive = true; break;
				case PopupBoxBroadcast.Action.Closed : m_Root.disabledRecursive = false; break;
			}
		}
		else if( broadcast.name == WidgetBarBroadcast.Name )
		{
			WidgetBarBroadcast.Content content = (WidgetBarBroadcast.Content)broadcast.content;
			
			switch( content )
			{
				case WidgetBarBroadcast.Content.Back : PreviousPage(); break;
			}
		}
		
		return false;
	}
}
