/// <summary>
/// Contract for receivers of broadcasts; WidgetBar implements it explicitly, and every path there
/// returns false.
/// </summary>
public interface IBroadcastListener
{
    bool Listen(IBroadcast broadcast);
}
