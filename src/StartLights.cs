/*
 * Runs a start-lights countdown on the HUD. Start builds a hidden back bar holding three lights,
 * each with two textures. StartSequence resets, then launches a coroutine that advances m_Stage
 * from 0 to 5. During the run the camera slides from m_OffScreenY up to 0 and back, and the lights
 * switch to red, then red and amber, then green. Each matching event fires once, and
 * onSequenceEnded fires last. Show, Hide and ResetSequence all stop the coroutine and park the
 * camera off screen, and they need Start to have built m_Root and m_Lights first.
 */
using UnityEngine;
using System.Collections;


public class StartLights : MonoBehaviour
{
    #region Variables
    public NuiControlRenderer   m_SolidRenderer         = null;
    public NuiControlRenderer   m_BlendRenderer         = null;
    public NuiCamera            m_Camera                = null;
    public float                m_SequenceSpeed         = 1.5f;
    /// <summary>
    /// Camera y used while the lights are out of view; the sequence moves the camera y between this
    /// value and 0.
    /// </summary>
    public float                m_OffScreenY            = -500.0f;
    public float                m_DownSpeed             = 1.3f;
    public float                m_UpSpeed               = 1.0f;

    private NuiRoot             m_Root                  = null;
    private NuiPicture          m_Back                  = null;
    private NuiMultiPicture[]   m_Lights                = null;
    /// <summary>
    /// Progress through the sequence in stage units from 0 to MAX_STAGE; only the coroutine sets
    /// it, and ResetSequence leaves it unchanged.
    /// </summary>
    private float               m_Stage                 = 0.0f;

    static readonly int         NUM_LIGHTS              = 3;
    static readonly float       MAX_STAGE               = 5.0f;
    #endregion

    #region Properties
    public float stage { get { return m_Stage; } }
    #endregion

    #region Delegates and Events
    public delegate void                        EventHandler();
    /// <summary>
    /// Each event starts with an empty delegate so it can be invoked without a null check when
    /// nobody subscribes.
    /// </summary>
    public event StartLights.EventHandler       onSequenceEnded = delegate {};
    public event StartLights.EventHandler       onRed           = delegate {};
    public event StartLights.EventHandler       onRedAmber      = delegate {};
    public event StartLights.EventHandler       onGreen         = delegate {};
    #endregion

    #region Messages
    void Start()
    {
        m_Root = NuiRoot.Create( "start lights", new Vector2( 0.0f, 200.0f ), transform );

        float x = 0.0f;
        float y = 0.0f;

        m_Back = NuiPicture.Create( "back", m_SolidRenderer, new Vector2( x, y ), "HUD_StartLightBackBar_Normal.png", Dravevia.UIDEPTH.R5 );
        m_Back.parent = m_Root;

        m_Lights = new NuiMultiPicture[ NUM_LIGHTS ];

        float xSpace = 95.0f;
        // Lights sit at x = -95, 0 and 95 relative to the back bar, red on the left and green on
        // the right.
        x = -xSpace;
        y = 0.0f;
        
        string pictureBaseName = "HUD_StartLight";
        string[] suffixes = { "Red", "Amber", "Green" };

        for( int i = 0; i < NUM_LIGHTS; i++ )
        {
            // Texture index 0 is the Normal image and index 1 the Pressed image; the sequence sets
            // index 1 on the lights that are active in the current stage.
            string[] pictures = new string[ 2 ];
        
            pictures[ 0 ] = pictureBaseName + suffixes[ i ] + "_Normal.png";
            pictures[ 1 ] = pictureBaseName + suffixes[ i ] + "_Pressed.png";
        
            m_Lights[ i ] = NuiMultiPicture.Create( "light " + i, m_BlendRenderer, new Vector2( x, y ), pictures, Dravevia.UIDEPTH.R );
            m_Lights[ i ].parent = m_Back;
            
            x += xSpace;
        }
        
        // Everything starts hidden until Show is called.
        m_Root.hiddenRecursive = true;
    }
    #endregion

