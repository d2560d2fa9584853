/*
 * Base for menu pages chained through m_Next and m_Previous. PreviousPage, NextPage and GoToPage
 * only queue a ChangeMenuPageBroadcast naming this page and the target, and the actual switch is
 * left to whatever handles that broadcast. Enable and Disable toggle the GameObject, the root's
 * hidden state and any listener helper together. The base Listen asserts, so a page that
 * subscribes must override it.
 */
using UnityEngine;

public abstract class NewMenuPage : CustomMonoBehaviour, IBroadcastListener
{
  protected NuiRoot m_Root;
  public bool m_RequiresBackButton;
  public NewMenuPage m_Next;
  public NewMenuPage m_Previous;


  public NuiRoot root
  {
    get
    {
      return m_Root;
    }
  }

  protected override void Awake()
  {
    // Built in Awake so m_Root exists before Start calls Disable, which reads it.
    m_Root = NuiRoot.Create("menu page root", transform);
    base.Awake();
  }

  protected virtual void Start()
  {
    Disable();
  }

  protected virtual void PreviousPage()
  {
    NewMenuPage currentPage = this;
    // A null m_Previous is passed on unchanged as the target.
    NewMenuPage nextPage = m_Previous;

    ChangeMenuPageBroadcast.Content content = new ChangeMenuPageBroadcast.Content(currentPage, nextPage);

    BroadcastManager.comp.QueueBroadcast(new ChangeMenuPageBroadcast(content));
  }

  protected virtual void NextPage()
  {
    NewMenuPage currentPage = this;
    NewMenuPage nextPage = m_Next;

    ChangeMenuPageBroadcast.Content content = new ChangeMenuPageBroadcast.Content(currentPage, nextPage);

    BroadcastManager.comp.QueueBroadcast(new ChangeMenuPageBroadcast(content));
  }

  protected virtual void GoToPage(NewMenuPage page)
  {
    NewMenuPage currentPage = this;
    NewMenuPage nextPage = page;

    ChangeMenuPageBroadcast.Content content = new ChangeMenuPageBroadcast.Content(currentPage, nextPage);

    BroadcastManager.comp.QueueBroadcast(new ChangeMenuPageBroadcast(content));
  }

  protected virtual void Update()
  {
  }

  protected virtual void OnDestroy()
  {
    if (m_BroadcastListenerHelper != null)
    {
      m_BroadcastListenerHelper.Detach();
    }
  }

  public virtual void Enable()
  {
    gameObject.active = true;
    
    m_Root.hiddenRecursive = false;

    if (m_BroadcastListenerHelper != null)
    {
      m_BroadcastListenerHelper.Attach();
    }
  }

  public virtual void Disable()
  {
    // The GameObject is deactivated last, reversing the order used in Enable.
    m_Root.hiddenRecursive = true;
    
    if (m_BroadcastListenerHelper != null)
    {
      m_BroadcastListenerHelper.Detach();
    }

    gameObject.active = false;
  }

  public virtual void OnMoveFromPage(NewMenuPage nextPage)
  {
  }

  public virtual void OnMoveToPage(NewMenuPage previousPage)
  {
  }

  public virtual bool Listen(IBroadcast broadcast)
  {
    Dev.Assert(false);
    return false;
  }
}
