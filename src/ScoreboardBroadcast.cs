/// <summary>
/// Base class for broadcasts from the scoreboard controller 
/// </summary>
public class ScoreboardBroadcast : GenericBroadcast<ScoreboardBroadcast.Content>
{
    /// <summary>
    /// Sent by ScoreboardController at the start and end of the reveal sequence.
    /// </summary>
    public enum Content
    {
        None,

        StartedSequence,

        FinishedSequence
    }

    public ScoreboardBroadcast(ScoreboardBroadcast.Content content) : base(content) { }
}
