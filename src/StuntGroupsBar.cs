/*
 * Builds a horizontally scrolling bar of stunt group names on the stunts menu page, with badges
 * for each group showing new-item counts, lock state and trophy progress. Start hangs a root
 * container under the page root, lays out one tappable label per group separated by spacers, then
 * adds a swipe touch area; the summed label width sets the camera's right limit. Scrolling moves
 * the cameras of the text and blend renderers rather than the controls. A drag sets a speed that
 * PositionGroupBarCamera applies each frame, while tapping a label eases both cameras to that
 * label. The selection is kept in a static field so Enable or a new instance restores it.
 */
using UnityEngine;

public class StuntGroupsBar : CustomMonoBehaviour
{
    /// <summary>
    /// Draws the bar background and owns the swipe touch area; its camera is never moved, so these
    /// stay fixed while the labels scroll.
    /// </summary>
    public	NuiControlRenderer			m_GroupBarRenderer;
    /// <summary>
    /// Draws labels, spacers, count text and trophy text; its camera's x is the scroll position.
    /// </summary>
    public	NuiControlRenderer			m_GroupBarTextRenderer;
    /// <summary>
    /// Draws alert, lock and trophy icons; its camera is always set to the same position as the
    /// text camera so the icons scroll with their labels.
    /// </summary>
    public	NuiControlRenderer			m_BlendRenderer;

	private	NewStuntsMenuPage		    m_StuntsMenuPage;
	
	private	NuiContainer				m_RootContainer;
	
	private	NuiContainer				m_GroupBarContainer;
	private	NuiContainer				m_GroupBarTextContainer;
	
	private	NuiPicture					m_GroupBarPicture;
	
	/// <summary>
	/// All the per-group arrays below are indexed by group number and sized to the group count in
	/// CreateGroupBar.
	/// </summary>
	private	NuiTextButton[]				m_GroupBarTextButtons;
    private NuiPicture[]                m_GroupNotificationPicture;
    private NuiPicture[]                m_GroupLockedPicture;
    private NuiPicture[]                m_GroupBronzePicture;
    private NuiPicture[]                m_GroupSilverPicture;
    private NuiPicture[]                m_GroupGoldPicture;
    private NuiText[]                   m_LittleButtonText;
    private NuiText[]                   m_TrophyText;

    /// <summary>
    /// Running x cursor after the last label, that is the sum of every label width plus every
    /// spacer width.
    /// </summary>
    private	float						m_GroupBarTextTotalWidth;
	/// <summary>
	/// Scroll speed in units per second applied by PositionGroupBarCamera; zero stops the camera
	/// without ending the coroutine.
	/// </summary>
	private	float						m_GroupBarTextCameraDelta;
	private	float						m_GroupBarTextCameraDeltaAmount	= 400.0f;
	
	private	NuiTouchArea				m_GroupBarTouchArea;
	
	public	float						m_SwipeFactor				= 45.0f;
	public  float						m_FactorThreshold			= 0.5f;
	private	float						m_Factor;
	
	/// <summary>
	/// Right scroll limit shared by the drag loop and CalcCameraXForGroup; for a total width of
	/// 3000 it is 1976.
	/// </summary>
	private	float						m_MaxCameraX;
	
	/********************************************PUBLIC**************/
	// selected group
	public delegate void OnSelectedGroupChanged(int selectedGroup);
	/// <summary>
	/// Raised only when a tap picks a group other than the current one.
	/// </summary>
	public event OnSelectedGroupChanged onSelectedGroupChanged;
	
	/// <summary>
	/// The instance starts from the static value, so a selection made by an earlier instance or by
	/// SetGroupToShow carries over.
	/// </summary>
	private	int							m_SelectedStuntGroup		= m_LastSelectedStuntGroup;
	private static int					m_LastSelectedStuntGroup = 0;
	public	int							selectedStuntGroup
	{
		get
		{
			return (m_SelectedStuntGroup);
		}
	}
	
	/********************************************PUBLIC**************/

	/// <summary>
	/// The start.
	/// </summary>
	
