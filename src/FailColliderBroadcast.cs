/// <summary>
/// Broadcast whose single content value, ColliderHit, signals a fail-zone hit.
/// </summary>
public class FailColliderBroadcast : GenericBroadcast<FailColliderBroadcast.Content> {

	public enum Content{
		ColliderHit
	}

	public FailColliderBroadcast( FailColliderBroadcast.Content content ) : base( content ){

	}

}
