/// <summary>
/// Sent by PopupBox when a popup opens or closes.
/// </summary>
public class PopupBoxBroadcast : GenericBroadcast<PopupBoxBroadcast.Content>
{
	public enum Action
	{
		Opened = 0,
		Opening = Opened,
		Shown = Opened,
		WillOpen = Opened,
		Closed,
	}

	public class Content
	{
		public Action action;
		public PopupBox popupBox;

		public Content(Action action, PopupBox popupBox)
		{
			this.action = action;
			this.popupBox = popupBox;
		}
	}

	public PopupBoxBroadcast(Content content)
		: base(content)
	{
	}
}
