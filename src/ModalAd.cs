/*
 * Modal advertisement overlay with two modes. Show waits for an AdMob ad and reveals the overlay
 * only once one arrives, while ShowHardAd at once displays one of twelve built-in ad pictures,
 * which SetUpHardAd configures. Static state in isActiveModalAd and showResult, read by the
 * coroutines WaitUntilShowResultKnown and WaitUntilModalAdDismissed, lets callers wait for the
 * outcome. Each show path saves the screen overlay state before darkening it, and Hide or
 * HideHardAd restores that state and clears the active flag. The dismiss button only raises
 * onDismiss, so hiding is up to whoever handles that callback.
 */
using UnityEngine;
using System;
using System.Collections;

public class ModalAd : MonoBehaviour
{
	private static ModalAd m_Instance;
	
	public static ModalAd instance
	{
		get { return m_Instance; }
	}
	
	public NuiControlRenderer m_ButtonRenderer;
	public NuiControlRenderer m_TextRenderer;
	public NuiControlRenderer m_HardAdRenderer;
	
	private NuiRoot m_Root;
	private NuiButton m_Button;
	private NuiText m_Text;
	private NuiMultiPicture m_HardAd;
	private NuiText m_AdTitle;
	private NuiFlowingText m_AdText;
	
	/// <summary>
	/// These start as empty delegates so onShow(), onDismiss() and onHide() can be invoked without
	/// a null check.
	/// </summary>
	public static Action onShow = () => { };
	public static Action onDismiss = () => { };
	public static Action onHide = () => { };
	
	/// <summary>
	/// Set by a successful Show or ShowHardAd and cleared by Hide or HideHardAd; while it is set,
	/// both show methods return false.
	/// </summary>
	private static bool m_ActiveModalAd = false;
	public static bool isActiveModalAd { get { return m_ActiveModalAd; } }
	
	/// <summary>
	/// Null while an AdMob request is pending, true once an ad is received, and false if none
	/// arrives. ShowHardAd resets it to null and leaves it there.
	/// </summary>
	private static bool? m_ShowResult = null;
	public static bool?			showResult			{ get { return m_ShowResult; } }
	
/// <summary>
/// Holds the overlay state captured before darkening so the hide methods can put it back; null when
/// nothing is saved.
/// </summary>
private ScreenOverlay.State? m_ScreenOverlayState;
	
	void Awake()
	{
		m_Instance = this;
	}
	
	void Start()
	{
		// Builds the control tree once. Everything ends hidden and the GameObject inactive until a
		// show call.
		m_Root = NuiRoot.Create("root", transform);
		
		// Hard coded ad
		m_HardAd = NuiMultiPicture.Create("hardad", m_HardAdRenderer,
								          new Vector2(0, 0),
										  new string[] { 	"HardCodedAd_01.png", "HardCodedAd_02.png",
															"HardCodedAd_03.png", "HardCodedAd_04.png",
															"HardCodedAd_05.png", "HardCodedAd_06.png",
															"HardCodedAd_07.png", "HardCodedAd_08.png",
															"HardCodedAd_09.png", "HardCodedAd_10.png",
															"HardCodedAd_11.png", "HardCodedAd_12.png" },
										  Dravevia.UIDEPTH.G);
		// The title and body text are parented to the hard ad picture, so hiding m_HardAd
		// recursively in OnReceivedAd hides them as well.
		m_HardAd.parent = m_Root;
	
		m_AdTitle = NuiText.Create("adtitle", m_TextRenderer,
							       new Vector2(0, 0),
								   string.Empty, 
								   0.5f,
								   Color.white,
								   Dravevia.UIDEPTH.G);
		m_AdTitle.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_AdTitle.spacing = -2f;
		m_AdTitle.parent = m_HardAd;
	
		m_AdText = NuiFlowingText.Create("adtext", m_TextRenderer,
						                 new Vector2(0, 0),
										 500f,
								         string.Empty, 
								         0.8f,
								         Color.white,
								         Dravevia.UIDEPTH.G);
		m_AdText.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_AdText.characterSpacing = -2f;
		m_AdText.parent = m_HardAd;

		// Close button.
		 m_Button = NuiButton.Create("dismiss", m_ButtonRenderer,
								          new Vector2(450, 250),
										  "ButtonToggleOff_Normal.png",
										  "ButtonToggleOff_Pressed.png",
										  Dravevia.UIDEPTH.G);
		m_Button.parent = m_Root;
		m_Button.scale = new Vector2(0.75f, 0.75f);
		// A finished touch only raises onDismiss; the overlay stays up until Hide or HideHardAd is
		// called.
		m_Button.onTouchEnded += (NuiButton a, CustomTouch b) => onDismiss();
		
		// Text Container
		m_Text = NuiText.Create("text", m_TextRenderer,
								          new Vector2(0, 380),
										  string.Empty, 
										  0.4f,
										  Color.grey,
										  Dravevia.UIDEPTH.G);
		m_Text.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Text.spacing = -2f;
		m_Text.parent = m_Root;
		
		// Hide
		m_Root.hiddenRecursive = true;
		
		// Optimisation
		this.gameObject.SetActiveRecursively(false);
	}
	
