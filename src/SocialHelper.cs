/*
 * Builds the message posted to Facebook or Twitter for the current goal or stunt, from Game.comp's
 * selections, the last reward and localised strings. Goal runs give an optional beaten-goal phrase
 * plus the goal title. Stunt runs combine a reward phrase, an optional medal phrase, the stage,
 * the stunt name, a measure word and the personal best. The Facebook text also gets a download
 * line appended after two spaces, and only Twitter can get a live hashtag.
 */
using UnityEngine;

public static class SocialHelper
{
	public enum SocialSite
	{
		FACEBOOK,
		TWITTER,
	}
	
	public static string GetTextToPostOnFacebook()
	{
		return MakeStringToPost(SocialSite.FACEBOOK) + "  " + Dravevia.TextHandler.GetString("downloadnowpostMess");
	}
	
	public static string GetTextToPostOnTwitter()
	{
		return MakeStringToPost(SocialSite.TWITTER);
	}
	
	static string MakeStringToPost(SocialSite type)
	{
		string stringToPost = string.Empty;
		
		// The measure picks the word placed before the personal best; type_ stays empty for any
		// measure other than distance, time or points.
		Stunt.Measure measure;
		
		if(Game.comp.IsPlayingGoal()){
			measure = Goals.GetMeasure(Game.comp.selectedGoal);
		} else {
			measure = StuntDataManager.GetStuntMeasure((int) Game.comp.selectedStunt);	
		}
		 
		string type_ = string.Empty;
		
		if(measure == Stunt.Measure.distance){
			type_ = Dravevia.TextHandler.GetString("socialdistanceMess");
		}

		if(measure == Stunt.Measure.time){
			type_ = Dravevia.TextHandler.GetString("socialtimeMess");
		}

		if(measure == Stunt.Measure.points){
			type_ = Dravevia.TextHandler.GetString("socialscoreMess");
		}
		
		RewardHandler.rewardFlags reward = RewardHandler.GetLastReward();
				
		string stunt = StuntDataManager.GetStuntName((int) Game.comp.selectedStunt);
		
		
		// Goal runs return here. The text starts with the site's beaten-goal phrase only when the
		// last reward is R_BEATENSTANDARDGOAL; otherwise it is just the goal title and a full
		// stop.
		if(Game.comp.IsPlayingGoal())
		{
			string goal = Goals.GetGoalTitleString(Game.comp.selectedGoal);
			
			switch(type)
			{
			case SocialSite.TWITTER:
					
				if(reward == RewardHandler.rewardFlags.R_BEATENSTANDARDGOAL)
				{
					stringToPost = Dravevia.TextHandler.GetString("socialtwittergoalMess");
				}
				break;
				
			case SocialSite.FACEBOOK:
					
				if(reward == RewardHandler.rewardFlags.R_BEATENSTANDARDGOAL)
				{
					stringToPost = Dravevia.TextHandler.GetString("socialfacebookgoalMess");
				}
				break;
			}
			
			stringToPost += goal + ".";
			return stringToPost;
		}
		
		string challenge = string.Empty;
		
		// selectedChallenge values 0 to 3 map to three stages and the pro stage; any other value
		// leaves challenge empty.
		if(Game.comp.selectedChallenge == 0){				
			challenge = Dravevia.TextHandler.GetString("socialstage1Mess");
		}
		
		if(Game.comp.selectedChallenge == 1){				
			challenge = Dravevia.TextHandler.GetString("socialstage2Mess");
		}
		
		if(Game.comp.selectedChallenge == 2){				
			challenge = Dravevia.TextHandler.GetString("socialstage3Mess");
		}

		if(Game.comp.selectedChallenge == 3){				
			challenge = Dravevia.TextHandler.GetString("socialprostageMess");
		}
		
		string performance = PlayerProgress.GetCurrentPersonalBestString(Game.comp.selectedStunt, Game.comp.selectedChallenge);
		
		// Opening phrase per site: a failed challenge gets the no-trophy text, and any of the five
		// record-beat rewards gets the record text. Every other reward, medal rewards included,
		// gets the first text.
		switch(type)
		{
		case SocialSite.TWITTER:
				
			if(reward == RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED)
			{
				stringToPost = Dravevia.TextHandler.GetString("socialtwitternotrophyMess");
			}
			else if(reward == RewardHandler.rewardFlags.R_NOVICEPERFRECORDBEAT || 
				reward == RewardHandler.rewardFlags.R_ROOKIEPERFRECORDBEAT || 
				reward == RewardHandler.rewardFlags.R_EXPERTPERFRECORDBEAT || 
				reward == RewardHandler.rewardFlags.R_PROPERFRECORDBEAT || 
				reward == RewardHandler.rewardFlags.R_PROBOTHRECORDBEAT)
			{
				stringToPost = Dravevia.TextHandler.GetString("socialtwitterrecordMess");
			}
			else
			{
				stringToPost = Dravevia.TextHandler.GetString("socialtwitterfirstMess");
			}
			break;
		
		case SocialSite.FACEBOOK:

			if(reward == RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED)
			{
				stringToPost = Dravevia.TextHandler.GetString("socialfacebooknotrophyMess");
			}
			else if(reward == RewardHandler.rewardFlags.R_NOVICEPERFRECORDBEAT || 
				reward == RewardHandler.rewardFlags.R_ROOKIEPERFRECORDBEAT || 
				reward == RewardHandler.rewardFlags.R_EXPERTPERFRECORDBEAT || 
				reward == RewardHandler.rewardFlags.R_PROPERFRECORDBEAT || 
				reward == RewardHandler.rewardFlags.R_PROBOTHRECORDBEAT)
			{
				stringToPost = Dravevia.TextHandler.GetString("socialfacebookrecordMess");
			}
			else
			{
				stringToPost = Dravevia.TextHandler.GetString("socialfacebookfirstMess");
			}
			break;
		}
					
		// Medal phrases follow the opening phrase, padded with a space on each side. Each reward
		// falls in at most one of the bronze, silver and gold groups, so at most one medal phrase
		// is added.
		if(reward == RewardHandler.rewardFlags.R_NOVICEBRONZEBEATEN ||
			reward == RewardHandler.rewardFlags.R_ROOKIEBRONZEBEATEN ||
			reward == RewardHandler.rewardFlags.R_EXPERTBRONZEBEATEN ||
			reward == RewardHandler.rewardFlags.R_PROBRONZEBEATEN)
		{
			stringToPost += " " + Dravevia.TextHandler.GetString("socialbronzeMess") + " ";
		}	
		
		if(reward == RewardHandler.rewardFlags.R_NOVICESILVERBEATENNOTROPHY ||
			reward == RewardHandler.rewardFlags.R_NOVICESILVERBEATENBRONZEPREVIOUSLY ||
			reward == RewardHandler.rewardFlags.R_ROOKIESILVERBEATENNOTROPHY ||
			reward == RewardHandler.rewardFlags.R_ROOKIESILVERBEATENBRONZEPREVIOUSLY ||
			reward == RewardHandler.rewardFlags.R_EXPERTSILVERBEATENNOTROPHY ||
			reward == RewardHandler.rewardFlags.R_EXPERTSILVERBEATENBRONZEPREVIOUSLY ||
			reward == RewardHandler.rewardFlags.R_PROSILVERBEATENNOTROPHY ||
			reward == RewardHandler.rewardFlags.R_PROSILVERBEATENBRONZEPREVIOUSLY)
		{
			stringToPost += " " + Dravevia.TextHandler.GetString("socialsilverMess") + " ";
		}	
	
		if(reward == RewardHandler.rewardFlags.R_NOVICEGOLDBEATENNOTROPHY ||
			reward == RewardHandler.rewardFlags.R_NOVICEGOLDBEATENBRONZEPREVIOUSLY ||
			reward == RewardHandler.rewardFlags.R_NOVICEGOLDBEATENSILVERPREVIOUSLY ||
			reward == RewardHandler.rewardFlags.R_ROOKIEGOLDBEATENNOTROPHY ||
			reward == RewardHandler.rewardFlags.R_ROOKIEGOLDBEATENBRONZEPREVIOUSLY ||
			reward == RewardHandler.rewardFlags.R_ROOKIEGOLDBEATENSILVERPREVIOUSLY ||
			reward == RewardHandler.rewardFlags.R_EXPERTGOLDBEATENNOTROPHY ||
			reward == RewardHandler.rewardFlags.R_EXPERTGOLDBEATENBRONZEPREVIOUSLY ||
			reward == RewardHandler.rewardFlags.R_EXPERTGOLDBEATENSILVERPREVIOUSLY ||
			reward == RewardHandler.rewardFlags.R_PROGOLDBEATENNOTROPHY ||
			reward == RewardHandler.rewardFlags.R_PROGOLDBEATENBRONZEPREVIOUSLY ||
			reward == RewardHandler.rewardFlags.R_PROGOLDBEATENSILVERPREVIOUSLY)
		{
			stringToPost += " " + Dravevia.TextHandler.GetString("socialgoldMess") + " ";
		}
			
		// Example: on Facebook, reward R_NOVICEBRONZEBEATEN with stage 0 gives the first text and
		// then the bronze text. Then come the stage 1 text, the stunt name and a full stop, then
		// the measure word, the personal best and a full stop; the download line is added after.
		stringToPost += challenge + " " + stunt + ". " + type_ + " " + performance + ".";
		
		// The hashtag is added only to Twitter stunt posts whose selected stunt is Stunt.Id.LIVE.
		if(type == SocialSite.TWITTER && !Game.comp.IsPlayingGoal() && Game.comp.selectedStunt == (uint) Stunt.Id.LIVE)
		{
			stringToPost += " " + Dravevia.TextHandler.GetString("tglivehashtagMess");
		}
		
		return stringToPost;
	}
}
