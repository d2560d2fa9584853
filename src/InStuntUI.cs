/*
 * Builds an overlay of buttons in Start with the Nui toolkit, parented under one root that starts
 * hidden. Each button plays the select sound on touch end and then raises a matching public event.
 * Callers set write-only visibility, lock and disabled properties, which mark m_RefreshRequired
 * only when a value changes. Update then runs Refresh once, and Refresh applies the flags only
 * while the root is not hidden. Show re-arms the refresh so flags changed while hidden take
 * effect. Advert-label visibility lives in static fields shared by every instance.
 */
using UnityEngine;
using Dravevia;

public class InStuntUI : MonoBehaviour {


	/// <summary>
	/// Sprites for buttons and pictures go through the blend renderer; all text uses the stencil
	/// renderer, whose fontSheet Start also uses to measure label widths, so both must be assigned
	/// before Start runs.
	/// </summary>
	public NuiControlRenderer m_BlendRenderer = null;
	public NuiControlRenderer m_StencilTextRenderer = null;
	NuiRoot m_Root = null;
	NuiContainer m_Container = null;
	NuiButton m_PlayButton = null;
	NuiButton m_PlayAgainButton = null;
	NuiButton m_OptionsButton = null;
	NuiButton m_NextButton = null;
	NuiButton m_SpecialButton = null;
	NuiText m_SpecialButtonLabel = null;
	NuiButton m_SetNewButton = null;
	NuiContainer m_SocialContainer = null;
	NuiButton m_FacebookButton = null;
	NuiText m_FacebookButtonRewardText = null;
	NuiPicture m_FacebookButtonNuts = null;
	NuiButton m_TwitterButton = null;
	NuiText m_TwitterButtonRewardText = null;
	NuiPicture m_TwitterButtonNuts = null;
	NuiText m_AdvertText = null;

	public delegate void EventHandler();
	/// <summary>
	/// A plain Action field rather than an event, so any holder can reassign or call it; Refresh
	/// invokes it first on every pass while the root is visible.
	/// </summary>
	public System.Action onRefresh = delegate{};

	/// <summary>
	/// Each event starts with an empty delegate so the touch handlers can call Invoke with no null
	/// check when nothing is subscribed.
	/// </summary>
	public event EventHandler onPlay		= delegate{};
	public event EventHandler onOptions	    = delegate{};
	public event EventHandler onPlayAgain	= delegate{};
	public event EventHandler onSetNewChallenge = delegate{};
	public event EventHandler onNext = delegate{};
	public event EventHandler onChallengeFriends = delegate{};
	public event EventHandler onSpecialButton = delegate{};
	public event EventHandler onFacebook = delegate{};    
	public event EventHandler onTwitter = delegate{};
	

	
	/// <summary>
	/// All buttons start hidden. The first Update still runs Refresh because m_RefreshRequired
	/// starts true, but the root is hidden by then, so nothing is applied until Show re-arms the
	/// refresh.
	/// </summary>
	bool m_PlayButtonHidden				= true;
	bool m_OptionsButtonHidden			= true;
	bool m_SetNewChallengeButtonHidden	= true;
	bool m_PlayAgainButtonHidden   		= true;
	bool m_NextButtonHidden 			= true;
	bool m_SpecialButtonHidden 			= true;
	bool m_FacebookButtonHidden 		= true;
	bool m_TwitterButtonHidden			= true;
	/// <summary>
	/// Static, so showAdvertText and hideAdvertText change it for every instance without needing a
	/// reference to one.
	/// </summary>
	static bool m_AdvertTextButtonHidden		= true;
	
	bool m_RefreshRequired		= true;
	static bool m_RefreshAdText	= true;
	
