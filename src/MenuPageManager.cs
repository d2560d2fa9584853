/*
 * Singleton that switches menu pages when a ChangeMenuPageBroadcast arrives. It tells the outgoing
 * page where it is going and disables it, then enables the incoming page and tells it where it
 * came from. Start publishes the static accessors and attaches the listener, and OnDestroy
 * detaches it.
 */
using UnityEngine;

public class MenuPageManager : CustomMonoBehaviour, IBroadcastListener
{
	//
	// Singleton stuff
	//
	
	private static MenuPageManager m_Component;
	
	private static GameObject m_GameObject = null;
    public static GameObject go
    {
        get { return m_GameObject; }
    }

    public static MenuPageManager comp
	{
		get { return m_Component; }
	}
	
	// Use this for initialization
	protected virtual void Start()
	{
		m_GameObject = gameObject;
	
		m_Component = this;
	
		// Only broadcasts named ChangeMenuPageBroadcast are routed to Listen.
		m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new string[] { "ChangeMenuPageBroadcast" });
		m_BroadcastListenerHelper.Attach();
	}
	
	// Update is called once per frame
	protected virtual void Update()
	{
	}
	
	protected virtual void OnDestroy()
	{
		m_BroadcastListenerHelper.Detach();
	}
	
	// IBroadcastListener
	
	public bool Listen(IBroadcast broadcast)
	{
		if (broadcast.name == "ChangeMenuPageBroadcast")
		{
			ChangeMenuPageBroadcast.Content content = (ChangeMenuPageBroadcast.Content)broadcast.content;
		
			// Disable the current page
			if (content.m_From != null)
			{
				// The outgoing page is told its destination while it is still enabled, and the
				// incoming page is enabled before OnMoveToPage runs.
				content.m_From.OnMoveFromPage(content.m_To);
				content.m_From.Disable();
			}
			
			// Enable the new page
			if (content.m_To != null)
			{
				content.m_To.Enable();
				content.m_To.OnMoveToPage(content.m_From);
			}
		}

	    // Returns false for every broadcast, including one it has just handled.
	    return false;
	}
}
