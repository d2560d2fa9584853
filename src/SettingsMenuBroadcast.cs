/// <summary>
/// Queued by SettingsMenu when the screen opens and when it closes.
/// </summary>
public class SettingsMenuBroadcast : GenericBroadcast<SettingsMenuBroadcast.Content>
{
    public enum Content
    {
        Opened,
        Closed
    }

    public SettingsMenuBroadcast(Content content) : base(content) {}
}
