using UnityEngine;

/// <summary>
/// Pages through six lesson pictures, limited to those that fit the selected stunt's measure, with
/// a title and up to ten positioned text blocks per picture.
/// </summary>
public class Lessons : CustomMonoBehaviour, IBroadcastListener
{
	private static Lessons m_Component = null;	

	public NuiControlRenderer m_BackgroundRenderer;
	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	public NuiControlRenderer m_Renderer;
	
	private NuiRoot m_Root;
	private NuiPicture m_Background;
	
	private NuiContainer m_PictureContainer;
	private NuiContainer m_ButtonsContainer;
	
	private NuiButton m_PreviousButton;
	private NuiButton m_NextButton;
	private NuiButton m_PlayButton;
	
	private NuiPicture[] m_Pictures;
	private int m_CurrentPicture;
	private int m_NumPictures;
	private int m_numtexts;
	
	private NuiText m_Title;
	private NuiFlowingText[] m_text;

	
	private Stunt.Measure m_Measure;
	private bool refreshneeded = false;
	private string PLAY;
	private string PREVIOUS;
	private string NEXT;
	
// This is just a lazy way to setup text.
	private string[] distancelessonnames = new string[] {"distancelesson1Mess","distancelesson2Mess","distancelesson3Mess","distancelesson4Mess","distancelesson5Mess"};
	/// <summary>
	/// Each text block takes four floats: x, y, width, alignment. This table holds 4 blocks (16
	/// values), matching the count of 4 passed for picture 0.
	/// </summary>
	private float[] distancelessoncoords = new float[] {  0f,245f,920f,0, -150f,145f,620f,1, 100f,20f,500f,2, -20f,-175f,500f,1 };	// [x][y][width][alignment] (alignment is 0=centre 1=left 2=right)
		
	private string[] headsuplessonnames = new string[] {"headsuplesson1Mess","headsuplesson2Mess","headsuplesson3Mess","headsuplesson4Mess","headsuplesson5Mess","headsuplesson6Mess","headsuplesson7Mess","headsuplesson8Mess","headsuplesson9Mess","headsuplesson10Mess"};
	/// <summary>
	/// 9 blocks of four floats (36 values), matching the count of 9 passed for the heads-up
	/// picture; names[0] is the title, so names needs num+1 entries.
	/// </summary>
	private float[] headsuplessoncoords = new float[] {0f,232f,300f,0, -180f,170f,200f,1, -200f,135f,200f,1, 180f,170f,200f,2, 195f,135f,200f,2, -250f,60f,600f,1, 270f,-70f,200f,2, 260f,-105f,200f,2, -140f,-164f,300f,1  };	// [x][y][width][alignment] (alignment is 0=centre 1=left 2=right)

	private string[] pointslessonnames = new string[] {"pointslesson1Mess","pointslesson2Mess","pointslesson3Mess","pointslesson4Mess"};
	/// <summary>
	/// 3 blocks (12 values) for the points picture; block i reads coords[i*4] to coords[i*4+3].
	/// </summary>
	private float[] pointslessoncoords = new float[] { 0f,248f,900f,0, -460f,178f,500f,1, 460f,-210f,520f,2 };	// [x][y][width][alignment] (alignment is 0=centre 1=left 2=right)

	private string[] timed1lessonnames = new string[] {"timed1lesson1Mess","timed1lesson2Mess","timed1lesson3Mess"};
	/// <summary>
	/// 2 blocks for the first timed picture, so names holds the title plus two texts.
	/// </summary>
	private float[] timed1lessoncoords = new float[] { -460f,245f,950f,1, 460f,-208f,750f,2 };	// [x][y][width][alignment] (alignment is 0=centre 1=left 2=right)

	private string[] timed2lessonnames = new string[] {"timed2lesson1Mess","timed2lesson2Mess","timed2lesson3Mess"};
	private float[] timed2lessoncoords = new float[] { -460f,245f,950f,1, 460f,-240f,950f,2 };	// [x][y][width][alignment] (alignment is 0=centre 1=left 2=right)

