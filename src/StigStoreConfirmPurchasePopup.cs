/*
 * Builds a purchase confirmation popup for one store item, showing the item's title, its cost with
 * a currency icon, and buy and cancel buttons. Start builds the controls once through Create. Open
 * stores the item and calls Refresh only when the base popup actually opens, so the text and icon
 * always match the last item passed in. Both buttons play the select sound and raise onBuy or
 * onCancel with the stored item, leaving the purchase and closing to subscribers.
 */
using System;
using UnityEngine;
using Dravevia;

public class StigStoreConfirmPurchasePopup : PopupBox {
    public NuiControlRenderer m_GothicFontRenderer;
    public NuiControlRenderer m_StencilFontRenderer;
    public NuiControlRenderer m_Renderer;
    NuiFlowingText m_Title;
    NuiText m_CostLabel;
    NuiText m_CostAmount;
    NuiMultiPicture m_CostIcon;
    NuiButton m_BuyButton;
    NuiButton m_CancelButton;
    StigStore.Item m_Item;
    
    /// <summary>
    /// Both events start with an empty handler, so the buttons can raise them safely even when
    /// nothing has subscribed.
    /// </summary>
    public event StigStoreConfirmPurchasePopup.EvtHandler onBuy = (a) => {};
    public event StigStoreConfirmPurchasePopup.EvtHandler onCancel = (a) => {};
    
    
    
    void Create() {
        var container = NuiContainer.Create("container", new Vector2(0F, 0F));
        container.parent = m_Root;
        
        m_Title = NuiFlowingText.Create("title", m_GothicFontRenderer, new Vector2(0F, 210F), 500F, string.Empty, 0.600F, Color.white, UIDEPTH.F);
        m_Title.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
        m_Title.characterSpacing = 0F;
        m_Title.parent = container;
        
        // Refresh picks a texture by its position in this array, so the order of these three names
        // must stay in step with the mapping there.
        m_CostIcon = NuiMultiPicture.Create("cost icon", m_Renderer, new Vector2(0F, 80F), new string[] { "Icon_GoldNutMedium_Normal.png", "Icon_StigDollarMedium_Normal.png", "Icon_PermitMedium_Normal.png" }, UIDEPTH.F);
        m_CostIcon.parent = container;
        
        m_CostAmount = NuiText.Create("cost amount", m_GothicFontRenderer, new Vector2(25F, 26F), string.Empty, 0.550F, Color.white, UIDEPTH.F);
        m_CostAmount.spacing = 0F;
        m_CostAmount.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
        // The amount and the label are children of the icon, so their offsets are relative to it:
        // the label ends to the icon's left and the amount starts to its right.
        m_CostAmount.parent = m_CostIcon;
        
        m_CostLabel = NuiText.Create("cost label", m_GothicFontRenderer, new Vector2(-35F, 26F), TextHandler.GetString("costMess").ToUpper(), 0.550F, Color.white, UIDEPTH.F);
        m_CostLabel.spacing = 0F;
        m_CostLabel.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
        m_CostLabel.parent = m_CostIcon;
        
        m_BuyButton = NuiButton.Create("buy button", m_Renderer, new Vector2(0F, -45F), "GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", UIDEPTH.G);
        m_BuyButton.parent = container;
        
        var label = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0F, 25F), TextHandler.GetString("buyMess").ToUpper(), 0.600F, Color.white, UIDEPTH.F);
        label.parent = m_BuyButton;
        
        m_CancelButton = NuiButton.Create("cancel button", m_Renderer, new Vector2(0F, -160F), "GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", UIDEPTH.G);
        m_CancelButton.parent = container;
        
        label = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0F, 25F), TextHandler.GetString("cancelMess").ToUpper(), 0.600F, Color.white, UIDEPTH.F);
        label.parent = m_CancelButton;
        
        m_BuyButton.onTouchEnded += ((a, b) => {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
            // Passes whatever item Open last stored, not a value captured when the buttons were
            // built.
            onBuy(m_Item);
        });
        
        m_CancelButton.onTouchEnded += ((a, b) => {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
            onCancel(m_Item);
        });
    }
    
    void Refresh() {
        m_Title.text = TextHandler.GetString(m_Item.Title);
        m_CostAmount.text = string.Format("x{0}", m_Item.Cost);
        // Maps VC to a texture index: 1 gives 0, 2 gives 1, and any other value gives 2, so VC 3
        // and VC 0 both show the third icon.
        m_CostIcon.textureIndex = (m_Item.VC == 1) ? 0 : ((m_Item.VC == 2) ? 1 : 2);
    }
    
    protected override void Start() {
        // Refresh writes into controls that Create builds, so Create runs here before the base
        // start logic.
        Create();
        base.Start();
    }
    
    public bool Open(StigStore.Item item) {
        // If the base popup refuses to open, the previous item and its display are left unchanged.
        if (base.Open()) {
            m_Item = item;
            Refresh();
            return true;
        }
        else
            return false;
    }
    
    public delegate void EvtHandler(StigStore.Item item);
}