	/// <summary>
	/// The setters compare before storing, so assigning the same value every frame never triggers
	/// another Refresh.
	/// </summary>
	public bool playButtonHidden			{set{ if (m_PlayButtonHidden != value){m_PlayButtonHidden = value; m_RefreshRequired = true;}}}
	public bool optionsButtonHidden			{set{ if (m_OptionsButtonHidden != value){m_OptionsButtonHidden = value; m_RefreshRequired = true;}}}
	public bool setNewChallengeButtonHidden	{set{ if (m_SetNewChallengeButtonHidden != value){m_SetNewChallengeButtonHidden = value; m_RefreshRequired = true;}}}
	public bool playAgainButtonHidden			{set{ if (m_PlayAgainButtonHidden != value){m_PlayAgainButtonHidden = value; m_RefreshRequired = true;}}}
	public bool playAgainButtonLocked {set{ if (m_PlayAgainButtonLocked != value){m_PlayAgainButtonLocked = value; m_RefreshRequired = true;}} }
	bool m_PlayAgainButtonLocked = false;
	public bool nextButtonHidden		{set{ if (m_NextButtonHidden != value){m_NextButtonHidden = value; m_RefreshRequired = true;}}}
	public bool specialButtonHidden		{set{ if (m_SpecialButtonHidden != value){m_SpecialButtonHidden = value; m_RefreshRequired = true;}}}
	public bool facebookButtonHidden		{set{ if (m_FacebookButtonHidden != value){m_FacebookButtonHidden = value; m_RefreshRequired = true;}}}
	public bool twitterButtonHidden		{set{ if (m_TwitterButtonHidden != value){m_TwitterButtonHidden = value; m_RefreshRequired = true;}}}
	/// <summary>
	/// The only readable flag; Refresh applies it to the whole tree through disabledRecursive, not
	/// just the buttons.
	/// </summary>
	public bool disabled		{get{ return m_Disabled; } set{ if (m_Disabled != value){m_Disabled = value; m_RefreshRequired = true;}}}
	bool m_Disabled		= false;
	
	
	void Start()
	{

		m_Root  				= NuiRoot.Create("in stunt ui", this.transform);

		//Ad offset
		if(Flurry.m_FlurryAdsFlag) {
			m_Container				= NuiContainer.Create("container", new Vector2(0, -290));
		} else {
			m_Container				= NuiContainer.Create("container", new Vector2(0, -310));		
		}
		
		m_Container.parent		= m_Root;



		

		
		
		//play button
		m_PlayButton			= NuiButton.Create("play", m_BlendRenderer,    new Vector2(370.0f, 0.0f),         "ButtonYellow_480x160_Normal.png",                  "ButtonYellow_480x160_Pressed.png", UIDEPTH.P);
		m_PlayButton.parent		= m_Container;
		// The handler ignores the button and touch arguments; the sound plays before the event, so
		// it still plays if a subscriber throws.
		m_PlayButton.onTouchEnded		+= delegate(NuiButton a, CustomTouch b){UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);  onPlay.Invoke();};
		
		
		NuiText playLabel;
		string playLabelString = Dravevia.TextHandler.GetString("playMess");
		playLabel				= NuiText.Create ("label", m_StencilTextRenderer,  new Vector2(0.0f,  24.0f), playLabelString,0.5f, Color.white,  UIDEPTH.O);
		playLabel.horizontalAnchor		= Nui.HorizontalAnchor.HORIZONTAL_LEFT_TO_RIGHT;
		playLabel.spacing		= -3.0f;
		playLabel.parent		= m_PlayButton;
		
