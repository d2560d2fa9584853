/*
 * Seasonal decoration layer for the top menu page, driven by the XmasMainMenu and EasterMainMenu
 * config flags that Start reads. When either flag is set, Create builds a container under the page
 * root with cycling lights. For Christmas it adds holly, snow caps and falling snowflakes; for
 * Easter it adds a frame-animated bunny that jumps between spots. Enable and Disable show or hide
 * the container, reseed the snowflakes and start or stop the light-cycling coroutine, while Update
 * moves the snowflakes and animates the bunny every frame.
 */
using UnityEngine;
using System.Collections;

public class Xmas : MonoBehaviour
{	
	private static Xmas _instance;
	public static Xmas instance
	{
		get { return _instance; }
	}
	
	public NuiControlRenderer 	m_BlendRenderer;
	
    private NewTopMenuPage 		m_MenuPage;
	private NuiContainer 		m_Container;
	private NuiMultiPicture 	m_TopLights;
	private NuiMultiPicture 	m_BottomLights;
	
	private NuiMultiPicture 	m_Bunny;
	
	/// <summary>
	/// The pool size is fixed; flakes are recycled, never created or destroyed while the menu runs.
	/// </summary>
	private static readonly int NumSnowflakes = 15;
	private NuiPicture[]		m_Snow;

	// Snow positioning / movement parameters - all x/y's are in Nui co-ords
	public float minSnowflakeX = -500f;
	/// <summary>
	/// The X and Y bounds also set the recycle zone: a flake that falls below minSnowflakeY
	/// reappears at maxSnowflakeY.
	/// </summary>
	public float maxSnowflakeX =  500f;
	public float minSnowflakeY = -400f;
	public float maxSnowflakeY =  400f;
	/// <summary>
	/// Speeds are in Nui units per second, and faster flakes are drawn larger because the speed
	/// range maps linearly onto the scale range.
	/// </summary>
	public float minSnowflakeSpeed = 100.0f;
	public float maxSnowflakeSpeed = 200.0f;
	public float minSnowflakeScale = 0.5f;
	public float maxSnowflakeScale = 1.5f;

	/// <summary>
	/// Fall speed of each flake, indexed in step with m_Snow.
	/// </summary>
	private float[] snowflakeSpeeds;

	/// <summary>
	/// True when either seasonal flag is set; it gates container creation, Enable and Disable.
	/// </summary>
	private bool _canShow;
	private bool _xmas;
	private bool _easter;
		  /// <summary>
		  /// Index of the bunny's current spot in the switch in Update, from 0 to 11. Spot 6 sets
		  /// nothing, and 8 to 11 send the bunny off screen.
		  /// </summary>
		  int    bunnyLocation;

