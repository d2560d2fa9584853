/// <summary>
/// Turns the result of one stunt attempt into a reward flag and into display strings for the
/// results screen, and keeps the medal state that screen reads afterwards. DealWith is called once
/// per attempt. It records the result in PlayerProgress and takes one of three paths: a goal, a
/// friend challenge, or a normal stunt challenge. It then passes the chosen flag to
/// RewardHandler.GiveRewards and fills the score, best and viewer-appeal strings.
/// WhatToDoWithSpecialButtonOnResultsScreen reads the medal flags that DealWith left behind, so it
/// must run after DealWith for the same attempt. All state is static and shared across attempts,
/// and the newly-opened-stunt values change only through their setters.
/// </summary>
public static class StuntRewards
{
	private static string m_beststring;
	private static string m_viewerappealscorestring;
	private static string m_viewerappealbeststring;

	/// <summary>
	/// Stays null until the first DealWith call whose measure is distance, time or points, so
	/// scoreString can return null before any attempt.
	/// </summary>
	private static string m_scorestring = null;

	/// <summary>
	/// Medals held before this attempt, read from the personal best before it is updated; only the
	/// normal stunt path sets these, so after a goal or friend challenge they keep the values of
	/// the last normal stunt.
	/// </summary>
	private static bool m_hadpreviouslybeatengold;
	private static bool m_hadpreviouslybeatensilver;
	private static bool m_hadpreviouslybeatenbronze;

	/// <summary>
	/// Set true only for a medal won for the first time in this attempt; DealWith clears all three
	/// at its start and sets at most one of them.
	/// </summary>
	private static bool m_justbeatengold;
	private static bool m_justbeatensilver;
	private static bool m_justbeatenbronze;

	private static int m_newlyOpenedStunt;

	/// <summary>
	/// Any nonzero value makes the results screen offer NEWSTUNTBUTTON, ahead of every medal check.
	/// </summary>
	private static int m_DirectTonewlyOpenedStunt;

	/// <summary>
	/// Set by SetLastPlayWasAFail and cleared at the start of each DealWith.
	/// </summary>
	private static bool m_waslastplayafail;


	public static string scoreString
	{
		get { return m_scorestring; }
	}
	public static string bestString
	{
		get { return m_beststring; }
	}
	public static string viewerAppealScoreString
	{
		get { return m_viewerappealscorestring; }
	}
	public static string viewerAppealBestString
	{
		get { return m_viewerappealbeststring; }
	}

	public static bool hadPreviouslyBeatenGold
	{
		get { return m_hadpreviouslybeatengold; }
	}
	public static bool hadPreviouslyBeatenSilver
	{
		get { return m_hadpreviouslybeatensilver; }
	}
	public static bool hadPreviouslyBeatenBronze
	{
		get { return m_hadpreviouslybeatenbronze; }
	}

	public static bool haveyoujustBeatenGold
	{
		get { return m_justbeatengold; }
	}
	public static bool haveyoujustBeatenSilver
	{
		get { return m_justbeatensilver; }
	}
	public static bool haveyoujustBeatenBronze
	{
		get { return m_justbeatenbronze; }
	}

	public static bool waslastplayafail { get { return m_waslastplayafail; } }


	public static void SetLastPlayWasAFail()
	{
		m_waslastplayafail = true;
	}

	public static void SetNewlyOpenedStunt( int val )
	{
		m_newlyOpenedStunt = val;
	}
	public static int GetNewlyOpenedStunt()
	{
		return m_newlyOpenedStunt;
	}


	public static void SetDirectToNewlyOpenedStunt( int val )
	{
		m_DirectTonewlyOpenedStunt = val;
	}
	public static int GetDirectToNewlyOpenedStunt()
	{
		return m_DirectTonewlyOpenedStunt;
	}



	/// <summary>
	/// Turns seconds into whole hundredths, rounding to nearest for non-negative input, because
	/// adding 0.005 before scaling adds half a hundredth: 2.346 gives 234.6 + 0.5 = 235.1,
	/// truncated to 235, while 2.344 gives 234.9, truncated to 234. The cast truncates toward zero,
	/// so -0.01 gives -0.5 and becomes 0.
	/// </summary>
	public static int ConvertTime(float time)
	{
		int retval = (int)((time + 0.005f) * 100);
		return retval;
	}

