/*
 * Message the widget bar queues when its back or get-more buttons are pressed.
 */
using Dravevia;

public class WidgetBarBroadcast : GenericBroadcast<WidgetBarBroadcast.Content>
{
    public enum Content
    {
        GetMorePermits,
        GetMoreCoins,
        GetMoreDollars,
        Back
    };

    public WidgetBarBroadcast(Content content) : base(content)
    {

    }
}
