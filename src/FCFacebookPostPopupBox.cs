/*
 * Lets the player confirm or cancel a Facebook post. PostTypeSetup stores the message, post type,
 * friend id and challenge number, and Open shows the text. The post button acts on the stored type
 * and then closes. The cancel button only closes. Unlike the Engage popups, it does not register
 * with Engage.
 */
using System.Text;
using UnityEngine;
using Dravevia;

public class FCFacebookPostPopupBox : PopupBox
{
    public delegate void ButtonClickedEventHandler();

    public NuiControlRenderer m_GothicFontRenderer;
    public NuiControlRenderer m_StencilFontRenderer;
    public NuiControlRenderer m_Renderer;

    /// <summary>
    /// 0 marks an invite and 1 a challenge nudge; the post button does nothing for other values but
    /// close.
    /// </summary>
    public string m_passedmessage;
    public int m_posttype;
    public ulong m_friendID;
    public int challengeNumber;
    private NuiFlowingText m_post;

    private void ButtonPressed()
    {
        this.Close();
    }

    private void Create()
    {
        NuiContainer container = NuiContainer.Create("container", new Vector2(0f, 0f));
        container.parent = base.m_Root;
        this.m_post = NuiFlowingText.Create("post", this.m_GothicFontRenderer, new Vector2(0f, 210f), 496f, string.Empty, 0.425f,
            UnityEngine.Color.white, UIDEPTH.F);
        this.m_post.characterSpacing = -2f;
        this.m_post.lineSpacingScale = 0.8f;
        this.m_post.parent = container;
        NuiButton child = NuiButton.Create("button", this.m_Renderer, new Vector2(0f, -60f), "GreenButton_Normal.png", "GreenButton_Pressed.png",
            UIDEPTH.G);
        child.parent = container;
        child.onTouchEnded += delegate(NuiButton control, CustomTouch touch)
            {
                UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
                if (this.m_posttype == 0)
                {
                    FacebookWrapper.instance.PostFCInvite(this.m_friendID, this.m_passedmessage);
                }
                if (this.m_posttype == 1)
                {
                    FacebookWrapper.instance.PostFCInvite(this.m_friendID, this.m_passedmessage);
                    // The challenge number is stored in shared data before formatFacebookNudge is
                    // called with the friend id.
                    data_structures.nudgechallengenumber = this.challengeNumber;
                    challenge_formatter.formatFacebookNudge(this.m_friendID);
                }
                this.ButtonPressed();
            };
        string text = Dravevia.TextHandler.GetString("posttofacebookMess").ToUpper();
        NuiText text2 = NuiText.Create("label", this.m_StencilFontRenderer, new Vector2(0f, 30f), text, 0.475f, UnityEngine.Color.white, UIDEPTH.F);
        text2.parent = child;
        text2.spacing = -2f;
        child = NuiButton.Create("button2", this.m_Renderer, new Vector2(0f, -160f), "GreenButton_Normal.png", "GreenButton_Pressed.png", UIDEPTH.G);
        child.parent = container;
        child.onTouchEnded += delegate(NuiButton control, CustomTouch touch)
            {
                UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
                this.ButtonPressed();
            };
        text = Dravevia.TextHandler.GetString("cancelMess").ToUpper();
        text2 = NuiText.Create("label2", this.m_StencilFontRenderer, new Vector2(0f, 30f), text, 0.6f, UnityEngine.Color.white, UIDEPTH.F);
        text2.parent = child;
        text2.spacing = -2f;
    }

    private void Refresh()
    {
        // Type 0 shows a localized share text instead of the passed message; every other type
        // shows the passed message as given.
        string str = this.m_passedmessage;
        if (this.m_posttype == 0)
        {
            str = Dravevia.TextHandler.GetString("sharepostMess");
        }
        this.m_post.text = str;
    }

    protected override void Start()
    {
        this.Create();
        base.Start();
    }

    /// <summary>
    /// Must be called before Open, since Refresh and the post button both read these fields.
    /// </summary>
    public void PostTypeSetup(string mess, int type, ulong fid, int challNum)
    {
        this.m_passedmessage = mess;
        this.m_posttype = type;
        this.m_friendID = fid;
        this.challengeNumber = challNum;
    }

    public override bool Open()
    {
        if (base.Open())
        {
            this.Refresh();
            return true;
        }
        return false;
    }
}