	/// <summary>
	/// Same rounding as ConvertTime, applied to distance: 12.349 gives 1234.9 + 0.5 = 1235.4,
	/// truncated to 1235 hundredths.
	/// </summary>
	public static int ConvertDistance(float distance)
	{
		int retval = (int)((distance + 0.005f) * 100);
		return retval;
	}



	/// <summary>
	/// Takes the raw integer result of an attempt; highisgood says whether larger values are
	/// better, and measure chooses how the results are formatted. The flag starts as
	/// R_ANYCHALLENGEFAILED and is replaced only when a path finds something to reward, and each
	/// path makes exactly one GiveRewards call.
	/// </summary>
	public static void DealWith(bool highisgood, int newattempt, Stunt.Measure measure)
	{
		RewardHandler.rewardFlags retval = RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED;

		// Stored first because every path below formats the score string from GetLastPlayResult
		// rather than from newattempt.
		PlayerProgress.SetLastPlayResult(newattempt);

		m_waslastplayafail = false;
		// Cleared every attempt, a goal's or a friend challenge's too, so the results buttons never
		// react to a medal of a previous play.
		m_justbeatenbronze = false;
		m_justbeatensilver = false;
		m_justbeatengold = false;

		if (Game.comp.IsPlayingGoal())
		{
			// is playing the special Goals...
			int selectedgoal = Game.comp.selectedGoal;
			int suc = Goals.GetSuccessCriteria(selectedgoal);

			// Success here follows the goal's own sense of better, not the highisgood argument. A
			// GetHighIsGood value of 1 means a result at or above the criterion wins, and any
			// other value means at or below wins; a result equal to the criterion wins either way.
			int goodsenseofresult = Goals.GetHighIsGood(selectedgoal);

			if (goodsenseofresult == 1) // high value =>win
			{
				if (newattempt >= suc) { retval = RewardHandler.rewardFlags.R_BEATENSTANDARDGOAL; }
			}
			else
			{
				if (newattempt <= suc) { retval = RewardHandler.rewardFlags.R_BEATENSTANDARDGOAL; }
			}

			// Viewer appeal is reset only on failure; a won goal leaves the viewer-appeal strings
			// as the previous attempt left them.
			if (retval != RewardHandler.rewardFlags.R_BEATENSTANDARDGOAL)
			{
				int viewerappealverbose = 0;
				PlayerProgress.SetLastPlayViewerAppealResult(viewerappealverbose);		// "viewer appeal" is zero if the goal has been failed
				m_viewerappealscorestring = string.Empty;
				m_viewerappealbeststring = string.Empty;
			}

			RewardHandler.GiveRewards(retval);
			// Goals keep no personal best on this path, so the best string is blanked.
			m_beststring = string.Empty;

			// If measure matches none of the three cases, the score string keeps its previous
			// value.
			if (measure == Stunt.Measure.distance)
			{
				m_scorestring = StuntDataManager.ConvertIntToDistanceString(PlayerProgress.GetLastPlayResult());
			}
			if (measure == Stunt.Measure.time)
			{
				m_scorestring = StuntDataManager.ConvertIntToTimeString(PlayerProgress.GetLastPlayResult());
			}
			if (measure == Stunt.Measure.points)
			{
				m_scorestring = StuntDataManager.ConvertIntToPointsString(PlayerProgress.GetLastPlayResult());
			}
		}
		else if (Game.comp.IsPlayingFC())
		{
			// is playing a FC...
			if (!Game.comp.LockGarageInFC())
			{
				// When LockGarageInFC is false, the attempt is not judged against any threshold:
				// it always yields R_SETFC and zero viewer appeal.
				retval = RewardHandler.rewardFlags.R_SETFC;

				int viewerappealverbose = 0;
				PlayerProgress.SetLastPlayViewerAppealResult(viewerappealverbose);		// "viewer appeal" is zero because its a FC...
				m_viewerappealscorestring = string.Empty;
				m_viewerappealbeststring = string.Empty;

				RewardHandler.GiveRewards(retval);
				m_beststring = string.Empty;

				if (measure == Stunt.Measure.distance)
				{
					m_scorestring = StuntDataManager.ConvertIntToDistanceString(PlayerProgress.GetLastPlayResult());
				}
				if (measure == Stunt.Measure.time)
				{
					m_scorestring = StuntDataManager.ConvertIntToTimeString(PlayerProgress.GetLastPlayResult());
				}
				if (measure == Stunt.Measure.points)
				{
					m_scorestring = StuntDataManager.ConvertIntToPointsString(PlayerProgress.GetLastPlayResult());
				}
			}
			else
			{
				retval = RewardHandler.rewardFlags.R_FAILEDFC;

				// Judged against the friend challenge threshold using the highisgood argument, and
				// equal counts as beaten. For example, with highisgood false and a threshold of
				// 1250, an attempt of 1250 gives R_BEATENFC and 1251 gives R_FAILEDFC.
				int val = FriendChallengesMenuPage.GetFCThreshold();

				if (highisgood == true)
				{
					if (newattempt >= val) { retval = RewardHandler.rewardFlags.R_BEATENFC; }
				}
				else
				{
					if (newattempt <= val) { retval = RewardHandler.rewardFlags.R_BEATENFC; }
				}

				if (retval != RewardHandler.rewardFlags.R_BEATENFC)
				{
					int viewerappealverbose = 0;
					PlayerProgress.SetLastPlayViewerAppealResult(viewerappealverbose);		// "viewer appeal" is zero if the challenge has been failed
					m_viewerappealscorestring = string.Empty;
					m_viewerappealbeststring = string.Empty;
				}

				RewardHandler.GiveRewards(retval);
				m_beststring = string.Empty;

				if (measure == Stunt.Measure.distance)
				{
					m_scorestring = StuntDataManager.ConvertIntToDistanceString(PlayerProgress.GetLastPlayResult());
				}
				if (measure == Stunt.Measure.time)
				{
					m_scorestring = StuntDataManager.ConvertIntToTimeString(PlayerProgress.GetLastPlayResult());
				}
				if (measure == Stunt.Measure.points)
				{
					m_scorestring = StuntDataManager.ConvertIntToPointsString(PlayerProgress.GetLastPlayResult());
				}
			}

		}
		else
		{
			// Medal status is read from the stored personal best before SetCurrentPersonalBest
			// runs further down, so these flags describe what was held before this attempt. Moving
			// that update above this point would make every first medal look as if it were already
			// held.
			int currentbest = PlayerProgress.GetCurrentPersonalBest(Game.comp.selectedStunt, Game.comp.selectedChallenge);
			bool beatenbronze = StuntDataManager.HasBeatenBronze(Game.comp.selectedStunt, Game.comp.selectedChallenge, currentbest, highisgood);
			bool beatensilver = StuntDataManager.HasBeatenSilver(Game.comp.selectedStunt, Game.comp.selectedChallenge, currentbest, highisgood);
			bool beatengold = StuntDataManager.HasBeatenGold(Game.comp.selectedStunt, Game.comp.selectedChallenge, currentbest, highisgood);
			int bronzehitlevelforthischallenge = StuntDataManager.GetBronzeThresholdForChallenge(Game.comp.selectedStunt, Game.comp.selectedChallenge);
			int silverhitlevelforthischallenge = StuntDataManager.GetSilverThresholdForChallenge(Game.comp.selectedStunt, Game.comp.selectedChallenge);
			int goldhitlevelforthischallenge = StuntDataManager.GetGoldThresholdForChallenge(Game.comp.selectedStunt, Game.comp.selectedChallenge);

			m_hadpreviouslybeatengold = beatengold;
			m_hadpreviouslybeatensilver = beatensilver;
			m_hadpreviouslybeatenbronze = beatenbronze;

			// The garage value acts as a percentage that scales the margin by which the attempt
			// passes the bronze threshold.
			int viewerappealmax = PlayerProgress.m_viewerappealfromGarage;
			int viewerappeal = 0;

			// The margin is measured in the better direction and floored at 0. For example, with
			// highisgood true, a bronze threshold of 2000, an attempt of 5000 and a garage value
			// of 1000, the margin 3000 scales to 3000 * 1000 / 100 = 30000.
			if (highisgood == true) { viewerappeal = newattempt - bronzehitlevelforthischallenge; }
			else { viewerappeal = bronzehitlevelforthischallenge - newattempt; }
			if (viewerappeal < 0) { viewerappeal = 0; }
			viewerappeal = (viewerappeal * viewerappealmax) / 100;
			// The tiers apply in sequence and halve, quarter, sixth and tenth the part above each
			// step. For example, 30000 becomes 15000 + 15000 / 2 = 22500 and stops there. 60000
			// becomes 37500, then 25000 + 12500 / 4 = 28125, and stops because that is under
			// 40000.
			if (viewerappeal > 15000) { viewerappeal = 15000 + ((viewerappeal - 15000) / 2); }
			if (viewerappeal > 25000) { viewerappeal = 25000 + ((viewerappeal - 25000) / 4); }
			if (viewerappeal > 40000) { viewerappeal = 40000 + ((viewerappeal - 40000) / 6); }
			if (viewerappeal > 50000) { viewerappeal = 50000 + ((viewerappeal - 50000) / 10); }

			// Stored for every normal attempt, but recorded as a best only for challenge 3 with
			// gold already held.
			PlayerProgress.SetLastPlayViewerAppealResult(viewerappeal);

			//dealwith viewer appeal (VA) for this challenge...
			if ((Game.comp.selectedChallenge == 3) && (m_hadpreviouslybeatengold == true))
			{
				// Runs before the personal-best update so that R_PROVPRECORDBEAT can become
				// R_PROBOTHRECORDBEAT below when the performance record is beaten too.
				if (PlayerProgress.SetCurrentViewerAppealPersonalBest(Game.comp.selectedStunt, viewerappeal) == true)
				{
					retval = RewardHandler.rewardFlags.R_PROVPRECORDBEAT;
				}
			}

			// Everything below runs only when SetCurrentPersonalBest returns true. Otherwise the
			// flag stays R_ANYCHALLENGEFAILED, or R_PROVPRECORDBEAT from the viewer-appeal check.
			if (PlayerProgress.SetCurrentPersonalBest(Game.comp.selectedStunt, Game.comp.selectedChallenge, newattempt, highisgood) == true)
			{

				// Medals are tested from gold down and only the highest one reached counts, with
				// inclusive thresholds. Challenges 0 to 3 map to the novice, rookie, expert and
				// pro flags, and any other challenge number leaves the flag unchanged.
				if (((newattempt >= goldhitlevelforthischallenge) && (highisgood == true)) ||
					((newattempt <= goldhitlevelforthischallenge) && (highisgood == false)))
				{
					// has gold or better

					if (m_hadpreviouslybeatengold == true)
					{
						// has achieved an improvement on gold

						if (Game.comp.selectedChallenge == 0) { retval = RewardHandler.rewardFlags.R_NOVICEPERFRECORDBEAT; }
						if (Game.comp.selectedChallenge == 1) { retval = RewardHandler.rewardFlags.R_ROOKIEPERFRECORDBEAT; }
						if (Game.comp.selectedChallenge == 2) { retval = RewardHandler.rewardFlags.R_EXPERTPERFRECORDBEAT; }

						if (Game.comp.selectedChallenge == 3)
						{
							// On challenge 3, a viewer-appeal record beaten above turns into the
							// combined flag.
							if (retval == RewardHandler.rewardFlags.R_PROVPRECORDBEAT)
							{
								retval = RewardHandler.rewardFlags.R_PROBOTHRECORDBEAT;
							}
							else
							{
								retval = RewardHandler.rewardFlags.R_PROPERFRECORDBEAT;
							}
						}
					}
					else
					{
						// gold and the first to get this...
						m_justbeatengold = true;

						// The flag records the best medal held before, so a first gold after
						// silver differs from one after only bronze or no medal.
						if (m_hadpreviouslybeatensilver == true)
						{
							if (Game.comp.selectedChallenge == 0) { retval = RewardHandler.rewardFlags.R_NOVICEGOLDBEATENSILVERPREVIOUSLY; }
							if (Game.comp.selectedChallenge == 1) { retval = RewardHandler.rewardFlags.R_ROOKIEGOLDBEATENSILVERPREVIOUSLY; }
							if (Game.comp.selectedChallenge == 2) { retval = RewardHandler.rewardFlags.R_EXPERTGOLDBEATENSILVERPREVIOUSLY; }
							if (Game.comp.selectedChallenge == 3) { retval = RewardHandler.rewardFlags.R_PROGOLDBEATENSILVERPREVIOUSLY; }
						}
						else if (m_hadpreviouslybeatenbronze == true)
						{
							if (Game.comp.selectedChallenge == 0) { retval = RewardHandler.rewardFlags.R_NOVICEGOLDBEATENBRONZEPREVIOUSLY; }
							if (Game.comp.selectedChallenge == 1) { retval = RewardHandler.rewardFlags.R_ROOKIEGOLDBEATENBRONZEPREVIOUSLY; }
							if (Game.comp.selectedChallenge == 2) { retval = RewardHandler.rewardFlags.R_EXPERTGOLDBEATENBRONZEPREVIOUSLY; }
							if (Game.comp.selectedChallenge == 3) { retval = RewardHandler.rewardFlags.R_PROGOLDBEATENBRONZEPREVIOUSLY; }
						}
						else
						{
							if (Game.comp.selectedChallenge == 0) { retval = RewardHandler.rewardFlags.R_NOVICEGOLDBEATENNOTROPHY; }
							if (Game.comp.selectedChallenge == 1) { retval = RewardHandler.rewardFlags.R_ROOKIEGOLDBEATENNOTROPHY; }
							if (Game.comp.selectedChallenge == 2) { retval = RewardHandler.rewardFlags.R_EXPERTGOLDBEATENNOTROPHY; }
							if (Game.comp.selectedChallenge == 3) { retval = RewardHandler.rewardFlags.R_PROGOLDBEATENNOTROPHY; }
						}
					}
				}
				else
				{
					if (((newattempt >= silverhitlevelforthischallenge) && (highisgood == true)) ||
						((newattempt <= silverhitlevelforthischallenge) && (highisgood == false)))
					{
						// has silver

						if (m_hadpreviouslybeatensilver == true)
						{
							// Silver is already held, so no silver reward is given even though the
							// personal best improved.
							retval = RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED;
						}
						else
						{
							m_justbeatensilver = true;

							// i.e. this silver is the first...
							if (m_hadpreviouslybeatenbronze == true)
							{
								if (Game.comp.selectedChallenge == 0) { retval = RewardHandler.rewardFlags.R_NOVICESILVERBEATENBRONZEPREVIOUSLY; }
								if (Game.comp.selectedChallenge == 1) { retval = RewardHandler.rewardFlags.R_ROOKIESILVERBEATENBRONZEPREVIOUSLY; }
								if (Game.comp.selectedChallenge == 2) { retval = RewardHandler.rewardFlags.R_EXPERTSILVERBEATENBRONZEPREVIOUSLY; }
								if (Game.comp.selectedChallenge == 3) { retval = RewardHandler.rewardFlags.R_PROSILVERBEATENBRONZEPREVIOUSLY; }
							}
							else
							{
								if (Game.comp.selectedChallenge == 0) { retval = RewardHandler.rewardFlags.R_NOVICESILVERBEATENNOTROPHY; }
								if (Game.comp.selectedChallenge == 1) { retval = RewardHandler.rewardFlags.R_ROOKIESILVERBEATENNOTROPHY; }
								if (Game.comp.selectedChallenge == 2) { retval = RewardHandler.rewardFlags.R_EXPERTSILVERBEATENNOTROPHY; }
								if (Game.comp.selectedChallenge == 3) { retval = RewardHandler.rewardFlags.R_PROSILVERBEATENNOTROPHY; }
							}
						}
					}
					else
					{
						if (((newattempt >= bronzehitlevelforthischallenge) && (highisgood == true)) ||
							((newattempt <= bronzehitlevelforthischallenge) && (highisgood == false)))
						{
							// has bronze
							if (m_hadpreviouslybeatenbronze == true)
							{
								retval = RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED;
							}
							else
							{
								m_justbeatenbronze = true;
								// i.e. this bronze is the first
								if (Game.comp.selectedChallenge == 0) { retval = RewardHandler.rewardFlags.R_NOVICEBRONZEBEATEN; }
								if (Game.comp.selectedChallenge == 1) { retval = RewardHandler.rewardFlags.R_ROOKIEBRONZEBEATEN; }
								if (Game.comp.selectedChallenge == 2) { retval = RewardHandler.rewardFlags.R_EXPERTBRONZEBEATEN; }
								if (Game.comp.selectedChallenge == 3) { retval = RewardHandler.rewardFlags.R_PROBRONZEBEATEN; }
							}
						}
					}
				}
			}

			// Called once on this path, after all flag choices, with whichever flag remains.
			RewardHandler.GiveRewards(retval);

			if (measure == Stunt.Measure.distance)
			{
				m_scorestring = StuntDataManager.ConvertIntToDistanceString(PlayerProgress.GetLastPlayResult());
				// Read after SetCurrentPersonalBest, so it shows the best including this attempt.
				m_beststring = StuntDataManager.ConvertIntToDistanceString(PlayerProgress.GetCurrentPersonalBest(Game.comp.selectedStunt, Game.comp.selectedChallenge));
			}
			if (measure == Stunt.Measure.time)
			{
				m_scorestring = StuntDataManager.ConvertIntToTimeString(PlayerProgress.GetLastPlayResult());
				m_beststring = StuntDataManager.ConvertIntToTimeString(PlayerProgress.GetCurrentPersonalBest(Game.comp.selectedStunt, Game.comp.selectedChallenge));
			}
			if (measure == Stunt.Measure.points)
			{
				m_scorestring = StuntDataManager.ConvertIntToPointsString(PlayerProgress.GetLastPlayResult());
				m_beststring = StuntDataManager.ConvertIntToPointsString(PlayerProgress.GetCurrentPersonalBest(Game.comp.selectedStunt, Game.comp.selectedChallenge));
			}

			// Cleared first so that, except on challenge 3 with gold held before, the screen gets
			// empty viewer-appeal text; string.Empty + int yields the number's decimal text.
			m_viewerappealscorestring = string.Empty;
			m_viewerappealbeststring = string.Empty;
			if ((Game.comp.selectedChallenge == 3) && (m_hadpreviouslybeatengold == true))
			{
				m_viewerappealscorestring = string.Empty + PlayerProgress.GetLastPlayViewerAppealResult();
				m_viewerappealbeststring = string.Empty + PlayerProgress.GetCurrentViewerAppealPersonalBest(Game.comp.selectedStunt);
			}
		}
	}


