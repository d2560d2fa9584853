/// <summary>
/// Names of broadcasts that listeners register for.
/// </summary>
public static class BroadcastNames
{
	public const string stuntBroadcast = "StuntBroadcast";
}
