/// <summary>
/// A parameterless event signature used by popups.
/// </summary>
public delegate void EventHandler();
