using UnityEngine;

/// <summary>
/// Help sub-page. It currently has three buttons with placeholder labels and no actions wired to
/// them.
/// </summary>
public class SettingsSubMenuHelp : MonoBehaviour, ISettingsSubMenu
{
	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_SolidRenderer;
	public NuiControlRenderer m_StencilTextRenderer;

	//Called as this class is attached to the view prefab
	private void Start()
	{		
		m_Root = NuiRoot.Create("help sub menu", base.transform);
		m_Container = NuiContainer.Create("container", new Vector2(-180, 140));
		m_Container.parent = m_Root;
		Create();
		
		m_Root.hiddenRecursive = true;
	}

	private void RefreshRequired()
	{
		m_RefreshRequired = true;
	}
	
	//called every frame as we are not derived off of nui control
	private void Update()
	{
		// Refresh runs once on the first Update after Open, then the flag is cleared.
		if (m_RefreshRequired == true)
		{
			Refresh();
			m_RefreshRequired = false;
		}
	}

	//from ISettingsSubMenu
	public void Open()
	{
		m_Root.hiddenRecursive = false;
		RefreshRequired();
	}
	
	//from ISettingsSubMenu
	public void Close()
	{
		m_Root.hiddenRecursive = true;
	}
	
	/// <summary>
	/// The buttons sit 130 apart going down, at y 0, -130 and -260 inside the container.
	/// </summary>
	private void Create()
	{
		m_Buttons = new SettingsButton[3];
		
		//destroy pickup
		m_Buttons[0] = new SettingsButton();
		m_Buttons[0].Create(m_Container, new Vector2(0.0f, 0.0f), "LABEL HERE", m_BlendRenderer, m_SolidRenderer, m_StencilTextRenderer);

		//record crash point
		m_Buttons[1] = new SettingsButton();
		m_Buttons[1].Create(m_Container, new Vector2(0.0f, -130.0f), "LABEL HERE", m_BlendRenderer, m_SolidRenderer, m_StencilTextRenderer);

		//return to last road
		m_Buttons[2] = new SettingsButton();
		m_Buttons[2].Create(m_Container, new Vector2(0.0f, -260.0f), "LABEL HERE", m_BlendRenderer, m_SolidRenderer, m_StencilTextRenderer);
	}

	private void Refresh()
	{
	}

	private NuiRoot m_Root;
	private NuiContainer m_Container;
	private SettingsButton[] m_Buttons;
	private bool m_RefreshRequired = true;
}
