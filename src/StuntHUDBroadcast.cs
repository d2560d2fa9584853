/*
 * Broadcast the stunt HUD queues when pause is tapped or a Hire the Stig pass is used.
 */
using UnityEngine;

public class StuntHUDBroadcast : GenericBroadcast<StuntHUDBroadcast.Content>
{
public enum Content
{
	None,
	Pause,
	HireTheStig
}
public StuntHUDBroadcast(Content content) : base(content)
{}
}
