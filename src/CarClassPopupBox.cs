using UnityEngine;
using Dravevia;

/// <summary>
/// Picks the vehicle class for the pro stage of the selected stunt: one button per class (0 compact,
/// 1 sports, 2 utility), locked where TG_StuntsPartsAccess does not allow the class. The index of the
/// pressed button goes to onButtonPressed; the owner decides what follows and closes the popup.
/// </summary>
public class CarClassPopupBox : PopupBox
{
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	public NuiControlRenderer m_Renderer;

	public delegate void ButtonEventHandler(int index);
	public event ButtonEventHandler onButtonPressed = delegate {};

	// The pro stage: StageSelectMenuPage opens this popup for stage 3 only.
	private static readonly int ProStage = 3;
	private static readonly string[] ClassKeys = { "compactMess", "sportsMess", "utilityMess" };

	private NuiButton[] m_Buttons;
	private NuiText[] m_Labels;

	void Create()
	{
		NuiContainer container = NuiContainer.Create("container", new Vector2(0, 0));
		container.parent = m_Root;

		NuiFlowingText title = NuiFlowingText.Create("title", m_StencilFontRenderer, new Vector2(0, 225), 600, TextHandler.GetString("chooseclassMess").ToUpper(), 0.55f, Color.white, UIDEPTH.F);
		title.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		title.alignment = Nui.Alignment.CENTRE;
		title.characterSpacing = -2;
		title.parent = container;

		m_Buttons = new NuiButton[ClassKeys.Length];
		m_Labels = new NuiText[ClassKeys.Length];
		for (int i = 0; i < ClassKeys.Length; i++)
		{
			// Copied so that each handler keeps its own class.
			int index = i;
			NuiButton button = NuiButton.Create("class " + i, m_Renderer, new Vector2(0, 60 - 120 * i), "GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", UIDEPTH.G);
			button.downTouchOffset = button.upTouchOffset = new Nui.TouchOffset(10.0f);
			button.parent = container;
			button.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
			{
				UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
				onButtonPressed(index);
			};
			m_Buttons[i] = button;

			m_Labels[i] = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0, 30), TextHandler.GetString(ClassKeys[i]).ToUpper(), 0.6f, Color.white, UIDEPTH.F);
			m_Labels[i].spacing = -2;
			m_Labels[i].parent = button;
		}
	}

	/// <summary>
	/// A stunt with no row for its pro stage in the table has no restriction, so every class is
	/// open.
	/// </summary>
	void Refresh()
	{
		string scene = StuntDataManager.GetScene((int)Game.comp.selectedStunt);
		bool[] allowed = new bool[] { true, true, true };
		if (!StuntCarPartDataManager.IsChassisTypeAllowed(scene, ProStage, out allowed[0], out allowed[1], out allowed[2]))
		{
			allowed = new bool[] { true, true, true };
		}

		for (int i = 0; i < m_Buttons.Length; i++)
		{
			m_Buttons[i].locked = !allowed[i];
			m_Labels[i].colour = allowed[i] ? Color.white : MainMenu.lockedTextColour;
		}
	}

	protected override void Start()
	{
		Create();
		base.Start();
	}

	public override bool Open()
	{
		if (base.Open())
		{
			Refresh();
			return true;
		}
		return false;
	}
}
