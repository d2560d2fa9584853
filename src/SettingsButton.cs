/*
 * Builds one settings row: a container named after the label and placed at pos under parent,
 * holding a bar picture with a text label and a next button as its children.
 */
using UnityEngine;

class SettingsButton
{
    private NuiContainer m_Container;

    private NuiButton m_Button;

    public NuiContainer container
    {
        get
        {
            return m_Container;
        }
    }

    public NuiButton button
    {
        get
        {
            return m_Button;
        }
    }

    /// <summary>
    /// Each part uses its own renderer: solid for the bar, stencil for the label and blend for the
    /// button. Label and button sit at depth G, and the bar sits at H. Until Create runs, container
    /// and button return null.
    /// </summary>
    public void Create ( NuiContainer parent, Vector2 pos, string labelText, NuiControlRenderer blend, NuiControlRenderer solid, NuiControlRenderer stencil )
    {
        string boxImage = "SettingBox_Normal.png";

        m_Container = NuiContainer.Create(labelText, pos);
        m_Container.parent = parent;

        NuiPicture bar = NuiPicture.Create("bar", solid, new Vector2(0f, 0f), boxImage, Dravevia.UIDEPTH.H);
        bar.parent = m_Container;
        bar.horizontalAnchor = Nui.HorizontalAnchor.Left;

        NuiText label = NuiText.Create("label", stencil, new Vector2(120, 55f), labelText, 0.5f, Color.white, Dravevia.UIDEPTH.G);
        label.parent = bar;
        label.horizontalAnchor = Nui.HorizontalAnchor.Left;
        
        m_Button = NuiButton.Create("button", blend, new Vector2(620, 0f), "ButtonNext_Normal.png", "ButtonNext_Pressed.png", Dravevia.UIDEPTH.G);
        m_Button.parent = bar;
    }
}
