using System.Text;
using UnityEngine;
using Dravevia;

/// <summary>
/// Shows a localized disclaimer with an OK button that starts a Flurry ad placement and then closes
/// the popup. The text size and line spacing change for Korean, Japanese and Chinese. Open rebuilds
/// the text on every call, so a language change shows on the next open.
/// </summary>
public class FlurryDisclaimerPopup : PopupBox
{
    public NuiControlRenderer m_GothicFontRenderer;
    public NuiControlRenderer m_StencilFontRenderer;

    public NuiControlRenderer m_Renderer;
    public NuiControlRenderer m_ButtonRenderer;

    private NuiButton m_Button;
    private string m_Text1 = string.Empty;
    private NuiFlowingText m_Info;

    private void Create()
    {
        NuiContainer container = NuiContainer.Create("container", new Vector2(0f, 0f));
        container.parent = base.m_Root;
        // Korean text uses a slightly smaller scale, 0.5 instead of 0.55.
        float num = 0.55f;
        if (Game.isKorean)
        {
            num = 0.5f;
        }
        this.m_Info = NuiFlowingText.Create("info", this.m_GothicFontRenderer, new Vector2(0f, 180f), 480f, string.Empty, num,
            UnityEngine.Color.white, UIDEPTH.G);
        this.m_Info.horizontalAnchor = Nui.HorizontalAnchor.Center;
        this.m_Info.alignment = Nui.Alignment.Center;
        this.m_Info.lineSpacingScale = 0.8f;
        this.m_Info.characterSpacing = 0f;
        this.m_Info.parent = container;
        // Line spacing is set back to full height after the 0.8 set above, for Japanese, Korean
        // and Chinese.
        if (Game.isJapanese || Game.isKorean || Game.isChinese)
        {
            this.m_Info.lineSpacingScale = 1f;
        }
        this.m_Button = NuiButton.Create("button", this.m_ButtonRenderer, new Vector2(0f, -160f), "GreenButton_Normal.png", "GreenButton_Pressed.png",
            UIDEPTH.G);
        this.m_Button.parent = container;
        this.m_Button.onTouchEnded += delegate(NuiButton control, CustomTouch touch)
            {
                UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
                Flurry.showAdd("reward_2_free_permits", FlurryAdPlacement.BeforeGameStarts);
                this.Close();
            };
        string text = Dravevia.TextHandler.GetString("okMess").ToUpper();
        NuiText text2 = NuiText.Create("label", this.m_StencilFontRenderer, new Vector2(0f, 30f), text, 0.5f, UnityEngine.Color.white, UIDEPTH.F);
        text2.parent = this.m_Button;
        text2.spacing = -2f;
    }

    private void Refresh()
    {
        this.m_Text1 = Dravevia.TextHandler.GetString("flurryDisclaimerMess");
        this.m_Info.text = this.m_Text1;
        // Japanese and Chinese text is rewrapped to the control width by
        // Game.FixEasternWrappingText; Korean keeps the default wrapping.
        if (Game.isJapanese || Game.isChinese)
        {
            float width = this.m_Info.width;
            this.m_Info.text = Game.FixEasternWrappingText(this.m_Info.text, width);
        }
    }

    protected override void Start()
    {
        this.Create();
        base.Start();
    }

    /// <summary>
    /// Calls Refresh after base.Open whatever base.Open returns.
    /// </summary>
    public void Open(int numscreens, string text1, string text2)
    {
        base.Open();
        this.Refresh();
    }

    public override void Close()
    {
        base.Close();
    }
}
