/*
 * A broadcast that carries a main-menu request: open garage or stunt.
 */
using UnityEngine;

public class MainMenuBroadcast : GenericBroadcast<MainMenuBroadcast.Content>
{
	public enum Content
	{
		OpenGarage,
		OpenStunt
	}

	public MainMenuBroadcast( Content content ) : base( content ) {}
}
