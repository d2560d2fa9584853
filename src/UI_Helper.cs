using UnityEngine;

/// <summary>
/// OnGUI layout of the older friend-challenge screens (Start_Here, Challenge_List, ...): sizes that
/// double on screens with a side of 800 pixels or more, as Generic_Error's do, and list rows laid out
/// from the row index inside a scrolling window. The row buttons act themselves (select the row and
/// queue the UIBroadcast of their step) and also return whether they were pressed.
/// Not UIHelper, which crops stunt pictures.
/// </summary>
public static class UI_Helper
{
	/// <summary>
	/// Formats the package for a row before its play button's broadcast, e.g.
	/// challenge_formatter.formatCreateChallengePackage; called with the index in
	/// data_structures.CompleteFriendsData of the row's friend (rows count TGSSR_friend_ids).
	/// </summary>
	public static FormatFunction _formatFunction;

	/// <summary>
	/// How far the list is scrolled, in pixels; rows move up by this inside the window.
	/// </summary>
	public static Vector2 scrollPosition = Vector2.zero;

	static bool s_InWindow;

	static float scale { get { return Screen.width >= 800 || Screen.height >= 800 ? 2f : 1f; } }

	public static float xPos { get { return 5f * scale; } }
	public static float yPos { get { return 5f * scale; } }
	public static float width { get { return 160f * scale; } }
	public static float height { get { return 20f * scale; } }
	public static float widthPlus { get { return width * 1.1f; } }
	public static float heightPlus { get { return height * 1.1f; } }
	public static float button_width { get { return width; } }
	public static float button_height { get { return 35f * scale; } }
	public static float button_heightPlus { get { return button_height + 5f * scale; } }
	public static float label_height { get { return height * 0.45f; } }

	// A row: picture | name and two status lines | wins and losses | button.
	static float rowHeight { get { return heightPlus * 3f; } }
	static float nameX { get { return xPos + height * 2.5f; } }
	static float scoreX { get { return nameX + widthPlus; } }
	static float buttonX { get { return scoreX + widthPlus / 2f; } }

	static float RowY(int row)
	{
		float y = yPos + row * rowHeight;
		return s_InWindow ? y - scrollPosition.y : y;
	}

	public static void BeginScrollingWindow()
	{
		s_InWindow = true;
	}

	public static void EndScrollingWindow()
	{
		s_InWindow = false;
	}

	//-------------------------------------------------------------------
	public static void DrawNameLabel(int row, string text)
	{
		GUI.Label(new Rect(nameX, RowY(row), width, height), text);
	}

	public static void DrawStatusLabel1(int row, string text)
	{
		GUI.Label(new Rect(nameX, RowY(row) + height, width, height), text);
	}

	public static void DrawStatusLabel2(int row, string text)
	{
		GUI.Label(new Rect(nameX, RowY(row) + height * 2f, width, height), text);
	}

	public static void DrawPicture(int row, Texture picture)
	{
		if (picture != null)
		{
			GUI.DrawTexture(new Rect(xPos, RowY(row), height * 2f, height * 2f), picture);
		}
	}

	public static void DrawWinsLossesLabels(int row, int wins, int losses)
	{
		GUI.Label(new Rect(scoreX, RowY(row), width / 2f, height), "Wins: " + wins);
		GUI.Label(new Rect(scoreX, RowY(row) + height, width / 2f, height), "Losses: " + losses);
	}

	//-------------------------------------------------------------------
	static bool RowButton(int row, string text)
	{
		return GUI.Button(new Rect(buttonX, RowY(row), button_width, button_height), text);
	}

	static void Queue(UIBroadcast.Content content)
	{
		BroadcastManager.comp.QueueBroadcast(new UIBroadcast(content));
	}

	/// <summary>
	/// Makes the row's challenge the one the next step works on, its data the one the editors fill.
	/// </summary>
	static void SelectChallenge(int row)
	{
		data_structures.challenge_selected = row;
		data_structures.setPlayerandFriendIDs();
		data_structures.challenge_data = (System.Collections.Hashtable)((System.Collections.Hashtable)data_structures.allChallenges[row])["challenge_data"];
	}

	/// <summary>
	/// The player's turn: go and attempt the challenge (Attempt_Challenge reports the result).
	/// </summary>
	public static bool DrawChallengeButton(int row)
	{
		if (!RowButton(row, "Challenge"))
		{
			return false;
		}
		SelectChallenge(row);
		Queue(UIBroadcast.Content.Play);
		return true;
	}

	/// <summary>
	/// Waiting on the friend: flags the challenge as nudged, as the Facebook nudge does.
	/// </summary>
	public static bool DrawNudgeButton(int row)
	{
		if (!RowButton(row, "Nudge"))
		{
			return false;
		}
		SelectChallenge(row);
		data_structures.nudgechallengenumber = row;
		data_structures.setNudgeCurrentChallenge();
		Queue(UIBroadcast.Content.UpdateNudgeStatus);
		return true;
	}

	/// <summary>
	/// A finished challenge the player set: set a new one (Challenge_Again).
	/// </summary>
	public static bool DrawPlayAgainButton(int row)
	{
		if (!RowButton(row, "Play Again"))
		{
			return false;
		}
		SelectChallenge(row);
		Queue(UIBroadcast.Content.PlayAgain);
		return true;
	}

	/// <summary>
	/// The friend asks to be challenged back: set the challenge to send back (Challenge_Back).
	/// </summary>
	public static bool DrawReChallengeButton(int row)
	{
		if (!RowButton(row, "Challenge Back"))
		{
			return false;
		}
		SelectChallenge(row);
		Queue(UIBroadcast.Content.ChallengeBack);
		return true;
	}

	/// <summary>
	/// Creates a challenge with the row's friend: the format function builds the package first.
	/// </summary>
	public static bool DrawPlayButton(int row, string text)
	{
		if (!RowButton(row, text))
		{
			return false;
		}
		data_structures.friend_selected = row;
		if (_formatFunction != null)
		{
			_formatFunction(data_structures.CompleteFriendsData.FindIndex(f => f.id == System.Convert.ToUInt64(data_structures.TGSSR_friend_ids[row])));
		}
		Queue(UIBroadcast.Content.CreateAChallenge);
		return true;
	}

	/// <summary>
	/// The row's friend is already challenged: show the challenge list.
	/// </summary>
	public static bool DrawGotoChallengeButton(int row, string text)
	{
		if (!RowButton(row, text))
		{
			return false;
		}
		data_structures.friend_selected = row;
		Queue(UIBroadcast.Content.ShowChallenges);
		return true;
	}

	/// <summary>
	/// Below the list window: fetches the challenge list again.
	/// </summary>
	public static bool DrawRefreshButton()
	{
		float y = Screen.height - button_height - yPos;
		if (!GUI.Button(new Rect(xPos, y, button_width, button_height), "Refresh"))
		{
			return false;
		}
		Queue(UIBroadcast.Content.RefreshChallengeList);
		return true;
	}
}
