/*
 * Pause menu with four stacked buttons for restart, settings, garage and main menu, each raising
 * its own event. Create builds the buttons from top to bottom. Open starts a coroutine that keeps
 * the restart button locked while a permit is required and none remain. Close stops all
 * coroutines.
 */
using UnityEngine;
using System.Collections;
using Dravevia;	


public class PausePopupBox : PopupBox
{
	public NuiControlRenderer					m_StencilFontRenderer;
	public NuiControlRenderer					m_Renderer;
		
public delegate void ButtonClickedEventHandler();

public event ButtonClickedEventHandler onRestart = delegate {};
public event ButtonClickedEventHandler onSettings = delegate {};
public event ButtonClickedEventHandler onCarSetup = delegate {};
public event ButtonClickedEventHandler onMainMenu = delegate {};

private static readonly int NUM_BUTTONS = 4;

private NuiButton[]							m_Buttons;

void Create()
{
	NuiContainer container = NuiContainer.Create("container",new Vector2( 0,0 ));
	container.parent = m_Root;

	m_Buttons = new NuiButton[NUM_BUTTONS];

	float xpos = 0;
	float ypos = 150f;
	// Each button sits 106 units below the one before it, so the y values are 150, 44, -62 and
	// -168.
	float diff = -106f;

	// Label keys follow button order, and that order must match the cases in ButtonPressed.
	string[] strs = new string[]{"restartMess","settingsMess","garageMess","mainmenuMess"};

	for(int i = 0; i < NUM_BUTTONS; i++)
	{
		// Copy of the loop index so each handler passes its own button's index rather than the
		// final loop value.
		int temp = i;
		NuiButton button = NuiButton.Create("button " + i,m_Renderer,new Vector2( xpos, ypos ),"GreenButton_Normal.png","GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png",UIDEPTH.G);
		button.parent = container;
		button.onTouchEnded += delegate( NuiButton sender, CustomTouch touch ) {
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);

			ButtonPressed( temp );
		};

		string str = TextHandler.GetString(strs[i]).ToUpper();
		NuiText buttonLabel = NuiText.Create("label",m_StencilFontRenderer,new Vector2( 0,30 ),str,0.6f,Color.white,UIDEPTH.F);
		buttonLabel.parent = button;
		buttonLabel.spacing = -2;

		m_Buttons[i] = button;

		ypos += diff;
	}
}

void ButtonPressed ( int index )
{
	switch (index)
	{
		case 0:
			onRestart();
			break;	
		case 1:
			onSettings();
			break;
		case 2:
			onCarSetup();
			break;
		case 3:
			onMainMenu();
			break;
	}
}

IEnumerator RefreshRestartButton()
{
	// The loop rechecks once per frame. When a permit is no longer needed or one is available, it
	// ends and unlocks the button.
	while ( PlayerProgress.IsPermitNeeded( Game.comp.selectedStunt, Game.comp.selectedChallenge ) && PlayerProgress.GetRacePermits() == 0 )
	{
		m_Buttons[0].locked = true;
		yield return null; 
	}
	
	m_Buttons[0].locked = false;
	yield break;
}

// Use this for initialization
protected override void Start () 
{
	Create();
	
	base.Start();
}

public override bool Open()
{
	if(base.Open())
	{
		StartCoroutine(RefreshRestartButton());

		return true;
	}

	return false;
}

public override void Close ()
{		
	base.Close();

	StopAllCoroutines();
}
}
