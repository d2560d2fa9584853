/// <summary>
/// Carries one Content value per Stunt lifecycle step or exit choice; StuntAudio listens for
/// Completed and Failed.
/// </summary>
public class StuntBroadcast : GenericBroadcast<StuntBroadcast.Content>
{
    public enum Content
    {
        None,
        ExitToMainMenu,
        ExitToGarage,
        ExitToNextChallenge,
        Start,
        Intro,
        Restart,
        Play,
        Completed,
        Failed,
        ExitToNewStunt,
        ExitToFCMenu,
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="StuntBroadcast"/> class.
    /// </summary>
    /// <param name="content">Content.</param>
    public StuntBroadcast(Content content)
    {
        m_Content = content;
    }


} // StuntBroadcast


/// <summary>
/// The content is the new pause flag: true when paused.
/// </summary>
public class PauseStateChangedBroadcast : GenericBroadcast<bool>
{
    public PauseStateChangedBroadcast(bool content)
    {
        m_Content = content;
    }

} // PauseStateChangedBroadcast
