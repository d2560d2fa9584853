/*
 * Asks the player to confirm leaving for either the main menu or the garage, with one OK button
 * that raises onOk. The content property selects which title and question texts Refresh writes.
 * Set it before Open, because only a successful Open calls Refresh.
 */
using UnityEngine;
using Dravevia;



public class PauseExitConfirmPopupBox : PopupBox
{
	public NuiControlRenderer  					m_GothicFontRenderer;
	public NuiControlRenderer					m_StencilFontRenderer;
	public NuiControlRenderer					m_Renderer;	

public enum Content
{
	MainMenu,
	CarSetup
}

public delegate void ButtonClickedEventHandler();

/// <summary>
/// Starts as an empty delegate so ButtonPressed can call it when there are no subscribers.
/// </summary>
public event ButtonClickedEventHandler onOk = delegate {};

private NuiText							m_Title;
private NuiFlowingText						m_Question;

private Content 							m_Content;

/// <summary>
/// Changing content does not update the texts by itself; they change on the next successful Open.
/// </summary>
public Content content { get { return m_Content; } set { if ( value != m_Content ) { m_Content = value; } } }

void Create()
{
	NuiContainer container = NuiContainer.Create("container",new Vector2( 0,0 ));
	container.parent = m_Root;

	// Title
	NuiText title = NuiText.Create("title",m_StencilFontRenderer,new Vector2( 0f, 180 ),"TITLE HERE",0.6f,Color.white,UIDEPTH.F);
	title.parent = container;
	m_Title = title;

	// Question
	NuiFlowingText question = NuiFlowingText.Create("question",m_GothicFontRenderer,new Vector2( 0,120 ),400,"QUESTION HERE",0.55f,Color.white,UIDEPTH.F);
	question.parent = container;
	question.characterSpacing = -3;
	m_Question = question;

	// Button
	NuiButton button = NuiButton.Create("button",m_Renderer,new Vector2( 0,-40 ),"GreenButton_Normal.png","GreenButton_Pressed.png",UIDEPTH.G);
	button.parent = container;
	button.onTouchEnded += delegate( NuiButton sender, CustomTouch touch ) {
		UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);

		// The tap plays the select sound first, then forwards to ButtonPressed, which raises onOk.
		ButtonPressed();
	};

	string str = TextHandler.GetString("okMess").ToUpper();
	NuiText buttonLabel = NuiText.Create("label",m_StencilFontRenderer,new Vector2( 0,30 ),str,0.6f,Color.white,UIDEPTH.F);
	buttonLabel.parent = button;
	buttonLabel.spacing = -2;
}

void Refresh()
{
	// Both cases upper-case the localised title and question, so the two texts always show in
	// capitals.
	switch ( m_Content )
	{
		case Content.MainMenu:
			m_Title.text = TextHandler.GetString("mainmenuMess").ToUpper();			
			m_Question.text = TextHandler.GetString("returntomainmenuMess").ToUpper();
			break;
		case Content.CarSetup:
			m_Title.text = TextHandler.GetString("garageMess").ToUpper();			
			m_Question.text = TextHandler.GetString("returntogarageMess").ToUpper();
			break;
	}
}

void ButtonPressed ()
{
	onOk();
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
		Refresh();
		
		return true;
	}
	
	return false;
}
}