	public enum SpecialButtonType
	{
		NOBUTTON,			// when special stunts playing, so as not to cause a state change
		NEXTSTAGEBUTTON,
		NEWSTUNTBUTTON,
		GARAGEBUTTON,
	}

	/// <summary>
	/// Picks the results-screen button from the state left by the latest DealWith, in priority
	/// order: goal play, then a pending newly opened stunt, then a first-time bronze, silver or
	/// gold, else GARAGEBUTTON.
	/// </summary>
	public static SpecialButtonType WhatToDoWithSpecialButtonOnResultsScreen()
	{
		if (Game.comp.IsPlayingGoal())
		{
			return SpecialButtonType.NOBUTTON;
		}

		if (GetDirectToNewlyOpenedStunt() != 0)
		{
			return SpecialButtonType.NEWSTUNTBUTTON;
		}

		// DealWith sets at most one just-beaten flag per attempt, so the bronze, silver, gold
		// order of these checks does not change the outcome.
		if (haveyoujustBeatenBronze == true)
		{
			if (hadPreviouslyBeatenBronze == false)
			{
				return SpecialButtonType.NEXTSTAGEBUTTON;
			}
			else
			{
				return SpecialButtonType.GARAGEBUTTON;
			}
		}

		if (haveyoujustBeatenSilver == true)
		{
			if (hadPreviouslyBeatenSilver == false)
			{
				return SpecialButtonType.NEXTSTAGEBUTTON;
			}
			else
			{
				return SpecialButtonType.GARAGEBUTTON;
			}
		}

		if (haveyoujustBeatenGold == true)
		{
			if (hadPreviouslyBeatenGold == false)
			{
				return SpecialButtonType.NEXTSTAGEBUTTON;
			}
			else
			{
				return SpecialButtonType.GARAGEBUTTON;
			}
		}

		if (RewardHandler.GetLastReward() == RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED)
		{
			return SpecialButtonType.GARAGEBUTTON;
		}

		return SpecialButtonType.GARAGEBUTTON;
	}
}
