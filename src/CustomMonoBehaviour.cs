//---------------------------------------------------------------------
// CustomMonoBehaviour.cs
//
//	A class that encapsulates all the MonoBehaviour calls that our
// various parts of the app use. We use this class to factor out
// common functions
//---------------------------------------------------------------------
using UnityEngine;

/// <summary>
/// Subclasses that listen must implement IBroadcastListener. Otherwise the broadcasts setter passes
/// null as the listener.
/// </summary>
public abstract class CustomMonoBehaviour : MonoBehaviour
{
	public bool m_DisableOnAwake;

	// Handles attaching and detaching of broadcast listeners
	protected BroadcastListenerHelper m_BroadcastListenerHelper;
	protected string[] broadcasts { get { return m_BroadcastListenerHelper.broadcasts; } set { m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this as IBroadcastListener, value); } }
	/// <summary>
	/// This only works after broadcasts has been set or the helper built.
	/// </summary>
	protected bool listenToBroadcasts { set { if (value) { m_BroadcastListenerHelper.Attach(); } else { m_BroadcastListenerHelper.Detach(); } } }

	//-------------------------------------------------------------------
	protected virtual void Awake()
	{
		// Disable ourselves on awake - this is useful for level-specific behaviours
		enabled = !m_DisableOnAwake;
	}
}