	//
	// API
	//
	
	public bool Show()
	{
		bool killHardAd = false;
		// Any nonzero ModalAdDisabled_Android config value turns off the AdMob path, so Show
		// returns false before it touches any state.
		killHardAd = ( 0 == Dravevia.ConfigHandler.GetInt("ModalAdDisabled_Android")  ) ? false : true;
		if ( killHardAd )
		{
			return false;
		}
		
		m_Text.text = Dravevia.TextHandler.GetString("advertisementMess");
		
		// This is reset before subscribing so WaitUntilShowResultKnown waits for this request's
		// callback and not a stale result.
		m_ShowResult = null;
		
		Dev.Assert(m_ActiveModalAd == false);
		// Besides the assert, this condition itself refuses a second show and also refuses when
		// AdMob is disabled; both cases return false.
		if (m_ActiveModalAd == false && AdMob.instance.isEnabled == true)
		{
			m_ActiveModalAd = true;
			// Whichever callback fires first unsubscribes both handlers, so a later callback for
			// the same request is ignored.
			AdMob.onReceivedAd += OnReceivedAd;
			AdMob.onDidNotReceiveAd += OnDidNotReceiveAd;
			
			// The object becomes active but m_Root stays hidden until OnReceivedAd reveals it; the
			// spinner shows in the meantime.
			gameObject.SetActiveRecursively(true);
			
			onShow();
			Spinner.Show();
			return true;
		}
		return false;
	}
	
	public void Hide()
	{
		// Hide and HideHardAd run the same steps, so either one closes either mode.
		Dev.Assert(m_ActiveModalAd == true);
		
		m_Root.hiddenRecursive = true;
		
		// Optimisation
		gameObject.SetActiveRecursively(false);
		
		onHide();
		
		// Restore state of the screen overlay
		if (m_ScreenOverlayState != null)
		{
			// Puts the overlay back as it was before ShowHardAd or OnReceivedAd darkened it.
			Game.comp.screenOverlay.currentState = m_ScreenOverlayState.Value;
			m_ScreenOverlayState = null;
		}
		
		m_ActiveModalAd = false;
	}

	/// <summary>
	/// whichad selects a HardAds record that supplies the texture index, text keys, positions, font
	/// sizes, text width and colours.
	/// </summary>
	public void SetUpHardAd( int whichad )
	{
		// Set up which texture
		m_HardAd.textureIndex = HardAds.GetHardAdTextureNumber(whichad);
		
		// Set up title text
		m_AdTitle.text = Dravevia.TextHandler.GetString(HardAds.GetHardAdTitletext(whichad));
		m_AdTitle.localPositionX = HardAds.GetHardAdTitlexco(whichad);
		m_AdTitle.localPositionY = HardAds.GetHardAdTitleyco(whichad);
		// Font sizes are stored in thousandths of scale: a stored 500 gives a uniform scale of
		// 0.5.
		float z = HardAds.GetHardAdTitlefsize(whichad) / 1000f;
		m_AdTitle.scale = new Vector2(z, z);
		m_AdTitle.colour = HardAds.GetHardAdTitlecolour(whichad);
		
		// Set up main text
		m_AdText.text = Dravevia.TextHandler.GetString(HardAds.GetHardAdTexttext(whichad));
		m_AdText.localPositionX = HardAds.GetHardAdTextxco(whichad);
		m_AdText.localPositionY = HardAds.GetHardAdTextyco(whichad);
		z = HardAds.GetHardAdTextfsize(whichad) / 1000f;
		m_AdText.scale = new Vector2(z, z);
		m_AdText.width = HardAds.GetHardAdTextwidth(whichad);
		m_AdText.colour =  HardAds.GetHardAdTextcolour(whichad);		
	}
	