		// options button (continue when playing new stunt here)
		if(Flurry.m_FlurryAdsFlag) {
			// Options and next share the play button's x of 370, and share its y too when ads are
			// off; the hidden flags decide which one is actually visible.
			m_OptionsButton			= NuiButton.Create("options", m_BlendRenderer,    new Vector2(370.0f, 90.0f),         "ButtonYellow_480x160_Normal.png",                  "ButtonYellow_480x160_Pressed.png", UIDEPTH.P);
		} else {
			m_OptionsButton			= NuiButton.Create("options", m_BlendRenderer,    new Vector2(370.0f, 0.0f),         "ButtonYellow_480x160_Normal.png",                  "ButtonYellow_480x160_Pressed.png", UIDEPTH.P);		
		}
		m_OptionsButton.parent		= m_Container;
		m_OptionsButton.onTouchEnded		+= delegate(NuiButton a, CustomTouch b){UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);  onOptions.Invoke();};
		
		NuiText optionsLabel;
		
		// Label choice is continue by default. While playing FC it becomes concede, or the
		// upper-cased set-challenge text when the garage is not locked in FC.
		string optionsLabelString = Dravevia.TextHandler.GetString("continueMess");
		if(Game.comp.IsPlayingFC()){
			optionsLabelString = Dravevia.TextHandler.GetString("concedeMess");
			
			if(!Game.comp.LockGarageInFC()){
				optionsLabelString = Dravevia.TextHandler.GetString("setchallengeMess").ToUpper();
			}
		}
		
		// Labels measured wider than 200 at scale 0.5 and spacing -3 get a NuiFlowingText wrapped
		// at 200 and placed at y 40 rather than 24, with tighter line spacing. For example, a
		// measured width of 260 takes the flowing branch; 180 keeps the single-line NuiText.
		float labelWidth = NuiText.TextWidth(optionsLabelString, m_StencilTextRenderer.fontSheet, 0.5f, -3.0f);
		
		if(labelWidth > 200.0f)
		{
			NuiFlowingText optionsLabel2;
			optionsLabel2				= NuiFlowingText.Create (	"flabel", m_StencilTextRenderer,  new Vector2(0.0f,  40.0f),  200.0f, optionsLabelString,0.5f, Color.white,  UIDEPTH.O);
			optionsLabel2.parent		= m_OptionsButton;
			optionsLabel2.horizontalAnchor		= Nui.HorizontalAnchor.HORIZONTAL_LEFT_TO_RIGHT;
			optionsLabel2.characterSpacing		= -3.0f;
			optionsLabel2.lineSpacingScale		= 0.6f;
		}
		else
		{
			optionsLabel				= NuiText.Create (	"label", m_StencilTextRenderer,  new Vector2(0.0f,  24.0f), optionsLabelString,0.5f, Color.white,  UIDEPTH.O);
			optionsLabel.horizontalAnchor		= Nui.HorizontalAnchor.HORIZONTAL_LEFT_TO_RIGHT;
			optionsLabel.spacing		= -3.0f;
			optionsLabel.parent		= m_OptionsButton;
		}
		
		// stunt in progress
		if(Flurry.m_FlurryAdsFlag) {
			// This constructor form takes a third, gray sprite, which the set-new button also
			// uses; Refresh later applies the play-again lock flag to this button.
			m_PlayAgainButton		= NuiButton.Create("play again", m_BlendRenderer,    new Vector2(-370.0f, 90.0f),         "ButtonYellow_480x160_Normal.png",                  "ButtonYellow_480x160_Pressed.png","ButtonGray_480x160_Normal.png", UIDEPTH.P);
		} else {
			m_PlayAgainButton		= NuiButton.Create("play again", m_BlendRenderer,    new Vector2(-370.0f, 0.0f),         "ButtonYellow_480x160_Normal.png",                  "ButtonYellow_480x160_Pressed.png","ButtonGray_480x160_Normal.png", UIDEPTH.P);		
		}
		m_PlayAgainButton.parent		= m_Container;
		m_PlayAgainButton.onTouchEnded		+= delegate(NuiButton a, CustomTouch b){UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);  onPlayAgain.Invoke();};
		
		NuiText playAgainLabel;
		string playAgainLabelString = Dravevia.TextHandler.GetString("playagainMess");
		
		playAgainLabel				= NuiText.Create (	"label", m_StencilTextRenderer,  new Vector2(0.0f,  24.0f), playAgainLabelString, 0.5f, Color.white,  UIDEPTH.O);
		playAgainLabel.horizontalAnchor		= Nui.HorizontalAnchor.HORIZONTAL_LEFT_TO_RIGHT;
		playAgainLabel.spacing		= -3.0f;
		playAgainLabel.parent		= m_PlayAgainButton;

		
		// next button
		if(Flurry.m_FlurryAdsFlag) {
			m_NextButton				= NuiButton.Create("next", m_BlendRenderer,    new Vector2(370.0f, 90.0f),         "ButtonYellow_480x160_Normal.png",                  "ButtonYellow_480x160_Pressed.png", UIDEPTH.P);
		} else {
			m_NextButton				= NuiButton.Create("next", m_BlendRenderer,    new Vector2(370.0f, 0.0f),         "ButtonYellow_480x160_Normal.png",                  "ButtonYellow_480x160_Pressed.png", UIDEPTH.P);		
		}
		m_NextButton.parent		= m_Container;
		m_NextButton.onTouchEnded		+= delegate(NuiButton a, CustomTouch b){UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);  onNext.Invoke();};
		
		// The next label reads continue, or return-to-challenge while playing FC, and uses the
		// same 200-width wrap rule as options with 0.65 line spacing.
		string m = Dravevia.TextHandler.GetString("continueMess");
		if(Game.comp.IsPlayingFC())
		{
			m = Dravevia.TextHandler.GetString("returnchallengeMess");
		}
		labelWidth = NuiText.TextWidth(m, m_StencilTextRenderer.fontSheet, 0.5f, -3.0f);
		
		if(labelWidth > 200.0f)
		{
			NuiFlowingText nextLabel;
			nextLabel				= NuiFlowingText.Create (	"label", m_StencilTextRenderer,  new Vector2(0.0f,  40.0f),  200.0f, m,      0.5f, Color.white,  UIDEPTH.O);
			nextLabel.parent		= m_NextButton;
			nextLabel.horizontalAnchor		= Nui.HorizontalAnchor.HORIZONTAL_LEFT_TO_RIGHT;
			nextLabel.characterSpacing		= -3.0f;
			nextLabel.lineSpacingScale		= 0.65f;
		}
		else
		{
			NuiText nextLabel;
			nextLabel				= NuiText.Create (	"label", m_StencilTextRenderer,  new Vector2(0.0f,  24.0f), m,0.5f, Color.white,  UIDEPTH.O);
			nextLabel.horizontalAnchor		= Nui.HorizontalAnchor.HORIZONTAL_LEFT_TO_RIGHT;
			nextLabel.spacing		= -3.0f;
			nextLabel.parent		= m_NextButton;
		}
		// set new button


		m_SetNewButton				= NuiButton.Create("setnewchal", m_BlendRenderer,    new Vector2(-370.0f,  0.0f),         "ButtonYellow_480x160_Normal.png",                  "ButtonYellow_480x160_Pressed.png","ButtonGray_480x160_Normal.png", UIDEPTH.P);
		// The set-new button stays at (-370, 0) whatever the ads flag says, so with ads off it
		// sits exactly where play-again does.
		m_SetNewButton.parent		= m_Container;
		m_SetNewButton.onTouchEnded		+= delegate(NuiButton a, CustomTouch b){UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);  onSetNewChallenge.Invoke();};
		
		string setNewLabelString = Dravevia.TextHandler.GetString("setnewchallengeMess");
		
		labelWidth = NuiText.TextWidth(setNewLabelString, m_StencilTextRenderer.fontSheet, 0.5f, -3.0f);
		
		if(labelWidth > 200.0f)
		{
			NuiFlowingText setNewLabel2;
			setNewLabel2				= NuiFlowingText.Create (	"label", m_StencilTextRenderer,  new Vector2(0.0f,  40.0f),  200.0f, setNewLabelString,0.5f, Color.white,  UIDEPTH.O);
			setNewLabel2.parent		= m_SetNewButton;
			setNewLabel2.horizontalAnchor		= Nui.HorizontalAnchor.HORIZONTAL_LEFT_TO_RIGHT;
			setNewLabel2.characterSpacing		= -3.0f;
			setNewLabel2.lineSpacingScale		= 0.6f;
		}
		else
		{
			NuiText setNewLabel;
			setNewLabel				= NuiText.Create (	"label", m_StencilTextRenderer,  new Vector2(0.0f,  24.0f), setNewLabelString,0.5f, Color.white,  UIDEPTH.O);
			setNewLabel.horizontalAnchor		= Nui.HorizontalAnchor.HORIZONTAL_LEFT_TO_RIGHT;
			setNewLabel.spacing		= -3.0f;
			setNewLabel.parent		= m_SetNewButton;
			
			float width = NuiText.TextWidth(setNewLabel.text, m_StencilTextRenderer.fontSheet, setNewLabel.scale.x, setNewLabel.spacing);
			if(width > 420.0f)
			{
				float sc = (420.0f/width);
				Vector2 s = setNewLabel.scale;
				s *= sc;
				setNewLabel.scale = s;
			}
		}
		
		// special button (granted when reaching new stunt)
		m_SpecialButton	= NuiButton.Create("specialbutton", m_BlendRenderer,   new Vector2(0.0f,  110.0f), "GreenButton_Normal.png", "GreenButton_Pressed.png", UIDEPTH.P);
		// The special button sits 110 above the container centre; its label starts empty and gets
		// its text from SetUpSpecialButtonText on each Refresh.
		m_SpecialButton.parent	= m_Container;
		m_SpecialButton.onTouchEnded+= delegate(NuiButton a, CustomTouch b){UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);  onSpecialButton.Invoke();};
		
		m_SpecialButtonLabel	= NuiText.Create ("label", m_StencilTextRenderer,  new Vector2(0.0f,  30.0f), string.Empty,0.6f, Color.white,  UIDEPTH.O);
		m_SpecialButtonLabel.horizontalAnchor	= Nui.HorizontalAnchor.HORIZONTAL_LEFT_TO_RIGHT;
		m_SpecialButtonLabel.spacing = -3.0f;
		m_SpecialButtonLabel.parent = m_SpecialButton;
		// social buttons


		//Ad offset
		if(Flurry.m_FlurryAdsFlag) {
			m_SocialContainer				= NuiContainer.Create("social", new Vector2(-410.0f, 175.0f));
		} else {
			m_SocialContainer				= NuiContainer.Create("social", new Vector2(-410.0f, 120.0f));
		}
		m_SocialContainer.parent		= m_Root;
		
		m_FacebookButton			= NuiButton.Create("facebook", m_BlendRenderer,    new Vector2(0.0f,  0.0f),         "FacebookDefault_Normal.png",                  "FacebookDefault_Pressed.png", UIDEPTH.P);
		m_FacebookButton.parent		= m_SocialContainer;
		m_FacebookButton.onTouchEnded		+= delegate(NuiButton a, CustomTouch b){UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);  onFacebook.Invoke();};
		
		
		//Set up reward text
		string text = "+" + Dravevia.ConfigHandler.GetInt("StandardSocialPostReward");
		// The configured reward of, say, 5 becomes "+5". The same string serves both social
		// buttons, right-anchored just left of each button's centre with a nut icon below it.
		m_FacebookButtonRewardText				= NuiText.Create (	"label", m_StencilTextRenderer,  new Vector2(-4.0f,  -65.0f), text,0.55f, Color.white,  UIDEPTH.P);
		m_FacebookButtonRewardText.horizontalAnchor		= Nui.HorizontalAnchor.HORIZONTAL_RIGHT_TO_LEFT;
		m_FacebookButtonRewardText.spacing		= -3.0f;
		m_FacebookButtonRewardText.parent		= m_FacebookButton;
		
		//Reward nuts icon
		m_FacebookButtonNuts		= NuiPicture.Create("FacebookButtonNuts", m_BlendRenderer,   new Vector2(-40.0f,  -90.0f), "Icon_GoldNutLarge_Normal.png", UIDEPTH.P);
		m_FacebookButtonNuts.parent	= m_FacebookButton;
		
		
		// The Twitter button sits 210 units below Facebook inside the social column at x -410.
		m_TwitterButton				= NuiButton.Create("twitter", m_BlendRenderer,    new Vector2(  0.0f,  -210.0f),         "TwitterDefault_Normal.png",                 "TwitterDefault_Pressed.png",                    UIDEPTH.P);
		m_TwitterButton.parent		= m_SocialContainer;
		m_TwitterButton.onTouchEnded		+= delegate(NuiButton a, CustomTouch b){UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);  onTwitter.Invoke();};
		
		//Set up reward text
		m_TwitterButtonRewardText				= NuiText.Create (	"label", m_StencilTextRenderer,  new Vector2(-4.0f,  -65.0f), text,0.55f, Color.white,  UIDEPTH.P);
		m_TwitterButtonRewardText.horizontalAnchor		= Nui.HorizontalAnchor.HORIZONTAL_RIGHT_TO_LEFT;
		m_TwitterButtonRewardText.spacing		= -3.0f;
		m_TwitterButtonRewardText.parent		= m_TwitterButton;
		
		
		//reward nuts
		m_TwitterButtonNuts		= NuiPicture.Create("TwitterButtonNuts", m_BlendRenderer,   new Vector2(-40.0f,  -90.0f), "Icon_GoldNutLarge_Normal.png", UIDEPTH.P);
		m_TwitterButtonNuts.parent	= m_TwitterButton;



		float adDist = 0.0f;
		// sMin is the shorter side of the current screen resolution, so portrait and landscape
		// give the same offset.
		int sH = Screen.currentResolution.height;
		int sW = Screen.currentResolution.width;
		int sMin = sW;
		if(sW > sH) {
			sMin = sH;
		}
		
		adDist = ((float)(sMin - 480))/((float)256.0f)*30;
		
		Debug.Log("ad offset pre clamp " + adDist);
		
		if(sMin >= 736) {
			adDist = 30;
		}
		
		if(sMin <= 480) {
			adDist = 0.0f;
		}
		
		Debug.Log("ad screeny " + sMin);
		Debug.Log("ad offset " + adDist);
		
		// This assignment sets the advert label's y from integer division. For example, sMin 720
		// gives 480*198/720 = 132, so y = -228; sMin 480 gives 480*135/480 = 135, so y = -225.
		if(sMin > 480) {
			adDist = (-360.0f + ((480*198) / sMin));
		} else {
			adDist = (-360.0f + ((480*135) / sMin));	
		}
		
		Debug.Log("ad screeny " + sMin);
		Debug.Log("ad offset " + adDist);

		m_AdvertText				= NuiText.Create (	"text", m_StencilTextRenderer,  new Vector2(0.0f, adDist), string.Empty,0.35f, Color.white,  UIDEPTH.P);
		m_AdvertText.horizontalAnchor		= Nui.HorizontalAnchor.HORIZONTAL_LEFT_TO_RIGHT;
		m_AdvertText.spacing		= -3.0f;
		m_AdvertText.text = Dravevia.TextHandler.GetString("advertisementMess");
		// The advert label starts hidden. Its visibility afterwards comes only from the static
		// flag, in Update and in Refresh.
		m_AdvertText.hiddenRecursive = true;
		m_AdvertText.parent = m_Root;	


		// The whole overlay stays hidden until Show is called.
		m_Root.hiddenRecursive = true;
	}
	
	
	
	void Update()
	{
		//fade in FB,TW buttons if only the cost of stunt was paid
		Color c = Color.white;
		
		c.a = 1.0f;
		
		// This builds a triangle wave. Time in sixtieths of a second is wrapped to 0..31 and
		// folded so it rises 0..15 and falls back, one cycle about every 0.53 s. It is then mapped
		// to a grey level of 0.5 to about 0.73; tt 15 gives 15/32/2 + 0.5 = 0.734.
		float t = Time.time * 60.0f;
		int tt = (int)t;
		tt &= 31;
		if(tt > 15)
			tt = 31 - tt;
		t = (float)tt;
		t = t/32.0f;
		t = t/2.0f;
		t = t + 0.5f;
		c.r = t;
		c.g = t;
		c.b = t;
		
		
		// The social buttons pulse only after a real reward; after a failed challenge or no reward
		// they stay plain white.
		RewardHandler.rewardFlags s = RewardHandler.GetLastReward();
		if (s == RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED || s == RewardHandler.rewardFlags.R_NULL)
		{
			m_FacebookButton.upColour = Color.white;
			m_TwitterButton.upColour = Color.white;
		}
		else
		{
			m_FacebookButton.upColour = c;
			m_TwitterButton.upColour = c;
		}
		
		if (m_RefreshRequired)
		{
			// Refresh runs after the pulse colours are set, and the flag is cleared even when
			// Refresh skipped its work because the root was hidden.
			Refresh();
			m_RefreshRequired = false;
		}
		
		//fade in special button
		if(!m_SpecialButtonHidden)
		{
			c = Color.white;
			
			c.a = 1.0f;
			
			t = Time.time * 60.0f;
			tt = (int)t;
			tt &= 31;
			if(tt > 15)
				tt = 31 - tt;
			
			t = (float)tt;
			t = t/32.0f;
			t = t + 0.5f;
			c.r = t;
			c.g = t;
			c.b = t;
			m_SpecialButton.upColour = c;
		}

		
		// The flag is static, so the first instance to update after a show or hide call clears it.
		// Other instances pick the change up only on their own next Refresh.
		if(m_RefreshAdText)
		{
			m_AdvertText.hiddenRecursive = m_AdvertTextButtonHidden;
			m_RefreshAdText = false;
		}
	}
	
	/// <summary>
	/// Refreshes skipped while hidden cleared m_RefreshRequired, so setting it again here is what
	/// applies flags changed during that time.
	/// </summary>
	public void Show()
	{
		m_Root.hiddenRecursive = false;
		m_RefreshRequired = true;
	}
	
	public void Hide()
	{
		m_Root.hiddenRecursive = true;
	}
	
	/// <summary>
	/// This leaves the play-again lock, the disabled flag and the advert label as they are.
	/// </summary>
	public void AllButtonsHidden()
	{
		playButtonHidden = true;
		optionsButtonHidden = true;
		playAgainButtonHidden = true;
		setNewChallengeButtonHidden = true;
		nextButtonHidden = true;
		facebookButtonHidden = true;
		twitterButtonHidden = true;
		specialButtonHidden = true;
	}
	
	/// <summary>
	/// This checks the root's own hidden flag, so nothing here runs while the overlay is hidden.
	/// onRefresh is called before any field is read, so flags a subscriber changes are applied in
	/// this same pass.
	/// </summary>
	void Refresh()
	{
		if (!m_Root.hidden)
		{
			onRefresh();
			
			SetUpSpecialButtonText();
			
			m_PlayButton.hiddenRecursive = m_PlayButtonHidden;
			m_OptionsButton.hiddenRecursive = m_OptionsButtonHidden;
			m_SetNewButton.hiddenRecursive = m_SetNewChallengeButtonHidden;
			m_PlayAgainButton.hiddenRecursive = m_PlayAgainButtonHidden;
			m_PlayAgainButton.locked = m_PlayAgainButtonLocked;
			m_NextButton.hiddenRecursive = m_NextButtonHidden;
			m_SpecialButton.hiddenRecursive = m_SpecialButtonHidden;
			m_FacebookButton.hiddenRecursive = m_FacebookButtonHidden;
			m_TwitterButton.hiddenRecursive = m_TwitterButtonHidden;

			// The reward text and nut icons are hidden when the last reward was a failed challenge
			// or nothing, or when the configured reward is 0.
			RewardHandler.rewardFlags s = RewardHandler.GetLastReward();
			if(s == RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED || s == RewardHandler.rewardFlags.R_NULL)
			{
				m_FacebookButtonNuts.hidden = true;
				m_FacebookButtonRewardText.hidden = true;
				m_TwitterButtonNuts.hidden = true;
				m_TwitterButtonRewardText.hidden = true;
			}
			if (Dravevia.ConfigHandler.GetInt("StandardSocialPostReward") == 0)
			{
				m_FacebookButtonNuts.hidden = true;
				m_FacebookButtonRewardText.hidden = true;
				m_TwitterButtonNuts.hidden = true;
				m_TwitterButtonRewardText.hidden = true;
			}

			m_AdvertText.hiddenRecursive = m_AdvertTextButtonHidden;

			
			m_Root.disabledRecursive = m_Disabled;
		}
	}

	
	/// <summary>
	/// Only the three listed button types get text; any other type leaves the label empty. Labels
	/// wider than 420 are scaled by 420/width; for example, width 525 gives 0.8, so scale 0.6
	/// becomes 0.48. The scale is not reset here, so a later shorter text keeps the reduced size.
	/// </summary>
	void SetUpSpecialButtonText ()
	{
		string t = string.Empty;
		StuntRewards.SpecialButtonType b = StuntRewards.WhatToDoWithSpecialButtonOnResultsScreen();
		
		if(b == StuntRewards.SpecialButtonType.NEXTSTAGEBUTTON)
			t = Dravevia.TextHandler.GetString("nextstageMess");

		if(b == StuntRewards.SpecialButtonType.NEWSTUNTBUTTON)
			t = Dravevia.TextHandler.GetString("newstuntMess");
		
		if(b == StuntRewards.SpecialButtonType.GARAGEBUTTON)
			t = Dravevia.TextHandler.GetString("garageMess").ToUpper();
		
		m_SpecialButtonLabel.text = t;
		float width = NuiText.TextWidth(m_SpecialButtonLabel.text, m_StencilTextRenderer.fontSheet, m_SpecialButtonLabel.scale.x, m_SpecialButtonLabel.spacing);
		if(width > 420.0f)
		{
			float sc = (420.0f/width);
			Vector2 s = m_SpecialButtonLabel.scale;
			s *= sc;
			m_SpecialButtonLabel.scale = s;
		}
	}
	
	/// <summary>
	/// Static, so callers need no instance. The change is applied on the next Update of an
	/// instance, even while the root is hidden.
	/// </summary>
	public static void showAdvertText()
	{
		m_AdvertTextButtonHidden = false;
		m_RefreshAdText = true;
	}
	
	public static void hideAdvertText()
	{
		m_AdvertTextButtonHidden = true;
		m_RefreshAdText = true;
	}

}
