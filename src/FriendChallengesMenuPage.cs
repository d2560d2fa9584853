/*
 * Runs a scrolling menu page that lists the local player's friend challenges, or their friend
 * list, and sends a chosen row on to the stunt, last-result or stunt-select flow. Static methods
 * called from outside fill the static fcdata and friendsData lists and set the static FCMPState to
 * an *Updated value. On the next frame Update sees that value, moves the five panel widgets back
 * to the top and calls RefreshPage, which fills them and sets a Showing* state. As the scrolling
 * camera moves, UpdatePanelPositions moves the same five panels round and binds each one to the
 * next data index, so the widget count stays fixed however long the list is. The chosen challenge
 * is copied into the static currentFC struct, which the public static getters and setters expose
 * to callers outside this page.
 */
#define LOG
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using System;
	using System.Linq;
	using Dravevia;
	
	/// <summary>
	/// m_Root, m_BroadcastListenerHelper and PreviousPage are used below without a declaration
	/// here; since the class is not partial, they are inherited from NewMenuPage.
	/// </summary>
	public class FriendChallengesMenuPage : NewMenuPage
	{
		/// <summary>
		/// Opened by a panel's X button only after deletechallengenumber has been set, so the popup
		/// acts on that challenge; the property below returns the same reference.
		/// </summary>
		public DeleteChallengePopupBox m_DeleteChallengePopupBox;
		public DeleteChallengePopupBox deleteChallengePopupBox
		{
			get { return m_DeleteChallengePopupBox; }
		}
		/// <summary>
		/// Set up and opened by a panel's play button: post type 0 with challenge number 0 for an
		/// invite, and type 1 with the row's challenge number for a nudge.
		/// </summary>
		public FCFacebookPostPopupBox m_FCFacebookPostPopupBox;
		public FCFacebookPostPopupBox fCFacebookPostPopupBox
		{
			get { return m_FCFacebookPostPopupBox; }
		}
		/// <summary>
		/// The page that gotoStuntSelect asks the broadcast manager to switch to.
		/// </summary>
		public NewMenuPage m_StuntsPage;
		/// <summary>
		/// The world y of this camera decides which panels are moved round in UpdatePanelPositions
		/// and which panel buttons can be pressed; the auto-scroll helpers also move it.
		/// </summary>
		public NuiCamera m_ScrollingCamera;
		public NuiControlRenderer m_SolidRenderer;
		public NuiControlRenderer m_BlendRenderer;
		public NuiControlRenderer m_GothicFontRenderer;
		public NuiControlRenderer m_StencilFontRenderer;
		/// <summary>
		/// Panel widgets are drawn through the Scrolling* renderers. The header, footer buttons,
		/// messages and last-result block use the other four renderers.
		/// </summary>
		public NuiControlRenderer m_ScrollingSolidRenderer;
		public NuiControlRenderer m_ScrollingBlendRenderer;
		public NuiControlRenderer m_ScrollingGothicFontRenderer;
		
		NuiContainer m_RootContainer;
		/// <summary>
		/// Parent of the five reused panels, placed 200 units above the root; Update hides it
		/// whenever the middle spinner is switched on, so the spinner shows on its own.
		/// </summary>
		NuiContainer m_ElementsContainer;
		NuiText m_title;
		
		//BottomButtons
		NuiButton m_FacebookFriendsButton;
		NuiFlowingText m_FaceBookFriendsButtonLabel;
		
		NuiButton m_RandomFriendsButton;
		NuiFlowingText m_RandomFriendsButtonLabel;
		
		NuiButton m_RefreshButton;
		NuiFlowingText m_RefreshButtonLabel;
		
		//Last Chall
		NuiText m_lastChallName;
		/// <summary>
		/// m_lastChallName, declared just above, is the parent of this widget and of every other
		/// last-result widget, so hiding it recursively removes the whole block in one call.
		/// </summary>
		NuiText m_lastChallByYou;
		NuiText m_lastChallDescription;
		NuiText m_lastChallTheirScore;
		NuiText m_lastChallYouWinLose;
		NuiText m_lastChallYouWinsheading;
		NuiText m_lastChallYouLossesheading;
		NuiText m_lastChallYouWinsnumber;
		NuiText m_lastChallYouLossesnumber;
		NuiButton m_lastChallButton;
		NuiFlowingText m_lastChallButtonLabel;
		NuiPicture m_lastChallFBimage;
		
		/// <summary>
		/// Material of the row chosen to play. While the last result is shown, Update copies it
		/// into FB image renderer 0 each frame, because the last-result picture and the first panel
		/// both draw through that renderer.
		/// </summary>
		Material whichFBpic;
		
		/// <summary>
		/// A–Z scrollbar; RefreshPage shows it only for the friend list and hides it for
		/// challenges.
		/// </summary>
		NuiPicture m_scrollbar;
		/// <summary>
		/// Full-screen activity spinner. It is shown or hidden through the static flags that Update
		/// reads, and also by the enabled flag of data entry 0 whenever a panel is bound to that
		/// entry.
		/// </summary>
		NuiPicture middlespinnerIcon;
		/// <summary>
		/// Centre text. Update replaces it with SpinnerMess whenever that is non-empty, and
		/// RefreshPage uses it for the empty-list messages.
		/// </summary>
		NuiFlowingText midscreenmessage;
		/// <summary>
		/// Recruitment reward hint. Every path that would show it hides it again when
		/// GetFCRecruitmentReward returns 0.
		/// </summary>
		NuiFlowingText rewardinfomessage;
		NuiFlowingText rewardinfoamountmessage;
		NuiPicture rewardinfoIcon;
		/// <summary>
		/// Shows FCDebugMess in debug builds only; in other builds Update hides it every frame.
		/// </summary>
		NuiText debugmessage;
		
		/// <summary>
		/// Panel i draws its picture through entry i, so that each panel can show a different
		/// material. The array needs at least maxNumPanels entries, and entry 0 is shared with the
		/// last-result picture.
		/// </summary>
		public NuiControlRenderer[] m_FBImageRenderers;
		/// <summary>
		/// Same one-renderer-per-panel rule as m_FBImageRenderers, for the stunt pictures.
		/// </summary>
		public NuiControlRenderer[] m_StuntImageRenderers;
		/// <summary>
		/// Maps a stunt number to its material. UpdateChallengePanelInfo passes 0 when the stored
		/// stunt number does not exist.
		/// </summary>
		public StuntImageLUT m_StuntImageLUT;
		
		/// <summary>
		/// The challenge being played. It is a static struct, so the static setters change this
		/// single copy in place, and it outlives the page instance.
		/// </summary>
		static FriendsChallengeData currentFC;
		
		/// <summary>
		/// The camera moves this far (downward, so negative) between two panel moves.
		/// currentCameraLimit is the next camera y that triggers a move; it starts one step down.
		/// </summary>
		static float cameraStep = -200f;
		static float currentCameraLimit = cameraStep;
		/// <summary>
		/// Index in m_Elements of the panel now at the top of the visible run. It wraps between 0
		/// and maxNumPanels - 1.
		/// </summary>
		static int topPanelNum = 0;
		/// <summary>
		/// Number of panel widgets created. A panel that leaves one end jumps maxNumPanels ×
		/// pHeight (5 × 190 = 950) to the other end.
		/// </summary>
		static int maxNumPanels = 5;
		/// <summary>
		/// Data index bound to the top panel. The panel that wraps to the bottom gets dataStart +
		/// maxNumPanels, and one that wraps to the top gets dataStart - 1.
		/// </summary>
		static int dataStart = 0;
		/// <summary>
		/// Set by SetAutoScrollToEnd and used by the next RefreshPage, which moves the camera to
		/// the list's lowest scroll position.
		/// </summary>
		static bool autoScrollToEnd = false;
		
		/// <summary>
		/// The static switchOn/OffMiddleSpinner methods cannot reach the instance widgets, so they
		/// set these two flags. Update applies the visibility on its next run and clears the change
		/// flag, so each request is applied once.
		/// </summary>
		static bool middlespinnerIconOn = false;
		static bool middlespinnerIconChangeState = false;
		
		/// <summary>
		/// Integer states read from challenge data are cast to this enum, so the order matters.
		/// Ordinals run from 0 (Default) to 13 (PendingDeleteP2); setChallengetoPendingDelete
		/// passes 12 and 13, and the friend-list loader maps 0 to 2, Player1ChosenStunt.
		/// </summary>
		public enum FCDataState {
			Default, //default displays as Player 1
			ConnectionEstablished,
			Player1ChosenStunt,
			Player1ChosenCar,
			Player1SetChallenge,
			Player2ShownLastResult,
			Player2TakenChallenge,
			Player2ChosenStunt,
			Player2ChosenCar,
			Player2SetChallenge,
			Player1ShownLastResult,
			Player1TakenChallenge,
			PendingDeleteP1,
			PendingDeleteP2
		};
		
		/// <summary>
		/// Per-row status made by GetFriendsStatus or GetChallengeStatus. It picks a panel's text
		/// and what its button does.
		/// </summary>
		public enum FCFriendsStatus {
			PlayingTheirMove,
			PlayingYourMove,
			NeedtoSetAChallenge,
			NotConnected,
			NeedtoInviteViaFB,
			PendingDelete,
			PendingDeleteByYou
		};
		
		/// <summary>
		/// The *Updated values mean new data is waiting for Update to draw; RefreshPage turns them
		/// into the matching Showing value. PageEnabled is turned into ShowingChallenges by Update.
		/// </summary>
		enum RefreshState {
		    Default,
			PageEnabled,
			ShowingFriends,
			ShowingChallenges,
			ShowingLastResult,
			ShowingError,
			ShowingErrorUpdated,
			ChallengesUpdated,
			FriendsUpdated
		};

		/// <summary>
		/// Height of one panel; it spaces the panels in ResetPanelPositions and sets the distance a
		/// wrapped panel jumps.
		/// </summary>
		static float pHeight = 190f;

		/// <summary>
		/// Common parts of a scrolling row. Hiding background recursively hides the whole row,
		/// because every other widget is parented under it.
		/// </summary>
		class Element
		{
			public float height;
			public NuiContainer container;
			public NuiPicture background;
			public NuiText playername;

		};

		/// <summary>
		/// One reused list row. Its widgets are built once in CreatePanel and rewritten each time
		/// the row is bound to a new data index.
		/// </summary>
		class Panel : Element
		{
			public NuiText winsheading;
			public NuiText winsnumber;
			public NuiText lossesheading;
			public NuiText lossesnumber;
			public NuiFlowingText description;
			public NuiFlowingText challengeaim;
			public NuiFlowingText stuntname;
			public NuiFlowingText waiting;
			public NuiButton button;
			public NuiText buttonText;
			public NuiFlowingText buttonrewardinfoamountmessage;
			public NuiPicture buttonrewardinfoIcon;
			public NuiPicture spinnerIcon;
			public NuiButton Xbutton;
			public NuiPicture FBimage;
			public NuiPicture stuntimage;
			/// <summary>
			/// Index into fcdata in the challenge view or into friendsData in the friend view.
			/// Which list it refers to depends on FCMPState when it is read, not when it was set.
			/// </summary>
			public int dataOffset;
			
			public Panel()
			{
				height = pHeight;
			}
		};

		/// <summary>
		/// Both lists hold the same five Panel objects. The typed copy spares the spinner coroutine
		/// a cast on each tick.
		/// </summary>
		List<Element> m_Elements;
		List<Panel> m_PanelElements;
		
		/// <summary>
		/// Challenge number, an index into data_structures.allChallenges, that the delete flow acts
		/// on. It must be set before DeleteAChallenge, setChallengetoPendingDelete or the delete
		/// popup runs.
		/// </summary>
		static int deletechallengenumber = 0;
		/// <summary>
		/// While true, Update shows the spinner on every visible panel bound to
		/// deletechallengenumber. UpdatePageFromFCSystem clears it when fresh challenge data
		/// arrives.
		/// </summary>
		static bool showdeletespinner = false;
		
		/// <summary>
		/// Shared page state, written by static loaders and read every frame by Update, so
		/// network-side code can ask for a redraw without a page reference.
		/// </summary>
		static RefreshState FCMPState = RefreshState.Default;
		
		/// <summary>
		/// A value type kept in a List. Reading fcdata[i] returns a copy, so plain fields cannot be
		/// changed in place. The picture is a Material reference, though, so texture changes made
		/// through a copy reach the stored entry.
		/// </summary>
		public struct FriendsChallengeData
		{
			//FIND CHALLENGE PARAMS
			public bool AmIPlayer1;
			/// <summary>
			/// Raw state from challenge data, except that Default is stored as Player1ChosenStunt
			/// by the loaders.
			/// </summary>
			public FCDataState state;
			/// <summary>
			/// wins and losses are stored from player 1's side; displays and GetFCWins/GetFCLosses
			/// swap them when the local player is player 2.
			/// </summary>
			public int wins;
			public int losses;
			
			public int CurrentStuntNum;
			public int CurrentStuntStage;
			public int CurrentThreshold;
			public int CurrentCoinsreward;
			public int CurrentDollarsreward;
			
			public int LastStuntNum;
			public int LastStuntStage;
			public int LastThreshold;
			public int LastCoinsreward;
			public int LastDollarsreward;
			public int LastAttempt;
			
			public int carclass;
			public int WhichChassisSelected;
			public int WhichEngineSelected;
			public int WhichGearboxSelected;
			public int WhichTyresSelected;
			public int WhichBrakesSelected;
			public int WhichSidesSelected;
			public int WhichFrontSelected;
			public int WhichRearSelected;
			public int WhichRoofSelected;
			
			public int chassisLevel;
			public int engineLevel;
			public int gearboxLevel;
			public int brakesLevel;
			public int wheelsLevel;
			public int frontLevel;
			public int roofLevel;
			public int rearLevel;
			public int sidesLevel;
			
			public string name;
			public Material picture;
			public bool enabled;
			
			/// <summary>
			/// Id of the other player's picture: friend_id when AmIPlayer1 is true, player_id
			/// otherwise. Picture updates are matched on this value.
			/// </summary>
			public ulong pictureID;
			
			/// <summary>
			/// Index of the source entry in data_structures.allChallenges. The filter in
			/// UpdatePageFromFCSystem skips some entries, so this is not the same as the position
			/// in fcdata.
			/// </summary>
			public int challengeNumber;
			/// <summary>
			/// Read from the 'nudge' key; a value of 1 locks the nudge button and greys its text.
			/// </summary>
			public int nudgeStatus;
		}
		
		public struct FriendsData
		{
			public string name;
			public Material picture;
			public bool enabled;
			public ulong pictureID;
			
			/// <summary>
			/// When false, GetFriendsStatus returns NotConnected and the other challenge fields are
			/// not read for status.
			/// </summary>
			public bool activeChallenge;
			/// <summary>
			/// An FCDataState ordinal held as int; 0 is stored as 2 on load.
			/// </summary>
			public int state;
			public bool weHaveTopGear;
			public int challengeNumber;
			
			public int nudgeStatus;
		}
		
		/// <summary>
		/// Static, so the data outlives page instances; Start appends to these lists, and the
		/// loaders clear and rebuild them.
		/// </summary>
		static List<FriendsChallengeData> fcdata = new List<FriendsChallengeData>();
		static List<FriendsData> friendsData = new List<FriendsData>();
		
		Scroller m_Scroller;
		ScrollJumper m_ScrollJumper;
		ScreenOverlay.State m_ScreenOverlayState;
		/// <summary>
		/// Set from outside; while it is true and the friend list is showing, Update calls
		/// gotoStuntSelect each frame. Enable and CreatePage reset it.
		/// </summary>
		public static bool GotoStuntState = false;
		/// <summary>
		/// Copied into debugmessage every frame in debug builds.
		/// </summary>
		public static string FCDebugMess = "Checking Facebook";
		/// <summary>
		/// Empty means leave the centre message alone; any other value replaces it on every Update.
		/// </summary>
		public static string SpinnerMess = string.Empty;
		/// <summary>
		/// True only between Enable and Disable.
		/// </summary>
		public static bool ReadyForChallenges = false;
		
		/// <summary>
		/// Registers the picture callback and touch handler, builds every widget, then puts 20
		/// entries with enabled set to false into both lists. Because entry 0 is disabled, any
		/// panel bound to it stays hidden while the spinner shows, until a loader replaces the
		/// lists.
		/// </summary>
		protected override void Start()
		{
			
			// A Facebook picture arriving later is applied to whichever list is on screen.
			data_structures.onFBPictureLoaded += (ulong id) =>
			{
				UpdatePanelFBPicture(id);
			};
			
			m_Scroller = GetComponent<Scroller>();
			m_ScrollJumper = GetComponent<ScrollJumper>();
			// A touch on the jumper turns its y position into a data row with
			// GetAutoScrollPosition and moves the camera straight to that row.
			m_ScrollJumper.onTouchStarted += () =>
			{
				float pos = m_ScrollJumper.GetPosY();
				int autoscrollpos = GetAutoScrollPosition(pos);
				Debug.Log(autoscrollpos);
				AutoScrollToPosition(autoscrollpos);
			};
	
			// Subscribes to popup and widget-bar broadcasts, which Listen handles.
			m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this,
				"PopupBoxBroadcast",
				"WidgetBarBroadcast");
			
			CreatePage();
			
			base.Start();
			
			//dummy data to initialise the scroller
			
			FriendsData fdata = new FriendsData();
			
			// Each entry gets enabled = false, which UpdateChallengePanelInfo and
			// UpdateFriendsPanelInfo read as "hide this row".
			for (int i = 0; i < 20; i++)
			{
				FriendsChallengeData data = new FriendsChallengeData();
				data.AmIPlayer1 = true;
				data.state = FriendChallengesMenuPage.FCDataState.Player2SetChallenge;
				data.CurrentStuntNum = i;
				data.CurrentStuntStage = 1;
				data.CurrentThreshold = 9712;
				data.CurrentCoinsreward = 50;
				data.CurrentDollarsreward = 1;
				data.LastStuntNum = i;
				data.LastStuntStage = 3;
				data.LastThreshold = 8734;
				data.LastCoinsreward = 50;
				data.LastDollarsreward = 1;
				data.LastAttempt = 8419;
				data.wins = i;
				data.losses = 20 - i;
				
				data.carclass = 0;
				data.WhichChassisSelected = 0;
				data.WhichEngineSelected = 0;
				data.WhichGearboxSelected = 0;
				data.WhichTyresSelected = 0;
				data.WhichBrakesSelected = 0;
				data.WhichSidesSelected = 0;
				data.WhichFrontSelected = 0;
				data.WhichRearSelected = 0;
				data.WhichRoofSelected = 0;
				
				data.chassisLevel = 0;
				data.engineLevel = 0;
				data.gearboxLevel = 0;
				data.brakesLevel = 0;
				data.wheelsLevel = 0;
				data.frontLevel = 0;
				data.roofLevel = 0;
				data.rearLevel = 0;
				data.sidesLevel = 0;
				
				data.name = "Dummy name " + i;
				data.picture = new Material(Shader.Find("SpriteBatch/Solid"));
				data.enabled = false;
				
				// fdata is reused each pass; since it is a struct, each Add stores its own copy.
				fcdata.Add(data);
				
				fdata.name = "Dummy name";
				fdata.picture = new Material(Shader.Find("SpriteBatch/Solid"));
				fdata.enabled = false;
			
				friendsData.Add(fdata);
			
			}
	
			// Starts as a blank material and is replaced when a row is chosen to play.
			whichFBpic = new Material(Shader.Find("SpriteBatch/Solid"));

		}

	
	
		/// <summary>
		/// Applies static flags set elsewhere, handles any pending refresh state, moves the panels,
		/// then runs per-state display work. The refresh checks come before UpdatePanelPositions,
		/// so panels are rebound after the reset in the same frame.
		/// </summary>
		protected override void Update()
		{
			// Applies the most recent switchOn/OffMiddleSpinner request once; the spinner and the
			// panel container are always toggled in opposite directions.
			if(middlespinnerIconChangeState)
			{
				if(middlespinnerIconOn)
				{
					middlespinnerIcon.hiddenRecursive = false;
					m_ElementsContainer.hiddenRecursive = true;
				}
				else
				{
					middlespinnerIcon.hiddenRecursive = true;
					m_ElementsContainer.hiddenRecursive = false;
				}
				middlespinnerIconChangeState = false;
			}
			
			// Keeps the delete spinner showing on every visible row bound to the challenge being
			// deleted. Rebinding a row hides its spinner, and this loop shows it again on the next
			// frame.
			if(showdeletespinner)
			{
				foreach(Element e in m_Elements)
				{
					if(e is Panel)
					{
						Panel p = e as Panel;
						if(!p.background.hidden)
						{
							int cn = 0;
							// In any other state cn stays 0, so only a delete of challenge number
							// 0 would match.
							if(FCMPState == RefreshState.ShowingChallenges)
							{
								cn = fcdata[p.dataOffset].challengeNumber;
							}
							if(FCMPState == RefreshState.ShowingFriends)
							{
								cn = friendsData[p.dataOffset].challengeNumber;
							}
							if(cn == deletechallengenumber)
							{
								p.spinnerIcon.hidden = false;
								p.buttonText.hidden = true;
							}
						}	
					}
				}
			}
			
			
			// RefreshPage turns the *Updated state into its Showing value, so each of these three
			// blocks runs once per data load.
			if(FCMPState == RefreshState.ChallengesUpdated)
			{
				SwitchOffAllPanels();
				ResetPanelsToTop();
				RefreshPage(RefreshState.ChallengesUpdated);
			}
			if(FCMPState == RefreshState.FriendsUpdated)
			{
				SwitchOffAllPanels();
				ResetPanelsToTop();
				RefreshPage(RefreshState.FriendsUpdated);
			}
			if(FCMPState == RefreshState.ShowingErrorUpdated)
			{
				SwitchOffAllPanels();
				ResetPanelsToTop();
				RefreshPage(RefreshState.ShowingError);
			}
			
			// Set by Enable's RefreshPage call. The panels are cleared and the page shows
			// challenges, but rows stay hidden until a loader sets ChallengesUpdated.
			if(FCMPState == RefreshState.PageEnabled)
			{
				SwitchOffAllPanels();
				ResetPanelsToTop();
				FCMPState = RefreshState.ShowingChallenges;
			}
			
			// Runs every frame so panels follow the camera, including straight after a reset
			// above.
			UpdatePanelPositions();
		
			// gotoStuntSelect does not clear GotoStuntState, so it is called again each frame for
			// as long as the flag stays set.
			if (FCMPState == RefreshState.ShowingFriends && GotoStuntState)
			{
				gotoStuntSelect();
			}
			
			if (FCMPState == RefreshState.ShowingLastResult)
			{
				// frameCount & 12 is 0 only when bits 2 and 3 are clear, i.e. for frames 0 to 3 of
				// every 16, so the number is hidden for 4 frames in 16.
				bool flash = ((Time.frameCount & 0xc) == 0);
				// LastAttempt is what the last-result screen labels as their score. If it met the
				// threshold, RefreshPage showed the loss text, so the losses number flashes;
				// otherwise the wins number flashes.
				bool iswin = IsThisAWin(currentFC.LastStuntNum, currentFC.LastThreshold, currentFC.LastAttempt);
				if(iswin)
				{
					m_lastChallYouLossesnumber.hidden = flash;
				}
				else
				{
					m_lastChallYouWinsnumber.hidden = flash;
				}
				
				// Renderer 0 is shared with panel 0, whose rebinding sets its own material, so the
				// chosen picture is put back each frame.
				m_FBImageRenderers[0].material = whichFBpic;
				
			}
			
			if (Debug.isDebugBuild)
			{
				debugmessage.text = FCDebugMess;
			}
			else
			{
				debugmessage.hiddenRecursive = true;
			}
			if(SpinnerMess != string.Empty)
			{
				midscreenmessage.text = SpinnerMess;
			}
			
			base.Update();

		}

		/// <summary>
		/// Hides every panel row recursively but leaves each panel's data binding and position
		/// unchanged.
		/// </summary>
		void SwitchOffAllPanels()
		{
			foreach (Element e in m_Elements)
			{
				if(e is Panel)
				{
					Panel p = e as Panel;
					p.background.hiddenRecursive = true;
				}
			}
		}
		
		/// <summary>
		/// Builds the fixed widget tree once. Positions are relative to the parent, so moving a
		/// parent moves its children.
		/// </summary>
		void CreatePage()
		{
			// Clears any stunt-select request left from an earlier use of the page.
			GotoStuntState = false;
			
			m_RootContainer = NuiContainer.Create("root container", Vector2.zero);
			m_RootContainer.parent = m_Root;
			
			// The panels hang from this container, 200 units above the root.
			m_ElementsContainer = NuiContainer.Create("elements container", new Vector2(0, 200.0f));
			m_ElementsContainer.parent = m_RootContainer;

			// The bar sprite is stretched 82 times wide; the title text is parented to it.
			NuiPicture bar = NuiPicture.Create("bar", m_BlendRenderer, new Vector2(0, 259f), "MenuTitleBar_Normal.png", UIDEPTH.W);
			bar.parent = m_RootContainer;
			bar.scale = new Vector2(82, 1);
			
			m_title = NuiText.Create("title", m_StencilFontRenderer, new Vector2(0,30f), TextHandler.GetString("currentchallengesMess").ToUpper(), 0.65f, Color.white, UIDEPTH.T);
			m_title.spacing = 0.0f;
			m_title.parent = bar;

			// The bottom bar reuses the variable; the top bar keeps existing through its parent
			// link.
			bar = NuiPicture.Create("bar2", m_BlendRenderer, new Vector2(0, -352f), "Collection_TitleBar_Normal.png", UIDEPTH.W);
			bar.parent = m_RootContainer;
			bar.scale = new Vector2(82, 1);
			
			float playernameheight = 210f;
			
			m_lastChallName = NuiText.Create("challname", m_GothicFontRenderer, new Vector2(0,playernameheight), string.Empty, 0.55f, Color.white, UIDEPTH.T);
			m_lastChallName.spacing = 0.0f;
			m_lastChallName.parent = m_RootContainer;
			
			m_lastChallByYou = NuiText.Create("challbyyou", m_GothicFontRenderer, new Vector2(0,-130f), TextHandler.GetString("challengedbyyoutoMess"), 0.55f, Color.white, UIDEPTH.T);
			m_lastChallByYou.spacing = 0.0f;
			m_lastChallByYou.parent = m_lastChallName;
			
			m_lastChallDescription = NuiText.Create("challdesc", m_GothicFontRenderer, new Vector2(0,-180), "jump 97, etc.", 0.55f, Color.white, UIDEPTH.T);
			m_lastChallDescription.spacing = 0.0f;
			m_lastChallDescription.parent = m_lastChallName;
			
			m_lastChallTheirScore = NuiText.Create("challtheirscore", m_GothicFontRenderer, new Vector2(0,-230), TextHandler.GetString("theirscoreMess"), 0.55f, Color.white, UIDEPTH.T);
			m_lastChallTheirScore.spacing = 0.0f;
			m_lastChallTheirScore.parent = m_lastChallName;
			
			// Win/lose heading, rewritten by RefreshPage from IsThisAWin when the last result is
			// shown.
			m_lastChallYouWinLose = NuiText.Create("challyouwin", m_StencilFontRenderer, new Vector2(0,-280), TextHandler.GetString("youwonMess"), 1f, Color.white, UIDEPTH.T);
			m_lastChallYouWinLose.spacing = 0.0f;
			m_lastChallYouWinLose.parent = m_lastChallName;
			
			m_lastChallYouWinsheading = NuiText.Create("challwinsheading", m_GothicFontRenderer, new Vector2(-100f,-355f), TextHandler.GetString("winsMess"), 0.5f, Color.green, UIDEPTH.T);
			m_lastChallYouWinsheading.spacing = 0.0f;
			m_lastChallYouWinsheading.parent = m_lastChallName;
			
			m_lastChallYouLossesheading = NuiText.Create("challlossesheading", m_GothicFontRenderer, new Vector2(100f,-355f), TextHandler.GetString("lossesMess"), 0.5f, Color.cyan, UIDEPTH.T);
			m_lastChallYouLossesheading.spacing = 0.0f;
			m_lastChallYouLossesheading.parent = m_lastChallName;
			
			m_lastChallYouWinsnumber = NuiText.Create("challwinsnumber", m_StencilFontRenderer, new Vector2(-100,-395f), "123", 1f, Color.green, UIDEPTH.T);
			m_lastChallYouWinsnumber.spacing = 0.0f;
			m_lastChallYouWinsnumber.parent = m_lastChallName;
			
			m_lastChallYouLossesnumber = NuiText.Create("challlossesnumber", m_StencilFontRenderer, new Vector2(100,-395f), "456", 1f, Color.cyan, UIDEPTH.T);
			m_lastChallYouLossesnumber.spacing = 0.0f;
			m_lastChallYouLossesnumber.parent = m_lastChallName;
			
			// Play button in the last-result block. Its children are placed relative to the
			// challenger name.
			m_lastChallButton = NuiButton.Create("lastchallbutton", m_BlendRenderer, new Vector2(0, -534f), "GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", UIDEPTH.W);
			m_lastChallButton.parent = m_lastChallName;
			m_lastChallButton.onTouchEnded += (NuiButton a, CustomTouch b) => {
					UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
				};
			m_lastChallButtonLabel = NuiFlowingText.Create("lastchallok", m_GothicFontRenderer, new Vector2(0, 40f), 440f,
				TextHandler.GetString("okMess"), 0.8f, Color.white, UIDEPTH.T);
			m_lastChallButtonLabel.characterSpacing = -2;
			m_lastChallButtonLabel.parent = m_lastChallButton;
			// Starts the stunt stored in currentFC, which the panel play handler loaded before
			// showing this block.
			m_lastChallButton.onTouchEnded += (NuiButton a, CustomTouch b) => {
					UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
					GoAndPlayFCStunt();
				};
				
			
			Vector2 size = new Vector2(80f, 80f);
			
			Vector2 offset;
			Vector2 range;
			// Works out UV offset and range for an 80×80 picture; the same call is used for panel
			// pictures.
			UIHelper.CalcUVShift(size.x, size.y, out offset, out range);
			m_lastChallFBimage = NuiPicture.Create("image", m_FBImageRenderers[0], new Vector2(0f, -88f), null, UIDEPTH.U, offset, range);
			m_lastChallFBimage.parent = m_lastChallName;
			m_lastChallFBimage.size = size;
			
			//extra designs
			
			middlespinnerIcon = NuiPicture.Create("middlespinner", m_BlendRenderer, new Vector2(0,-0f), "ActivitySpiner_Normal.png", UIDEPTH.W);
			// Starts visible, so the page opens on the spinner until data entry 0 is enabled.
			middlespinnerIcon.parent = m_RootContainer;
			
			midscreenmessage = NuiFlowingText.Create("midscreenmessage", m_GothicFontRenderer, new Vector2(0,120f), 800f,
				TextHandler.GetString("checklingwithfacebookMess"), 0.65f, Color.white, UIDEPTH.T);
			midscreenmessage.characterSpacing = -2;
			midscreenmessage.lineSpacingScale = 0.8f;
			midscreenmessage.parent = m_RootContainer;
			
			rewardinfomessage = NuiFlowingText.Create("rewardinfomessage", m_GothicFontRenderer, new Vector2(0,-80), 800f,
				TextHandler.GetString("playsomeonenewMess"), 0.65f, Color.white, UIDEPTH.T);
			rewardinfomessage.characterSpacing = -2;
			rewardinfomessage.lineSpacingScale = 0.8f;
			rewardinfomessage.parent = m_RootContainer;
			
			// Reward amount as "+N", read once when the page is built, not refreshed later.
			string amount = "+" + RewardHandler.GetFCRecruitmentReward();
			
			rewardinfoamountmessage = NuiFlowingText.Create("rewardinfoamountmessage", m_GothicFontRenderer, new Vector2(25,-60), 800f,
				amount, 0.65f, Color.white, UIDEPTH.T);
			rewardinfoamountmessage.characterSpacing = -2;
			rewardinfoamountmessage.lineSpacingScale = 0.8f;
			rewardinfoamountmessage.parent = rewardinfomessage;

			rewardinfoIcon = NuiPicture.Create("rewardinfoIcon", m_BlendRenderer, new Vector2(-60,-90), "Icon_GoldNutLarge_Normal.png", UIDEPTH.T);
			rewardinfoIcon.parent = rewardinfomessage;
			
			debugmessage = NuiText.Create("debugmessage", m_GothicFontRenderer, new Vector2(0,-200), string.Empty, 0.45f, Color.white, UIDEPTH.T);
			debugmessage.spacing = 0.0f;
			debugmessage.parent = m_RootContainer;
			
			// Switches between challenge list and friend list. Panels and camera are reset first,
			// and the static loader then sets an *Updated state that Update draws on the next
			// frame.
			m_FacebookFriendsButton = NuiButton.Create("fb friends button", m_BlendRenderer, new Vector2(-270, -324f), "GreenButton_Normal.png", "GreenButton_Pressed.png", "GreenButton_Normal.png", UIDEPTH.W);
			m_FacebookFriendsButton.parent = m_RootContainer;
			m_FacebookFriendsButton.onTouchEnded += (NuiButton a, CustomTouch b) => {
					ResetPanelPositions();
					UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
					
					Vector2 newscrollpos = new Vector2(0f,0f);
					m_Scroller.m_Camera.transform.localPosition = newscrollpos;
					// Only these two states switch; in any other state the button only resets the
					// panels and camera.
					if (FCMPState == RefreshState.ShowingChallenges)
					{
						UpdateFriendsListPageFromFCSystem();
					}
					else if (FCMPState == RefreshState.ShowingFriends)
					{
						UpdatePageFromFCSystem();
					}
				};
			m_FaceBookFriendsButtonLabel = NuiFlowingText.Create("fbchall", m_GothicFontRenderer, new Vector2(0, 48f), 440f,
				TextHandler.GetString("challfriendfromfbMess"), 0.475f, Color.white, UIDEPTH.T);
			m_FaceBookFriendsButtonLabel.characterSpacing = -2;
			m_FaceBookFriendsButtonLabel.parent = m_FacebookFriendsButton;
			m_FaceBookFriendsButtonLabel.text = Game.FixEasternWrappingText(m_FaceBookFriendsButtonLabel.text,m_FaceBookFriendsButtonLabel.width);

			m_RandomFriendsButton = NuiButton.Create("random friends button", m_BlendRenderer, new Vector2(100f, -324f), "ButtonGreen_480x160_Normal.png", "ButtonGreen_480x160_Pressed.png", "ButtonGreen_480x160_Normal.png", UIDEPTH.W);
			m_RandomFriendsButton.parent = m_RootContainer;
			// Hands the random challenge off as a broadcast and disables the three footer buttons;
			// RefreshPage's error and list paths enable them again.
			m_RandomFriendsButton.onTouchEnded += (NuiButton a, CustomTouch b) => {
					UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
					BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.ChallengeRandom));
					DisableButtons();
				};
			m_RandomFriendsButtonLabel = NuiFlowingText.Create("randomchall", m_GothicFontRenderer, new Vector2(0, 40f), 240f,
				TextHandler.GetString("challrandomMess"), 0.45f, Color.white, UIDEPTH.T);
			m_RandomFriendsButtonLabel.characterSpacing = -2;
			m_RandomFriendsButtonLabel.lineSpacingScale = 0.8f;
			m_RandomFriendsButtonLabel.parent = m_RandomFriendsButton;
			m_RandomFriendsButtonLabel.text = Game.FixEasternWrappingText(m_RandomFriendsButtonLabel.text,m_RandomFriendsButtonLabel.width);
			
			m_RefreshButton = NuiButton.Create("refresh button", m_BlendRenderer, new Vector2(360, -324f), "ButtonGreen_480x160_Normal.png", "ButtonGreen_480x160_Pressed.png", "ButtonGreen_480x160_Normal.png", UIDEPTH.W);
			m_RefreshButton.parent = m_RootContainer;
			// Asks the server for fresh challenges, shows the middle spinner, which hides the
			// panel container, and blocks further footer presses until a refresh arrives.
			m_RefreshButton.onTouchEnded += (NuiButton a, CustomTouch b) => {
					UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
					database_access.comp.PostRefreshChallenges(data_structures.player_idJSON);
					switchOnMiddleSpinner();
					DisableButtons();
				};
			m_RefreshButtonLabel = NuiFlowingText.Create("refreshlabel", m_GothicFontRenderer, new Vector2(0, 25f), 240f,
				TextHandler.GetString("refreshMess"), 0.5f, Color.white, UIDEPTH.T);
			m_RefreshButtonLabel.characterSpacing = -2;
			m_RefreshButtonLabel.parent = m_RefreshButton;
			
			m_Elements = new List<Element>();

			// Panel i also takes FB and stunt renderer i, so the renderer arrays must hold at
			// least maxNumPanels entries.
			for (int i = 0; i < maxNumPanels; i++)
			{
				Panel p = CreatePanel(m_ElementsContainer, i);
				p.background.hiddenRecursive = true;
				m_Elements.Add(p);
			}
			
			// Every element is a Panel, so this list holds the same objects in the same order.
			m_PanelElements = m_Elements.Where(e => e is Panel).Select(e => e as Panel).ToList();
			
			//scrollbar
			m_scrollbar = NuiPicture.Create("scrollbar", m_BlendRenderer, new Vector2(-472f, -25f), "FCScrollbar_Normal.png", UIDEPTH.V);
			m_scrollbar.parent = m_RootContainer;
			// Narrows and stretches the scrollbar sprite; the A and Z labels sit at its ends.
			Vector2 scale = new Vector2(2f, 0.82f);
			m_scrollbar.scale = scale;
			
			NuiText m_aAtTop = NuiText.Create("aAtTop", m_GothicFontRenderer, new Vector2(0,224f), "A", 0.5f, Color.black, UIDEPTH.V);
			m_aAtTop.parent = m_scrollbar;
			
			NuiText m_zAtBot = NuiText.Create("zAtBottom", m_GothicFontRenderer, new Vector2(0,-176f), "Z", 0.5f, Color.black, UIDEPTH.V);
			m_zAtBot.parent = m_scrollbar;
			
		}

		/// <summary>
		/// Builds one row's widget tree under its own container and wires the play and X buttons.
		/// The handlers read panel.dataOffset when pressed, so they follow whatever data the row is
		/// bound to at that moment.
		/// </summary>
		Panel CreatePanel(NuiContainer parent, int i)
		{
			Panel panel = new Panel();

			// Initial binding only; UpdateChallengePanelInfo or UpdateFriendsPanelInfo overwrite
			// it.
			panel.dataOffset = i;

			panel.container = NuiContainer.Create("fbc" + i, Vector2.zero);
			panel.container.parent = parent;

			// Anchored at its bottom edge, so the container's y is the row's bottom edge.
			panel.background = NuiPicture.Create("bg", m_ScrollingSolidRenderer, new Vector2(0, 0f), "MenuBox_Normal.png", UIDEPTH.W);
			panel.background.verticalAnchor = Nui.VerticalAnchor.Bottom;
			panel.background.parent = panel.container;
			Vector2 scale = new Vector2(0.875f, 1f);
			panel.background.scale = scale;

			panel.playername = NuiText.Create("playername", m_ScrollingGothicFontRenderer, new Vector2(-380, 0f),
					"Sample Player " + i, 0.45f, Color.white, UIDEPTH.T);
			panel.playername.spacing = -2f;
			panel.playername.horizontalAnchor = Nui.HorizontalAnchor.Center;
			panel.playername.parent = panel.background;

			panel.winsheading = NuiText.Create("winsheading", m_ScrollingGothicFontRenderer, new Vector2(-330, -60f),
					TextHandler.GetString("winsMess"), 0.425f, Color.green, UIDEPTH.T);
			panel.winsheading.spacing = -2f;
			panel.winsheading.horizontalAnchor = Nui.HorizontalAnchor.Center;
			panel.winsheading.parent = panel.background;
			
			panel.lossesheading = NuiText.Create("lossesheading", m_ScrollingGothicFontRenderer, new Vector2(-330, -100f),
					TextHandler.GetString("lossesMess"), 0.425f, Color.cyan, UIDEPTH.T);
			panel.lossesheading.spacing = -2f;
			panel.lossesheading.horizontalAnchor = Nui.HorizontalAnchor.Center;
			panel.lossesheading.parent = panel.background;
			
			panel.winsnumber = NuiText.Create("winsnumber", m_ScrollingGothicFontRenderer, new Vector2(-175, -60f),
					string.Empty, 0.425f, Color.green, UIDEPTH.T);
			panel.winsnumber.spacing = -2f;
			panel.winsnumber.horizontalAnchor = Nui.HorizontalAnchor.LeftToCenter;
			panel.winsnumber.parent = panel.background;
			
			panel.lossesnumber = NuiText.Create("lossesnumber", m_ScrollingGothicFontRenderer, new Vector2(-175, -100f),
					string.Empty, 0.425f, Color.cyan, UIDEPTH.T);
			panel.lossesnumber.spacing = -2f;
			panel.lossesnumber.horizontalAnchor = Nui.HorizontalAnchor.LeftToCenter;
			panel.lossesnumber.parent = panel.background;
			
			// Default description text; UpdateChallengePanelInfo replaces it per row.
			panel.description = NuiFlowingText.Create("desc", m_ScrollingGothicFontRenderer, new Vector2(155, -4f), 650f,
				TextHandler.GetString("challengesyoutoMess"), 0.375f, Color.white, UIDEPTH.T);
			panel.description.characterSpacing = -2;
			
			panel.description.parent = panel.background;
			
			// The width-based re-wrap is applied only for Japanese or Chinese, while the line
			// spacing change below also covers Korean.
			if(Game.isJapanese || Game.isChinese)
			{
				float lineberaksize = panel.description.width;
				panel.description.text = Game.FixEasternWrappingText(panel.description.text, lineberaksize);
			}
			
			if(Game.isJapanese || Game.isKorean || Game.isChinese)
			{
				panel.description.lineSpacingScale = 1f;
			}
			
			panel.challengeaim = NuiFlowingText.Create("challaim", m_ScrollingGothicFontRenderer, new Vector2(155, -50f), 380f, 
				TextHandler.GetString("jumpfullMess"), 0.45f, Color.white, UIDEPTH.T);
			panel.challengeaim.characterSpacing = -2;
			panel.challengeaim.parent = panel.background;
			
			panel.stuntname = NuiFlowingText.Create("stuntname", m_ScrollingGothicFontRenderer, new Vector2(155, -85f), 650f,
					string.Empty, 0.45f, Color.white, UIDEPTH.T);
			panel.stuntname.characterSpacing = -2;
			panel.stuntname.parent = panel.background;

			panel.waiting = NuiFlowingText.Create("waiting", m_ScrollingGothicFontRenderer, new Vector2(155, -125f), 650f,
				TextHandler.GetString("waitingtheirmoveMess"), 0.375f, UIColours.LIGHT_GREY, UIDEPTH.T);
			panel.waiting.characterSpacing = -2;
			panel.waiting.parent = panel.background;
			
			// Normal, pressed and locked sprites; the locked one shows when button.locked is set.
			string[] cmstates = { "BuyButton_Normal.png", "BuyButton_Pressed.png","BuyButton_Locked.png" };
			panel.button = NuiButton.Create("button", m_ScrollingSolidRenderer, new Vector2(416f, -84f), cmstates, UIDEPTH.V);
			panel.button.parent = panel.background;
	
			// Works out the row's status, then nudges, invites, deletes or goes into the play
			// flow. The shared block at the end loads the challenge into currentFC and picks stunt
			// select, last result or direct play.
			panel.button.onTouchEnded += (NuiButton a, CustomTouch b) => {
					UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
					
					// Set only for PlayingYourMove or NeedtoSetAChallenge; a delete clears it.
					bool gotosetupchallenge = false;
					FCFriendsStatus cs;
					
					//CHALLENGE
					if(FCMPState == RefreshState.ShowingChallenges)
					{
						// Status is looked up by challenge number, not by fcdata position.
						cs = GetChallengeStatus(fcdata[panel.dataOffset].challengeNumber);
						
						if(cs == FCFriendsStatus.PlayingTheirMove)
						{
							// Builds the nudge post text: game name, the local player's first and
							// last name joined with no space, the stunt goal and stunt name, then
							// the play-now prompt.
							string message = TextHandler.GetString("gamenameMess");
							message += " - ";
							message += data_structures.first_name;
							message += data_structures.last_name;
							message += " ";
							message += TextHandler.GetString("challengesyoutoMess");
							message += " " + GetStuntDescription(panel.dataOffset);
							int stuntnumber = GetStuntNum(panel.dataOffset);
							message += " " + StuntDataManager.GetStuntName(stuntnumber);
							message += ". " + TextHandler.GetString("playnowMess");
							ulong fid = GetFriendID(panel.dataOffset);
							// Post type 1 is the nudge, tagged with this row's challenge number.
							m_FCFacebookPostPopupBox.PostTypeSetup(message, 1, fid, fcdata[panel.dataOffset].challengeNumber); //nudge
							m_FCFacebookPostPopupBox.Open();
						}
						
						if(cs == FCFriendsStatus.PlayingYourMove ||
							cs == FCFriendsStatus.NeedtoSetAChallenge)
						{
							gotosetupchallenge = true;
						}
						
						// A row the other side has flagged for deletion is deleted at once on
						// press.
						if(cs == FCFriendsStatus.PendingDelete)
						{
							deletechallengenumber = fcdata[panel.dataOffset].challengeNumber;
							DeleteAChallenge();
							gotosetupchallenge = false;
						}
						
						
						if(gotosetupchallenge)
						{
							// Keeps the chosen row's picture for the last-result screen.
							whichFBpic = fcdata[panel.dataOffset].picture;
							
							ResetPanelPositions();
							
							Vector2 newscrollpos = new Vector2(0f,0f);
							m_Scroller.m_Camera.transform.localPosition = newscrollpos;
							// The scroller stays disabled for the result screen or the stunt flow
							// that follows.
							m_Scroller.Disable();
							
							int rewardtouse = 0;
							// A first game pays the larger of the standard and recruitment
							// rewards, e.g. standard 50 and recruitment 100 gives 100. A repeat
							// game pays the standard reward only.
							if(fcdata[panel.dataOffset].wins + fcdata[panel.dataOffset].losses == 0)
							{
								int standard = RewardHandler.GetStandardCoinsRewardForPostAFCChallenge();
								rewardtouse = RewardHandler.GetFCRecruitmentReward();
								if(standard > rewardtouse)
								{
									rewardtouse = standard;
								}
							}
							else
							{
								rewardtouse = RewardHandler.GetStandardCoinsRewardForPostAFCChallenge();
							}
							RewardHandler.SetFCChallengePostReward(rewardtouse);
						}
					}
					
					//FRIEND
					if(FCMPState == RefreshState.ShowingFriends)
					{
						// Here dataOffset indexes friendsData.
						cs = GetFriendsStatus(panel.dataOffset);
					
						if(cs == FCFriendsStatus.NotConnected)
						{
							// Builds the create-challenge request for this friend row; the
							// broadcast then sends it on.
							challenge_formatter.formatCreateChallengePackage(panel.dataOffset);
							BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.CreateAChallenge));
							
							// A new challenge pays the larger of the two rewards: standard 50 with
							// recruitment 100 posts 100.
							int rewardtouse = RewardHandler.GetStandardCoinsRewardForPostAFCChallenge();
							int standardfcreward = RewardHandler.GetFCRecruitmentReward();
							if(rewardtouse > standardfcreward)
							{
								standardfcreward = rewardtouse;
							}
							RewardHandler.SetFCChallengePostReward(standardfcreward);
						}
						
						if(cs == FCFriendsStatus.NeedtoInviteViaFB)
						{
							ulong fid = GetFriendID(panel.dataOffset);
							// Invite post type 0 with challenge number 0, since no challenge
							// exists yet; the message is the local player's name.
							m_FCFacebookPostPopupBox.PostTypeSetup(data_structures.first_name+data_structures.last_name, 0, fid, 0); //invite
							m_FCFacebookPostPopupBox.Open();
						}
						
						if(cs == FCFriendsStatus.PlayingTheirMove)
						{
							string message = TextHandler.GetString("gamenameMess");
							message += " - ";
							message += data_structures.first_name;
							message += data_structures.last_name;
							message += " ";
							message += TextHandler.GetString("challengesyoutoMess");
							message += " " + GetStuntDescription(panel.dataOffset);
							int stuntnumber = GetStuntNum(panel.dataOffset);
							message += " " + StuntDataManager.GetStuntName(stuntnumber);
							message += ". " + TextHandler.GetString("playnowMess");
							ulong fid = GetFriendID(panel.dataOffset);
							// Same nudge text as in the challenge view, tagged with the challenge
							// number held in friendsData.
							m_FCFacebookPostPopupBox.PostTypeSetup(message, 1, fid, friendsData[panel.dataOffset].challengeNumber); //nudge
							m_FCFacebookPostPopupBox.Open();
						
						}
						
						if(cs == FCFriendsStatus.PlayingYourMove ||
							cs == FCFriendsStatus.NeedtoSetAChallenge)
						{
							gotosetupchallenge = true;
						}
						
						// In the friend view the immediate delete is tied to PendingDeleteByYou,
						// not PendingDelete.
						if(cs == FCFriendsStatus.PendingDeleteByYou)
						{
							deletechallengenumber = friendsData[panel.dataOffset].challengeNumber;
							DeleteAChallenge();
							gotosetupchallenge = false;
						}
						
						if(gotosetupchallenge)
						{
							// The picture is taken from the selected row.
							whichFBpic = friendsData[panel.dataOffset].picture;
							
							ResetPanelPositions();
							
							Vector2 newscrollpos = new Vector2(0f,0f);
							m_Scroller.m_Camera.transform.localPosition = newscrollpos;
							m_Scroller.Disable();
							
							// friendsData carries no win or loss counts, so they are read from
							// data_structures by challenge number.
							int rewardtouse = 0;
							if(data_structures.getChallengeWins(friendsData[panel.dataOffset].challengeNumber) + 
								data_structures.getChallengeLosses(friendsData[panel.dataOffset].challengeNumber) == 0)
							{
								int standard = RewardHandler.GetStandardCoinsRewardForPostAFCChallenge();
								rewardtouse = RewardHandler.GetFCRecruitmentReward();
								if(standard > rewardtouse)
								{
									rewardtouse = standard;
								}
							}
							else
							{
								rewardtouse = RewardHandler.GetStandardCoinsRewardForPostAFCChallenge();
							}
							RewardHandler.SetFCChallengePostReward(rewardtouse);
						}
						
					}
					
					// ct is a data_structures challenge number in both views, so the rest of the
					// flow no longer depends on which list was showing.
					if(gotosetupchallenge)
					{
						int ct = 0;
						if(FCMPState == RefreshState.ShowingChallenges)
						{
							ct = fcdata[panel.dataOffset].challengeNumber;
						}
						if(FCMPState == RefreshState.ShowingFriends)
						{
							ct = friendsData[panel.dataOffset].challengeNumber;
						}
						// Loads every currentFC field from the allChallenges entry; the selection
						// and player IDs are then pointed at the same challenge.
						setCurrentFCFromData(ct);
						data_structures.challenge_selected = ct;
						data_structures.setPlayerandFriendIDs();
						
						// True when the stored state is the local player's own ChosenStunt state,
						// meaning the next step is choosing a stunt.
						bool thismovesorted = false;
						if(currentFC.AmIPlayer1)
						{
							if(currentFC.state == FCDataState.Player1ChosenStunt)
							{
								thismovesorted = true;
							}
						}
						else
						{
							if(currentFC.state == FCDataState.Player2ChosenStunt)
							{
								thismovesorted = true;
							}
						}
						
						if(!thismovesorted)
						{
							//NOT GOING DIRECTLY TO THE STUNT
							if(currentFC.wins != 0 || currentFC.losses != 0)
							{
								// A challenge with any past games first shows the last result; the
								// OK button there starts the stunt. A fresh one starts the stunt
								// at once.
								RefreshPage(RefreshState.ShowingLastResult);
							}
							else
							{
								GoAndPlayFCStunt();
							}
						}
						else
						{
							// The local side already has a stunt-select state, so the page
							// switches to stunt select.
							gotoStuntSelect();
						}
					}
					
				};

			// Button label; rebinding changes it to play, nudge, invite, OK or empty.
			panel.buttonText = NuiText.Create("top text", m_ScrollingGothicFontRenderer, new Vector2(0, 40f), TextHandler.GetString("playMess"),
				0.525f, Color.white, UIDEPTH.T);
			panel.buttonText.spacing = 0f;
			panel.buttonText.parent = panel.button;
			
			//reward thingies
			
			string amount = "+" + RewardHandler.GetFCRecruitmentReward();
			
			// Reward amount under the button, read once at build time; ConsiderShowingReward
			// decides on each rebinding whether it shows.
			panel.buttonrewardinfoamountmessage = NuiFlowingText.Create("rewardinfoamountmessage", m_ScrollingGothicFontRenderer, new Vector2(30,-20), 800f,
				amount, 0.525f, Color.white, UIDEPTH.T);
			panel.buttonrewardinfoamountmessage.characterSpacing = -2;
			panel.buttonrewardinfoamountmessage.lineSpacingScale = 0.8f;
			panel.buttonrewardinfoamountmessage.parent = panel.button;

			panel.buttonrewardinfoIcon = NuiPicture.Create("rewardinfoIcon", m_ScrollingBlendRenderer, new Vector2(-70,-25), "Icon_GoldNutLarge_Normal.png", UIDEPTH.T);
			panel.buttonrewardinfoIcon.parent = panel.buttonrewardinfoamountmessage;
			
			//DELETING SPINNER
			panel.spinnerIcon = NuiPicture.Create("spinner", m_ScrollingBlendRenderer, new Vector2(413,-85), "ActivitySpiner_Normal.png", UIDEPTH.U);
			// Hidden on each rebinding; Update shows it while this row's challenge is being
			// deleted.
			panel.spinnerIcon.parent = panel.background;
			
			// The X button's locked sprite is the normal one.
			string[] xstates = { "MenuBoxX_Normal.png", "MenuBoxX_Pressed.png","MenuBoxX_Normal.png" };
			panel.Xbutton = NuiButton.Create("Xbutton", m_ScrollingSolidRenderer, new Vector2(-412f, -20f), xstates, UIDEPTH.V);
			panel.Xbutton.parent = panel.background;

			
			panel.Xbutton.onTouchEnded += (NuiButton a, CustomTouch b) => {
					// Row y minus camera y, cut to ints. The press only acts when this is under
					// 250, so rows pushed up past that point ignore it.
					int cs = (int)panel.background.position.y - (int)m_Scroller.m_Camera.transform.localPosition.y;
					if(cs < 250)
					{
						UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
						// Always reads fcdata at dataOffset, then opens the delete popup for that
						// challenge number.
						deletechallengenumber = fcdata[panel.dataOffset].challengeNumber;
						m_DeleteChallengePopupBox.Open();
					}
				};

			Vector2 size = new Vector2(80f, 80f);
			Vector2 offset;
			Vector2 range;
			UIHelper.CalcUVShift(size.x, size.y, out offset, out range);
			// Uses renderer i, so the material written to m_FBImageRenderers[panelNum] appears
			// only on this row.
			NuiPicture fbimage = NuiPicture.Create("image", m_FBImageRenderers[i], new Vector2(-400,-104), null, UIDEPTH.U, offset, range);
			fbimage.parent = panel.background;
			fbimage.size = size;
			panel.FBimage = fbimage;
			
			// Stunt picture is 124×124, with its own UV shift worked out the same way.
			size = new Vector2(124f, 124f);
			UIHelper.CalcUVShift(size.x, size.y, out offset, out range);
			NuiPicture stuntimage = NuiPicture.Create("image", m_StuntImageRenderers[i], new Vector2(-90f, -104f), null, UIDEPTH.U, offset, range);
			stuntimage.parent = panel.background;
			stuntimage.size = size;
			panel.stuntimage = stuntimage;
			
			return panel;
		}

		/// <summary>
		/// The footer buttons are disabled as a group while a request is pending; EnableButtons
		/// undoes this.
		/// </summary>
		void DisableButtons()
		{
			m_RefreshButton.enabled = false;
			m_FacebookFriendsButton.enabled = false;
			m_RandomFriendsButton.enabled = false;
		}
		void EnableButtons()
		{
			m_RefreshButton.enabled = true;
			m_FacebookFriendsButton.enabled = true;
			m_RandomFriendsButton.enabled = true;
		}

		/// <summary>
		/// Puts the panels back in their first layout and moves the scroller's camera to y 0.
		/// </summary>
		void ResetPanelsToTop()
		{
			ResetPanelPositions();
			Vector2 newscrollpos = new Vector2(0f,0f);
			m_Scroller.m_Camera.transform.localPosition = newscrollpos;
		}

		/// <summary>
		/// Places panel n at -n × pHeight (panel 3 at -570) and resets the tracking fields, so
		/// UpdatePanelPositions starts again from data index 0 at the top.
		/// </summary>
		void ResetPanelPositions()
		{
			int pp = 0;

			foreach (Element e in m_Elements)
			{
				if(e is Panel)
				{
					// Every panel has the same height, so reading it from the old top panel gives
					// the same result.
					float elementY = 0 - pp * m_Elements[topPanelNum].height;
					Vector2 newpos = new Vector2(0f, elementY);
					m_Elements[pp].container.localPosition = newpos;
					pp++;
				}
			}

			// Must match the new layout: the first move happens one cameraStep below y 0.
			currentCameraLimit = cameraStep;
			topPanelNum = 0;
			dataStart = 0;

		}

		/// <summary>
		/// Moves panels from one end of the run to the other as the camera crosses each cameraStep
		/// and binds each moved panel to the next or previous data index. It then turns off the
		/// buttons of rows outside the touchable band.
		/// </summary>
		void UpdatePanelPositions()
		{
			float camY = m_ScrollingCamera.transform.position.y;
			int currentdata = 0;

			// Camera moved down: the top panel jumps 950 below itself and gets index dataStart +
			// 5. E.g. camera at -250 with the limit at -200: panel 0 goes from 0 to -950, gets
			// index 5, the limit becomes -400 and dataStart becomes 1.
			while (camY < currentCameraLimit)
			{
				// Moves the top panel to just below the current bottom panel.
				float nnpos = m_Elements[topPanelNum].container.localPositionY - (maxNumPanels) * m_Elements[topPanelNum].height;
				Vector2 newpos = new Vector2(0f, nnpos);
				m_Elements[topPanelNum].container.localPosition = newpos;
				currentdata = topPanelNum;

				topPanelNum++;
				if (topPanelNum >= maxNumPanels)
					topPanelNum = 0;
				
				
				currentCameraLimit += cameraStep;
				
				if (FCMPState == RefreshState.ShowingChallenges)
				{
					UpdateChallengePanelInfo((Panel) m_Elements[currentdata], dataStart + maxNumPanels, currentdata);
				}
				else if (FCMPState != RefreshState.ShowingError)
				{
					// Neither list is bound in the error state; every other state binds
					// friendsData.
					UpdateFriendsPanelInfo((Panel) m_Elements[currentdata], dataStart + maxNumPanels, currentdata);
				}
				
				dataStart++;
			}

			// Camera moved up past the previous limit: the panel above the top one in the cycle
			// jumps 950 up and gets dataStart - 1. From the example above, a camera at -150 beats
			// -400 + 200, so panel 0 goes back to 0 with index 0.
			while (camY > currentCameraLimit - cameraStep)
			{
				int nexttop = topPanelNum - 1;
				if (nexttop < 0)
					nexttop = maxNumPanels - 1;
				float nnpos = m_Elements[nexttop].container.localPositionY + (maxNumPanels) * m_Elements[topPanelNum].height;
				Vector2 newpos = new Vector2(0f, nnpos);
				m_Elements[nexttop].container.localPosition = newpos;
				currentdata = nexttop;
				topPanelNum = nexttop;
				currentCameraLimit -= cameraStep;
				if (FCMPState == RefreshState.ShowingChallenges)
				{
					// At dataStart 0 this passes -1; the bind methods return early only for
					// indexes past the end of the list.
					UpdateChallengePanelInfo((Panel) m_Elements[currentdata], dataStart - 1, currentdata);
				}
				else
				{
					UpdateFriendsPanelInfo((Panel) m_Elements[currentdata], dataStart - 1, currentdata);
				}
				dataStart--;
				// Keeps dataStart from going below 0, though the panel move itself has already
				// happened.
				if (dataStart < 0)
				{
					dataStart = 0;
				}
			}
			
			//SWIPE PROTECTION
			
			foreach (Panel e in m_Elements)
			{
				// Compares world positions, so the row's height relative to the camera decides
				// whether its button works.
				float elementheight = e.container.position.y;
				float camerayheight = m_ScrollingCamera.transform.position.y;
				float realheight = camerayheight - elementheight;
				
				// Only rows where camera y minus row y lies from -330 to 84 keep a working play
				// button.
				if(realheight < -330 || realheight > 84)
				{
					e.button.disabled = true;
				}
				else
				{
					e.button.disabled = false;
				}
				
			}
			
		}

		/// <summary>
		/// Callable from outside; the next RefreshPage acts on it.
		/// </summary>
		public static void SetAutoScrollToEnd()
		{
			autoScrollToEnd = true;
		}

		/// <summary>
		/// Moves the camera to the lowest scroll y worked out from numDataEntries and clears the
		/// request.
		/// </summary>
		void AutoScrollToEnd()
		{
			Vector3 v = m_ScrollingCamera.transform.position; 
			v.y = GetCameraMinScrollY();
			m_ScrollingCamera.transform.position = v;
			autoScrollToEnd = false;
		}
		
		/// <summary>
		/// Moves the camera so that data row pos is in view and also clears any pending
		/// scroll-to-end request.
		/// </summary>
		void AutoScrollToPosition(int pos)
		{
			Vector3 v = m_ScrollingCamera.transform.position; 
			v.y = GetCameraScrollY(pos);
			m_ScrollingCamera.transform.position = v;
			autoScrollToEnd = false;
		}
		
		/// <summary>
		/// Binds panel p to fcdata[datastart] and writes its text, colours, locks and pictures from
		/// that entry's state as seen by the local player. panelNum picks which FB and stunt
		/// renderer get the materials.
		/// </summary>
		void UpdateChallengePanelInfo(Panel p, int datastart, int panelNum)
		{

			// Past the end of the list the panel keeps its old content and binding.
			if (datastart >= fcdata.Count)
				return;
			
			// Set before any early exit below, so the button handlers read the new index.
			p.dataOffset = datastart;
			p.background.hiddenRecursive = !fcdata[datastart].enabled;
			
			// Entry 0 decides the page's loading look: while it is disabled the spinner and
			// messages show and the footer buttons hide; once it is enabled this reverses.
			if(datastart == 0)
			{
				middlespinnerIcon.hiddenRecursive = fcdata[datastart].enabled;
				rewardinfomessage.hiddenRecursive = fcdata[datastart].enabled;
				midscreenmessage.hiddenRecursive = fcdata[datastart].enabled;
				debugmessage.hiddenRecursive = fcdata[datastart].enabled;
		
				m_RefreshButton.hiddenRecursive = !fcdata[datastart].enabled;
				m_RandomFriendsButton.hiddenRecursive = !fcdata[datastart].enabled;
				m_FacebookFriendsButton.hiddenRecursive = !fcdata[datastart].enabled;
				
				// A zero recruitment reward always hides the reward hint.
				if(RewardHandler.GetFCRecruitmentReward() == 0)
				{
					rewardinfomessage.hiddenRecursive = true;
				}
			}
			
			// A disabled entry leaves the row hidden and its widgets unchanged.
			if (fcdata[datastart].enabled)
			{
				p.spinnerIcon.hidden = true;
				
				// Challenge rows put name and picture at x -380; the friend view moves them.
				p.playername.localPositionX = -380;
				p.FBimage.localPositionX = -380;
				
				p.Xbutton.hidden = false;
				p.buttonText.colour = Color.white;
				p.button.locked = false;
				
				// The flags below are worked out relative to the local player: setchallenge means
				// the other side has set a challenge or the local result has been shown;
				// youareplayaone means the local side's own ChosenStunt state, and youareplayatwo
				// the other side's.
				bool setchallenge = false;
				bool youareplayaone = false;
				bool youareplayatwo = false;
				bool deletependingyou = false;
				bool deletependingfriend = false;
				
				// As player 1, PendingDeleteP2 is the other side's delete request and
				// PendingDeleteP1 is the local one; the else branch mirrors this.
				if(fcdata[datastart].AmIPlayer1)
				{
					if(fcdata[datastart].state == FCDataState.Player2SetChallenge)
						setchallenge = true;
					
					if(fcdata[datastart].state == FCDataState.Player1ShownLastResult)
						setchallenge = true;
					
					if(fcdata[datastart].state == FCDataState.Player1ChosenStunt)
						youareplayaone = true;
					if(fcdata[datastart].state == FCDataState.Player2ChosenStunt)
						youareplayatwo = true;
					
					if(fcdata[datastart].state == FCDataState.PendingDeleteP2)
						deletependingyou = true;
					if(fcdata[datastart].state == FCDataState.PendingDeleteP1)
						deletependingfriend = true;
				}
				else
				{
					if(fcdata[datastart].state == FCDataState.Player1SetChallenge)
						setchallenge = true;

					if(fcdata[datastart].state == FCDataState.Player2ShownLastResult)
						setchallenge = true;
					
					if(fcdata[datastart].state == FCDataState.Player2ChosenStunt)
						youareplayaone = true;
					if(fcdata[datastart].state == FCDataState.Player1ChosenStunt)
						youareplayatwo = true;
					
					if(fcdata[datastart].state == FCDataState.PendingDeleteP1)
						deletependingyou = true;
					if(fcdata[datastart].state == FCDataState.PendingDeleteP2)
						deletependingfriend = true;
				}
				
				// Default label; later branches may change it to nudge, OK or empty.
				p.buttonText.text = TextHandler.GetString("playMess");
				
				// Reward hint shows only on a first game with a nonzero recruitment reward, as
				// ConsiderShowingReward decides.
				p.buttonrewardinfoamountmessage.hiddenRecursive = ConsiderShowingReward(true, fcdata[datastart].wins + fcdata[datastart].losses);
				
				// Resets the aim text's position and colour, because the delete branches move it
				// and colour it red.
				p.challengeaim.localPositionX = 155;
				p.challengeaim.localPositionY = -50;
				p.challengeaim.colour = Color.white;
				
				// Delete states take priority over every other display.
				if( ! (deletependingyou || deletependingfriend) )
				{
					// Chooses between a challenge to play or nudge and the state where the local
					// side must set one.
					if (youareplayaone == false)
					{
						bool showstuntdesc = true;
						
						
						// The local player's move: yellow heading, play button.
						if(setchallenge)
						{
							p.description.text = TextHandler.GetString("challengesyoutoMess").ToUpper();
							p.description.colour = Color.yellow;
							p.waiting.hidden = true;
							p.buttonText.colour = Color.white;
							p.button.locked = false;
							p.stuntimage.hidden = false;
							
							// If this client does not know the stunt, the row asks for an upgrade
							// in red and locks the button.
							if(!StuntDataManager.DoesThisStuntNumberExist(fcdata[datastart].CurrentStuntNum))
							{
								showstuntdesc = false;
								p.challengeaim.text = TextHandler.GetString("fcneedtoupgradeMess");							
								p.challengeaim.colour = Color.red;
								p.stuntimage.hidden = true;
								p.button.locked = true;
								p.buttonText.colour = Color.gray;
							}
						}
						else
						{
							// Waiting on the other side: cyan heading and a nudge button.
							p.description.text = TextHandler.GetString("challengedbyyoutoMess").ToUpper();
							p.description.colour = Color.cyan;
							p.waiting.hidden = false;
							p.waiting.localPositionY = -125f;
							p.buttonText.text = TextHandler.GetString("nudgeMess");
							
							// Nudge rows never show the reward hint.
							p.buttonrewardinfoamountmessage.hiddenRecursive = ConsiderShowingReward(false, 0);
							
							
							// A nudge already sent (status 1) locks the button.
							if(fcdata[datastart].nudgeStatus == 1)
							{
								p.button.locked = true;
								p.buttonText.colour = Color.gray;
							}
							
							// With no games played yet and the other side still choosing a stunt,
							// the row only shows the waiting text, moved up to y -50, with the
							// button locked.
							if(fcdata[datastart].wins == 0)
							{
								if(fcdata[datastart].losses == 0)
								{
									if(youareplayatwo)
									{
										p.button.locked = true;
										p.buttonText.colour = Color.gray;
										p.description.text = string.Empty;
										p.challengeaim.hidden = true;
										p.stuntimage.hidden = true;
										showstuntdesc = false;
										p.waiting.localPositionY = -50f;
									}
									
								}
							}
						}
						
						// Goal text from GetStuntDescription plus the stunt name, for rows that
						// still show the stunt.
						if(showstuntdesc)
						{
						
							string msg = GetStuntDescription(datastart);
							p.challengeaim.text = msg;
							string stuntname = StuntDataManager.GetStuntName(fcdata[datastart].CurrentStuntNum);
							p.stuntname.text = stuntname;
						}
						
					}
					else
					{
						// Local side must set a challenge: the heading shows in the aim line and
						// the stunt widgets are cleared.
						p.description.text = string.Empty;
						p.challengeaim.text = TextHandler.GetString("setachallengeMess").ToUpper();
						p.description.colour = Color.yellow;
						p.waiting.hidden = true;
						p.buttonText.colour = Color.white;
						p.button.locked = false;
						p.stuntname.text = string.Empty;
						p.stuntimage.hidden = true;
							
							
					}
				}
				else
				{
					// The other side asked to delete: red resigned message and an OK button.
					// Pressing it deletes through the PendingDelete path in the play handler.
					if(deletependingyou)
					{
						p.description.text = string.Empty;
						p.challengeaim.text = TextHandler.GetString("playerhasresignedMess");
						p.challengeaim.colour = Color.red;
						p.challengeaim.localPositionY = -70;
						p.waiting.hidden = true;
						p.buttonText.colour = Color.white;
						p.button.locked = false;
						p.stuntname.text = string.Empty;
						p.stuntimage.hidden = true;
						
						//ALREADY PENDING DELETE
						p.buttonText.text = TextHandler.GetString("okMess");
						p.buttonrewardinfoamountmessage.hiddenRecursive = ConsiderShowingReward(false, 0);
						p.winsheading.hidden = true;
						p.winsnumber.hidden = true;
						p.lossesheading.hidden = true;
						p.lossesnumber.hidden = true;
						p.Xbutton.hidden = true;
					}

					// The local side asked to delete: red awaiting message, with an empty locked
					// button.
					if(deletependingfriend)
					{
						p.challengeaim.text = TextHandler.GetString("awaitingacceptdeleteMess");
						p.challengeaim.text = Game.FixEasternWrappingText(p.challengeaim.text, p.challengeaim.width);
						p.description.text = string.Empty;
						p.challengeaim.colour = Color.red;
						p.challengeaim.localPositionY = -70;
						p.waiting.hidden = true;
						p.buttonText.colour = Color.white;
						p.button.locked = true;
						p.stuntname.text = string.Empty;
						p.stuntimage.hidden = true;
						
						//ALREADY PENDING DELETE
						p.buttonText.text = string.Empty;
						p.buttonrewardinfoamountmessage.hiddenRecursive = ConsiderShowingReward(false, 0);
						p.winsheading.hidden = true;
						p.winsnumber.hidden = true;
						p.lossesheading.hidden = true;
						p.lossesnumber.hidden = true;
						p.Xbutton.hidden = true;
					}
				}
				
				// Counts are stored from player 1's side, so player 2 sees them swapped: stored
				// wins 3 and losses 1 show as wins 1, losses 3.
				if(fcdata[datastart].AmIPlayer1)
				{
					p.winsnumber.text = string.Empty + fcdata[datastart].wins;
					p.lossesnumber.text = string.Empty + fcdata[datastart].losses;
				}
				else
				{
					p.winsnumber.text = string.Empty + fcdata[datastart].losses;
					p.lossesnumber.text = string.Empty + fcdata[datastart].wins;
				}
				
				// A missing name shows as "??".
				if(fcdata[datastart].name != null)
				{
					p.playername.text = fcdata[datastart].name;
				}
				else
				{
					p.playername.text = "??";
				}

				// Gives this panel's own renderer the entry's picture material.
				m_FBImageRenderers[panelNum].material = fcdata[datastart].picture;
				
				// A stunt number this client does not know falls back to stunt 0 for the picture.
				int whichstunt = fcdata[datastart].CurrentStuntNum;
				if(StuntDataManager.DoesThisStuntNumberExist(whichstunt) == false)
				{
					whichstunt = 0;
				}
				
				m_StuntImageRenderers[panelNum].material = m_StuntImageLUT.GetMaterial(whichstunt);
				
			}


		}
		
		
		/// <summary>
		/// In the friend list, datastart is a friendsData index and is mapped to a challenge number
		/// to read the threshold from the fcdata entry that carries that challenge number.
		/// </summary>
		string GetStuntDescription(int datastart)
		{
			// The measure type comes from GetStuntNum, which already maps friend rows to the
			// matching challenge.
			Stunt.Measure goalType = StuntDataManager.GetStuntMeasure(GetStuntNum(datastart));
			int datasrc = datastart;
			// In the friend view there must be an fcdata entry with the same challenge number, or
			// FindIndex returns -1 and the index below fails.
			if(FCMPState == RefreshState.ShowingFriends)
			{
				datasrc = fcdata.FindIndex(d => d.challengeNumber == friendsData[datastart].challengeNumber);
			}
			int threshold = fcdata[datasrc].CurrentThreshold;
			string displayString = string.Empty;
			// Builds "lead words + formatted threshold + trailing words" for distance, time or
			// points. Any other measure gives an empty string.
			if (goalType == Stunt.Measure.distance)
			{
				displayString = TextHandler.GetString("justjumpMess");
				displayString += " " + StuntDataManager.ConvertIntToDistanceString(threshold);
				displayString += " "+TextHandler.GetString("jumpinMess");
			}
			else if (goalType == Stunt.Measure.time)
			{
				displayString = TextHandler.GetString("justbeatMess");
				displayString += " " + StuntDataManager.ConvertIntToTimeString(threshold);
				displayString += " "+TextHandler.GetString("beatinMess");
			}
			else if (goalType == Stunt.Measure.points)
			{
				displayString = TextHandler.GetString("justscoreMess");
				displayString += " " + StuntDataManager.ConvertIntToPointsString(threshold);
				displayString += " "+TextHandler.GetString("scoreinMess");
			}
			return displayString;
		}

		/// <summary>
		/// Gives the current stunt number for a row in the list on screen; in any state other than
		/// the four checked it returns 0.
		/// </summary>
		int GetStuntNum(int datastart)
		{
			int whichstunt = 0;

			// dataOffset is an fcdata index here.
			if (FCMPState == RefreshState.ShowingChallenges || FCMPState == RefreshState.ChallengesUpdated )
			{
				whichstunt = fcdata[datastart].CurrentStuntNum;
			}
			// dataOffset is a friendsData index here, mapped to the fcdata entry with the same
			// challenge number.
			if (FCMPState == RefreshState.ShowingFriends || FCMPState == RefreshState.FriendsUpdated )
			{
				int actualdatastart = fcdata.FindIndex(d => d.challengeNumber == friendsData[datastart].challengeNumber);
				whichstunt = fcdata[actualdatastart].CurrentStuntNum;
			}
			
			return whichstunt;
		}
		
		/// <summary>
		/// Binds panel p to friendsData[datastart] and rewrites its text and button from
		/// GetFriendsStatus. Friend rows hide the stats, stunt widgets and X button, and move the
		/// name and picture inward.
		/// </summary>
		void UpdateFriendsPanelInfo(Panel p, int datastart, int panelNum)
		{
			
			// Past the end of the list the panel keeps its old content and binding.
			if (datastart >= friendsData.Count)
				return;
			
			p.dataOffset = datastart;
			
			// Entry 0 also controls the spinner, messages and footer buttons, as in the challenge
			// view.
			p.background.hiddenRecursive = !friendsData[datastart].enabled;
			
			if(datastart == 0)
			{
				middlespinnerIcon.hiddenRecursive = friendsData[datastart].enabled;
				rewardinfomessage.hiddenRecursive = friendsData[datastart].enabled;
				midscreenmessage.hiddenRecursive = friendsData[datastart].enabled;
				debugmessage.hiddenRecursive = friendsData[datastart].enabled;
				
				m_RefreshButton.hiddenRecursive = !friendsData[datastart].enabled;
				m_RandomFriendsButton.hiddenRecursive = !friendsData[datastart].enabled;
				m_FacebookFriendsButton.hiddenRecursive = !friendsData[datastart].enabled;
				
				if(RewardHandler.GetFCRecruitmentReward() == 0)
				{
					rewardinfomessage.hiddenRecursive = true;
				}
			}
			
			if (friendsData[datastart].enabled)
			{
				// Resets lock, colour and visibility before the status branches below change them.
				p.buttonText.colour = Color.white;
				p.button.locked = false;
				
				p.spinnerIcon.hidden = true;
				
				p.waiting.hidden = true;
				p.description.hidden = true;
				p.stuntname.hidden = true;
				p.winsnumber.hidden = true;
				p.lossesnumber.hidden = true;
                p.winsheading.hidden = true;
                p.lossesheading.hidden = true;
				p.stuntimage.hidden = true;
				p.challengeaim.hidden = false;
				p.button.locked = false;
				p.buttonText.colour = Color.white;
				p.Xbutton.hidden = true;
				p.challengeaim.colour = Color.white;
				// Friend rows place the aim text at x 110, y -75.
				p.challengeaim.localPositionX = 110;
				p.challengeaim.localPositionY = -75;
	
				FCFriendsStatus status;
				
				// The status branches below cover every value GetFriendsStatus can return.
				status = GetFriendsStatus(datastart);
				
				// No active challenge: offer one, with the reward hint on a first game.
				if(status == FCFriendsStatus.NotConnected)
				{
					p.challengeaim.text = TextHandler.GetString("setachallengeMess");
					p.buttonText.text = TextHandler.GetString("playMess");
					p.buttonrewardinfoamountmessage.hiddenRecursive = ConsiderShowingReward(true, 0);
				}
				
				// Friend needs an invite: invite button, no reward hint.
				if(status == FCFriendsStatus.NeedtoInviteViaFB)
				{
					p.challengeaim.text = TextHandler.GetString("fcstartplayingMess");
					p.buttonText.text = TextHandler.GetString("inviteMess");
					p.buttonrewardinfoamountmessage.hiddenRecursive = ConsiderShowingReward(false, 0);
				}
				
				// Local player's move. The reward hint uses win and loss counts from
				// data_structures, because friendsData does not carry them.
				if(status == FCFriendsStatus.PlayingYourMove)
				{
					p.challengeaim.text = TextHandler.GetString("fcyourturnMess");
					p.buttonText.text = TextHandler.GetString("playMess");
					p.buttonrewardinfoamountmessage.hiddenRecursive = ConsiderShowingReward(true, data_structures.getChallengeWins(friendsData[datastart].challengeNumber) + data_structures.getChallengeLosses(friendsData[datastart].challengeNumber));
					p.button.locked = false;
					p.stuntimage.hidden = true;
					
					//see if stunt is valid
					int stuntnum = data_structures.getChallengeStuntNum(friendsData[datastart].challengeNumber);
					// A stunt unknown to this client locks the row and asks for an upgrade.
					if(!StuntDataManager.DoesThisStuntNumberExist(stuntnum))
					{
						p.challengeaim.text = TextHandler.GetString("fcneedtoupgradeMess");							
						p.challengeaim.colour = Color.red;
						p.stuntimage.hidden = true;
						p.button.locked = true;
						p.buttonText.colour = Color.gray;
						p.challengeaim.localPositionY = -50;
					}
					
				}
				
				// Local side must set a challenge; a reward hint as on a first game.
				if(status == FCFriendsStatus.NeedtoSetAChallenge)
				{
					p.challengeaim.text = TextHandler.GetString("setachallengeMess").ToUpper();
					p.buttonText.text = TextHandler.GetString("playMess");
					p.buttonrewardinfoamountmessage.hiddenRecursive = ConsiderShowingReward(true, 0);
				}
				
				// Awaiting the other side's acceptance of a delete; the button label is cleared.
				if(status == FCFriendsStatus.PendingDelete)
				{
					p.challengeaim.text = TextHandler.GetString("awaitingacceptdeleteMess");
					p.challengeaim.text = Game.FixEasternWrappingText(p.challengeaim.text, p.challengeaim.width);
					p.buttonText.text = string.Empty;
					p.buttonrewardinfoamountmessage.hiddenRecursive = ConsiderShowingReward(false, 0);
				}
				
				// Red resigned message with an OK button that deletes through the play handler.
				if(status == FCFriendsStatus.PendingDeleteByYou)
				{
					p.challengeaim.text = TextHandler.GetString("playerhasresignedMess");
					p.buttonText.text = TextHandler.GetString("okMess");
					p.buttonrewardinfoamountmessage.hiddenRecursive = ConsiderShowingReward(false, 0);
					p.challengeaim.colour = Color.red;
					
				}
				
				// Waiting on the other side: nudge button, locked once a nudge has been sent.
				if(status == FCFriendsStatus.PlayingTheirMove)
				{
					p.challengeaim.text = TextHandler.GetString("waitingtheirmoveMess");
					p.buttonText.text = TextHandler.GetString("nudgeMess");
					p.buttonrewardinfoamountmessage.hiddenRecursive = ConsiderShowingReward(false, 0);
					
					bool youareplayaone = false;
					// State and ownership are read from data_structures, not from
					// friendsData.state.
					FCDataState state = (FCDataState)data_structures.getChallengeState(friendsData[datastart].challengeNumber);
					if(data_structures.getIsThisMyChallenge(friendsData[datastart].challengeNumber))
					{
						if(state == FCDataState.Player2ChosenStunt)
							youareplayaone = true;
					}
					else
					{
						if(state == FCDataState.Player1ChosenStunt)
							youareplayaone = true;
					}
					
					if(friendsData[datastart].nudgeStatus == 1)
					{
						p.button.locked = true;
						p.buttonText.colour = Color.grey;
					}
					
					// youareplayaone here is the other side's ChosenStunt state; with no games
					// played the nudge is locked.
					if(youareplayaone)
					{
						int challengenum = friendsData[datastart].challengeNumber;
						int wins = data_structures.getChallengeWins(challengenum);
						int losses = data_structures.getChallengeLosses(challengenum);
						if(wins == 0)
						{
							if(losses == 0)
							{
								p.button.locked = true;
								p.buttonText.colour = Color.gray;
							}
						}
					}
				}
				
				p.playername.text = friendsData[datastart].name;
				// Friend rows put the name at x -200 and the picture at x -150.
				p.playername.localPositionX = -200;
				p.FBimage.localPositionX = -150;

				// Gives this panel's own renderer the friend's picture material.
				m_FBImageRenderers[panelNum].material = friendsData[datastart].picture;
			}
		}

		
		/// <summary>
		/// Sets FCMPState to state and redraws the page for it: the page-enabled look, the
		/// last-result block, the error block, or the list views. The list views move an *Updated
		/// state on to its Showing value.
		/// </summary>
		void RefreshPage(RefreshState state)
		{
			Debug.Log("REFRESH PAGE "+state.ToString());
			// Auto Scroll down to fit elements if necessary.
			if (autoScrollToEnd)
			{
				// Applied before drawing, using numDataEntries as it stands now.
				AutoScrollToEnd();
			}
			
			// Set first, so the branches below and the panel binding see the new state.
			FCMPState = state;
			WidgetBar.comp.backButtonHidden = false;
			
			// Hides the footer buttons and clears the centre text until data arrives.
			if (state == RefreshState.PageEnabled)
			{
				midscreenmessage.text = string.Empty;
				m_RefreshButton.hiddenRecursive = true;
				m_RandomFriendsButton.hiddenRecursive = true;
				m_FacebookFriendsButton.hiddenRecursive = true;
				
				if(RewardHandler.GetFCRecruitmentReward() == 0)
				{
					rewardinfomessage.hiddenRecursive = true;
				}
			}
			
			//SHOWING LASTRESULT
			
            if (state == RefreshState.ShowingLastResult)
            {
            	// Hides every panel so that only the last-result block shows.
            	foreach (Element e in m_Elements)
				{
					if(e is Panel)
					{
						Panel p = e as Panel;
    		    	    p.background.hiddenRecursive = true;
					}
	            }
                m_title.text = TextHandler.GetString("lasttimeMess");
            	m_FacebookFriendsButton.hiddenRecursive = true;
    	        m_RandomFriendsButton.hiddenRecursive = true;
    	        m_RefreshButton.hiddenRecursive = true;
    	        m_lastChallName.hiddenRecursive = false;
    	        // The challenger name comes from data_structures for the selected challenge.
    	        m_lastChallName.text = data_structures.getChallengerName(data_structures.challenge_selected);
    	        // Goal text and their score are written in the units of the last stunt's measure,
    	        // using the same phrases as GetStuntDescription.
    	        Stunt.Measure goalType = StuntDataManager.GetStuntMeasure(currentFC.LastStuntNum);
    	        int threshold = currentFC.LastThreshold;
    	        string displayString = string.Empty;
    	        string resultSring = string.Empty;
    	        if (goalType == Stunt.Measure.distance)
    	        {
    	            displayString = TextHandler.GetString("justjumpMess");
    	            displayString += " " + StuntDataManager.ConvertIntToDistanceString(threshold);
    	            displayString += " "+TextHandler.GetString("jumpinMess");
    	            resultSring = StuntDataManager.ConvertIntToDistanceString(currentFC.LastAttempt);
    	        }
    	        else if (goalType == Stunt.Measure.time)
    	        {
    	            displayString = TextHandler.GetString("justbeatMess");
    	            displayString += " " + StuntDataManager.ConvertIntToTimeString(threshold);
    	            displayString += " "+TextHandler.GetString("beatinMess");
    	            resultSring = StuntDataManager.ConvertIntToTimeString(currentFC.LastAttempt);
    	        }
    	        else if (goalType == Stunt.Measure.points)
    	        {
    	            displayString = TextHandler.GetString("justscoreMess");
    	            displayString += " " + StuntDataManager.ConvertIntToPointsString(threshold);
    	            displayString += " "+TextHandler.GetString("scoreinMess");
    	            resultSring = StuntDataManager.ConvertIntToPointsString(currentFC.LastAttempt);
    	        }
    	        string stuntname = StuntDataManager.GetStuntName(currentFC.LastStuntNum);
    	        m_lastChallDescription.text = displayString + " " + stuntname;
    	        m_lastChallTheirScore.text = TextHandler.GetString("theirscoreMess") + " " + resultSring;
    	        // IsThisAWin is applied to their score: if they met the threshold the local player
    	        // lost, so the loss text shows.
    	        if (IsThisAWin(currentFC.LastStuntNum, currentFC.LastThreshold, currentFC.LastAttempt))
    	        {
    	        	m_lastChallYouWinLose.text = TextHandler.GetString("youlostMess");
    	        }
    	        else
    	        {
    	        	m_lastChallYouWinLose.text = TextHandler.GetString("youwonMess");
    	        }
    	        // Counts come from GetFCWins/GetFCLosses, which swap the stored values for player
    	        // 2.
    	        m_lastChallYouWinsnumber.text = string.Empty + GetFCWins();
    	        m_lastChallYouLossesnumber.text = string.Empty + GetFCLosses();

        
        	}
            else if (state == RefreshState.ShowingError)
            {
            	
            	// Clears the loading look and enables the footer buttons, but hides them in the
            	// lines below.
            	midscreenmessage.text = string.Empty;
            	rewardinfomessage.hiddenRecursive = true;
            	middlespinnerIcon.hiddenRecursive = true;
            	EnableButtons();
            	foreach (Element e in m_Elements)
				{
					if(e is Panel)
					{
						Panel p = e as Panel;
    		    	    p.background.hiddenRecursive = true;
					}
	            }
	            
	            
                m_title.text = TextHandler.GetString("errorMess");
            	m_FacebookFriendsButton.hiddenRecursive = true;
    	        m_RandomFriendsButton.hiddenRecursive = true;
    	        m_RefreshButton.hiddenRecursive = true;
    	        m_lastChallName.hiddenRecursive = false;
    	        // The last-result block is used for the error message; the lines below hide all
    	        // its other parts.
    	        m_lastChallDescription.text = TextHandler.GetString("connectionErrorMess");
    	        m_lastChallYouLossesheading.hiddenRecursive = true;
    	        m_lastChallYouWinsheading.hiddenRecursive = true;
    	        m_lastChallByYou.hiddenRecursive = true;
    	        m_lastChallTheirScore.hiddenRecursive = true;
    	        m_lastChallYouWinLose.hiddenRecursive = true;
    	        m_lastChallYouWinsnumber.hiddenRecursive = true;
    	        m_lastChallYouLossesnumber.hiddenRecursive = true;
    	        m_lastChallFBimage.hiddenRecursive = true;
    	        m_lastChallButton.hiddenRecursive = true;
            }
            else
            {
            	// List views: hide the last-result block, unlock every panel button and reset the
            	// scroll limits.
            	m_lastChallName.hiddenRecursive = true;
            	
            	foreach (Element e in m_Elements)
				{
					if(e is Panel)
					{
						Panel p = e as Panel;
						p.button.lockedRecursive = false;
					}
					
				}
            	
            	// The list top is camera y 0; the lowest scroll y comes from numDataEntries.
            	m_Scroller.maxScrollingCameraY = 0f;
            	SetCameraMinScrollY();
           		EnableButtons();
            	
	            // Binds the five panels to data indexes 0 to 4; it counts every element, and every
	            // element is a panel.
	            if (FCMPState == RefreshState.ChallengesUpdated)
				{
					int dataindex = 0;
					
					foreach (Element e in m_Elements)
					{
						if(e is Panel)
						{
							Panel p = e as Panel;
							
							UpdateChallengePanelInfo(p, dataindex, dataindex);
						}
						
						dataindex++;
					}
					
					// Sets the scroll limit again after binding, with the same numDataEntries.
					SetCameraMinScrollY();
					
					// Set before the empty check, so the later ShowingChallenges block runs in
					// this same call.
					FCMPState = RefreshState.ShowingChallenges;
					// No challenges: hide spinner and debug text, show the empty message with the
					// reward hint, and make the footer buttons visible.
					if (data_structures.allChallenges.Count == 0 || numDataEntries == 0)
					{
						debugmessage.hiddenRecursive = true;
						middlespinnerIcon.hiddenRecursive = true;
						
						midscreenmessage.text = TextHandler.GetString("nocurrentchallengesMess");
						midscreenmessage.hiddenRecursive = false;
						rewardinfomessage.hiddenRecursive = false;
						
						if(RewardHandler.GetFCRecruitmentReward() == 0)
						{
							rewardinfomessage.hiddenRecursive = true;
						}
						
						m_RefreshButton.hiddenRecursive = false;
						m_RandomFriendsButton.hiddenRecursive = false;
						m_FacebookFriendsButton.hiddenRecursive = false;
					}
					
					
					//HACK WARNING: NEED TO KNOW THAT THE CAMERA IS AT THE TOP SOMEHOW.
					//ACTUAL PROBLEM IS WHEN SWITCHING BETWEEN CHALLENGES & FRIENDS.
					m_ScrollJumper.Disable(); 
					// The A–Z scrollbar is hidden for challenges and shown for friends, matching
					// the jumper.
					m_scrollbar.hiddenRecursive = true;
				}
				// Binds the five panels to friend indexes 0 to 4, then sets FCMPState to
				// ShowingFriends.
				if (FCMPState == RefreshState.FriendsUpdated)
				{
					int dataindex = 0;
					
					foreach (Element e in m_Elements)
					{
						if(e is Panel)
						{
							Panel p = e as Panel;
							
							UpdateFriendsPanelInfo(p, dataindex, dataindex);
						}
						
						dataindex++;
					}
				
					SetCameraMinScrollY();
					
					FCMPState = RefreshState.ShowingFriends;
					// The empty check uses the source friend list in data_structures.
					if (data_structures.CompleteFriendsData.Count == 0)
					{
						debugmessage.hiddenRecursive = true;
						middlespinnerIcon.hiddenRecursive = true;
						
						midscreenmessage.text = TextHandler.GetString("youhavenofriendsMess");
						midscreenmessage.hiddenRecursive = false;
						rewardinfomessage.hiddenRecursive = false;
						
						if(RewardHandler.GetFCRecruitmentReward() == 0)
						{
							rewardinfomessage.hiddenRecursive = true;
						}
						
						m_RefreshButton.hiddenRecursive = false;
						m_RandomFriendsButton.hiddenRecursive = false;
						m_FacebookFriendsButton.hiddenRecursive = false;
					}
					
					//HACK WARNING: NEED TO KNOW THAT THE CAMERA IS AT THE TOP SOMEHOW.
					//ACTUAL PROBLEM IS WHEN SWITCHING BETWEEN CHALLENGES & FRIENDS.
					m_ScrollJumper.Enable(); 
					// Friends view turns on the A–Z jumper and its scrollbar.
					m_scrollbar.hiddenRecursive = false;
				}

				// Title and left footer label follow the view: the friend view offers a way back
				// to challenges, and the challenge view offers friends.
				if (FCMPState == RefreshState.ShowingFriends)
				{
					m_title.text = TextHandler.GetString("friendslistMess");
					m_FaceBookFriendsButtonLabel.text = TextHandler.GetString("returntochallengesMess"); //"RETURN TO CHALLENGES LIST"
					m_FaceBookFriendsButtonLabel.text = Game.FixEasternWrappingText(m_FaceBookFriendsButtonLabel.text,m_FaceBookFriendsButtonLabel.width);
				}
				if (FCMPState == RefreshState.ShowingChallenges)
				{
					m_title.text = TextHandler.GetString("currentchallengesMess");
					m_FaceBookFriendsButtonLabel.text = TextHandler.GetString("challfriendfromfbMess"); //CHALLENGE A FRIEND FROM FACEBOOK
					m_FaceBookFriendsButtonLabel.text = Game.FixEasternWrappingText(m_FaceBookFriendsButtonLabel.text,m_FaceBookFriendsButtonLabel.width);
				}
			}
		}


		/// <summary>
		/// Lowest camera y the scroller allows, based on the entry count.
		/// </summary>
		void SetCameraMinScrollY()
		{
			m_Scroller.minScrollingCameraY = GetCameraMinScrollY();
		}

		/// <summary>
		/// Lowest scroll y for the whole list, worked out from numDataEntries.
		/// </summary>
		float GetCameraMinScrollY()
		{
			return GetCameraScrollY(numDataEntries);
		}

		/// <summary>
		/// Camera y that brings data row pos into view.
		/// </summary>
		float GetCameraScrollY(int pos)
		{
			// The first three rows fit without scrolling, so rows 0 to 2 all map to -20.
			if (pos < 3)
			{
				return -20f;
			}

			int remainder = pos-3;

			// Each row past the third adds -189: pos 5 gives -110 - 378 - 10 = -498, and pos 10
			// gives -1443.
			return -110f+(cameraScrollStep*remainder)-10f;
		}

		/// <summary>
		/// Started and stopped by method name from Enable and Disable, so renaming it breaks both
		/// calls.
		/// </summary>
		IEnumerator AnimateSpinnerCoroutine()
		{
			while (true)
			{
				// Turns each visible spinner -30° every 0.05 s, i.e. one full turn in 12 steps, or
				// 0.6 s.
				yield return new WaitForSeconds(0.05f);
				foreach (Panel p in m_PanelElements)
				{
					if (!p.spinnerIcon.hidden)
					{
						float rot = p.spinnerIcon.localRotation;
						rot -= 30f;
						p.spinnerIcon.localRotation = rot;
					}
				}

				// The middle spinner turns even while hidden.
				float rr = middlespinnerIcon.localRotation;
				rr -= 30f;
				middlespinnerIcon.localRotation = rr;
			}
		}

		/// <summary>
		/// Number of rows in the current view: the filtered challenge count or the friend count.
		/// Scroll limits and the jumper mapping use it.
		/// </summary>
		static int numDataEntries = 0;

		/// <summary>
		/// Camera travel per row for scroll positions.
		/// </summary>
		static float cameraScrollStep = -189f;

		/// <summary>
		/// Saves the overlay state for Disable to restore, shows the overlay at page depth, then
		/// enables the scroller and spinners and puts the page in its loading state.
		/// </summary>
		public override void Enable()
		{
			GotoStuntState = false;
			m_ScreenOverlayState = Game.comp.screenOverlay.currentState;
			Game.comp.screenOverlay.depth = UIDEPTH.W;
			Game.comp.screenOverlay.cameraDepth = 45;
			Game.comp.screenOverlay.colour = ScreenOverlay.DefaultColour;
			Game.comp.screenOverlay.hidden = false;
			
			base.Enable();
			// The jumper and scrollbar start off; only the friend view turns them on.
			m_Scroller.Enable(true);
			m_ScrollJumper.Disable();
			m_scrollbar.hiddenRecursive = true;
			base.StartCoroutine("AnimateSpinnerCoroutine");
			// Sets PageEnabled; Update then clears the panels and moves on to ShowingChallenges.
			RefreshPage(RefreshState.PageEnabled);
			ReadyForChallenges = true;
		}

		/// <summary>
		/// Stops the spinners and scroller and restores the overlay state saved in Enable.
		/// </summary>
		public override void Disable()
		{
			base.StopCoroutine("AnimateSpinnerCoroutine");
			m_Scroller.Disable();
			base.Disable();
			Game.comp.screenOverlay.currentState = m_ScreenOverlayState;
			ReadyForChallenges = false;
		}

		// Listens to BroadcastManager events.
		// Returns true if consumed the broadcast i.e. no-one else should receive it.
		public override bool Listen(IBroadcast broadcast)
		{
			// While a popup is open the whole page is disabled for input, and it is enabled again
			// when the popup closes.
			if (broadcast.name == "PopupBoxBroadcast")
			{
				PopupBoxBroadcast.Content c = (PopupBoxBroadcast.Content) broadcast.content;
				if (c.action == PopupBoxBroadcast.Action.Opened)
				{
					m_Root.disabledRecursive = true;
				}
				else if (c.action == PopupBoxBroadcast.Action.Closed)
				{
					m_Root.disabledRecursive = false;
				}
			}
			else if (broadcast.name == "WidgetBarBroadcast")
			{
				// Unboxes to int before the enum cast, so the content must be a boxed int or the
				// cast throws.
				WidgetBarBroadcast.Content c = (WidgetBarBroadcast.Content)(int)broadcast.content;
				if (c == WidgetBarBroadcast.Content.Back)
				{
					PreviousPage();
				}
			}

			// Never consumes a broadcast, so other listeners still receive it.
			return false;
		}
		
		/// <summary>
		/// The static getters below read the currentFC snapshot that setCurrentFCFromData loaded
		/// and the setters changed.
		/// </summary>
		public static int GetFCCarClass()
		{
			return currentFC.carclass;
		}
		
		public static int GetFCCurrentStuntNum()
		{
			return currentFC.CurrentStuntNum;
		}
		
		public static int GetFCCurrentStuntStage()
		{
			return currentFC.CurrentStuntStage;
		}
		
		public static int GetFCThreshold()
		{
			return currentFC.CurrentThreshold;
		}
		
		public static int GetFCRewardCoins()
		{
			return currentFC.CurrentCoinsreward;
		}
		
		public static int GetFCRewardDollars()
		{
			return currentFC.CurrentDollarsreward;
		}
		
		public static int GetFCChassisIndex()
		{
			return currentFC.WhichChassisSelected;
		}
		
		public static int GetFCEngineIndex()
		{
			return currentFC.WhichEngineSelected;
		}
		
		public static int GetFCGearboxIndex()
		{
			return currentFC.WhichGearboxSelected;
		}
		
		public static int GetFCTyresIndex()
		{
			return currentFC.WhichTyresSelected;
		}
		
		public static int GetFCBrakesIndex()
		{
			return currentFC.WhichBrakesSelected;
		}
		
		public static int GetFCRoofIndex()
		{
			return currentFC.WhichRoofSelected;
		}
		
		public static int GetFCRearIndex()
		{
			return currentFC.WhichRearSelected;
		}
		
		public static int GetFCFrontIndex()
		{
			return currentFC.WhichFrontSelected;
		}
		
		public static int GetFCSidesIndex()
		{
			return currentFC.WhichSidesSelected;
		}
		
		public static int GetChassisLevel()
		{
			return currentFC.chassisLevel;
		}
		
		public static int GetEngineLevel()
		{
			return currentFC.engineLevel;
		}
		
		public static int GetGearboxLevel()
		{
			return currentFC.gearboxLevel;
		}
		
		/// <summary>
		/// Tyres level is stored in the wheelsLevel field.
		/// </summary>
		public static int GetTyresLevel()
		{
			return currentFC.wheelsLevel;
		}
		
		public static int GetBrakesLevel()
		{
			return currentFC.brakesLevel;
		}
		
		public static int GetFrontLevel()
		{
			return currentFC.frontLevel;
		}
		
		public static int GetSidesLevel()
		{
			return currentFC.sidesLevel;
		}
		
		public static int GetRoofLevel()
		{
			return currentFC.roofLevel;
		}
		
		public static int GetRearLevel()
		{
			return currentFC.rearLevel;
		}
		
		/// <summary>
		/// For eight parts (chassis, engine, brakes, tyres, rear, roof, front, sides) it looks up
		/// the part id for the selected index under Game.comp.selectedCar. It then stores the level
		/// at which the player owns it.
		/// </summary>
		public static void SetUpLevelsFromSelected()
		{
			int index = currentFC.WhichChassisSelected;
			CarPartData.carpartType cpt = CarPartData.carpartType.T_Chassis;
			// The vehicle class is taken from the game's selected car, not from
			// currentFC.carclass.
			string ss = CarPartData.FindIDforCarPart(cpt, (CarPartData.vehicleClasses)Game.comp.selectedCar, index);
			int atlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(ss);
			// -1 means the player does not own the part; it is stored as level 0.
			if(atlevel == -1)
			{
				atlevel = 0;
			}
			SetChassisLevel(atlevel);
			index = currentFC.WhichEngineSelected;
			cpt = CarPartData.carpartType.T_Engine;
			ss = CarPartData.FindIDforCarPart(cpt, (CarPartData.vehicleClasses)Game.comp.selectedCar, index);
			atlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(ss);
			if(atlevel == -1)
			{
				atlevel = 0;
			}
			SetEngineLevel(atlevel);
			index = currentFC.WhichBrakesSelected;
			cpt = CarPartData.carpartType.T_Brakes;
			ss = CarPartData.FindIDforCarPart(cpt, (CarPartData.vehicleClasses)Game.comp.selectedCar, index);
			atlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(ss);
			if(atlevel == -1)
			{
				atlevel = 0;
			}
			SetBrakesLevel(atlevel);
			index = currentFC.WhichTyresSelected;
			cpt = CarPartData.carpartType.T_Tyres;
			ss = CarPartData.FindIDforCarPart(cpt, (CarPartData.vehicleClasses)Game.comp.selectedCar, index);
			atlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(ss);
			if(atlevel == -1)
			{
				atlevel = 0;
			}
			SetTyresLevel(atlevel);
			index = currentFC.WhichRearSelected;
			cpt = CarPartData.carpartType.T_Rear;
			ss = CarPartData.FindIDforCarPart(cpt, (CarPartData.vehicleClasses)Game.comp.selectedCar, index);
			atlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(ss);
			if(atlevel == -1)
			{
				atlevel = 0;
			}
			SetRearLevel(atlevel);
			index = currentFC.WhichRoofSelected;
			cpt = CarPartData.carpartType.T_Roof;
			ss = CarPartData.FindIDforCarPart(cpt, (CarPartData.vehicleClasses)Game.comp.selectedCar, index);
			atlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(ss);
			if(atlevel == -1)
			{
				atlevel = 0;
			}
			SetRoofLevel(atlevel);
			index = currentFC.WhichFrontSelected;
			cpt = CarPartData.carpartType.T_Front;
			ss = CarPartData.FindIDforCarPart(cpt, (CarPartData.vehicleClasses)Game.comp.selectedCar, index);
			atlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(ss);
			if(atlevel == -1)
			{
				atlevel = 0;
			}
			SetFrontLevel(atlevel);
			index = currentFC.WhichSidesSelected;
			cpt = CarPartData.carpartType.T_Sides;
			ss = CarPartData.FindIDforCarPart(cpt, (CarPartData.vehicleClasses)Game.comp.selectedCar, index);
			atlevel = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(ss);
			if(atlevel == -1)
			{
				atlevel = 0;
			}
			SetSidesLevel(atlevel);
		}
		
		/// <summary>
		/// Level setters write straight into the static currentFC.
		/// </summary>
		public static void SetChassisLevel(int index)
		{
			currentFC.chassisLevel = index;
		}
		
		public static void SetEngineLevel(int index)
		{
			currentFC.engineLevel = index;
		}
		
		public static void SetGearboxLevel(int index)
		{
			currentFC.gearboxLevel = index;
		}
		
		public static void SetTyresLevel(int index)
		{
			currentFC.wheelsLevel = index;
		}
		
		public static void SetBrakesLevel(int index)
		{
			currentFC.brakesLevel = index;
		}
		
		public static void SetFrontLevel(int index)
		{
			currentFC.frontLevel = index;
		}
		
		public static void SetSidesLevel(int index)
		{
			currentFC.sidesLevel = index;
		}
		
		public static void SetRoofLevel(int index)
		{
			currentFC.roofLevel = index;
		}
		
		public static void SetRearLevel(int index)
		{
			currentFC.rearLevel = index;
		}
		
		/// <summary>
		/// Part index setters, also writing straight into currentFC.
		/// </summary>
		public static void SetChassisSelected(int index)
		{
			currentFC.WhichChassisSelected = index;
		}
		
		public static void SetEngineSelected(int index)
		{
			currentFC.WhichEngineSelected = index;
		}
		
		public static void SetGearboxSelected(int index)
		{
			currentFC.WhichGearboxSelected = index;
		}
		
		public static void SetTyresSelected(int index)
		{
			currentFC.WhichTyresSelected = index;
		}
		
		public static void SetBrakesSelected(int index)
		{
			currentFC.WhichBrakesSelected = index;
		}
		
		public static void SetFrontSelected(int index)
		{
			currentFC.WhichFrontSelected = index;
		}
		
		public static void SetSidesSelected(int index)
		{
			currentFC.WhichSidesSelected = index;
		}
		
		public static void SetRoofSelected(int index)
		{
			currentFC.WhichRoofSelected = index;
		}
		
		public static void SetRearSelected(int index)
		{
			currentFC.WhichRearSelected = index;
		}
		
		/// <summary>
		/// Changes the stunt that GoAndPlayFCStunt and the getters report next.
		/// </summary>
		public static void SetFCCurrentStuntNum(int num)
		{
			currentFC.CurrentStuntNum = num;
		}
		
		public static void SetFCCurrentStuntStage(int num)
		{
			currentFC.CurrentStuntStage = num;
		}
		
		public static void SetFCCurrentCarClass(int num)
		{
			currentFC.carclass = num;
		}

		/// <summary>
		/// Copies the current stunt, stage and car class into the game's selection and queues the
		/// broadcast that opens the stunt.
		/// </summary>
		void GoAndPlayFCStunt()
		{
			// selectedFC and selectedStunt both take the current stunt number.
			Game.comp.selectedFC = currentFC.CurrentStuntNum;
			Game.comp.selectedStunt = (uint)currentFC.CurrentStuntNum;
			Game.comp.selectedChallenge = (uint)currentFC.CurrentStuntStage;
			Game.comp.selectedCar = (uint)currentFC.carclass;
			BroadcastManager.comp.QueueBroadcast(new MainMenuBroadcast(MainMenuBroadcast.Content.OpenStunt));
		}
		
		public static bool GetFCAmIPlayer1()
		{
			return currentFC.AmIPlayer1;
		}
		
		/// <summary>
		/// Wins as seen by the local player: the stored wins for player 1, the stored losses for
		/// player 2.
		/// </summary>
		public static int GetFCWins()
		{
			if (currentFC.AmIPlayer1 == true)
			{
				return currentFC.wins;
			}
			
			return currentFC.losses;
		}
		
		/// <summary>
		/// Mirror of GetFCWins: stored losses for player 1, stored wins for player 2.
		/// </summary>
		public static int GetFCLosses()
		{
			if (currentFC.AmIPlayer1 == true)
			{
				return (currentFC.losses);
			}
			
			return (currentFC.wins);
		}
		
		/// <summary>
		/// Stored, player-1-side values with no swap.
		/// </summary>
		public static int GetRawFCWins()
		{
			return currentFC.wins;
		}
		
		public static int GetRawFCLosses()
		{
			return currentFC.losses;
		}
		
		/// <summary>
		/// Credits a local win to the stored field that means a win for this side: wins for player
		/// 1, losses for player 2.
		/// </summary>
		public static void AddtoFCWins()
		{
			if (currentFC.AmIPlayer1 == true)
			{
				currentFC.wins++;
			}
			else
			{
				currentFC.losses++;
			}
		}
		
		/// <summary>
		/// Mirror of AddtoFCWins for a local loss.
		/// </summary>
		public static void AddtoFCLosses()
		{
			if (currentFC.AmIPlayer1 == true)
			{
				currentFC.losses++;
			}
			else
			{
				currentFC.wins++;
			}
		}
		
		/// <summary>
		/// Checks whether an attempt met the stunt's threshold, in the direction the stunt ranks.
		/// Where high is good, threshold 100 with attempt 120 is true; otherwise threshold 60 with
		/// attempt 55 is true.
		/// </summary>
		bool IsThisAWin(int StuntNum, int Threshold, int LastAttempt)
		{
			// -1 marks no attempt and never counts as met.
			if (LastAttempt == -1)
			{
				return false;
			}
			
			bool highgood = false;
			
			// GetHighIsGood must return exactly 1 for "higher is better"; any other value uses the
			// lower-is-better test.
			if (StuntDataManager.GetHighIsGood(StuntNum) == 1)
			{
				highgood = true;
			}
			
			if (highgood)
			{
				if (LastAttempt >= Threshold)
				{
					return true;
				}
			}
			else
			{
				// Equal values count as met in both directions.
				if ((LastAttempt != -1) && LastAttempt <= Threshold)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// One of the three states in which ShouldGarageBeLocked returns false.
		/// </summary>
		public static void SetCurrentFCStateToConnectionEstablished()
		{
			currentFC.state = FCDataState.ConnectionEstablished;
		}
		
		/// <summary>
		/// Moves the challenge to the local side's ChosenStunt state and sets all nine part
		/// selections back to index 0.
		/// </summary>
		public static void SetCurrentFCStateToChosenStunt()
		{
			if (currentFC.AmIPlayer1 == true)
			{
				currentFC.state = FCDataState.Player1ChosenStunt;
			}
			else
			{
				currentFC.state = FCDataState.Player2ChosenStunt;
			}
			
			currentFC.WhichChassisSelected = 0;
			currentFC.WhichEngineSelected = 0;
			currentFC.WhichGearboxSelected = 0;
			currentFC.WhichBrakesSelected = 0;
			currentFC.WhichTyresSelected = 0;
			currentFC.WhichRearSelected = 0;
			currentFC.WhichRoofSelected = 0;
			currentFC.WhichFrontSelected = 0;
			currentFC.WhichSidesSelected = 0;
		}
		
		/// <summary>
		/// Gives the state as its ordinal.
		/// </summary>
		public static int getFCState()
		{
			return (int)currentFC.state;
		}
		
		/// <summary>
		/// Unlocked only in ConnectionEstablished or either ChosenStunt state; every other state
		/// locks.
		/// </summary>
		public static bool ShouldGarageBeLocked()
		{
			
			if (currentFC.state == FCDataState.ConnectionEstablished)
			{
				return false;	
			}
			
			if (currentFC.state == FCDataState.Player1ChosenStunt)
			{
				return false;	
			}
			
			if (currentFC.state == FCDataState.Player2ChosenStunt)
			{
				return false;	
			}
			
			return true;
		}
		
		/// <summary>
		/// Fills currentFC from the Hashtable at allChallenges[challengeNum] and its challenge_data
		/// table. challengeNum must be a valid index. A missing key reads as null, and Convert
		/// turns a null into 0.
		/// </summary>
		public static void setCurrentFCFromData(int challengeNum)
		{
			// The entry must be a Hashtable holding a challenge_data Hashtable, or the casts
			// throw.
			Hashtable chall = (Hashtable)data_structures.allChallenges[challengeNum];
			Hashtable challengeData = (Hashtable)chall["challenge_data"];
			
			// A new material is made on each call, so any earlier currentFC picture is no longer
			// referenced here.
			currentFC.picture = new Material(Shader.Find("SpriteBatch/Solid"));
			
			currentFC.state = (FCDataState)Convert.ToInt32(challengeData["state"]);
			currentFC.AmIPlayer1 = data_structures.getIsThisMyChallenge(challengeNum);
			// Default is treated as Player1ChosenStunt, as in the list loader.
			if (currentFC.state == FCDataState.Default)
			{
				currentFC.state = FCDataState.Player1ChosenStunt;
			}
			currentFC.CurrentStuntNum = Convert.ToInt32(challengeData["CurrentStuntNum"]);
			currentFC.CurrentStuntStage = Convert.ToInt32(challengeData["CurrentStuntStage"]);
			currentFC.CurrentThreshold = Convert.ToInt32(challengeData["CurrentThreshold"]);
			currentFC.CurrentCoinsreward = Convert.ToInt32(challengeData["CurrentCoinsreward"]);
			currentFC.CurrentDollarsreward = Convert.ToInt32(challengeData["CurrentDollarsreward"]);
			currentFC.LastStuntNum = Convert.ToInt32(challengeData["LastStuntNum"]);
			currentFC.LastStuntStage = Convert.ToInt32(challengeData["LastStuntStage"]);
			currentFC.LastThreshold = Convert.ToInt32(challengeData["LastThreshold"]);
			currentFC.LastCoinsreward = Convert.ToInt32(challengeData["LastCoinsreward"]);
			currentFC.LastDollarsreward = Convert.ToInt32(challengeData["LastDollarsreward"]);
			currentFC.LastAttempt = Convert.ToInt32(challengeData["LastAttempt"]);
			currentFC.wins = Convert.ToInt32(challengeData["wins"]);
			currentFC.losses = Convert.ToInt32(challengeData["losses"]);
			currentFC.carclass = Convert.ToInt32(challengeData["carclass"]);
			currentFC.WhichChassisSelected = Convert.ToInt32(challengeData["WhichChassisSelected"]);
			currentFC.WhichEngineSelected = Convert.ToInt32(challengeData["WhichEngineSelected"]);
			currentFC.WhichGearboxSelected = Convert.ToInt32(challengeData["WhichGearboxSelected"]);
			currentFC.WhichTyresSelected = Convert.ToInt32(challengeData["WhichTyresSelected"]);
			currentFC.WhichBrakesSelected = Convert.ToInt32(challengeData["WhichBrakesSelected"]);
			currentFC.WhichSidesSelected = Convert.ToInt32(challengeData["WhichSidesSelected"]);
			currentFC.WhichFrontSelected = Convert.ToInt32(challengeData["WhichFrontSelected"]);
			currentFC.WhichRearSelected = Convert.ToInt32(challengeData["WhichRearSelected"]);
			currentFC.WhichRoofSelected = Convert.ToInt32(challengeData["WhichRoofSelected"]);
			currentFC.chassisLevel = Convert.ToInt32(challengeData["chassisLevel"]);
			currentFC.engineLevel = Convert.ToInt32(challengeData["engineLevel"]);
			currentFC.gearboxLevel = Convert.ToInt32(challengeData["gearboxLevel"]);
			currentFC.brakesLevel = Convert.ToInt32(challengeData["brakesLevel"]);
			currentFC.wheelsLevel = Convert.ToInt32(challengeData["wheelsLevel"]);
			currentFC.frontLevel = Convert.ToInt32(challengeData["frontLevel"]);
			currentFC.roofLevel = Convert.ToInt32(challengeData["roofLevel"]);
			currentFC.rearLevel = Convert.ToInt32(challengeData["rearLevel"]);
			currentFC.sidesLevel = Convert.ToInt32(challengeData["sidesLevel"]);

			// Name and ownership come from data_structures helpers, not from the table itself.
			currentFC.name = data_structures.getChallengerName(challengeNum);
			
			// The picture id is friend_id when the local player is player 1 and player_id
			// otherwise.
			if (currentFC.AmIPlayer1 == true)
			{
				currentFC.pictureID = Convert.ToUInt64(chall["friend_id"]);
			}
			else
			{
				currentFC.pictureID = Convert.ToUInt64(chall["player_id"]);	
			}
			// The texture may not be loaded yet; the picture callback applies it later.
			currentFC.picture.mainTexture = data_structures.retrieveFacebookPicture(currentFC.pictureID);
			currentFC.enabled = true;
			

		}
		
		/// <summary>
		/// Rebuilds fcdata and numDataEntries from data_structures.allChallenges and sets
		/// ChallengesUpdated so that Update redraws. Being static, it can be called with no page
		/// reference.
		/// </summary>
		public static void UpdatePageFromFCSystem()
		{
			
			Debug.Log("UPDATEPAGEFROMFCSYSTEM");
			// New data ends any delete spinner.
			showdeletespinner = false;
			
			fcdata.Clear();
			
			numDataEntries = 0;
			
			// With no challenges the list stays empty and RefreshPage shows the empty message.
			if (data_structures.allChallenges.Count == 0)
			{
				FCMPState = RefreshState.ChallengesUpdated;
				return;
			}
			
			for (int i=0; i<data_structures.allChallenges.Count; i++)
			{
				Hashtable chall = (Hashtable)data_structures.allChallenges[i];
				Hashtable challengeData = (Hashtable)chall["challenge_data"];
				
				int challstate = Convert.ToInt32(challengeData["state"]);
				FriendChallengesMenuPage.FCDataState challstateCONV = (FriendChallengesMenuPage.FCDataState)challstate;
				bool addtolist = true;
				// The local side's own pending-delete state (P1 on its own challenge, P2
				// otherwise) is skipped, so those challenges never appear in this list.
				bool thismychallenge = data_structures.getIsThisMyChallenge(i);
				if(thismychallenge)
				{
					if(challstateCONV == FCDataState.PendingDeleteP1)
					{
						addtolist = false;
					}
				}
				else
				{
					if(challstateCONV == FCDataState.PendingDeleteP2)
					{
						addtolist = false;
					}
				}
				
				if(addtolist)
				{
					FriendsChallengeData data = new FriendsChallengeData();
					// Keeps the allChallenges index, because skipped entries make fcdata positions
					// differ from it.
					data.challengeNumber = i;
					data.picture = new Material(Shader.Find("SpriteBatch/Solid"));
					data.state = (FCDataState)challstate;
					data.AmIPlayer1 = data_structures.getIsThisMyChallenge(i);
					// Default is treated as Player1ChosenStunt.
					if (data.state == FCDataState.Default)
					{
						data.state = FCDataState.Player1ChosenStunt;
					}
					data.CurrentStuntNum = Convert.ToInt32(challengeData["CurrentStuntNum"]);
					data.CurrentStuntStage = Convert.ToInt32(challengeData["CurrentStuntStage"]);
					data.CurrentThreshold = Convert.ToInt32(challengeData["CurrentThreshold"]);
					data.CurrentCoinsreward = Convert.ToInt32(challengeData["CurrentCoinsreward"]);
					data.CurrentDollarsreward = Convert.ToInt32(challengeData["CurrentDollarsreward"]);
					data.LastStuntNum = Convert.ToInt32(challengeData["LastStuntNum"]);
					data.LastStuntStage = Convert.ToInt32(challengeData["LastStuntStage"]);
					data.LastThreshold = Convert.ToInt32(challengeData["LastThreshold"]);
					data.LastCoinsreward = Convert.ToInt32(challengeData["LastCoinsreward"]);
					data.LastDollarsreward = Convert.ToInt32(challengeData["LastDollarsreward"]);
					data.LastAttempt = Convert.ToInt32(challengeData["LastAttempt"]);
					data.wins = Convert.ToInt32(challengeData["wins"]);
					data.losses = Convert.ToInt32(challengeData["losses"]);
					data.carclass = Convert.ToInt32(challengeData["carclass"]);
					data.WhichChassisSelected = Convert.ToInt32(challengeData["WhichChassisSelected"]);
					data.WhichEngineSelected = Convert.ToInt32(challengeData["WhichEngineSelected"]);
					data.WhichGearboxSelected = Convert.ToInt32(challengeData["WhichGearboxSelected"]);
					data.WhichTyresSelected = Convert.ToInt32(challengeData["WhichTyresSelected"]);
					data.WhichBrakesSelected = Convert.ToInt32(challengeData["WhichBrakesSelected"]);
					data.WhichSidesSelected = Convert.ToInt32(challengeData["WhichSidesSelected"]);
					data.WhichFrontSelected = Convert.ToInt32(challengeData["WhichFrontSelected"]);
					data.WhichRearSelected = Convert.ToInt32(challengeData["WhichRearSelected"]);
					data.WhichRoofSelected = Convert.ToInt32(challengeData["WhichRoofSelected"]);
					data.chassisLevel = Convert.ToInt32(challengeData["chassisLevel"]);
					data.engineLevel = Convert.ToInt32(challengeData["engineLevel"]);
					data.gearboxLevel = Convert.ToInt32(challengeData["gearboxLevel"]);
					data.brakesLevel = Convert.ToInt32(challengeData["brakesLevel"]);
					data.wheelsLevel = Convert.ToInt32(challengeData["wheelsLevel"]);
					data.frontLevel = Convert.ToInt32(challengeData["frontLevel"]);
					data.roofLevel = Convert.ToInt32(challengeData["roofLevel"]);
					data.rearLevel = Convert.ToInt32(challengeData["rearLevel"]);
					data.sidesLevel = Convert.ToInt32(challengeData["sidesLevel"]);
					
					// The nudge flag locks the nudge button when it is 1.
					data.nudgeStatus = Convert.ToInt32(challengeData["nudge"]);
					data.name = data_structures.getChallengerName(i);
					if (data.AmIPlayer1 == true)
					{
						data.pictureID = Convert.ToUInt64(chall["friend_id"]);
					}
					else
					{
						data.pictureID = Convert.ToUInt64(chall["player_id"]);	
					}
					data.picture.mainTexture = data_structures.retrieveFacebookPicture(data.pictureID);
					data.enabled = true;
					
					fcdata.Add(data);
					
					// Counts only kept entries, so numDataEntries equals fcdata.Count after the
					// loop.
					numDataEntries++;
				}
			}
			
			// Update picks this up on its next frame.
			FCMPState = RefreshState.ChallengesUpdated;

		}

		
		/// <summary>
		/// Puts a newly loaded picture on every challenge whose pictureID matches. This works
		/// through the copied struct because the material is shared by reference.
		/// </summary>
		public static void UpdateChallengePicture(ulong pid)
		{
			for (int i=0; i<fcdata.Count(); i++)
			{
				if (fcdata[i].pictureID == pid)
				{
					fcdata[i].picture.mainTexture = data_structures.retrieveFacebookPicture(pid);
				}
			}
		}
		
		/// <summary>
		/// Rebuilds friendsData from data_structures.CompleteFriendsData and sets FriendsUpdated
		/// for Update.
		/// </summary>
		public static void UpdateFriendsListPageFromFCSystem()
		{

			// Old entries, including the ones added at Start, are dropped.
			friendsData.Clear();

			foreach (data_structures.UnifiedFriendsData friend in data_structures.CompleteFriendsData)
			{
				FriendsData data = new FriendsData();
				
				data.picture = new Material(Shader.Find("SpriteBatch/Solid"));
				
				data.name = friend.name;
				data.pictureID = friend.id;
				data.picture.mainTexture = data_structures.retrieveFacebookPicture(data.pictureID);
				data.enabled = true;
				
				data.activeChallenge = friend.activeChallenge;
				data.nudgeStatus = friend.nudgeStatus;
				data.state = friend.status;
				data.challengeNumber = friend.challengeNumber;
				// State 0 (Default) is stored as 2 (Player1ChosenStunt), matching the challenge
				// loaders.
				if(data.state == 0)
				{
					data.state = 2;
				}
				data.weHaveTopGear = friend.weHaveZalneRen;
				
				friendsData.Add(data);
			}
			
			// The friend count sets scroll limits and the jumper mapping.
			numDataEntries = data_structures.CompleteFriendsData.Count;
			
			FCMPState = RefreshState.FriendsUpdated;
		}
		
		/// <summary>
		/// Same reference-based picture update as UpdateChallengePicture, for friend rows.
		/// </summary>
		public static void UpdateFriendPicture(ulong pid)
		{
			
			for (int i=0; i<friendsData.Count(); i++)
			{
				if (friendsData[i].pictureID == pid)
				{
					friendsData[i].picture.mainTexture = data_structures.retrieveFacebookPicture(pid);
				}
			}
			
		}
		
		/// <summary>
		/// Update switches to the error view on its next frame.
		/// </summary>
		public static void UpdatePageToShowError()
		{
			FCMPState = RefreshState.ShowingErrorUpdated;
		}
		
		/// <summary>
		/// Only the list on screen is updated; in other states the picture is not applied here.
		/// </summary>
		void UpdatePanelFBPicture(ulong id)
		{
			if (FCMPState == RefreshState.ShowingChallenges)
			{
				UpdateChallengePicture(id);
			}
			
			if (FCMPState == RefreshState.ShowingFriends)
			{
				UpdateFriendPicture(id);
			}
		}
		
		/// <summary>
		/// Sets selectedFC to 0, a challenge whose stunt is still to be chosen, after queuing the page
		/// change.
		/// </summary>
		public void gotoStuntSelect()
		{
			NewMenuPage oldp = this;
			NewMenuPage newp = m_StuntsPage;
			ChangeMenuPageBroadcast.Content content = new ChangeMenuPageBroadcast.Content(oldp, newp);
			BroadcastManager.comp.QueueBroadcast(new ChangeMenuPageBroadcast(content));
			Game.comp.selectedFC = 0;
		}
		
		/// <summary>
		/// Copies the current stunt goal into the Last fields and takes the attempt from the
		/// player's last play result.
		/// </summary>
		public static void SetFCLastChallenge()
		{
			currentFC.LastStuntNum = currentFC.CurrentStuntNum;
			currentFC.LastStuntStage = currentFC.CurrentStuntStage;
			currentFC.LastThreshold = currentFC.CurrentThreshold;
			currentFC.LastCoinsreward = currentFC.CurrentCoinsreward;
			currentFC.LastDollarsreward = currentFC.CurrentDollarsreward;

			currentFC.LastAttempt = PlayerProgress.GetLastPlayResult();	
		}
		
		/// <summary>
		/// Overwrites only the attempt, for example with -1 to mark no attempt.
		/// </summary>
		public static void SetFCLastAttempt(int attempt)
		{
			currentFC.LastAttempt = attempt;
		}
		
		public static int GetFCLastStuntNum()
		{
			return currentFC.LastStuntNum;
		}
		
		public static int GetFCLastStuntStage()
		{
			return currentFC.LastStuntStage;
		}
		
		public static int GetFCLastRewardCoins()
		{
			return currentFC.LastCoinsreward;
		}
		
		public static int GetFCLastRewardDollars()
		{
			return currentFC.LastDollarsreward;
		}
		
		public static int GetFCLastThreshold()
		{
			return currentFC.LastThreshold;
		}

		public static int GetFCLastAttempt()
		{
			return currentFC.LastAttempt;
		}
		
		/// <summary>
		/// Status of a friend row by friendsData index. An invite is checked first, then whether a
		/// challenge is active; after that the state is read from the local side's point of view.
		/// </summary>
		public static FCFriendsStatus GetFriendsStatus(int whichfriend)
		{
			
			bool playingyourmove = false;
			bool needtosetachallenge = false;
			bool pendingdelete = false;
			bool pendingdeletebyyou = false;
			
			// With this flag false, nothing else is checked and the friend needs an invite.
			if (friendsData[whichfriend].weHaveTopGear == false)
			{
				return FCFriendsStatus.NeedtoInviteViaFB;
			}
			else
			{
				// No active challenge means none has been set up.
				if(friendsData[whichfriend].activeChallenge == false)
				{
					return FCFriendsStatus.NotConnected;
				}
				else
				{
					// Ownership mirrors the checks: as owner, P2SetChallenge or P1ShownLastResult
					// means the local move and P1ChosenStunt means set a challenge. The else
					// branch uses the opposite player numbers.
					if(data_structures.getIsThisMyChallenge(friendsData[whichfriend].challengeNumber))
					{
						if (friendsData[whichfriend].state == (int)FCDataState.Player2SetChallenge)
						{
							playingyourmove = true;
						}
						if (friendsData[whichfriend].state == (int)FCDataState.Player1ShownLastResult)
						{
							playingyourmove = true;
						}
						if (friendsData[whichfriend].state == (int)FCDataState.Player1ChosenStunt)
						{
							needtosetachallenge = true;
						}
						if (friendsData[whichfriend].state == (int)FCDataState.PendingDeleteP2)
						{
							pendingdelete = true;
						}
						if (friendsData[whichfriend].state == (int)FCDataState.PendingDeleteP1)
						{
							pendingdeletebyyou = true;
						}
					}
					else
					{
						if (friendsData[whichfriend].state == (int)FCDataState.Player1SetChallenge)
						{
							playingyourmove = true;
						}
						if (friendsData[whichfriend].state == (int)FCDataState.Player2ShownLastResult)
						{
							playingyourmove = true;
						}
						if (friendsData[whichfriend].state == (int)FCDataState.Player2ChosenStunt)
						{
							needtosetachallenge = true;
						}
						if (friendsData[whichfriend].state == (int)FCDataState.PendingDeleteP1)
						{
							pendingdelete = true;
						}
						if (friendsData[whichfriend].state == (int)FCDataState.PendingDeleteP2)
						{
							pendingdeletebyyou = true;
						}
					}
					
					// Priority: PendingDeleteByYou, then PendingDelete, then NeedtoSetAChallenge,
					// then the move side.
					if (pendingdeletebyyou)
					{
						return FCFriendsStatus.PendingDeleteByYou;
					}
					
					if (pendingdelete)
					{
						return FCFriendsStatus.PendingDelete;
					}
					
					if (needtosetachallenge)
					{
						return FCFriendsStatus.NeedtoSetAChallenge;
					}
					
					// Any state not matched above counts as the other side's move.
					if (!playingyourmove)
					{
						return FCFriendsStatus.PlayingTheirMove;
					}
					else
					{
						return FCFriendsStatus.PlayingYourMove;
					}
				}
			}
			
		}
		
		/// <summary>
		/// Status of a challenge by challenge number. It can only return PendingDelete,
		/// NeedtoSetAChallenge, PlayingTheirMove or PlayingYourMove.
		/// </summary>
		public static FCFriendsStatus GetChallengeStatus(int whichchallenge)
		{
			
			bool playingyourmove = false;
			bool needtosetachallenge = false;
			bool pendingdelete = false;

			FCDataState challstateCONV = (FCDataState)data_structures.getChallengeState(whichchallenge);
			if(data_structures.getIsThisMyChallenge(whichchallenge))
			{
				if (challstateCONV == FCDataState.Player2SetChallenge)
				{
					playingyourmove = true;
				}
				if (challstateCONV == FCDataState.Player1ShownLastResult)
				{
					playingyourmove = true;
				}
				if (challstateCONV == FCDataState.Player1ChosenStunt)
				{
					needtosetachallenge = true;
				}
				if (challstateCONV == FCDataState.PendingDeleteP2)
				{
					pendingdelete = true;
				}
				// Default counts as needing a challenge only on the local player's own challenge;
				// on the other side's challenge it falls through to PlayingTheirMove.
				if (challstateCONV == FCDataState.Default)
				{
					needtosetachallenge = true;
				}
			}
			else
			{
				if (challstateCONV == FCDataState.Player1SetChallenge)
				{
					playingyourmove = true;
				}
				if (challstateCONV == FCDataState.Player2ShownLastResult)
				{
					playingyourmove = true;
				}
				if (challstateCONV == FCDataState.Player2ChosenStunt)
				{
					needtosetachallenge = true;
				}
				if (challstateCONV == FCDataState.PendingDeleteP1)
				{
					pendingdelete = true;
				}
			}
			

			// Priority: pending delete, then setting a challenge, then whose move it is.
			if (pendingdelete)
			{
				return FCFriendsStatus.PendingDelete;
			}
			
			if (needtosetachallenge)
			{
				return FCFriendsStatus.NeedtoSetAChallenge;
			}
			
			if (!playingyourmove)
			{
				return FCFriendsStatus.PlayingTheirMove;
			}
			else
			{
				return FCFriendsStatus.PlayingYourMove;
			}
					
		}
		
		/// <summary>
		/// Gives the picture id of a row in the list on screen; in any other state it returns 0.
		/// </summary>
		public static ulong GetFriendID(int dataOffset)
		{

			ulong pidout = 0;
		
			if (FCMPState == RefreshState.ShowingFriends)
			{
				pidout = friendsData[dataOffset].pictureID;
			}
			
			if (FCMPState == RefreshState.ShowingChallenges)
			{
				pidout = fcdata[dataOffset].pictureID;
			}
			
			return pidout;
			
		}
		
		/// <summary>
		/// Starts the row spinner, selects the challenge, deletes it through data_structures and
		/// queues the broadcast that carries on the delete.
		/// </summary>
		public static void DeleteAChallenge()
		{
			showdeletespinner = true;
			data_structures.challenge_selected = deletechallengenumber;
			// challenge_selected must be set first, because the delete acts on the current
			// selection.
			data_structures.deleteCurrentChallenge();
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.DeleteAChallenge));
			Dev.Log("DELETING CHALLENGE NUMBER=" + deletechallengenumber);
		}
		
		/// <summary>
		/// Marks deletechallengenumber as pending delete instead of removing it, and shows the
		/// spinner until new data arrives.
		/// </summary>
		public static void setChallengetoPendingDelete()
		{
			showdeletespinner = true;
			data_structures.challenge_selected = deletechallengenumber;
			if(data_structures.getIsThisMyChallenge(deletechallengenumber))
			{
				// 12 and 13 are the ordinals of PendingDeleteP1 and PendingDeleteP2: the local
				// player's own challenge gets P1, otherwise P2.
				data_structures.pendingDeleteCurrentChallenge(12);
			}
			else
			{
				data_structures.pendingDeleteCurrentChallenge(13);
			}

			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.PendingDeleteAChallenge));
			Dev.Log("PENDING DELETE CHALLENGE NUMBER=" + deletechallengenumber);
		}
		
		/// <summary>
		/// Shown by Update only in debug builds.
		/// </summary>
		public static void setSpinnerDebugMess(string mess)
		{
			FCDebugMess = mess;
		}
		/// <summary>
		/// Any non-empty value replaces the centre message on each Update until it is set to empty.
		/// </summary>
		public static void setSpinnerMess(string mess)
		{
			SpinnerMess = mess;
		}
		
		/// <summary>
		/// Only sets flags; Update shows the spinner and hides the panel container on its next
		/// frame.
		/// </summary>
		public static void switchOnMiddleSpinner()
		{
			middlespinnerIconOn = true;
			middlespinnerIconChangeState = true;
		}
		
		/// <summary>
		/// Update hides the spinner and shows the panels again on its next frame.
		/// </summary>
		public static void switchOffMiddleSpinner()
		{
			middlespinnerIconOn = false;	
			middlespinnerIconChangeState = true;
		}
		
		/// <summary>
		/// Turns the jumper's y into a row index by scaling it to a 0–1 fraction of the list, with
		/// the top end at 0. E.g. -0.05 gives (0.6 / 1.2) = 0.5, then 1 - 0.5 = 0.5, which is row
		/// 10 of 20.
		/// </summary>
		int GetAutoScrollPosition(float absolutePos)
		{
			// Values near either end snap to the first or last position: a fraction under 0.1
			// becomes 0 and one over 0.9 becomes 1.
			float hackyscrollposition = absolutePos + 0.65f;
			hackyscrollposition = 1.0f - (hackyscrollposition / 1.2f);
			if (hackyscrollposition < 0.1f)
			{
				hackyscrollposition = 0.0f;
			}
			if (hackyscrollposition > 0.9f)
			{
				hackyscrollposition = 1.0f;
			}
			
			// Truncates, so a fraction of 1 gives numDataEntries, one past the last row;
			// GetCameraScrollY still returns a y for it.
			int pos = (int)(numDataEntries * hackyscrollposition);
			
			return pos;
		}
		
		/// <summary>
		/// Returns a hidden flag, so false means show the reward hint.
		/// </summary>
		bool ConsiderShowingReward(bool playshown, int winspluslosses)
		{
			// Shown only for a play button on a first game (no wins or losses) with a nonzero
			// recruitment reward; e.g. (true, 0) with a reward of 100 shows it.
			if(playshown && winspluslosses == 0 && RewardHandler.GetFCRecruitmentReward() != 0)
			{
				return false;
			}
			
			return true;
		}
	}