	private string[] steeringlessonnames = new string[] {"steeringlesson1Mess","steeringlesson2Mess","steeringlesson3Mess","steeringlesson4Mess","steeringlesson5Mess"};
	/// <summary>
	/// 4 blocks, all centre-anchored; the first two share y=245 and sit side by side at x=-240 and
	/// x=240.
	/// </summary>
	private float[] steeringlessoncoords = new float[] { -240f,245f,450f,0, 240f,245f,450f,0, 0f,30f,900f,0, 0f,-240f,920f,0 };	// [x][y][width][alignment] (alignment is 0=centre 1=left 2=right)

	public delegate void EventHandler();
	public event EventHandler onBackButtonPressed = delegate{};
	public event EventHandler onPlayButtonPressed = delegate{};

	private static GameObject m_GameObject = null;
	public static GameObject go { get{ return m_GameObject; } }
	public static Lessons comp { get{ return m_Component; } }

	void Start()
	{
		m_GameObject = gameObject;
		m_Component = this;

		m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new string[]
			{
				"PopupBoxBroadcast",
				"WidgetBarBroadcast"
			});
		m_BroadcastListenerHelper.Attach();

		PLAY = Dravevia.TextHandler.GetString("playMess");
		PREVIOUS = Dravevia.TextHandler.GetString("previousMess");
		NEXT = Dravevia.TextHandler.GetString("nextMess");

		m_Root = NuiRoot.Create("root", new Vector2(0.0f, 0.0f), transform);
		m_Background = NuiPicture.Create("background", m_BackgroundRenderer, Vector3.zero, "FrontendBackground_Normal.png", Dravevia.UIDEPTH.X);
		m_Background.parent = m_Root;
		
		m_PictureContainer = NuiContainer.Create("pictures", new Vector3(0.0f, -12.0f));
		m_PictureContainer.parent = m_Root;
		
		string[] lessons = new string[] {
			"Lesson_DistanceChallenges_Normal.png",
			"Lesson_PointsChallenges_Normal.png",
			"Lesson_TimedChallenges1_Normal.png",
			"Lesson_TimedChallenges2_Normal.png",
			"Lesson_HUD_Normal.png",
			"Lesson_SteeringControls_Normal.png"
		};

		
		m_NumPictures = lessons.Length;		
		m_Pictures = new NuiPicture[m_NumPictures];
		
		for(int i = 0; i < m_NumPictures; i++)
		{
			m_Pictures[i] = NuiPicture.Create(
							"picture " + i,
							m_Renderer,
							Vector3.zero,
							lessons[i],
							Dravevia.UIDEPTH.W);
			m_Pictures[i].parent = m_PictureContainer;
			m_Pictures[i].hidden = true;

		}
		
		m_Title = NuiText.Create("title", m_StencilFontRenderer, new Vector3(0.0f, 290f), string.Empty, 0.5f, Color.blue, Dravevia.UIDEPTH.T);
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.Center;
		m_Title.spacing = 0f;
		m_Title.parent = m_Root;

		
		// DosetupLessonText indexes m_text up to num-1, so no coords table may describe more than
		// this many blocks.
		m_numtexts = 10; // never have more than 10 blocks of text per lesson screenshot
		m_text = new NuiFlowingText[m_numtexts];
		for(int i = 0; i < m_numtexts; i++)
		{
			float x = 0f;
			float y = 0f;
			float width = 500f;
			float fontscale = 0.425f; // for gothic font
			if ( Game.UsingAlternateFont() ) fontscale = 0.375f; // for new stencil font
			
			m_text[i]= NuiFlowingText.Create("text",m_GothicFontRenderer,new Vector2(x,y), width , string.Empty, fontscale, Color.white,Dravevia.UIDEPTH.T);
			m_text[i].parent = m_Root;
			m_text[i].horizontalAnchor = Nui.HorizontalAnchor.Left;
			m_text[i].characterSpacing = -3f;
			m_text[i].lineSpacingScale = 0.8f;
			m_text[i].alignment = Nui.Alignment.Left;
		}
		
