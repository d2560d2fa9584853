/*
 * Shows a loading indicator. Setting visible activates or hides the object and its UI root, and
 * each show starts a coroutine that waits for localized text, reveals the label, then spins an
 * object about Y every frame. Start must run before visible is set, because the setter uses the
 * root that Start creates.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour
{
	private static LoadingScreen m_Component = null;
	public static LoadingScreen comp { get{ return m_Component; } }
	
	public GameObject m_SpinningObject;
	public NuiControlRenderer m_TextRenderer;
	
	public float m_SpinSpeed = 180;
	
	private NuiRoot m_Root;
	private NuiText m_Text;
	
	public bool visible
	{
		set
		{
			gameObject.SetActiveRecursively(value);
			m_Root.hiddenRecursive = !value;
			if( value )
			{
				StartCoroutine(UpdateCoroutine());
			}
		}
	}
	
	protected virtual void Start()
	{
		m_Component = this;
		
		m_Root = NuiRoot.Create( "root", transform );
		
		string text = string.Empty;
		// intial text is empty, then gets localized once the text data is available
		
		m_Text = NuiText.Create( "loading", m_TextRenderer, new Vector2(0.0f, -140.0f), text, 0.45f, Color.white, Dravevia.UIDEPTH.B );
		m_Text.horizontalAnchor = Nui.HorizontalAnchor.Center;
		m_Text.spacing = -2f;
		m_Text.parent = m_Root;
		
		m_Text.hidden = true;
	}
	
	private IEnumerator UpdateCoroutine()
	{
		float spinDegrees = 0;
		
		// The label stays hidden until the text data is ready, so GetString can return the
		// localized message.
		yield return StartCoroutine( Dravevia.TextHandler.WaitUntilReady() );
		
		m_Text.hidden = false;

		m_Text.text = Dravevia.TextHandler.GetString("loadingMess")+"...";

		while(true)
		{
			// Spin speed is in degrees per second, so with 180 at 60 fps each frame adds 3
			// degrees.
			spinDegrees += m_SpinSpeed * Time.deltaTime;
			
			Vector3 euler = Vector3.zero;
			euler = new Vector3(0.0f, spinDegrees, 0.0f);
			
			m_SpinningObject.transform.localEulerAngles = euler;
			
			yield return null;
		}
	}
}