    protected virtual void Start()
    {
		// Requires a NewStuntsMenuPage on the same GameObject whose root already exists.
		m_StuntsMenuPage		= GetComponent<NewStuntsMenuPage>();
		
		m_RootContainer			= NuiContainer.Create("group bar container", Vector2.zero);
		m_RootContainer.parent	= m_StuntsMenuPage.root;
		
		// CreateGroupBar must run first: it builds m_GroupBarContainer, which the swipe area is
		// parented to, and sets the total width used on the next line.
		CreateGroupBar();
		CreateSwipeBoxForBar();

		// Computed after the bar is built. CalcCameraXForGroup clamps to this value, so it is zero
		// until Start has run.
		m_MaxCameraX			= m_GroupBarTextTotalWidth - 1024;

		StuntRewards.SetDirectToNewlyOpenedStunt(0);
    }

    private void OnDestroy()
    {
        // Saves the selection so the next instance of the bar starts on the same group.
        m_LastSelectedStuntGroup = m_SelectedStuntGroup;
    }

    /// <summary>
    /// Enable this instance.
    /// </summary>
    public virtual void Enable()
    {
        // Reloads the static selection, which SetGroupToShow may have changed while the bar was
        // inactive.
        m_SelectedStuntGroup    = m_LastSelectedStuntGroup;
        UpdateGroupBarText();

        // Vector3 is a struct, so the position is copied, edited and written back; both cameras
        // jump at once, with no easing.
        Vector3 cameraPosition = m_GroupBarTextRenderer.m_RenderingCamera.camera.transform.position;
        cameraPosition.x        = CalcCameraXForGroup(m_SelectedStuntGroup);
        m_GroupBarTextRenderer.m_RenderingCamera.camera.transform.position  = cameraPosition;
        m_BlendRenderer.m_RenderingCamera.camera.transform.position         = cameraPosition;
    }
    
