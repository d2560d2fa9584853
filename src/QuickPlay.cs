/*
 * Builds the quick-play panel on a top menu page: a photo frame holding a stunt image, a play
 * button and a yellow label. Start builds the controls once under the page root. Enable chooses
 * the stunt image by swapping the material on the shared stunt-image renderer. Update rewrites the
 * label every frame. Enable must come after Start, since Refresh writes to the label that Create
 * makes. Touching the play button plays a select sound and raises onPlayButtonClicked.
 */
using UnityEngine;

using Dravevia;

public class QuickPlay : CustomMonoBehaviour
{
    public delegate void OnPlayButtonClicked();
    /// <summary>
    /// Raised after the select sound when a touch ends on the play button; the null check in the
    /// handler lets the touch go through with no subscribers.
    /// </summary>
    public event OnPlayButtonClicked onPlayButtonClicked;

    public NuiControlRenderer m_BlendRenderer;
    public NuiControlRenderer m_StencilFontRenderer;
    public NuiControlRenderer m_GothicFontRenderer;
    public NuiControlRenderer m_StuntImageRenderer;
    public StuntImageLUT m_StuntImageLUT;

    private NewTopMenuPage m_MenuPage;
    private NuiContainer m_Container;
    private NuiPicture m_Photo;
    private NuiButton m_Button;
    private NuiText m_ButtonText;
    private NuiText m_QuickPlayLabel;

    protected virtual void Start()
    {
        // Needs a NewTopMenuPage on the same GameObject. Its root parents the whole panel, so the
        // container offset of (-255, -10) is relative to that root.
        m_MenuPage = GetComponent<NewTopMenuPage>();
        m_Container = NuiContainer.Create("quick play container", new Vector2(-255.0f, -10.0f));
        m_Container.parent = m_MenuPage.root;

        Create();
    }

    public virtual void Enable()
    {
        Refresh();
    }

    public virtual void Disable()
    {

    }

    private void Create()
    {
        NuiControlRenderer renderer = m_BlendRenderer;

        m_Photo = NuiPicture.Create("stunt pic", renderer, new Vector2(0.0f, 0.0f), "Photo_Normal.png", UIDEPTH.V);
        m_Photo.parent = m_Container;

        Vector2 imageSize = new Vector2(448, 432);
        Vector2 uvOffset;
        Vector2 uvScale;
        // Offset and scale are computed from the 448×432 display size. The picture below has no
        // texture of its own and draws whatever material Refresh assigns to m_StuntImageRenderer.
        UIHelper.CalcUVShift(imageSize.x, imageSize.y, out uvOffset, out uvScale);

        NuiPicture sourcePicture = NuiPicture.Create("image", m_StuntImageRenderer, new Vector2(0, 15), null, UIDEPTH.W, uvOffset, uvScale);
        sourcePicture.parent = m_Photo;
        sourcePicture.size = imageSize;
        
        m_Button = NuiButton.Create("play button", renderer, new Vector2(0.0f, -203.0f), "GreenPlayButton_Normal.png", "GreenPlayButton_Pressed.png", UIDEPTH.U);
        m_Button.upTouchOffset = new Nui.TouchOffset(20.0f);
        m_Button.downTouchOffset = new Nui.TouchOffset(50.0f);
        m_Button.parent = m_Photo;
        m_Button.onTouchEnded += delegate(NuiButton nuiButton, CustomTouch customTouch)
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
            if (onPlayButtonClicked != null)
            {
                onPlayButtonClicked();
            }
        };

        renderer = m_StencilFontRenderer;
        m_ButtonText = NuiText.Create("play text", renderer, new Vector2(0.0f, 28.0f), TextHandler.GetString("playMess"), 0.6f, Color.white, UIDEPTH.T);
        m_ButtonText.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
        m_ButtonText.spacing = -2;
        m_ButtonText.parent = m_Button;

        renderer = m_GothicFontRenderer;
        m_QuickPlayLabel = NuiText.Create("text", renderer, new Vector2(0.0f, -118.0f), string.Empty, 0.425f, UIColours.YELLOW, UIDEPTH.T);
        m_QuickPlayLabel.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
        m_QuickPlayLabel.spacing = -3;
        m_QuickPlayLabel.parent = m_Photo;
    }

    private void Refresh()
    {
        // Same call Update makes each frame; doing it here makes the label current as soon as the
        // panel is enabled.
        m_QuickPlayLabel.text = PlayerProgress.GetLabelForQuickPlayButton();

        int goalNo = Goals.GetFirstActiveGoalNumber();
        int stunt;
        bool isThereAFreshStunt = StuntDataManager.IsThereAFreshStunt();

        // When the first active goal is number 19, a fresh stunt is ignored, so the goal branch
        // below is taken.
        if(goalNo == 19)
        {
           isThereAFreshStunt = false;
        }

        // Example: goal 5 active and no fresh stunt gives the stunt of goal 5's scenario; no
        // active goal (-1), or a fresh stunt, gives the best quick-play stunt instead.
        if(goalNo != -1 && !isThereAFreshStunt)
        {
            string scenarioName = Goals.GetGoalScenarioName(goalNo);
            stunt = (int)StuntDataManager.FindStuntNumberFromScenarioName(scenarioName);
        }
        else
        {
            int challenge; // unused
            StuntDataManager.GetBestQuickPlayStuntAndStage(out stunt, out challenge);
        }

        // Changing the shared renderer's material is what changes the image on the picture
        // parented to the photo.
        m_StuntImageRenderer.material = m_StuntImageLUT.GetMaterial(stunt);
    }

    private void Update()
    {
        m_QuickPlayLabel.text = PlayerProgress.GetLabelForQuickPlayButton();
    }
}
