/*
 * Shows two volume sliders, one for music and one for sound effects, inside a hidden NuiRoot and
 * keeps them bound to Settings.comp. Open copies the stored volumes into the sliders, shows the
 * page and asks Update to refresh both sliders on the next frame. While the page is open, each
 * slider's onValueChanged handler writes its current value straight into Settings.comp. Close
 * writes both slider values back again, marks progress as needing a save and hides the page.
 */
using UnityEngine;

public class SettingsSubMenuSound : MonoBehaviour, ISettingsSubMenu
{
	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_SolidRenderer;
	public NuiControlRenderer m_StencilTextRenderer;

	//Called as this class is attached to the view prefab
	private void Start()
	{		
		m_Root = NuiRoot.Create("sound sub menu", base.transform);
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
		if (m_RefreshRequired == true)
		{
			Refresh();
			m_RefreshRequired = false;
		}
	}

	//from ISettingsSubMenu
	public void Open()
	{		
		//load cached setting value
		m_MusicVolumeSlider.val = Settings.comp.musicVolume;
		m_SfxVolumeSlider.val = Settings.comp.sfxVolume;		
				
		m_Root.hiddenRecursive = false;
		// The refresh is deferred to Update, so the sliders redraw after their val has been set.
		RefreshRequired();
	}
	
	//from ISettingsSubMenu
	public void Close()
	{		
		//save
		Settings.comp.musicVolume = m_MusicVolumeSlider.val;
		Settings.comp.sfxVolume = m_SfxVolumeSlider.val;
		// The volumes are already in Settings.comp from the change handlers; this call flags that
		// progress needs saving.
		PlayerProgress.SetNeedToSave(1);
		
		m_Root.hiddenRecursive = true;
	}
	
	private void Create()
	{
		m_MusicVolumeSlider = new SettingsSlider();
		m_MusicVolumeSlider.Create(m_Container, new Vector2(0.0f, 0.0f), Dravevia.TextHandler.GetString("musicvolumeMess"), m_BlendRenderer, m_SolidRenderer, m_StencilTextRenderer);
		// The handler reads sender.currentValue on every change, so the volume takes effect while
		// the slider moves, not only on Close.
		m_MusicVolumeSlider.slider.onValueChanged += delegate(NuiSlider sender)
		{
			float innerVal = sender.currentValue;

			Settings.comp.musicVolume = innerVal;

		};
		
		m_SfxVolumeSlider = new SettingsSlider();
		m_SfxVolumeSlider.Create(m_Container, new Vector2(0.0f, -130.0f), Dravevia.TextHandler.GetString("sfxvolumeMess"), m_BlendRenderer, m_SolidRenderer, m_StencilTextRenderer);
		m_SfxVolumeSlider.slider.onValueChanged += delegate(NuiSlider sender)
		{
			float innerVal = sender.currentValue;

			Settings.comp.sfxVolume = innerVal;

		};
	}
	
	private void Refresh()
	{
		m_MusicVolumeSlider.Refresh();
		m_SfxVolumeSlider.Refresh();
	}

	private NuiRoot m_Root;
	private NuiContainer m_Container;
	private SettingsSlider m_MusicVolumeSlider;
	private SettingsSlider m_SfxVolumeSlider;	
	private SettingsButton m_LibraryButton;
	private bool m_RefreshRequired = true;
}