		m_ButtonsContainer = NuiContainer.Create("buttons", new Vector3(-120.0f, -320.0f));
		m_ButtonsContainer.parent = m_Root;
		
		m_PreviousButton = NuiButton.Create("previous",
											m_BlendRenderer,
											new Vector3(0f, 0.0f),
											"ButtonGreen_480x160_Normal.png",
											"ButtonGreen_480x160_Pressed.png",
											Dravevia.UIDEPTH.V);
		m_PreviousButton.parent = m_ButtonsContainer;
		m_PreviousButton.onTouchEnded += delegate(NuiButton touchedButton, CustomTouch touch)
		{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			PreviousPicture();
        };

		NuiText previousButtonText = NuiText.Create("label", m_StencilFontRenderer, new Vector3(0.0f, 21f), PREVIOUS, 0.45f, Color.white, Dravevia.UIDEPTH.T);
		previousButtonText.horizontalAnchor = Nui.HorizontalAnchor.Center;
		previousButtonText.spacing = 0f;
		previousButtonText.parent = m_PreviousButton; 
		
		m_NextButton = NuiButton.Create("next",
										m_BlendRenderer,
										new Vector3(250f, 0.0f),
										"ButtonGreen_480x160_Normal.png",
										"ButtonGreen_480x160_Pressed.png",
										Dravevia.UIDEPTH.V);
		m_NextButton.parent = m_ButtonsContainer;
		m_NextButton.onTouchEnded += delegate(NuiButton touchedButton, CustomTouch touch)
		{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			NextPicture();
        };
		
		NuiText nextButtonText = NuiText.Create("label", m_StencilFontRenderer, new Vector3(0.0f, 21f), NEXT, 0.45f, Color.white, Dravevia.UIDEPTH.T);
		nextButtonText.horizontalAnchor = Nui.HorizontalAnchor.Center;
		nextButtonText.spacing = 0f;		
		nextButtonText.parent = m_NextButton;

		m_PlayButton = NuiButton.Create("play",
										m_BlendRenderer,
										new Vector3(500f, 0.0f),
										"ButtonYellow_480x160_Normal.png",
										"ButtonYellow_480x160_Pressed.png",
										Dravevia.UIDEPTH.V);
		m_PlayButton.parent = m_ButtonsContainer;
		m_PlayButton.onTouchEnded += delegate(NuiButton touchedButton, CustomTouch touch)
		{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			onPlayButtonPressed();
        };

		NuiText playButtonText = NuiText.Create("label", m_StencilFontRenderer, new Vector3(0.0f, 25f), PLAY, 0.55f, Color.white, Dravevia.UIDEPTH.T);
		playButtonText.horizontalAnchor = Nui.HorizontalAnchor.Center;
		playButtonText.spacing = 0f;
		playButtonText.parent = m_PlayButton; 
		
		// m_CurrentPicture is still 0 here, so the distance picture shows first; the first Update
		// then runs Refresh, which can move it on for points or time measures.
		m_Pictures[m_CurrentPicture].hidden = false; // show it

