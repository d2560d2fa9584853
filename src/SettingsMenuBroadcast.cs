/// <summary>
/// Message the settings menu queues when it opens or closes.
/// </summary>
public class SettingsMenuBroadcast : GenericBroadcast<SettingsMenuBroadcast.Content>
{
    public enum Content
    {
        Opened,
        Closed,
        None
    }

    public SettingsMenuBroadcast(Content content) : base(content) {}
}
