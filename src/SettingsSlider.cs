/*
 * Builds one labelled slider row under a parent container: a box, a label, a gauge background
 * holding a gauge bar, the draggable slider, and minus and plus icons. m_Value mirrors the slider.
 * Dragging updates it and stretches the gauge horizontally by that value. Setting val on its own
 * changes nothing on screen until Refresh pushes the value into the slider.
 */
using Nui;
using UnityEngine;
using Dravevia;

class SettingsSlider
{
    private const float HALF_SLIDER_WIDTH = 240f;

    private NuiContainer m_Container;

    private NuiSlider m_Slider;
    private NuiPicture m_Gauge;

    /// <summary>
    /// Shown until a caller sets val.
    /// </summary>
    private float m_Value = 0.5f;

    public NuiContainer container
    {
        get { return m_Container; }
    }

    public NuiSlider slider
    {
        get { return m_Slider; }
    }

    public float val
    {
        get { return m_Value; }
        set { m_Value = value; }
    }

    public void Create(NuiContainer parent, Vector2 pos, string labelText, NuiControlRenderer blend, NuiControlRenderer solid, NuiControlRenderer stencil)
    {
        string boxTexture = "SettingBox_Normal.png";
        // sliderWidth comes to 480. The slider sits at x = 240, the label at x = 120, the minus
        // icon at x = -20 and the plus icon at x = 500.
        float sliderWidth = HALF_SLIDER_WIDTH * 2f;
        float borderPadding = 20f;

        m_Container = NuiContainer.Create(labelText, pos);
        m_Container.parent = parent;

        NuiPicture mainBar = NuiPicture.Create("bar", solid, new Vector2(0f, 0f), boxTexture, UIDEPTH.H);
        mainBar.parent = m_Container;
        mainBar.horizontalAnchor = Nui.HorizontalAnchor.Right;

        NuiText label = NuiText.Create("label", stencil, new Vector2(sliderWidth / 4f, 55f), labelText, 0.5f, Color.white, UIDEPTH.G);
        label.parent = mainBar;
        label.horizontalAnchor = Nui.HorizontalAnchor.Right;

        NuiPicture gaugeBack = NuiPicture.Create("gaugeBack", solid, new Vector2(150f, -25f), "SettingSliderBack_Normal.png", UIDEPTH.G);
        gaugeBack.horizontalAnchor = Nui.HorizontalAnchor.Right;
        gaugeBack.parent = mainBar;

        m_Gauge = NuiPicture.Create("gauge", solid, new Vector2(3f, 0f), "SettingSliderBar_Normal.png", UIDEPTH.F);
        m_Gauge.horizontalAnchor = Nui.HorizontalAnchor.Right;
        m_Gauge.parent = gaugeBack;

        m_Slider = NuiSlider.Create("slider", blend, new Vector2(HALF_SLIDER_WIDTH, 0f), Nui.Orientation.Horizontal, sliderWidth, "SettingSliderButton_Normal.png", "SettingSliderButton_Pressed.png", UIDEPTH.E);
        m_Slider.parent = gaugeBack;
        m_Slider.touchOffset = new TouchOffset(20f, 50f, 20f, 50f);

        // Keeps m_Value and the gauge width in step with the slider while it is dragged. For
        // example, a value of 0.5 draws the gauge at half its horizontal scale.
        m_Slider.onValueChanged += delegate(NuiSlider sender)
        {
            m_Value = m_Slider.currentValue;
            m_Gauge.scale = new Vector2(m_Value, 1f);
        };

        NuiPicture minus = NuiPicture.Create("minus", blend, new Vector2(-borderPadding, 0f), "Icon_MinusSymbol_Normal.png", UIDEPTH.G);
        minus.parent = gaugeBack;

        NuiPicture plus = NuiPicture.Create("plus", blend, new Vector2(sliderWidth + borderPadding, 0f), "Icon_PlusSymbol_Normal.png", UIDEPTH.G);
        plus.parent = gaugeBack;
    }

    public void Refresh()
    {
        // The value set through val only reaches the screen here.
        m_Slider.currentValue = m_Value;
        // Reads the value back from the slider rather than from m_Value, so the gauge matches
        // whatever the slider ended up holding.
        m_Gauge.scale = new Vector2(m_Slider.currentValue, 1f);
    }
}
