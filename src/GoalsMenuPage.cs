#define ANALYTICS_ENABLED
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GoalsMenuPage : NewMenuPage
{
	private static readonly int NUM_PANELS = 7;
	private static readonly float PANEL_WIDTH = 256;

	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	public StuntImageLUT m_StuntImageLUT;
	private NuiContainer m_RootContainer;

	public NuiControlRenderer m_BarRenderer;
	private NuiContainer m_BarContainer;
	private NuiPicture m_BarPicture;
	private NuiContainer m_PanelsContainer;
	public NuiCamera m_Camera;
	private Transform m_CameraTransform;
	private NuiTouchArea m_TouchArea;
	public NuiControlRenderer[] m_StuntImageRenderers = new NuiControlRenderer[NUM_PANELS];

	public float m_SwipeFactor = 90;
	public float m_FactorThreshold = 0.5f;
	private float m_Factor = 0.0f;
	private float m_CameraDeltaAmount = 400;
	private float m_CameraDelta = 0.0f;
	private float m_MaxCameraX = 0.0f;
	private float m_MinCameraX = 0.0f;
	private float m_CameraX = 0;
	private float m_LowThreshold = PANEL_WIDTH;
	private float m_HighThreshold = 2 * PANEL_WIDTH;
	private List<Panel> m_Panels;
	private Goal[] m_Goals;

	string PLAY;

	protected override void Start ()
	{
		m_BroadcastListenerHelper = new BroadcastListenerHelper (BroadcastManager.comp, this, new string[] { "PopupBoxBroadcast", "WidgetBarBroadcast"});

		PLAY = Dravevia.TextHandler.GetString ("playMess").ToUpper ();

		m_CameraTransform = ((Component)m_Camera.camera).transform;

		GetCurrentGoals ();
		int n = m_Goals.Length;
		m_MaxCameraX = Mathf.Max (0, (n - 4) * PANEL_WIDTH);

		CreatePage();

		base.Start();
	}
	
	protected override void Update()
	{
		base.Update ();
	}
	
	private void CreatePage ()
	{
		m_RootContainer = NuiContainer.Create ("root container", Vector2.zero );
		m_RootContainer.parent = m_Root;
		m_BarContainer = NuiContainer.Create ("bar container", new Vector2(0, 240) );
		m_BarContainer.parent = m_RootContainer;
		m_BarPicture = NuiPicture.Create ("bar pic", m_BarRenderer, new Vector2(0,0), "StuntGroupScrollbar_Normal.png", Dravevia.UIDEPTH.W );
		m_BarPicture.verticalAnchor = Nui.VerticalAnchor.Centered;
		m_BarPicture.parent = m_BarContainer;
		m_PanelsContainer = NuiContainer.Create ("panels container", new Vector2(-384 , -90) );
		m_PanelsContainer.parent = m_RootContainer;
		CreatePanels ();
		CreateSwipeBox ();
	}

	private void CreateSwipeBox ()
	{
		m_TouchArea = NuiTouchArea.Create ("touch area", m_BarRenderer, new Vector2(0, -50), new Vector2(1000, 450)  );
		m_TouchArea.parent = m_Root;
		m_TouchArea.horizontalAnchor = Nui.HorizontalAnchor.Centered;
		m_TouchArea.verticalAnchor = Nui.VerticalAnchor.Centered;
		
		m_TouchArea.onTouchBegan += (NuiTouchArea a, CustomTouch b) => {
			SwipeStarted()	;
		};
		m_TouchArea.onTouchMoved += (NuiTouchArea sender, CustomTouch touch) => {

			m_Factor = ( m_SwipeFactor * touch.deltaPosition.x) ;			
			if ( Mathf.Abs(m_Factor) > m_FactorThreshold)
			{
				if( !m_PanelsContainer.disabled )
				{
					m_PanelsContainer.disabledRecursive = true;
				}					
				m_CameraDelta = - m_CameraDeltaAmount * m_Factor ;
			}
			
		};
		m_TouchArea.onTouchNotMoved += (a,b) => {
			m_Factor = 0;
			m_CameraDelta = 0;
		};
		m_TouchArea.onTouchAborted += (a, b) => {
			SwipeEnded();
		};
		m_TouchArea.onTouchEnded += (a,b) => {
			SwipeEnded();
		};
	}
	private void SwipeStarted ()
	{
		m_Factor = 0;
	}	
	private void SwipeEnded ()
	{
		m_Factor = 0;
		m_CameraDelta = 0;
		m_PanelsContainer.disabledRecursive = false;				
	}

	private class Goal
	{
		public int index;
		public int goalIndex;
		public string title;
		public string description;
		public string scenario;
		public int stunt;
		public int challenge;
		public int car;
		public int coins;
		public int dollars;
		public int permits;
		public int xppoints;
	}
	
	private void GetCurrentGoals ()
	{
		int[] activeGoals = Goals.GetActiveGoals();
		
		int n = activeGoals.Length;
		
		m_Goals = new Goal[n];
		for (int i = 0; i < n; i++)
		{
			int goalIndex = activeGoals[i];
			
			Goal goal = new Goal();
			goal.index = i;
			goal.goalIndex = goalIndex;
			goal.title = Goals.GetGoalTitleString( goalIndex ).ToUpper();
			goal.description = Goals.GetGoalDescriptionString( goalIndex ).ToUpper();
			goal.scenario = Goals.GetGoalScenarioName( goalIndex );
			goal.stunt = (int) StuntDataManager.FindStuntNumberFromScenarioName( goal.scenario );
			goal.challenge = Goals.GetChallengeNumber( goalIndex );
			goal.car = Goals.GetCarClass( goalIndex );
			goal.coins = Goals.GetCoinstoAdd( goalIndex );
			goal.dollars = Goals.GetDollarstoAdd( goalIndex );
			goal.permits = Goals.GetPermitstoAdd( goalIndex );
			goal.xppoints = Goals.GetXPPointstoAdd( goalIndex );
			
			m_Goals[i] = goal;
		}			
	}	
	
	private class Panel
	{
		public NuiContainer container;
		public NuiPicture background;
		public NuiControlRenderer imageRenderer;
		public NuiPicture image;
		public NuiFlowingText title;
		public NuiFlowingText description;
		public NuiContainer rewards;
		public NuiPicture[] rewardBoxes;
		public NuiMultiPicture[] rewardIcons;
		public NuiText[] rewardAmounts;
		public NuiButton button;
		public Goal goal;
	}
	
	private void CreatePanels ()
	{
		m_Panels = new List<Panel>(NUM_PANELS);
		
		for (int i = 0; i < NUM_PANELS; i++)
		{
			Panel panel = CreatePanel( m_PanelsContainer, m_StuntImageRenderers[i] );
			m_Panels.Add( panel );
		}
		
		for(int i = 0; i < m_Panels.Count; i++)
		{
			if (i < m_Goals.Length)
			{
				Goal goal = m_Goals[i];
				
				Panel panel = m_Panels[i];
				panel.goal = goal;				
			}
		}
	}
	
	private Panel CreatePanel (NuiContainer parent, NuiControlRenderer renderer )
	{
		Panel p = new Panel();
		p.container = NuiContainer.Create ("panel", new Vector2(0, 0));
		p.container.parent = parent;
		// Goal panel background
		p.background = NuiPicture.Create ("bg", m_BlendRenderer, new Vector2(0, 0), "StuntBoxBackground_Normal.png", Dravevia.UIDEPTH.V);
		p.background.parent = p.container;
		p.imageRenderer = renderer;
		p.image = NuiPicture.Create ("image", p.imageRenderer, new Vector2(0,90), null, Dravevia.UIDEPTH.U);
		p.image.parent = p.background;
		p.image.size = new Vector2(250,210);
		float w = 250;
		p.title = NuiFlowingText.Create("title", m_StencilFontRenderer, new Vector2(0, 275), w, "GOAL TITLE HERE", 0.45f , Color.white, Dravevia.UIDEPTH.T);
		p.title.horizontalAnchor = Nui.HorizontalAnchor.Centered;
		p.title.alignment = Nui.Alignment.Centered;
		p.title.lineSpacingScale = 0.8f;
		p.title.characterSpacing = -3;
		p.title.parent = p.background;
		w = 250;
		float scale = 0.45f;
		if( Game.UsingAlternateFont() )
		{
			scale = 0.4f;
		}		
		if( Game.isKorean )
		{
			scale = 0.4f;
		}
		p.description = NuiFlowingText.Create("description", m_GothicFontRenderer, new Vector2(0, -10), w, "GOAL DESCRIPTION HERE", scale , Dravevia.UIColours.BROWN, Dravevia.UIDEPTH.T);
		p.description.horizontalAnchor = Nui.HorizontalAnchor.Centered;
		p.description.alignment = Nui.Alignment.Centered;
		p.description.lineSpacingScale = 0.75f;
		p.description.characterSpacing = -3;
		p.description.parent = p.background;		

		if( Game.isJapanese || Game.isChinese)
		{
			p.description.lineSpacingScale = 1f;
			p.description.localPosition = new Vector2( 0 , -20 );
		}		
		if( Game.isKorean)
		{
			p.description.lineSpacingScale = 0.8f;
			p.description.localPosition = new Vector2( 0 , -10 );
		}
	
		// Goal panel rewards
		p.rewards = NuiContainer.Create ("rewards", new Vector2(0, -155));
		p.rewards.parent = p.background;
		p.rewardBoxes = new NuiPicture[2];
		p.rewardIcons = new NuiMultiPicture[2];
		p.rewardAmounts = new NuiText[2];
		
		string[] filenames = {"Icon_GoldNutMedium_Normal.png", "Icon_StigDollarMedium_Normal.png", "Icon_PermitMedium_Normal.png", "Icon_ViewersMedium_Normal.png"};
		Color clear = new Color(1,1,1,0.35f);
		
		for (int i = 0; i < 2; i++)
		{
			p.rewardBoxes[i] = NuiPicture.Create ("box "+i, m_BlendRenderer, new Vector2(0,0), "RewardBoxGoals_Normal.png", Dravevia.UIDEPTH.U);
			p.rewardBoxes[i].parent = p.rewards;
			p.rewardBoxes[i].colour = clear;
			NuiMultiPicture icon = NuiMultiPicture.Create ("icon", m_BlendRenderer, new Vector2(-15,0), filenames, Dravevia.UIDEPTH.T );
			icon.parent = p.rewardBoxes[i];
			icon.horizontalAnchor = Nui.HorizontalAnchor.Right;
			p.rewardIcons[i] = icon;
			p.rewardAmounts[i] = NuiText.Create ("amount", m_GothicFontRenderer, new Vector2(2,22), "x????", 0.425f, Color.white, Dravevia.UIDEPTH.T);
			p.rewardAmounts[i].parent = icon;
			p.rewardAmounts[i].horizontalAnchor = Nui.HorizontalAnchor.Left;
			p.rewardAmounts[i].spacing = -3;
		}
		
		// Goal panel button
		p.button = NuiButton.Create ("button", m_BlendRenderer, new Vector2(0, -235), "ButtonYellow_480x160_Normal.png", "ButtonYellow_480x160_Pressed.png", Dravevia.UIDEPTH.U);
		p.button.parent = p.background;
		p.button.onTouchEnded += (a, b) => {
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			PlayButtonClicked( p );
		};		
		NuiText text = NuiText.Create ("text", m_StencilFontRenderer ,new Vector2(0,28), PLAY, 0.6f, Color.white, Dravevia.UIDEPTH.T);
		text.horizontalAnchor = Nui.HorizontalAnchor.Centered;
		text.spacing = 0;
		text.parent = p.button;

		return p;
	}
	
	private void RearrangePanelsLeft ()
	{
		Panel first = m_Panels.First();
		Panel last = m_Panels.Last();				
		Panel tp = last;
		
		m_Panels.RemoveAt( m_Panels.Count - 1);
		
		int firstIndex = first.goal.index;
		Goal g = m_Goals[ firstIndex - 1];
		tp.goal = g;
		
		m_Panels.Insert( 0, tp);
		
		RefreshPanel (tp );
	}
	private void RearrangePanelsRight ()
	{
		Panel first = m_Panels.First();
		Panel last = m_Panels.Last();		
		Panel tp = first;
		
		m_Panels.RemoveAt( 0);

		int lastIndex = last.goal.index;
		Goal g = m_Goals[ lastIndex + 1];
		tp.goal = g;		
		
		m_Panels.Insert( NUM_PANELS - 1, tp);
		
		RefreshPanel (tp );
	}
	
	private void RefreshPanels ()
	{
		for (int i = 0; i < m_Panels.Count; i++)
		{
			Panel panel = m_Panels[i];
			RefreshPanel (panel);
		}
	}
	
	private void RefreshPanel (Panel p)
	{
		Goal goal = p.goal;

		p.container.hiddenRecursive = (goal == null);			
		if( !p.container.hidden )
		{
			p.imageRenderer.material = m_StuntImageLUT.GetMaterial( goal.stunt );
			p.container.localPosition = new Vector2( p.goal.index * PANEL_WIDTH , 0);
			p.title.text = goal.title;
			p.description.text = goal.description;

			if( Game.isJapanese || Game.isChinese)
			{				
				float w = p.description.width;
				p.description.text = Game.FixEasternWrappingText( p.description.text , w );				

				w = p.title.width;
				p.title.text = Game.FixEasternWrappingText( p.title.text , w );
			}
			int rewardsCount = 0;
			
			if (goal.coins > 0 )
			{
				p.rewardIcons[rewardsCount].textureIndex = 0;
				p.rewardAmounts[rewardsCount].text = "" + goal.coins;							
				if(PlayerProgress.GetStigDoubleOwned())
				{
					p.rewardAmounts[rewardsCount].text += "x2";
				}
				rewardsCount++;
			}
			if (goal.dollars > 0 )
			{
				p.rewardIcons[rewardsCount].textureIndex = 1;
				p.rewardAmounts[rewardsCount].text = "" + goal.dollars;							
				if(PlayerProgress.GetStigDoubleOwned())
				{
					p.rewardAmounts[rewardsCount].text += "x2";
				}
				rewardsCount++;
			}
			if (goal.permits > 0)
			{
				p.rewardIcons[rewardsCount].textureIndex = 2;
				p.rewardAmounts[rewardsCount].text = "x" + goal.permits;
				rewardsCount++;
			}
			if (goal.xppoints > 0)
			{
				p.rewardIcons[rewardsCount].textureIndex = 3;
				p.rewardAmounts[rewardsCount].text = "x" + goal.xppoints;
				rewardsCount++;
			}
			if( rewardsCount == 1 )
			{
				p.rewardBoxes[0].localPosition = new Vector2( 0 , 0);
			}
			else if( rewardsCount == 2 )
			{
				float d = 62;
				p.rewardBoxes[0].localPosition = new Vector2( -d , 0);
				p.rewardBoxes[1].localPosition = new Vector2( d , 0);
			}
			p.rewardBoxes[0].hiddenRecursive = rewardsCount < 1;
			p.rewardBoxes[1].hiddenRecursive = rewardsCount < 2;
		}			
	}
	
	private void RefreshPage ()
	{
		m_PanelsContainer.disabledRecursive = false;
		RefreshPanels ();
	}
	
	private void PlayButtonClicked (Panel p)
	{
		int goalIndex = p.goal.goalIndex;
		uint stuntNumber = (uint) p.goal.stunt;
		
		Game.comp.selectedStunt = stuntNumber;

		Game.comp.selectedChallenge = (uint) p.goal.challenge;
		Game.comp.selectedCar = (uint) p.goal.car;
		Game.comp.selectedGoal = goalIndex;
		
		BroadcastManager.comp.QueueBroadcast(new MainMenuBroadcast ( MainMenuBroadcast.Content.OpenGarage ) );
	}
	
	private void ResetCamera ()
	{
		Vector3 p = m_CameraTransform.position;
		p.x = m_CameraX;
		m_CameraTransform.position = p;
	}
	
	private IEnumerator PositionCamera ()
	{
		while (true)
		{
			Vector3 p = m_CameraTransform.position;
			float offset = Time.deltaTime * m_CameraDelta;
			
			if ( (p.x + offset) < m_MaxCameraX && (p.x + offset) > m_MinCameraX )
			{
				p.x += offset;
				m_CameraTransform.position = p;
				m_CameraX = p.x;
				
				float x = m_CameraTransform.position.x;
				if (x < m_LowThreshold)
				{
					if( m_Panels.First().goal.index > 0 )
					{
						m_LowThreshold -= PANEL_WIDTH;
						m_HighThreshold -= PANEL_WIDTH;
						RearrangePanelsLeft();
					}
				}
				else if (x > m_HighThreshold)
				{
					if( m_Panels.Last().goal.index < m_Goals.Length -1 )
					{
						m_LowThreshold += PANEL_WIDTH;
						m_HighThreshold += PANEL_WIDTH;
						RearrangePanelsRight();
					}
				}
			}
			
			yield return null;
		}	
	}

	public override void Enable ()
	{
		base.Enable();

		ResetCamera ();
		StartCoroutine ( PositionCamera () );		
		RefreshPage ();
		m_Factor = 0;
		m_CameraDelta = 0;

#if ANALYTICS_ENABLED
// called on every visit.
		switch(PlayerProgress.m_previousgametype)
		{
		case PlayerProgress.PreviousGameType.BOOTUP:
			Game.comp.analytics.EngageGoalSelect();
			break;
		case PlayerProgress.PreviousGameType.STUNT:
			Game.comp.analytics.EngageGoalSelectAfterStunt(PlayerProgress.m_laststuntplayed,PlayerProgress.m_laststuntfailcount);
			break;
		case PlayerProgress.PreviousGameType.GOAL:
		case PlayerProgress.PreviousGameType.RANDOMGOAL:
		default:
			Game.comp.analytics.EngageGoalSelectAfterGoal(PlayerProgress.m_lastgoalplayed,PlayerProgress.m_lastgoalfailcount);
			break;
		}
#endif
	}
	
	public override void Disable ()
	{
		StopAllCoroutines();
		
		base.Disable();
	}
	
	public override bool Listen (IBroadcast broadcast)
	{
		if ( broadcast.name == "PopupBoxBroadcast")
		{
			PopupBoxBroadcast.Content message = (PopupBoxBroadcast.Content) broadcast.content;
			if ( message.action == PopupBoxBroadcast.Action.Opened)
			{
				m_Root.disabledRecursive = true;
			}
			else if ( message.action == PopupBoxBroadcast.Action.Closed)
			{
				m_Root.disabledRecursive = false;
			}
		}
		else if ( broadcast.name == "WidgetBarBroadcast")
		{
			WidgetBarBroadcast.Content message = (WidgetBarBroadcast.Content) broadcast.content;
			if ( message == WidgetBarBroadcast.Content.Back)
			{
				PreviousPage();
			}
		}

		return false;
	}	
}