	public bool ShowHardAd()
	{
		// Unlike Show, the root is revealed at once, with no AdMob request or spinner. SetUpHardAd
		// picks the picture and text shown.
		m_Root.hiddenRecursive = false;
		
		//Darken screenOverlay
		m_ScreenOverlayState = Game.comp.screenOverlay.currentState;
		Game.comp.screenOverlay.depth = ScreenOverlay.DefaultDepth;
		Game.comp.screenOverlay.cameraDepth = ScreenOverlay.DefaultCameraDepth;
		Game.comp.screenOverlay.colour = new Color(0, 0, 0, 0.9f);
		Game.comp.screenOverlay.hidden = false;
		
		// Clears the advertisement message that Show may have left on the shared text control.
		m_Text.text = string.Empty;
		
		m_ShowResult = null;
		
		if (m_ActiveModalAd == false)
		{
			m_ActiveModalAd = true;
			
			gameObject.SetActiveRecursively(true);
			
			onShow();
			
			return true;
		}
		return false;
	}
	
	public void HideHardAd()
	{
		Dev.Assert(m_ActiveModalAd == true);
		
		m_Root.hiddenRecursive = true;
		
		// Optimisation
		gameObject.SetActiveRecursively(false);
		
		onHide();
		
		// Restore state of the screen overlay
		if (m_ScreenOverlayState != null)
		{
			Game.comp.screenOverlay.currentState = m_ScreenOverlayState.Value;
			m_ScreenOverlayState = null;
		}
		
		m_ActiveModalAd = false;
	}

	//
	// Async API
	//
	public static IEnumerator WaitUntilShowResultKnown()
	{
		// Polls once per frame; only the AdMob callbacks set a non-null result.
		while (showResult == null)
		{
			yield return null;
		}
	}
	
	public static IEnumerator WaitUntilModalAdDismissed()
	{
		// Completes at once if no ad is active, otherwise on the first frame that finds the flag
		// cleared.
		while (isActiveModalAd == true)
		{
			yield return null;
		}
	}
	
	private void OnReceivedAd()
	{
		AdMob.onReceivedAd -= OnReceivedAd;
		AdMob.onDidNotReceiveAd -= OnDidNotReceiveAd;
		
		// Note: The modal ad is only shown once we are sure that we have something to show
		m_Root.hiddenRecursive = false;
		
		// ... but not the hard coded ad
		m_HardAd.hiddenRecursive = true;
		
		// Now we're sure we can wait until show result
		m_ShowResult = true;
		
		// Applies the same darkening as ShowHardAd, 90 percent black at the default depths, after
		// saving the state for Hide to restore.
		m_ScreenOverlayState = Game.comp.screenOverlay.currentState;
		Game.comp.screenOverlay.depth = ScreenOverlay.DefaultDepth;
		Game.comp.screenOverlay.cameraDepth = ScreenOverlay.DefaultCameraDepth;
		Game.comp.screenOverlay.colour = new Color(0, 0, 0, 0.9f);
		Game.comp.screenOverlay.hidden = false;
		
		Spinner.Hide();
	}
	
	private void OnDidNotReceiveAd(string error)
	{
		AdMob.onReceivedAd -= OnReceivedAd;
		AdMob.onDidNotReceiveAd -= OnDidNotReceiveAd;
		
		// The overlay stays hidden, but isActiveModalAd stays true until the caller runs Hide.
		m_ShowResult = false;
		
		Spinner.Hide();
	}
}
