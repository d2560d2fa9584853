/// <summary>
/// Converts between the stunt mechanisms' float times (seconds) and distances (metres) and the
/// int scores PlayerProgress keeps: hundredths of a second and centimetres, as
/// StuntDataManager.ConvertIntToTimeString and ConvertIntToDistanceString read them.
/// </summary>
public static class PlayerProgressHelper
{
	/// <summary>
	/// In seconds; -1 when the stage has no score yet.
	/// </summary>
	public static float GetCurrentPersonalBestAsTime(uint stunt, uint challenge)
	{
		return ToFloat(PlayerProgress.GetCurrentPersonalBest(stunt, challenge));
	}

	/// <summary>
	/// In metres; -1 when the stage has no score yet.
	/// </summary>
	public static float GetCurrentPersonalBestAsDistance(uint stunt, uint challenge)
	{
		return ToFloat(PlayerProgress.GetCurrentPersonalBest(stunt, challenge));
	}

	// Rounded to the nearest hundredth, e.g. 12.345 s gives 1235.
	public static int ConvertFromTime(float time)
	{
		return StuntRewards.ConvertTime(time);
	}

	public static int ConvertFromDistance(float distance)
	{
		return StuntRewards.ConvertDistance(distance);
	}

	static float ToFloat(int score)
	{
		return score < 0 ? -1.0f : score / 100.0f;
	}
}
