/*
 * Shows a localized daily tip in a popup and moves a saved tip counter forward each time the popup
 * opens. Start loads the title text, then Create builds the title and a flowing text control. Each
 * successful Open calls Refresh, which turns the counter into a text key, shows that text and then
 * increments the counter.
 */
using System;
using UnityEngine;
using Dravevia;

public class TipOfTheDayPopupBox : PopupBox {
    public NuiControlRenderer m_GothicFontRenderer;
    public NuiControlRenderer m_StencilFontRenderer;
    public NuiControlRenderer m_Renderer;
    String TIP_OF_THE_DAY;
    NuiFlowingText savedaily;
    
    void Create() {
		
        var container = NuiContainer.Create("container", new Vector2(0F, 0F));
        container.parent = m_Root;
		
		var title = NuiText.Create("tipoftheday", m_GothicFontRenderer, new Vector2(0F, 210F), TIP_OF_THE_DAY, 0.550F, Color.white, UIDEPTH.F);
        title.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
        title.spacing = 0F;
		title.parent = container;
		
		// A smaller scale is used with the alternate font.
		float TipScale = 0.550F;
		if(Game.UsingAlternateFont())
			TipScale = 0.475F;
		
		var daily = NuiFlowingText.Create("dailytip", m_GothicFontRenderer, new Vector2(0F, 80F), 460F, string.Empty, TipScale, Color.white, UIDEPTH.F);
		daily.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
		daily.alignment = Nui.Alignment.CENTER;
		daily.lineSpacingScale = 0.8F;
		daily.characterSpacing = 0F;
		daily.parent = container;
		
		// Kept in a field so that Refresh can replace the text on every open.
		savedaily = daily;
		
		// Scale line spacing for non-Latin languages.
		if (Game.isJapanese || Game.isKorean || Game.isChinese) 
		{
			savedaily.lineSpacingScale = 1F;
		}
	}
    
    
    void Refresh() {
        // This cycles the tips on the tip of the day popup
        int nTipNum = PlayerProgress.Gettipofthedaynumber();
        // Counter 0 to 6 maps to dailytip1Mess to dailytip7Mess, so 3 gives dailytip4Mess. A
        // negative counter or one above 6 falls back to dailytip1Mess.
        string TipKey = String.Format("dailytip{0}Mess", nTipNum+1);
        if(nTipNum < 0 || nTipNum > (7-1))
            TipKey = "dailytip1Mess";
        
        savedaily.text = TextHandler.GetString(TipKey);
		// Add carraige returns for Japanese, Chinese Text.
		if (Game.isJapanese || Game.isChinese)
		{
			float MaxWidth = savedaily.width;
			// Passes the control's width so that line breaks fit the box for these languages.
			savedaily.text = Game.FixEasternWrappingText(savedaily.text, MaxWidth);
		}
		// Cycle through tips
		PlayerProgress.Increasetipofthedaynumber();
    }
    
    protected override void Start() {
        // Must be set before Create, because the title control takes its text when it is created.
        TIP_OF_THE_DAY = TextHandler.GetString("tipofthedayMess");
        Create();
        base.Start();
    }
    
    public override bool Open() {
        if (base.Open()) {
            // Refresh runs only after a successful open, so the counter advances only when a tip
            // is actually shown.
            Refresh();
            return true;
        }
        else
            return false;
    }
    
    
    public override void Close()
    {
        base.Close();
    }
}
