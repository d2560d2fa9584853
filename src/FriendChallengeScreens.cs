using UnityEngine;

/// <summary>
/// The older friend-challenge screens, all OnGUI components on this object: shows one at a time,
/// from Start_Here, switching to the screen of each step as its UIBroadcast goes by. Sends and
/// server calls stay with the screens and Controller.
/// </summary>
public class FriendChallengeScreens : CustomMonoBehaviour, IBroadcastListener
{
	protected override void Awake()
	{
		base.Awake();
		Show(typeof(Start_Here));
	}

	void Start()
	{
		broadcasts = new string[] { "UIBroadcast" };
		listenToBroadcasts = true;
	}

	bool IBroadcastListener.Listen(IBroadcast broadcast)
	{
		switch ((int)broadcast.content)
		{
			case (int)UIBroadcast.Content.ChallengeAFriend:
				Show(typeof(Facebook_Or_Random));
				break;
			case (int)UIBroadcast.Content.ChallengeFacebookFriend:
				Show(typeof(Challenge_A_Friend_List));
				break;
			case (int)UIBroadcast.Content.ShowChallenges:
				Show(typeof(Challenge_List));
				break;
			case (int)UIBroadcast.Content.ChallengeCreated:
				Show(typeof(Send_Challenge));
				break;
			case (int)UIBroadcast.Content.Play:
				Show(typeof(Attempt_Challenge));
				break;
			case (int)UIBroadcast.Content.PlayAgain:
				Show(typeof(Challenge_Again));
				break;
			case (int)UIBroadcast.Content.ChallengeBack:
				Show(typeof(Challenge_Back));
				break;
			case (int)UIBroadcast.Content.GenericError:
				Show(typeof(Generic_Error));
				break;
		}
		return false;
	}

	/// <summary>
	/// By exact type, since Challenge_Again and Challenge_Back are Send_Challenge too.
	/// </summary>
	void Show(System.Type screen)
	{
		foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
		{
			if (b != this)
			{
				b.enabled = b.GetType() == screen;
			}
		}
	}
}
