/// <summary>
/// Contract for a broadcast: a string name plus untyped content, which WidgetBar.Listen casts to a
/// type chosen by the name.
/// </summary>
public interface IBroadcast
{
    string name { get; }
    object content { get; }
}