	void Awake()
	{
		_instance = this;
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	IEnumerator Start()
	{
		// Needs a NewTopMenuPage on the same GameObject, whose root becomes the container's
		// parent.
		m_MenuPage = this.GetComponent<NewTopMenuPage>();

		// Both flags may be set together. Create then builds both decorations, using the Easter
		// bottom strip and hiding the top lights.
		_xmas = Dravevia.ConfigHandler.GetInt("XmasMainMenu" ) != 0 ? true : false;
		_easter = Dravevia.ConfigHandler.GetInt("EasterMainMenu" ) != 0 ? true : false;
	
		_canShow = false;
		if ( _xmas )
		{
			_canShow = true;
		}
		if ( _easter )
		{
			_canShow = true;
		}

		// Starts at 8, which falls through to the off-screen default until the first relocation.
		bunnyLocation = 8;

		if ( _canShow )
		{
			m_Container = NuiContainer.Create("xmas container", new Vector2(0, 0));
			m_Container.parent = m_MenuPage.root;
			
			Create();
		}
	
		yield return null;
	}
	
	private void Create()
	{
		NuiControlRenderer r = m_BlendRenderer;
		NuiPicture nuiPic;

		// Lights top
		string[] texs = { "XmasMenuLightsTop_1_Normal.png",
						  "XmasMenuLightsTop_2_Normal.png",
						  "XmasMenuLightsTop_3_Normal.png" };
		// Each strip has three frames, which AnimateLightsCR steps through.
		m_TopLights = NuiMultiPicture.Create("top lights", r, new Vector2(0, 268), texs, Dravevia.UIDEPTH.J6);
		m_TopLights.parent = m_Container;

		// Lights bottom
		texs = new string[] {   "XmasMenuLightsBottom_1_Normal.png",
						        "XmasMenuLightsBottom_2_Normal.png",
						        "XmasMenuLightsBottom_3_Normal.png"};
		// Easter swaps the bottom strip for one image repeated three times, so cycling its index
		// changes nothing visible, and hides the top strip.
		if ( _easter )
		{
			texs = new string[] {   "EasterMenuBottom_1_Normal.png",
						            "EasterMenuBottom_1_Normal.png",
						            "EasterMenuBottom_1_Normal.png" };
			m_TopLights.hiddenRecursive = true;
		}

		m_BottomLights = NuiMultiPicture.Create("bottom lights", r, new Vector2(0, -295), texs, Dravevia.UIDEPTH.J6);
		m_BottomLights.parent = m_Container;

		if ( _xmas )
		{
		// Holly
			nuiPic = NuiPicture.Create("holly TL", r, new Vector2(-472, 221), "XmasHolly_A_Normal.png", Dravevia.UIDEPTH.J5);
			nuiPic.parent = m_Container;
			
			nuiPic = NuiPicture.Create("holly TR", r, new Vector2(-52, 221), "XmasHolly_A_Normal.png", Dravevia.UIDEPTH.J5);
			nuiPic.parent = m_Container;
			
			nuiPic = NuiPicture.Create("holly BL", r, new Vector2(-438, -237), "XmasHolly_A_Normal.png", Dravevia.UIDEPTH.J5);
			nuiPic.parent = m_Container;
		
			nuiPic = NuiPicture.Create("holly BR", r, new Vector2(-72, -237), "XmasHolly_A_Normal.png", Dravevia.UIDEPTH.J5);
			nuiPic.parent = m_Container;
		
		// Snow
			nuiPic = NuiPicture.Create("snow STUNTS", r, new Vector2(280, 225), "XmasSnow_A_Normal.png", Dravevia.UIDEPTH.J5);	
			nuiPic.parent = m_Container;
		
			nuiPic = NuiPicture.Create("snow CHALLENGES", r, new Vector2(280, -16), "XmasSnow_A_Normal.png", Dravevia.UIDEPTH.J5);
			nuiPic.parent = m_Container;
		
			nuiPic = NuiPicture.Create("snow STIG STORE", r, new Vector2(280, 96), "XmasSnow_A_Normal.png", Dravevia.UIDEPTH.J5);
			nuiPic.parent = m_Container;
		
			nuiPic = NuiPicture.Create("snow MORE", r, new Vector2(280, -122), "XmasSnow_A_Normal.png", Dravevia.UIDEPTH.J5);
			nuiPic.parent = m_Container;

			nuiPic = NuiPicture.Create("snow PLAY", r, new Vector2(-256, -179), "XmasSnow_B_Normal.png", Dravevia.UIDEPTH.J5);	// Different falling dir
			nuiPic.parent = m_Container;

		
		// Snowflakes - a little project
			m_Snow = new NuiPicture[NumSnowflakes];
			for ( int i = 0; i < NumSnowflakes; i++ )
			{
				// Flakes are created at the origin; Refresh, run from Enable, gives them
				// positions, speeds and scales.
				nuiPic = NuiPicture.Create("snowflake " + i, r, new Vector2(0, 0), "XmasSnowflake_A_Normal.png", Dravevia.UIDEPTH.J4);
				nuiPic.parent = m_Container;

				m_Snow[i] = nuiPic;
			}

			// Until Refresh runs, every speed is zero, so the flakes don't move.
			snowflakeSpeeds = new float[NumSnowflakes];
		}

		if ( _easter )
		{
			texs = new string[] {   "EasterMenuRabbit_Frame01.png",
						            "EasterMenuRabbit_Frame02.png",
						            "EasterMenuRabbit_Frame03.png",
						            "EasterMenuRabbit_Frame04.png",
						            "EasterMenuRabbit_Frame05.png",
						            "EasterMenuRabbit_Frame06.png",
						            "EasterMenuRabbit_Frame07.png",
						            "EasterMenuRabbit_Frame08.png" };

			m_Bunny = NuiMultiPicture.Create("bunny", r, new Vector2(430, 150), texs, Dravevia.UIDEPTH.J4);
			m_Bunny.parent = m_Container;
		}
	}
	
	private void Refresh()
	{
		if ( _xmas )
		{
			// Make new snowflakes!
			for ( int i = 0; i < NumSnowflakes; i++ )
			{
				// Flakes are scattered over the whole area, not just the top, so they already look
				// mid-fall on the first frame.
				m_Snow[i].localPositionX = Random.Range(minSnowflakeX, maxSnowflakeX);
				m_Snow[i].localPositionY = Random.Range(minSnowflakeY, maxSnowflakeY);

				// Pick a new random speed for this flake
				float randomSpeed = Random.Range(minSnowflakeSpeed, maxSnowflakeSpeed);
				snowflakeSpeeds[i] = randomSpeed;

				// Also scale depending on the speed a little
				float speedFrac = (randomSpeed - minSnowflakeSpeed) / (maxSnowflakeSpeed - minSnowflakeSpeed);
				float newScale = Mathf.Lerp(minSnowflakeScale, maxSnowflakeScale, speedFrac);
				m_Snow[i].scale = new Vector2(newScale, newScale);

				// Pick a nice random rotation to start from
				m_Snow[i].localRotation = Random.Range(0, 45);
			}
		}
	}
	
    private void Update()
	{
		if ( _xmas )
		{
			// Make them fall and recycle them when necessary
			for ( int i = 0;  i < NumSnowflakes; i++ )
			{
				float y = m_Snow[i].localPositionY;
				// Movement follows frame time: at 150 units per second and 0.02 seconds per frame,
				// a flake drops 3 units.
				y -= Time.deltaTime * snowflakeSpeeds[i];
				// A flake below the bottom wraps to the top with a fresh X, speed, scale and
				// rotation; its X is not re-randomised at any other time.
				if ( y < minSnowflakeY )
				{
					y = maxSnowflakeY;
					m_Snow[i].localPositionX = Random.Range(minSnowflakeX, maxSnowflakeX);
	
					// Pick a new random speed for this flake
					float randomSpeed = Random.Range(minSnowflakeSpeed, maxSnowflakeSpeed);
					snowflakeSpeeds[i] = randomSpeed;				
	
					// Also scale depending on the speed a little
					float speedFrac = (randomSpeed - minSnowflakeSpeed) / (maxSnowflakeSpeed - minSnowflakeSpeed);
					float newScale = Mathf.Lerp(minSnowflakeScale, maxSnowflakeScale, speedFrac);
					m_Snow[i].scale = new Vector2(newScale, newScale);

					// Pick a nice random rotation to start from
					m_Snow[i].localRotation = Random.Range(0, 45);
				}
				
				m_Snow[i].localPositionY = y;
			}
		}

		if ( _easter )
		{	//Bunny here
			bool redoLoc = false;

			// Animate
			int i = (int)(Time.time * 60);
			i &= 255;
			if ( i > 15 )
			{
				i -= 100;
				if ( i < 15 )
					i = 15;
			}
			if ( i > 31 )
				i = 31;

			if ( i > 15 )
			{
				i = 31 - i;
			}
			// Subtracting 7 leaves a range of -7 to 8. A negative value hides the bunny and rolls
			// a new spot each frame, so the last roll before it reappears decides where it shows.
			// Values 0 to 7, with 8 clamped to 7, pick the frame; for example, tick 10 gives frame
			// 3.
			i -= 7;
			if ( i < 0)
			{
				redoLoc = true;
				bunnyLocation = Random.Range ( 0, 12 );		// Second one is upper limit (exclusive)
			}
			else
			{
				if ( i > 7 )
					i = 7;
				m_Bunny.textureIndex = i;
			}

			// Set Position
			switch ( bunnyLocation )
				{
				// Each spot writes position and rotation on every frame, so moving the bunny has
				// to go through bunnyLocation.
				case 0:
					// Bunny on BACK
					m_Bunny.localPositionX = 400;
					m_Bunny.localPositionY = -184;
					m_Bunny.localRotation = 0;
					break;

				case 1:
					// Bunny on Q
					m_Bunny.localPositionX = 120;
					m_Bunny.localPositionY = 284;
					m_Bunny.localRotation = 0;
					break;

				case 2:
					// Bunny by S
					m_Bunny.localPositionX = 50;
					m_Bunny.localPositionY = 150;
					m_Bunny.localRotation = 270;
					break;

				case 3:
					// Bunny by C
					m_Bunny.localPositionX = 50;
					m_Bunny.localPositionY = 234;
					m_Bunny.localRotation = 180;
					break;

				case 4:
					// Bunny by U
					m_Bunny.localPositionX = 430;
					m_Bunny.localPositionY = 150;
					m_Bunny.localRotation = 0;
					break;

				case 5:
					// Bunny by R
					m_Bunny.localPositionX = -420;
					m_Bunny.localPositionY = 300;
					m_Bunny.localRotation = 0;
					break;

				// This spot writes nothing, so the bunny keeps the X of 1000 written during the
				// hidden frames and stays off screen.
				case 6:
					break;

				case 7:
					// Bunny by D
					m_Bunny.localPositionX = -280;
					m_Bunny.localPositionY = -120;
					m_Bunny.localRotation = 0;
					break;

				// Spots 8 to 11 land here, a third of all rolls.
				default:
					// Bunny Off screen
					m_Bunny.localPositionX = 1000;
					m_Bunny.localPositionY = 1000;
					m_Bunny.localRotation = 0;
					break;
				}

			// While the bunny is hidden, X is forced off screen after the switch, overriding the
			// new spot until it reappears.
			if ( redoLoc )
			{
				m_Bunny.localPositionX = 1000;
			}

		}
	}
	
	/// <summary>
	/// Steps both strips through frames 0, 1 and 2, one per second. The top strip only advances for
	/// Christmas, since Easter hides it.
	/// </summary>
	private IEnumerator AnimateLightsCR()
	{
		YieldInstruction wait = new WaitForSeconds(1);
		while (true)
		{
			if ( _xmas )
			{
				// Reset
				m_TopLights.textureIndex = 0;
			}
			m_BottomLights.textureIndex = 0;
			yield return wait;
			// Bulb 2
			if ( _xmas )
			{
				m_TopLights.textureIndex = 1;
			}
			m_BottomLights.textureIndex = 1;
			yield return wait;
			// Bulb 3
			if ( _xmas )
			{
				m_TopLights.textureIndex = 2;
			}
			m_BottomLights.textureIndex = 2;
			yield return wait;
		}
	}
	
	public virtual void Enable()
	{
		// Without either flag nothing was created, so Enable and Disable do nothing.
		if ( _canShow )
		{
			m_Container.hiddenRecursive = false;
			if ( _easter )
			{
				// Hidden again because un-hiding the container recursively also reveals the top
				// lights.
				m_TopLights.hiddenRecursive = true;
			}

			Refresh();
			
			// Started by name so Disable can stop it with StopCoroutine(string), which only finds
			// coroutines started by name.
			StartCoroutine("AnimateLightsCR");
		}
	}
	
	public virtual void Disable()
	{
		if ( _canShow )
		{
			// Only the light coroutine stops; Update keeps moving the hidden snowflakes and bunny.
			StopCoroutine("AnimateLightsCR");
		
			m_Container.hiddenRecursive = true;
		}
	}
}