		refreshneeded = true;
	}

	protected virtual void OnDestroy()
	{
		m_BroadcastListenerHelper.Detach();
	}		

	private void Refresh()
	{
		// this is where you update the lessons baesd on what stunt is currently selected
		// we need to switch the screenshots and the text based on the selected stunt. Only display the two lessons that are appropriate for the selected stunt.
		setupLessonText();
		
	}

	protected void Update()
	{
		// The refresh and the hiding of other pictures are done on separate frames; on every frame
		// without a refresh, every picture but the current one is hidden again.
		if (refreshneeded)
		{
			Refresh();
			refreshneeded = false;
		}
		else
		{
			// deactivate the other lessons
			for(int i = 0; i < m_NumPictures; i++)
			{
				if (i!=m_CurrentPicture)
				m_Pictures[i].hidden = true;
			}
		}
		
	}
	
	/// <summary>
	/// Picture indices are 0 distance, 1 points, 2 and 3 timed, 4 heads-up, 5 steering. This clamps
	/// the current index to pictures valid for the measure, shows it and lays out its text.
	/// </summary>
	private void setupLessonText()
	{
		// determine which measure the selected stunt belongs to
		
		if (Game.comp.IsPlayingGoal())
		{
			m_Measure = Goals.GetMeasure( Game.comp.selectedGoal );
		}
		else
		{
			m_Measure = StuntDataManager.GetStuntMeasure((int)Game.comp.selectedStunt);
		}
		
		if ( m_Measure == Stunt.Measure.distance )
		{
				// With a distance measure only pictures 0, 4 and 5 are reachable.
				if ((m_CurrentPicture==1)||(m_CurrentPicture==2)||(m_CurrentPicture==3))
				m_CurrentPicture = 4; // jump to headsup pic if you browse past the end of the applicable lessons
		}
		
		if ( m_Measure == Stunt.Measure.points )
		{
				if (m_CurrentPicture==0)
				m_CurrentPicture = 1; // can't start at the distance pic when coming from another measure
				
				if ((m_CurrentPicture==2)||(m_CurrentPicture==3))
				m_CurrentPicture = 4; // jump to headsup pic if you browse past the end of the applicable lessons
		}
	
		// Time measures reach 2 to 5; points-only checks leave 2 and 3 reachable only for time.
		if ( m_Measure == Stunt.Measure.time )
		{
				if ((m_CurrentPicture==0)||(m_CurrentPicture==1))
				m_CurrentPicture = 2; // can't start at the distance or points pic when coming from another measure
		}
		
		
		// jump to applicable lessons
		m_Pictures[m_CurrentPicture].hidden = false;

		// show the appropriate helpful text below the right screenshot
		switch ( m_CurrentPicture )
		{
			case 0:
			// distance
				DosetupLessonText(4,distancelessonnames,distancelessoncoords);
				break;
			case 1:
			// points
				DosetupLessonText(3,pointslessonnames,pointslessoncoords);
				break;
			case 2:
			// timed1
				DosetupLessonText(2,timed1lessonnames,timed1lessoncoords);
				break;
			case 3:
			// timed2
				DosetupLessonText(2,timed2lessonnames,timed2lessoncoords);
				break;
			case 4:
			// headsup
				DosetupLessonText(9,headsuplessonnames,headsuplessoncoords);
				break;
			case 5:
			// steering
				DosetupLessonText(4,steeringlessonnames,steeringlessoncoords);
				break;
		}

	}
	
	/// <summary>
	/// num is the number of text blocks; names must hold num+1 keys (title first) and coords 4*num
	/// floats. Blocks from num up are blanked so text from the previous picture does not linger.
	/// </summary>
	private void DosetupLessonText(int num, string[] names, float[] coords)
	{
		m_Title.text = Dravevia.TextHandler.GetString(names[0]);
		for(int i = 0; i < num; i++)
		{
			m_text[i].text =  Dravevia.TextHandler.GetString(names[i+1]);
			// Block i starts at coords[i*4]; e.g. i=2 reads x, y, width and alignment from indices
			// 8, 9, 10 and 11.
			Vector2 textposition = new Vector2(coords[i*4],coords[i*4+1]);
			m_text[i].localPosition = textposition;
			m_text[i].width = coords[i*4+2];
			// set horizontal anchor
			if (coords[i*4+3]==0) // 0 centre
			{
				m_text[i].horizontalAnchor = Nui.HorizontalAnchor.Center;
				m_text[i].alignment = Nui.Alignment.Left;
			}
			if (coords[i*4+3]==1) // 1 left
			{
				m_text[i].horizontalAnchor = Nui.HorizontalAnchor.Left;
				m_text[i].alignment = Nui.Alignment.Left;				
			}
			if (coords[i*4+3]==2) // 2 right
			{
				m_text[i].horizontalAnchor = Nui.HorizontalAnchor.Right;
				m_text[i].alignment = Nui.Alignment.Right;				
			}
		}
		for(int i = num; i < m_numtexts; i++)
		{
			m_text[i].text = string.Empty;
		}
	}
	
	/// <summary>
	/// Steps back with wrap-around from 0 to 5, then skips pictures that don't fit the measure,
	/// moving in the backward direction, which is why the targets differ from NextPicture.
	/// </summary>
	private void PreviousPicture()
	{
		if (m_CurrentPicture>0) {m_CurrentPicture--;}
		else m_CurrentPicture = m_NumPictures-1;
		
		// correct for measure
		if (Game.comp.IsPlayingGoal())
		{
			m_Measure = Goals.GetMeasure( Game.comp.selectedGoal );
		}
		else
		{
			m_Measure = StuntDataManager.GetStuntMeasure((int)Game.comp.selectedStunt);
		}
	
		if ( m_Measure == Stunt.Measure.distance )
		{
				if ((m_CurrentPicture==1)||(m_CurrentPicture==2)||(m_CurrentPicture==3))
				m_CurrentPicture = 0; // jump to distance pic if you browse past the end of the applicable lessons
		}
		
		if ( m_Measure == Stunt.Measure.points )
		{
				if (m_CurrentPicture==0)
				m_CurrentPicture = 5; // skip the distance pic, wrap round to the steering pic
				
				if ((m_CurrentPicture==2)||(m_CurrentPicture==3))
				m_CurrentPicture = 1; // jump to points pic if you browse past the end of the applicable lessons
		}
	
		if ( m_Measure == Stunt.Measure.time )
		{
				if ((m_CurrentPicture==0)||(m_CurrentPicture==1))
				m_CurrentPicture = 5; // skip the distance and points pics, wrap round to the steering pic
		}
		
		refreshneeded = true;
	}

	private void NextPicture()
	{
		// Wraps from the last picture (5) back to 0 before the measure correction, so a time
		// measure wrapping to 0 lands on 2.
		if (m_CurrentPicture<m_NumPictures-1) {m_CurrentPicture++;}
		else m_CurrentPicture = 0;
		
		// correct for measure
		if (Game.comp.IsPlayingGoal())
		{
			m_Measure = Goals.GetMeasure( Game.comp.selectedGoal );
		}
		else
		{
			m_Measure = StuntDataManager.GetStuntMeasure((int)Game.comp.selectedStunt);
		}
	
		if ( m_Measure == Stunt.Measure.distance )
		{
				if ((m_CurrentPicture==1)||(m_CurrentPicture==2)||(m_CurrentPicture==3))
				m_CurrentPicture = 4; // jump to headsup pic if you browse past the end of the applicable lessons
		}
		
		if ( m_Measure == Stunt.Measure.points )
		{
				if (m_CurrentPicture==0)
				m_CurrentPicture = 1; // skip the distance pic
				
				if ((m_CurrentPicture==2)||(m_CurrentPicture==3))
				m_CurrentPicture = 4; // jump to headsup pic if you browse past the end of the applicable lessons
		}
	
		if ( m_Measure == Stunt.Measure.time )
		{
				if ((m_CurrentPicture==0)||(m_CurrentPicture==1))
				m_CurrentPicture = 2; // skip the distance and points pics
		}
		
		refreshneeded = true;
	}

	public bool Listen(IBroadcast broadcast)
	{
		if( broadcast.name == "PopupBoxBroadcast" )
		{
			PopupBoxBroadcast.Content content = (PopupBoxBroadcast.Content)broadcast.content;
			if( content.action == PopupBoxBroadcast.Action.Opening )
			{
				// Blocks touches on every lesson control while a popup box is open, and unblocks
				// them once it is closed.
				m_Root.disabledRecursive = true;
			}
			else if( content.action == PopupBoxBroadcast.Action.Closed )
			{
				m_Root.disabledRecursive = false;
			}
		}
		else if( broadcast.name == "WidgetBarBroadcast" )
		{
			WidgetBarBroadcast.Content content = (WidgetBarBroadcast.Content)(int)broadcast.content;
			if( content == WidgetBarBroadcast.Content.Back )
			{
				onBackButtonPressed();
			}
		}
		
		// Returning false for every broadcast, including the handled ones.
		return false;
	}
}
