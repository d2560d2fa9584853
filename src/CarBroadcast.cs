/// <summary>
/// Broadcast that carries one car event: a reset on the start point, or full damage.
/// </summary>
public class CarBroadcast : GenericBroadcast<CarBroadcast.Content>
{
	public enum Content
	{
		ResetOnStartPoint,
		FullyDamaged,
	}

	public CarBroadcast(Content content)
		: base(content)
	{
	}
}
