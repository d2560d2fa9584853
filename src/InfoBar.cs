/*
 * Builds a scrolling text ticker along the bottom of the menu page on the same GameObject. Start
 * fills the white message slots with localised strings, then Create lays every message out left to
 * right in one row under the bar picture. Enable starts a coroutine that slides the text
 * renderer's camera sideways, which makes the row appear to scroll. Disable stops it, so Enable
 * and Disable are meant to alternate.
 */
using UnityEngine;
using System.Collections;

public class InfoBar : CustomMonoBehaviour
{
	public NuiControlRenderer 	m_InfoBarRenderer;
	public NuiControlRenderer 	m_InfoBarTextRenderer;
	private NewMenuPage 		m_MenuPage;
	private NuiContainer    	m_Container;
	private NuiPicture			m_InfoBarPicture;
	private NuiText[]			m_InfoTextControls;
	private float 				m_NextPosX;

	private struct InfoMessage
	{
	 public string m_String;
	 public Color m_Colour;

		public InfoMessage( string s, Color c )
		{
			m_String = s;
			m_Colour = c;
		}
		public InfoMessage( string s)
		{
			m_String = s;
			m_Colour = Color.white;
		}
	};

	/// <summary>
	/// Seventeen entries alternate between white text slots and yellow "-----" separators. Start
	/// overwrites indices 0 to 16 in steps of two, so the array needs at least 17 entries.
	/// </summary>
	private InfoMessage[] m_InfoMessages = 
	{	
	 new InfoMessage(" "), new InfoMessage("-----", Color.yellow), new InfoMessage(" "), new InfoMessage("-----", Color.yellow), 
	 new InfoMessage(" "), new InfoMessage("-----", Color.yellow), new InfoMessage(" "), new InfoMessage("-----", Color.yellow),
	 new InfoMessage(" "), new InfoMessage("-----", Color.yellow), new InfoMessage(" "), new InfoMessage("-----", Color.yellow),
	 new InfoMessage(" "), new InfoMessage("-----", Color.yellow), new InfoMessage(" "), new InfoMessage("-----", Color.yellow), new InfoMessage(" ")
	};

	// Use this for initialization
	protected virtual void Start () 
	{
		m_MenuPage = GetComponent<NewMenuPage> ();
		
		m_Container = NuiContainer.Create("info bar container", new Vector2(0,-384 ) );
		m_Container.parent = m_MenuPage.root;

		m_InfoMessages[0].m_String = Dravevia.TextHandler.GetString("infobar1mess");
		m_InfoMessages[2].m_String = Dravevia.TextHandler.GetString("infobar2mess");
		m_InfoMessages[4].m_String = Dravevia.TextHandler.GetString("infobar3mess");
		m_InfoMessages[6].m_String = Dravevia.TextHandler.GetString("infobar4mess");
		m_InfoMessages[8].m_String = Dravevia.TextHandler.GetString("infobar5mess");
		m_InfoMessages[10].m_String = Dravevia.TextHandler.GetString("infobar6mess");
		m_InfoMessages[12].m_String = Dravevia.TextHandler.GetString("infobar7mess");
		m_InfoMessages[14].m_String = Dravevia.TextHandler.GetString("infobar8mess");
		m_InfoMessages[16].m_String = Dravevia.TextHandler.GetString("infobar9mess");

		Create();
	}

	public virtual void Enable()
	{
		Refresh();
		// Calling Enable twice without Disable starts a second loop, and the scroll then runs at
		// double speed.
		StartCoroutine( ScrollInfo() );		
	}
	
	public virtual void Disable()
	{
		StopAllCoroutines();
	}

	private IEnumerator ScrollInfo ()
	{
		while (true)
		{
			Vector3 p = ((Component)m_InfoBarTextRenderer.m_RenderingCamera.camera).transform.position;
			// The camera moves 150 units per second. Once it passes 600 beyond the end of the row,
			// it jumps back to x = 0. For example, if m_NextPosX is 2000, the wrap happens after x
			// 2600, which takes about 17 seconds.
			p.x += Time.deltaTime * 150;
			if (p.x > m_NextPosX + 600)
			{
				p.x = 0;
			}
			((Component)m_InfoBarTextRenderer.m_RenderingCamera.camera).transform.position = p;
			
			yield return null;
		}		
	}

	private void Create ()
	{
		NuiControlRenderer renderer = m_InfoBarRenderer;
		
		m_InfoBarPicture = NuiPicture.Create (null, renderer, new Vector2(0,0), "InformationBar_Normal.png", Dravevia.UIDEPTH.W);
		m_InfoBarPicture.verticalAnchor = Nui.VerticalAnchor.Bottom;
		m_InfoBarPicture.parent = m_Container;

		renderer = m_InfoBarTextRenderer;
		m_InfoTextControls = new NuiText[ m_InfoMessages.Length ];
		// Each text starts where the previous one ended plus a 10-unit gap. For example, widths
		// 100 and 30 place the texts at 600 and 710, and leave m_NextPosX at 750 for ScrollInfo to
		// use.
		m_NextPosX = 600;
		for (int i = 0 ; i < m_InfoTextControls.Length ; i++)
		{
			string t = m_InfoMessages[i].m_String;
			Color c = m_InfoMessages[i].m_Colour;
			
			NuiText js = NuiText.Create (null, renderer, new Vector2(m_NextPosX, 55) , t, 0.55f, c, Dravevia.UIDEPTH.V );
			js.horizontalAnchor = Nui.HorizontalAnchor.Left;
			js.spacing = 0;
			js.parent = m_InfoBarPicture;

			float textWidth = NuiText.TextWidth (t, renderer.fontSheet, js.scale.x, js.spacing );
			m_NextPosX += textWidth;
			m_NextPosX += 10;
		}
	}

	private void Refresh ()
	{
	}
}