    public virtual void Disable()
    {
        // Stops both the drag loop and any easing in progress.
        StopAllCoroutines();
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    
    public virtual void Update()
    {
        // get periodic increasing number
        Color tempColor;
        // Alpha stays at 1, so only brightness pulses.
        tempColor.a             = 1.0f;

        // Trace at Time.time = 1.0: t = 60, x = 60 & 31 = 28, folded to 31 − 28 = 3, then 3/32 +
        // 0.5 = 0.59375. The fold makes x rise 0..15 and fall back, so brightness swings between
        // 0.5 and about 0.97, repeating every 32/60 of a second.
        float t                 = Time.time * 60;
        
        int   x                 = (int)t;
        x                       = x & 31;

        if( x > 15 )
        {
            x                   = 31 - x;
        }
        
        t                       = x / 32.0f;
        t                       += 0.5f;

        tempColor.r             = t;
        tempColor.g             = t;
        tempColor.b             = t;

        int totalGroups         = StuntDataManager.GetTotalNumberOfStuntGroups();

        // i holds the group count and j walks the groups.
        for(int i=totalGroups, j=0; j<i; j++)
        {
            int newItemsFound   = PlayerProgress.FindNewItemsForGroup(j);
            
            if(newItemsFound != 0)
            {
                // An unselected group with new items has both its label and its alert icon pulse.
                if(m_SelectedStuntGroup != j)
                {
                    m_GroupBarTextButtons[j].upColour                   = tempColor;
                    m_GroupNotificationPicture[j].colour                = tempColor;
                    
                }
                else
                {
                    // The selected group keeps the yellow label set by UpdateGroupBarText, and
                    // only its alert icon is held at white. Groups without new items are left
                    // untouched here.
                    m_GroupNotificationPicture[j].colour                = Color.white;
                }
            }
        }
    }
    
    /// <summary>
    /// Positions the group bar camera.
    /// </summary>
    /// <returns>The group bar camera.</returns>
	
	private System.Collections.IEnumerator PositionGroupBarCamera()
    {
        // Runs until stopped by touch end, by AdjustCameraPosition or by Disable; touch began
        // starts it by name so StopCoroutine with the string can find it.
        while (true)
        {
            Vector3 cameraPosition  = m_GroupBarTextRenderer.m_RenderingCamera.camera.transform.position;

            float offset            = Time.deltaTime * m_GroupBarTextCameraDelta;

            // A step is taken only if the new x lies strictly between −72 and m_MaxCameraX. An
            // overshooting step is dropped rather than clamped, so the camera halts just short of
            // a limit.
            if(((cameraPosition.x + offset) > -72) && ((cameraPosition.x + offset) < m_MaxCameraX))
            {
                cameraPosition.x        += offset;

                m_GroupBarTextRenderer.m_RenderingCamera.camera.transform.position   = cameraPosition;
                m_BlendRenderer.m_RenderingCamera.camera.transform.position          = cameraPosition;
            }

            yield return null;
        }
    }

	private	float CalcCameraXForGroup( int stuntGroup )
	{
        NuiTextButton   stuntButton     = m_GroupBarTextButtons[stuntGroup];
        // Measures the label at its own font sheet, scale and spacing, the same way CreateGroupBar
        // measured it.
        float           width           = NuiText.TextWidth(stuntButton.text, stuntButton.controlRenderer.fontSheet, stuntButton.scale.x, stuntButton.spacing);
        float           halfwidth       = width * 0.5f;
	                    
		// Trace: label localPosition.x 800 and width 200 give 800 − 512 + 100 = 388, then 388 − 72
		// = 316. That value is then clamped to the range from −72 to m_MaxCameraX.
		float           x               = m_GroupBarTextButtons[stuntGroup].localPosition.x - 512.0f + halfwidth;
		
        float           tempCameraX     = 72.0f;

        x                               -= tempCameraX;

        // The −72 lower bound matches the left limit used by PositionGroupBarCamera.
        float cameraX                   = Mathf.Clamp(x, -tempCameraX, m_MaxCameraX);
	
		return cameraX;
	}
	
	/// <summary>
	/// Adjust the camera to position the following text centred.
	/// </summary>

	private void AdjustCameraPosition( int stuntGroup )
	{
		float cameraX = CalcCameraXForGroup( stuntGroup );
			
		// The drag loop is stopped first, because both coroutines write the camera position.
		StopCoroutine("PositionGroupBarCamera");
		
		// The string overload is used because it can pass the target x as the single argument;
		// touch began stops it by the same name.
		StartCoroutine("AdjustCameraPositionCoroutine", cameraX);
	}

	/// <summary>
	///	Adjust the camera to position the following text centred
	/// </summary>
	/// <returns>The camera position coroutine.</returns>
	/// <param name="newX">New x.</param>
	
	private System.Collections.IEnumerator AdjustCameraPositionCoroutine( float newX )
	{
		// y and z are captured once and kept; only x is interpolated from its value at the start.
		Vector3 cameraPosition	= m_GroupBarTextRenderer.m_RenderingCamera.camera.transform.position;
		float oldX 				= cameraPosition.x;
		float t 				= 0;
		
		while (t < 1.0f)
        {
            cameraPosition.x     							= Mathf.Lerp(oldX, newX, t);
            m_GroupBarTextRenderer.m_RenderingCamera.camera.transform.position  = cameraPosition;
            m_BlendRenderer.m_RenderingCamera.camera.transform.position         = cameraPosition;

            // t advances at twice real time, so the ease lasts about half a second.
            t                   							+= Time.deltaTime * 2.0f;
			
			yield return null;
        }
	}
    
    /// <summary>
    /// Creates the group bar.
    /// </summary>
    
    private void CreateGroupBar()
    {
        // container

        m_GroupBarContainer				= NuiContainer.Create("group bar", new Vector2(0.0f, 240.0f));
        // The bar sits 240 units up inside the root container.
        m_GroupBarContainer.parent		= m_RootContainer;

        // group bar sprite

        var renderer					= m_GroupBarRenderer;

        Vector2 pos						= new Vector2(0.0f, 0.0f);
		
		m_GroupBarPicture               = NuiPicture.Create("bar pic", renderer, pos, "StuntGroupScrollbar_Normal.png", Dravevia.UIDEPTH.W);
        m_GroupBarPicture.verticalAnchor= Nui.VerticalAnchor.Bottom;
        m_GroupBarPicture.parent        = m_GroupBarContainer;
		
        // group bar text container
		
		m_GroupBarTextContainer        	= NuiContainer.Create("text container", new Vector2(-500.0f, 25.0f));
        m_GroupBarTextContainer.parent	= m_GroupBarPicture;

        int totalGroups					= StuntDataManager.GetTotalNumberOfStuntGroups();
        int totalStuntGroups            = totalGroups;

        m_GroupBarTextButtons			= new NuiTextButton[totalStuntGroups];
        m_GroupNotificationPicture      = new NuiPicture[totalStuntGroups];
        m_GroupLockedPicture            = new NuiPicture[totalStuntGroups];

        m_GroupBronzePicture            = new NuiPicture[totalStuntGroups];
        m_GroupSilverPicture            = new NuiPicture[totalStuntGroups];
        m_GroupGoldPicture              = new NuiPicture[totalStuntGroups];

        m_LittleButtonText              = new NuiText[totalStuntGroups];
        m_TrophyText		            = new  NuiText[totalStuntGroups];

        const float yStuntGroupButton   = 0;
        const float tempTextScale       = 0.55f;

		// x is the left-to-right layout cursor; each label is placed at the cursor before it
		// advances.
		float x                         = 0.0f;
        float y                         = 0;
		float textSpacing				= 0.0f;
		
		renderer						= m_GroupBarTextRenderer;
		
		string spacesString             = "          ";
		// Width of the ten-space spacer, measured once at the label scale.
		float width						= NuiText.TextWidth(spacesString, renderer.fontSheet, tempTextScale, textSpacing);

        for (int i = 0; i < totalStuntGroups; i++)
        {
            // a touchable button / text

			renderer					= m_GroupBarTextRenderer;
			
			// Text keys are 1-based: group 0 reads "stuntgroup1Mess".
			string buttonText			= Dravevia.TextHandler.GetString("stuntgroup" + (i + 1) + "Mess").ToUpper();
            Vector2 ButtonPos 		    = new Vector2(x, y + yStuntGroupButton);
            // Badge positions are offsets from the label's cursor x, taken before the cursor
            // advances. The alert and lock icons share one spot, and the three trophies share
            // another.
            Vector2 essencePos          = new Vector2(x - 34, y + yStuntGroupButton - 26);
            Vector2 trophyPos           = new Vector2(x - 34, y + yStuntGroupButton - 16);
            Vector2 littlePos           = new Vector2(x - 45, y + yStuntGroupButton);
            Vector2 lockPos             = new Vector2(x - 36, y + yStuntGroupButton - 36);

			NuiTextButton nuiButton		= NuiTextButton.Create(buttonText, renderer, ButtonPos, buttonText, tempTextScale);
            nuiButton.horizontalAnchor  = Nui.HorizontalAnchor.TextCentre;
            nuiButton.spacing           = textSpacing;
            // Widens the label's hit area by 25 on three sides.
            nuiButton.upTouchOffset     = new Nui.TouchOffset(0,25,25,25);
            nuiButton.downTouchOffset   = nuiButton.upTouchOffset;
            
            nuiButton.parent			= m_GroupBarTextContainer;
			
			// Each handler must capture its own copy of the index; the for variable itself is
			// shared by all closures and would end at the group count.
			int temp					= i;
				
			nuiButton.onTouchEnded			+=	delegate(NuiTextButton sender, CustomTouch touch)
			{
				// Tapping the group that is already selected does nothing, not even a sound.
				if (m_SelectedStuntGroup != temp)
				{
					UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
					
					m_SelectedStuntGroup = temp;
					// Stored statically at once, so the choice persists even without OnDestroy.
					m_LastSelectedStuntGroup = m_SelectedStuntGroup;
					UpdateGroupBarText();

					if(onSelectedGroupChanged != null)
					{
						onSelectedGroupChanged( m_SelectedStuntGroup);
					}
					
					// Eases the cameras to the new label after listeners have been told of the
					// change.
					AdjustCameraPosition(temp);
				}
			};
			
			m_GroupBarTextButtons[i]		= nuiButton;
			
			// advance for next group element
			
			float tempTextWidth              = NuiText.TextWidth(buttonText, renderer.fontSheet, tempTextScale, textSpacing);
			x                               += tempTextWidth;
			
			// Spacers go only between labels, never after the last.
			if (i < totalGroups - 1)
			{
				// insert spacer
				
				ButtonPos					= new Vector2(x, y + yStuntGroupButton);
				NuiText nuiText				= NuiText.Create(null, renderer, ButtonPos, spacesString, tempTextScale, Color.grey);
                nuiText.horizontalAnchor	= Nui.HorizontalAnchor.TextCentre;
                nuiText.spacing             = textSpacing;
                nuiText.parent				= m_GroupBarTextContainer;
				
				x                           += width;
			}

            // little text, trophies, locked notification

            int newItemsFound               = PlayerProgress.FindNewItemsForGroup(i);
            // Created with the current count; UpdateGroupBarText below sets its real visibility.
            m_LittleButtonText[i]			= NuiText.Create("text", renderer, littlePos, string.Empty + newItemsFound, 0.55f, Color.white);
            m_LittleButtonText[i].horizontalAnchor = Nui.HorizontalAnchor.TextCentre;
            m_LittleButtonText[i].spacing   = 3;
            m_LittleButtonText[i].parent    = m_GroupBarTextContainer;

            // The initial text is overwritten by UpdateGroupBarText at the end of this method.
            m_TrophyText[i]                 = NuiText.Create("text", renderer, lockPos, "2/16", 0.375f, Color.white);
            m_TrophyText[i].horizontalAnchor= Nui.HorizontalAnchor.Left;
            m_TrophyText[i].spacing         = 3;
            m_TrophyText[i].parent          = m_GroupBarTextContainer;

            // Icons go on the blend renderer, whose camera follows the text camera.
            renderer                        = m_BlendRenderer;

            m_GroupNotificationPicture[i]   = NuiPicture.Create("pic", renderer, essencePos, "Alert_Normal.png");
            m_GroupNotificationPicture[i].verticalAnchor    = Nui.VerticalAnchor.Bottom;
            m_GroupNotificationPicture[i].parent            = m_GroupBarTextContainer;

            m_GroupLockedPicture[i]         = NuiPicture.Create("pic", renderer, essencePos, "Icon_LockedLarge_Normal.png");
            m_GroupLockedPicture[i].verticalAnchor    = Nui.VerticalAnchor.Bottom;
            m_GroupLockedPicture[i].parent            = m_GroupBarTextContainer;

            m_GroupBronzePicture[i]         = NuiPicture.Create("pic", renderer, trophyPos, "TrophyBronze_Normal.png");
            m_GroupBronzePicture[i].verticalAnchor    = Nui.VerticalAnchor.Bottom;
            m_GroupBronzePicture[i].parent            = m_GroupBarTextContainer;

            m_GroupSilverPicture[i]         = NuiPicture.Create("pic", renderer, trophyPos, "TrophySilver_Normal.png");
            m_GroupSilverPicture[i].verticalAnchor    = Nui.VerticalAnchor.Bottom;
            m_GroupSilverPicture[i].parent            = m_GroupBarTextContainer;

            m_GroupGoldPicture[i]           = NuiPicture.Create("pic", renderer, trophyPos, "TrophyGold_Normal.png");
            m_GroupGoldPicture[i].verticalAnchor    = Nui.VerticalAnchor.Bottom;
            m_GroupGoldPicture[i].parent            = m_GroupBarTextContainer;
        }

        // Applies the initial colours and visibility now that every array slot is filled.
        UpdateGroupBarText();
		
		// Read by Start to set m_MaxCameraX.
		m_GroupBarTextTotalWidth = x;
    }

    /// <summary>
    /// Updates the group bar text.
    /// </summary>
    
	private	void UpdateGroupBarText()
	{
		// Depends on all arrays having been filled by CreateGroupBar.
		int total = m_GroupBarTextButtons.Length;

		for (int i = 0; i < total; i++)
		{
			Color upColour          = (i == m_SelectedStuntGroup) ? Color.yellow : Color.grey;
            Color downColour        = (i == m_SelectedStuntGroup) ? Color.yellow : Color.grey;
            Color lockedColour      = Color.red;

			NuiTextButton nuiTextButton		= m_GroupBarTextButtons[i];
			
			nuiTextButton.upColour          = upColour;
			nuiTextButton.downColour        = downColour;
			nuiTextButton.lockedColour      = lockedColour;

            int newItemsFound               = PlayerProgress.FindNewItemsForGroup(i);

            // With no new items, the group shows trophy progress instead of the alert badge.
            if(newItemsFound == 0)
            {
                m_GroupNotificationPicture[i].enabled   = false;
                m_LittleButtonText[i].enabled           = false;

                // The target is four times the stunt count. With 4 stunts the target is 16: bronze
                // 12 shows bronze and "12/16"; bronze 16 and silver 10 shows silver and "10/16";
                // bronze and silver both 16 shows gold with the gold count.
                int totalStuntsInGroup                  = PlayerProgress.HowManyStuntsInThisGroup(i) * 4;
                int stuntsSoFar                         = PlayerProgress.HowManyBronzeWonInGroup(i);

                if(totalStuntsInGroup != stuntsSoFar)
				{
	            	m_GroupBronzePicture[i].enabled         = true;
					m_GroupSilverPicture[i].enabled			= false;
					m_GroupGoldPicture[i].enabled			= false;
				}
				else
				{
                    stuntsSoFar                             = PlayerProgress.HowManySilverWonInGroup(i);

					if(totalStuntsInGroup != stuntsSoFar)
					{
		            	m_GroupBronzePicture[i].enabled         = false;
						m_GroupSilverPicture[i].enabled			= true;
						m_GroupGoldPicture[i].enabled			= false;
					}
					else
					{
                        stuntsSoFar                             = PlayerProgress.HowManyGoldWonInGroup(i);
						m_GroupBronzePicture[i].enabled         = false;
						m_GroupSilverPicture[i].enabled			= false;
						m_GroupGoldPicture[i].enabled			= true;
					}
				}
                
                m_TrophyText[i].enabled                 = true;

                m_TrophyText[i].text                    = string.Empty + stuntsSoFar + "/" + totalStuntsInGroup;

            }
            else
            {
                // New items take priority: the alert and count are shown, and all trophies are
                // hidden.
                m_GroupNotificationPicture[i].enabled   = true;
                m_LittleButtonText[i].enabled           = true;
                m_LittleButtonText[i].text              = string.Empty + newItemsFound;

                m_GroupBronzePicture[i].enabled         = false;
                m_GroupSilverPicture[i].enabled			= false;
                m_GroupGoldPicture[i].enabled			= false;
                m_TrophyText[i].enabled                 = false;
            }

            // Checked last so a locked group always hides its trophies. The alert and count are
            // not hidden by this branch.
            if(PlayerProgress.HowManyStuntsOpenInThisGroup(i) == 0)
            {
                m_GroupLockedPicture[i].enabled         = true;

                m_GroupBronzePicture[i].enabled         = false;
                m_GroupSilverPicture[i].enabled			= false;
                m_GroupGoldPicture[i].enabled			= false;
                m_TrophyText[i].enabled                 = false;
            }
            else
            {
                m_GroupLockedPicture[i].enabled         = false;
            }
		}
	}

    /// <summary>
    /// Creates the group bar swipe box.
    /// </summary>
    private void CreateSwipeBoxForBar()
    {
        // A 1300 by 100 area on the fixed bar renderer, so it stays put while the labels scroll
        // under it.
        m_GroupBarTouchArea                     = NuiTouchArea.Create("bar touch area", m_GroupBarRenderer, new Vector2(0.0f, -20.0f), new Vector2(1300, 100));

		m_GroupBarTouchArea.activeTouchOffset	= new Nui.TouchOffset(0,0,40,0);

        m_GroupBarTouchArea.parent              = m_GroupBarContainer;
        m_GroupBarTouchArea.horizontalAnchor    = Nui.HorizontalAnchor.Left;
        m_GroupBarTouchArea.verticalAnchor      = Nui.VerticalAnchor.Bottom;

        // The five handlers form a cycle: began starts the drag loop, moved sets its speed,
        // not-moved and aborted zero the speed, and ended zeroes the speed and stops the loop.
        m_GroupBarTouchArea.onTouchBegan        +=   HandleNuiTouchAreaOntouchbegan;
        m_GroupBarTouchArea.onTouchMoved        +=   HandleNuiTouchAreaOntouchmoved;
        m_GroupBarTouchArea.onTouchNotMoved     +=   HandleNuiTouchAreaOntouchnotmoved;
		m_GroupBarTouchArea.onTouchAborted     	+=   HandleNuiTouchAreaOntouchaborted;
        m_GroupBarTouchArea.onTouchEnded        +=   HandleNuiTouchAreaOntouchend;
    }
	
	private void HandleNuiTouchAreaOntouchbegan( NuiTouchArea sender, CustomTouch touch )
	{
		// Stops any ease toward a tapped label so the drag takes over the camera.
		m_Factor                = 0.0f;
        StopCoroutine("AdjustCameraPositionCoroutine");
        StartCoroutine("PositionGroupBarCamera");
	}
	
	private void HandleNuiTouchAreaOntouchmoved( NuiTouchArea sender, CustomTouch touch)
	{
		// report speed along x
		
		m_Factor = m_SwipeFactor * touch.deltaPosition.x;

        m_Factor                    *= 3.0f;

        // Below the threshold, the speed keeps its previous value.
        if( Mathf.Abs(m_Factor) > m_FactorThreshold)
        {
            if(!m_GroupBarTextContainer.disabled)
            {
                // Labels stop taking taps during a real swipe; ended and aborted re-enable them.
                m_GroupBarTextContainer.disabledRecursive           = true;
            }
			
			m_GroupBarTextCameraDelta               = -m_GroupBarTextCameraDeltaAmount * m_Factor;
        }
	}
	
	/// <summary>
	/// Holding still stops the camera, but the labels stay disabled and the loop keeps running.
	/// </summary>
	private void HandleNuiTouchAreaOntouchnotmoved(NuiTouchArea sender, CustomTouch touch)
	{
            m_Factor                = 0.0f;

            m_GroupBarTextCameraDelta       = 0.0f;
	}
		
	/// <summary>
	/// Unlike ended, this leaves the drag loop running at zero speed.
	/// </summary>
	private void HandleNuiTouchAreaOntouchaborted(NuiTouchArea sender, CustomTouch touch)
	{
            m_Factor                = 0.0f;

            m_GroupBarTextCameraDelta       = 0.0f;

            m_GroupBarTextContainer.disabledRecursive           = false;
            // Reapplies the colours and badge visibility after the recursive re-enable.
            UpdateGroupBarText();
	}

    private void HandleNuiTouchAreaOntouchend(NuiTouchArea sender, CustomTouch touch)
    {
		m_Factor                = 0.0f;

        m_GroupBarTextCameraDelta       = 0.0f;

        m_GroupBarTextContainer.disabledRecursive           = false;
        UpdateGroupBarText();

        // The camera stays where the drag left it; there is no snap to a label.
        StopCoroutine("PositionGroupBarCamera");
    }

    /// <summary>
    /// Takes effect on the next Enable or the next new instance; the value must be a valid group
    /// index, or the array lookup in CalcCameraXForGroup throws.
    /// </summary>
    public static void SetGroupToShow(int grouptoshow)
    {
        m_LastSelectedStuntGroup = grouptoshow;
    }
}
