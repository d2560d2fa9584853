/// <summary>
/// Broadcast carrying the page being left and the page being entered; MenuPageManager skips
/// whichever side is null.
/// </summary>
public class ChangeMenuPageBroadcast : GenericBroadcast<ChangeMenuPageBroadcast.Content>
{
	public struct Content
	{
		public NewMenuPage m_From;
		public NewMenuPage m_To;
	
		public Content(NewMenuPage fromPage, NewMenuPage toPage)
		{
			m_From = fromPage;
			m_To = toPage;
		}
	}

	public ChangeMenuPageBroadcast(Content content)
        : base(content)
    {

    }
}
