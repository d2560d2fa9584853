/// <summary>
/// Broadcast carrying which pause-menu option was chosen, fixed by the constructor.
/// </summary>
public class PauseMenuBroadcast : GenericBroadcast<PauseMenuBroadcast.Content>
{
  public enum Content
  {
    None,
    Continue,
    Restart,
    Settings,
    Garage,
    MainMenu,
  }

  public PauseMenuBroadcast(Content content)
  {
    m_Content = content;
  }
}
