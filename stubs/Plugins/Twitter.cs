// Stands in for the Twitter plugin (TwitterAndroid): the login dialog signs in the local user of
// social-user.json on a later frame; posts are recorded in StandIn.Recorded.
using StandIn;

public static class TwitterAndroid
{
	static bool s_LoggedIn;

	public static void init(string consumerKey, string consumerSecret)
	{
	}

	public static void showLoginDialog()
	{
		Plugin.Later(() => s_LoggedIn = true);
	}

	public static void logout()
	{
		s_LoggedIn = false;
	}

	public static bool isLoggedIn()
	{
		return s_LoggedIn;
	}

	public static void postUpdate(string update)
	{
		Recorded.Add("twitter post by {0}: {1}", SocialUser.Name, update);
	}

	public static void postUpdateWithImage(string update, byte[] image)
	{
		Recorded.Add("twitter post by {0}: {1} [{2} bytes]", SocialUser.Name, update, image.Length);
	}
}