    #region Methods
    IEnumerator SequenceCoroutine()
    {
        m_Stage = 0.0f;

        bool triggeredOnRedEvent    = false;
        bool triggeredOnRedAmberEvent   = false;
        bool triggeredOnGreenEvent  = false;

        while( m_Stage <= MAX_STAGE )
        {
            // The stage advances before any test, so stage 0 itself is never evaluated; at
            // m_SequenceSpeed 1.5 the five stages take about 3.3 seconds.
            m_Stage += Time.deltaTime * m_SequenceSpeed;

            if( m_Stage <= 1.0f )
            {
                Vector3 position = m_Camera.camera.transform.position;
                // Slide in: y = m_OffScreenY * (1 - clamp01(stage * m_DownSpeed)). With -500 and
                // 1.3, stage 0.5 gives t = 0.35 and y = -175, and from about stage 0.77 on y is 0.
                float t = 1.0f - Mathf.Clamp01( m_Stage * m_DownSpeed );
                position.y = m_OffScreenY * t;

                m_Camera.camera.transform.position = position;
            }
            else if( m_Stage >= 4.0f )
            {
                Vector3 position = m_Camera.camera.transform.position;
                // Slide out mirrors the slide in against MAX_STAGE: stage 4 gives y = 0 and stage
                // 5 gives y = m_OffScreenY. An overshoot past 5 clamps to the same off-screen y,
                // and between stages 1 and 4 the camera is left alone.
                float t = 1.0f - Mathf.Clamp01( ( MAX_STAGE - m_Stage ) * m_UpSpeed );
                position.y = m_OffScreenY * t;

                m_Camera.camera.transform.position = position;
            }

            if( m_Stage < 1.0f )
            {
                m_Lights[ 0 ].textureIndex = 0;
                m_Lights[ 1 ].textureIndex = 0;
                m_Lights[ 2 ].textureIndex = 0;
            }
            else if( m_Stage < 2.0f )
            {
                m_Lights[ 0 ].textureIndex = 1;
                m_Lights[ 1 ].textureIndex = 0;
                m_Lights[ 2 ].textureIndex = 0;

                // The local flags make each event fire at most once per run; if one frame carries
                // the stage past a whole band, that band's event is never raised.
                if( !triggeredOnRedEvent )
                {
                    onRed();
                    triggeredOnRedEvent = true;
                }
            }
            else if( m_Stage < 3.0f )
            {
                m_Lights[ 0 ].textureIndex = 1;
                m_Lights[ 1 ].textureIndex = 1;
                m_Lights[ 2 ].textureIndex = 0;

                if( !triggeredOnRedAmberEvent )
                {
                    onRedAmber();
                    triggeredOnRedAmberEvent = true;
                }
            }
            else
            {
                m_Lights[ 0 ].textureIndex = 0;
                m_Lights[ 1 ].textureIndex = 0;
                m_Lights[ 2 ].textureIndex = 1;

                if( !triggeredOnGreenEvent )
                {
                    onGreen();
                    triggeredOnGreenEvent = true;
                }
            }

            yield return null;
        }

        // The loop exits with the stage above MAX_STAGE, so all lights return to Normal and the
        // stage is pinned to exactly 5 before subscribers are told.
        m_Lights[ 0 ].textureIndex = 0;
        m_Lights[ 1 ].textureIndex = 0;
        m_Lights[ 2 ].textureIndex = 0;
        m_Stage = MAX_STAGE;
    
        onSequenceEnded();
    }

    public void Show()
    {
        // Enabling and unhiding does not start the countdown; StartSequence must be called for
        // that.
        enabled = true;
        m_Root.hiddenRecursive = false;
        ResetSequence();
    }

    public void Hide()
    {
        m_Root.hiddenRecursive = true;
        ResetSequence();
        // ResetSequence is what stops the coroutine, because in Unity setting enabled to false
        // alone does not stop a running coroutine.
        enabled = false;
    }

    public void ResetSequence()
    {
        StopAllCoroutines();

        m_Lights[ 0 ].textureIndex = 0;
        m_Lights[ 1 ].textureIndex = 0;
        m_Lights[ 2 ].textureIndex = 0;
        
        Vector3 position = m_Camera.camera.transform.position;
        position.y = m_OffScreenY;

        m_Camera.camera.transform.position = position;
    }

    public void StartSequence()
    {
        // Resetting first stops any earlier run, so two coroutines never drive the camera and
        // lights at once.
        ResetSequence();
        StartCoroutine( SequenceCoroutine() );
    }
    #endregion
}
