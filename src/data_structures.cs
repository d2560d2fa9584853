/*
 * Holds the client's shared game state in static fields: the player's identity, friend data,
 * downloaded challenges and loaded profile pictures. It also offers static helpers that read and
 * update challenges. Each downloaded challenge in allChallenges is a Hashtable carrying
 * "player_id", "friend_id" and a nested "challenge_data" Hashtable. Most helpers first select the
 * entry at challenge_selected and rebind all_challenge_data and challenge_data to it, so later
 * writes go straight into that entry. The update helpers change fields such as state, wins, losses
 * and nudge, copy values from FriendChallengesMenuPage, and then pass the entry's player and
 * friend ids to challenge_formatter to build a package, so challenge_selected must point at the
 * right entry before any of them is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class data_structures:MonoBehaviour{
	/// <summary>
	/// Ids of the challenge last recorded by setPlayerandFriendIDs;
	/// setChallengeNumberFromPlayerandFriendIDs searches allChallenges for the entry carrying this
	/// same pair.
	/// </summary>
	public static ulong currentChallenge_player_id;
	public static ulong currentChallenge_friend_id;
	private static FBPictureLoadedEventHandler kp;
	/// <summary>
	/// Starts with an empty delegate so addFacebookPicture can raise it without a null check even
	/// when nothing has subscribed.
	/// </summary>
	public static event FBPictureLoadedEventHandler onFBPictureLoaded = delegate{};
	
	//--Variables for this client
	//Information about user
	public static ulong player_id = 12345;	
	public static string player_idJSON = "This is the player_id package";
	public static string first_name = "John";
	public static string last_name = "Smith";
	public static string appAccessToken = "12345";
	
	//Information about us and our friends
	public static Hashtable friends_list = new Hashtable();
	
	public static ArrayList friend_ids = new ArrayList();
	public static string player_id_plus_friendsListJSON = "This is the player_id + their friendslist package";
	/// <summary>
	/// getChallengerName looks names up with the id cast to string, so entries are expected under
	/// string keys.
	/// </summary>
	public static Hashtable friends_names = new Hashtable();
	public static ArrayList TGSSR_friend_ids = new ArrayList();
	//-------
	
	
	//Information about the challenges that we have uploaded
	public static ulong challengee_id = 123456;	
	
	
	
	/// <summary>
	/// Start seeds this table with zeroed fields, but most helpers below rebind the field to the
	/// nested table of a selected allChallenges entry, so after any of them it aliases that entry
	/// rather than a separate copy.
	/// </summary>
	public static Hashtable challenge_data = new Hashtable();
	public static string challenge_dataJSON = "This is challenge data package";
	
	public static string challenge_player_id_plus_friend_idJSON = "This is the player id and friend id package";
	
	
	//Information about the challenges that have been downloaded
	public static ArrayList allChallenges = new ArrayList();
	/// <summary>
	/// Holds the whole selected entry (its ids plus the nested "challenge_data" table) and is
	/// rebound by the same helpers that rebind challenge_data.
	/// </summary>
	public static Hashtable all_challenge_data = new Hashtable();
	
	
	//Store pictures
	public static Hashtable allPictures = new Hashtable();
	
	public enum States{None=0,ChallengeSet=1,ChallengeAttempted=2,ChallengedBack=3,ChallengeComplete=4};
	/// <summary>
	/// The same states as the older challenge screens name them.
	/// </summary>
	public enum states{STATE_NOT_READY=0,CHALLENGE=1,CHALLENGE_BACK=2,NEED_NEW_CHALLENGE=3,WIN_LOSE=4};
	
	public static List<UnifiedFriendsData> CompleteFriendsData=new List<UnifiedFriendsData>();
	public static bool bootCheck = false;
	public static int numToPlay = 0;
	public static List<SortableChallengeData> sortableChallengeData = new List<SortableChallengeData>();
	
	public class UnifiedFriendsData{
		public string name;
		public ulong id;
		public bool activeChallenge;
		public bool weHaveZalneRen;
		public int status;
		public int challengeNumber;	
		public int nudgeStatus;
	}
	
	public class SortableChallengeData{
		public Hashtable allChallengeData;
		public bool play;
		public bool nudge;
	}
	
	public delegate void FBPictureLoadedEventHandler(ulong id);
	
	/// <summary>
	/// Indexed by the same challenge number as allChallenges; an index of 500 or more throws
	/// IndexOutOfRangeException, and beat and fail read it to decide which counter to raise.
	/// </summary>
	public static bool[] my_challenge = new bool[500];	//default to false
	/// <summary>
	/// Index into allChallenges used by the helpers that act on the current challenge; ArrayList
	/// throws ArgumentOutOfRangeException if it is negative or not below allChallenges.Count.
	/// </summary>
	public static int challenge_selected = 0;
	public static int nudgechallengenumber = 0;
	public static string delete_challengeJSON = "This is used to delete a challenge";
	
	public static int friend_selected = 0;
	public static ulong random_challengerid = 0;
	
	public static string nudge_dataJSON = "This is a nudge package";
	

	/// <summary>
	/// Hashtable.Add throws ArgumentException for a key already present, so this seeding expects
	/// challenge_data to lack these keys; running it again on the same table would throw.
	/// </summary>
	void Start() {
		//Wins
		challenge_data.Add("wins",0);
		//Losses
		challenge_data.Add("losses",0);
		//State
		challenge_data.Add("state",0);
		//stunt number
		challenge_data.Add("stunt_number",0);
		
		//car class
		challenge_data.Add("car_class",0);
		//chassis
		challenge_data.Add("chassis",0);
		//engine
		challenge_data.Add("engine",0);
		//wheels
		challenge_data.Add("wheels",0);
		//roof
		challenge_data.Add("roof",0);
		//rear
		challenge_data.Add("rear",0);
		//front
		challenge_data.Add("front",0);
		//sides
		challenge_data.Add("sides",0);
		//brakes
		challenge_data.Add("brakes",0);
		
		//Target
		challenge_data.Add("target",0);
	}
	
	public static void  beatCurrentChallenge (){
		//Get challenge from array
		all_challenge_data = (Hashtable)allChallenges[challenge_selected];
		// Rebinding challenge_data to the entry's nested table means the state and counter writes
		// below change the entry inside allChallenges in place.
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
		
		
		//Get challenge state, Increament and write to challenges
		int state = Convert.ToInt32(challenge_data["state"]);
		// State rises on every beat whatever the ownership, e.g. 1 becomes 2.
		state++;
		challenge_data["state"]=state;
		
		//Get challenge win write to challenges if this is our challenge
		if(my_challenge[challenge_selected]){
			int wins = Convert.ToInt32(challenge_data["wins"]);
			wins++;
			challenge_data["wins"]=wins;
						
		}else{
			//Get challenge loss write to challenges if this is not our challenge
			int losses = Convert.ToInt32(challenge_data["losses"]);
			losses++;
			challenge_data["losses"]=losses;
		}
		
		//Get player and friend ids for new call
		ulong player_id = Convert.ToUInt64(all_challenge_data["player_id"]);
		// Convert.ToUInt64 returns 0 for a missing id, because the Hashtable indexer yields null
		// for an absent key.
		ulong friend_id = Convert.ToUInt64(all_challenge_data["friend_id"]);
		
		//format publish
		string s = challenge_formatter.formatUpdateChallengePackage(player_id,friend_id);

	}
	public static void failCurrentChallenge(){
		//Get challenge from array
		all_challenge_data = (Hashtable)allChallenges[challenge_selected];
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
		
		
		//Get challenge state, Increament and write to challenges
		int state = Convert.ToInt32(challenge_data["state"]);
		state++;
		challenge_data["state"]=state;

		// Mirror of beatCurrentChallenge: with my_challenge true a failure raises "losses",
		// otherwise "wins".
		if(my_challenge[challenge_selected]){
			//Get challenge loss write to challenges if this is our challenge
			int losses = Convert.ToInt32(challenge_data["losses"]);
			losses++;
			challenge_data["losses"]=losses;
		}else{
			int wins = Convert.ToInt32(challenge_data["wins"]);
			wins++;
			challenge_data["wins"]=wins;
		}
		
		//Get player and friend ids for new call
		ulong player_id = Convert.ToUInt64(all_challenge_data["player_id"]);
		ulong friend_id = Convert.ToUInt64(all_challenge_data["friend_id"]);
		
		//format and publish
		string s = challenge_formatter.formatUpdateChallengePackage(player_id,friend_id);
	}
	
	/// <summary>
	/// Builds the delete package from the selected entry's ids but leaves the entry and its fields
	/// in allChallenges unchanged.
	/// </summary>
	public static void deleteCurrentChallenge(){
		//Get challenge from array
		all_challenge_data = (Hashtable)allChallenges[challenge_selected];
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
		
		
		//Get player and friend ids for new call
		ulong player_id = Convert.ToUInt64(all_challenge_data["player_id"]);
		ulong friend_id = Convert.ToUInt64(all_challenge_data["friend_id"]);
		
		//format and publish
		string s = challenge_formatter.formatDeleteChallengePackage(player_id,friend_id);
	}

	public static void pendingDeleteCurrentChallenge(int state){
		//Get challenge from array
		all_challenge_data = (Hashtable)allChallenges[challenge_selected];
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
		
		
		// Overwrites the state with the caller's value instead of incrementing it, then goes
		// through the update package rather than the delete one.
		challenge_data["state"]=state;
		
		//Get player and friend ids for new call
		ulong player_id = Convert.ToUInt64(all_challenge_data["player_id"]);
		ulong friend_id = Convert.ToUInt64(all_challenge_data["friend_id"]);
		
		//format and publish
		string s = challenge_formatter.formatUpdateChallengePackage(player_id,friend_id);
	}
	
	public static void setNudgeCurrentChallenge(){
		//Get challenge from array
		all_challenge_data = (Hashtable)allChallenges[challenge_selected];
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
		
		
		// Sets the nudge flag to 1; setChallengeDataForResend, setnewChallenge,
		// setnewChallengeFromCurrentFC and setConcedeChallenge each reset it to 0.
		challenge_data["nudge"]=1;
		
		//Get player and friend ids for new call
		ulong player_id = Convert.ToUInt64(all_challenge_data["player_id"]);
		ulong friend_id = Convert.ToUInt64(all_challenge_data["friend_id"]);
		
		//format publish
		string s = challenge_formatter.formatUpdateChallengePackage(player_id,friend_id);
	}

	/// <summary>
	/// Reads by explicit index instead of challenge_selected, yet still rebinds all_challenge_data
	/// and challenge_data as a side effect, so a later write through challenge_data lands in this
	/// entry; the other getters behave the same.
	/// </summary>
	public static int getChallengeState(int challengeNum){
		all_challenge_data = (Hashtable)allChallenges[challengeNum];
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
		
		// Convert.ToInt32 turns a missing key (null) into 0, so an entry without "state" reads as
		// state 0.
		return Convert.ToInt32(challenge_data["state"]);
	}
	
	public static int getChallengeWins(int challengeNum){
		all_challenge_data = (Hashtable)allChallenges[challengeNum];
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
		
		return Convert.ToInt32(challenge_data["wins"]);
	}
	
	public static int getChallengeLosses(int challengeNum){
		all_challenge_data = (Hashtable)allChallenges[challengeNum];
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
		
		return Convert.ToInt32(challenge_data["losses"]);
	}
	
	public static int getChallengeStuntNum(int challengeNum){
		all_challenge_data = (Hashtable)allChallenges[challengeNum];
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
		
		// Reads "CurrentStuntNum", the key setnewChallenge and setnewChallengeFromCurrentFC write,
		// not the "stunt_number" key seeded in Start.
		return Convert.ToInt32(challenge_data["CurrentStuntNum"]);
	}

	/// <summary>
	/// Only all_challenge_data is rebound here; challenge_data keeps whatever table it referenced
	/// before.
	/// </summary>
	public static void setPlayerandFriendIDs(){
		all_challenge_data = (Hashtable)allChallenges[challenge_selected];
		currentChallenge_player_id = Convert.ToUInt64(all_challenge_data["player_id"]);
		currentChallenge_friend_id = Convert.ToUInt64(all_challenge_data["friend_id"]);
	}
	
	/// <summary>
	/// Returns false as soon as any challenge with a non-zero state has fid as either player or
	/// friend; state-0 entries are skipped. Example: an entry with state 0 and friend_id 42 still
	/// leaves 42 free, while the same entry at state 1 makes it return false. An empty
	/// allChallenges returns true.
	/// </summary>
	public static bool checkFriendNotChallenged(ulong fid){
		for(int c=0;c<allChallenges.Count;c++){
				Hashtable hash = (Hashtable)allChallenges[c];
				Hashtable data = (Hashtable)hash["challenge_data"];
				int state = Convert.ToInt32(data["state"]);
				
				if(state!=0){
					if(Convert.ToUInt64(hash["player_id"])== fid){
							return false;
					}
					if(Convert.ToUInt64(hash["friend_id"])== fid){
							return false;
					}
				}
		}
		
		return true;
	}
			
		

	
	//Facebook function
	public static void addFacebookPicture(Texture picTex, ulong id){
		// A second texture for an id already cached is ignored and raises no event, so subscribers
		// hear about each id once while it stays in allPictures.
		if(retrieveFacebookPicture(id)==null){
			allPictures.Add(id,picTex);
			onFBPictureLoaded(id);
		}
	}

	//Retrieve
	public static Texture retrieveFacebookPicture(ulong id){
		// The indexer returns null for an unknown id, which addFacebookPicture uses as its
		// not-yet-loaded test; keys are boxed ulong, so a lookup with an int or long of the same
		// value misses.
		return (Texture)allPictures[id];
	}

	//Get if this is my challenge
	public static bool getIsThisMyChallenge(int challenge_number){
		Hashtable hash = (Hashtable)allChallenges[challenge_number];
		ulong p_id = Convert.ToUInt64(hash["player_id"]);
		// Compares the entry's setter with the static player_id; this check is independent of the
		// my_challenge flags used by beat and fail.
		if(p_id == player_id){
			return true;
		}
		return false;
	}
	
	//Get friend names from list
	public static string getChallengerName(int challenge_number)
	{
		Hashtable hash = (Hashtable)allChallenges[challenge_number];
		ulong p_id = Convert.ToUInt64(hash["player_id"]);
		// The name returned is the other party's: friend_id when we set the challenge, player_id
		// when a friend did.
		if(p_id == player_id){
			if(friends_names.Contains((string)hash["friend_id"])){
				return (string)friends_names[hash["friend_id"]];
			}else{
				// On a miss it asks Facebook_FC.comp to fetch the name and falls through to return
				// "-", so callers see "-" until friends_names gains that key.
				Facebook_FC.comp.GetRandomChallengerNamePostCreate((string)hash["friend_id"]);
			}
		}else{
			if(friends_names.Contains((string)hash["player_id"])){
				return (string)friends_names[hash["player_id"]];
			}else{
			Facebook_FC.comp.GetRandomChallengerNamePostCreate((string)hash["player_id"]);

			}
		}
		
		return "-";
	}
	
	/// <summary>
	/// Overwrites state, wins, losses and "CurrentThreshold" with the arguments, copies the Last*
	/// values from FriendChallengesMenuPage, clears the nudge flag, then builds an update package
	/// from the selected entry's ids.
	/// </summary>
	public static void setChallengeDataForResend(int state, int threshold, int wins, int losses){
		//Get challenge from array
		all_challenge_data = (Hashtable)allChallenges[challenge_selected];
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
		
		
		challenge_data["state"]=state;
		
		challenge_data["wins"]=wins;
		challenge_data["losses"]=losses;
		
		
		
		challenge_data["CurrentThreshold"]=threshold;
		
		challenge_data["LastStuntNum"] = (int)FriendChallengesMenuPage.GetFCLastStuntNum();
		challenge_data["LastStuntStage"] = (int)FriendChallengesMenuPage.GetFCLastStuntStage();
		challenge_data["LastCoinsreward"] = (int)FriendChallengesMenuPage.GetFCLastRewardCoins();
		challenge_data["LastDollarsreward"] = (int)FriendChallengesMenuPage.GetFCLastRewardDollars();
		challenge_data["LastThreshold"] = (int)FriendChallengesMenuPage.GetFCLastThreshold();
		challenge_data["LastAttempt"] = (int)FriendChallengesMenuPage.GetFCLastAttempt();
		
		challenge_data["nudge"]=0;
		
		//Get player and friend ids for new call
		ulong player_id = Convert.ToUInt64(all_challenge_data["player_id"]);
		ulong friend_id = Convert.ToUInt64(all_challenge_data["friend_id"]);
		
		//format publish
		string s = challenge_formatter.formatUpdateChallengePackage(player_id,friend_id);
	}
	
	/// <summary>
	/// Unlike the other setters it does not reselect from allChallenges: it fills whichever table
	/// challenge_data references at call time, so the preceding getter or helper decides the
	/// target. The package uses the static player_id and challengee_id, not ids from an entry.
	/// </summary>
	public static void setnewChallenge(int state, int threshold, int wins, int losses){
		//Create a new challenge
		
		challenge_data["carclass"]=(int)FriendChallengesMenuPage.GetFCCarClass();
		challenge_data["CurrentStuntNum"]=(int)FriendChallengesMenuPage.GetFCCurrentStuntNum();
		challenge_data["CurrentStuntStage"]=(int)FriendChallengesMenuPage.GetFCCurrentStuntStage();
		challenge_data["CurrentCoinsreward"]=(int)FriendChallengesMenuPage.GetFCRewardCoins();
		challenge_data["CurrentDollarsreward"]=(int)FriendChallengesMenuPage.GetFCRewardDollars();
		challenge_data["WhichBrakesSelected"]=(int)FriendChallengesMenuPage.GetFCBrakesIndex();
		challenge_data["WhichChassisSelected"]=(int)FriendChallengesMenuPage.GetFCChassisIndex();
		challenge_data["WhichEngineSelected"]=(int)FriendChallengesMenuPage.GetFCEngineIndex();
		challenge_data["WhichFrontSelected"]=(int)FriendChallengesMenuPage.GetFCFrontIndex();
		challenge_data["WhichGearboxSelected"]=(int)FriendChallengesMenuPage.GetFCGearboxIndex();
		challenge_data["WhichRearSelected"]=(int)FriendChallengesMenuPage.GetFCRearIndex();
		challenge_data["WhichRoofSelected"]=(int)FriendChallengesMenuPage.GetFCRoofIndex();
		challenge_data["WhichSidesSelected"]=(int)FriendChallengesMenuPage.GetFCSidesIndex();
		challenge_data["WhichTyresSelected"]=(int)FriendChallengesMenuPage.GetFCTyresIndex();
		
		// Sits between copying the Which*Selected indices and reading the level getters, so the
		// levels are read only after the menu page has set them up from its selections.
		FriendChallengesMenuPage.SetUpLevelsFromSelected();
		
		//WhichXSelected index to level
		challenge_data["brakesLevel"]=(int)FriendChallengesMenuPage.GetBrakesLevel();
		challenge_data["chassisLevel"]=(int)FriendChallengesMenuPage.GetChassisLevel();
		challenge_data["engineLevel"]=(int)FriendChallengesMenuPage.GetEngineLevel();
		challenge_data["frontLevel"]=(int)FriendChallengesMenuPage.GetFrontLevel();
		challenge_data["gearboxLevel"]=(int)FriendChallengesMenuPage.GetGearboxLevel();
		challenge_data["rearLevel"]=(int)FriendChallengesMenuPage.GetRearLevel();
		challenge_data["roofLevel"]=(int)FriendChallengesMenuPage.GetRoofLevel();
		challenge_data["sidesLevel"]=(int)FriendChallengesMenuPage.GetSidesLevel();
		// The tyres level is stored under "wheelsLevel"; anything reading these fields must use
		// these exact key strings.
		challenge_data["wheelsLevel"]=(int)FriendChallengesMenuPage.GetTyresLevel();

		
		challenge_data["state"]=state;
		
		challenge_data["wins"]=wins;
		
		challenge_data["losses"]=losses;
		
		challenge_data["CurrentThreshold"]=threshold;
		
		challenge_data["LastStuntNum"] = (int)FriendChallengesMenuPage.GetFCLastStuntNum();
		challenge_data["LastStuntStage"] = (int)FriendChallengesMenuPage.GetFCLastStuntStage();
		challenge_data["LastCoinsreward"] = (int)FriendChallengesMenuPage.GetFCLastRewardCoins();
		challenge_data["LastDollarsreward"] = (int)FriendChallengesMenuPage.GetFCLastRewardDollars();
		challenge_data["LastThreshold"] = (int)FriendChallengesMenuPage.GetFCLastThreshold();
		challenge_data["LastAttempt"] = (int)FriendChallengesMenuPage.GetFCLastAttempt();
		
		challenge_data["nudge"]=0;
		
		//format publish
		
		
		
		ulong p_id = Convert.ToUInt64(player_id);
		ulong f_id = Convert.ToUInt64(challengee_id);
		
		string s = challenge_formatter.formatUpdateChallengePackage(p_id,f_id);
	}
	
	/// <summary>
	/// Performs the same field writes as setnewChallenge, but the target is the selected
	/// allChallenges entry and the package uses that entry's own player and friend ids.
	/// </summary>
	public static void setnewChallengeFromCurrentFC(int state, int threshold, int wins, int losses){
		//Complete the current challenge and create a new challenge
		
		//Get challenge from array
		all_challenge_data = (Hashtable)allChallenges[challenge_selected];
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
	
		challenge_data["carclass"]=(int)FriendChallengesMenuPage.GetFCCarClass();
		challenge_data["CurrentStuntNum"]=(int)FriendChallengesMenuPage.GetFCCurrentStuntNum();
		challenge_data["CurrentStuntStage"]=(int)FriendChallengesMenuPage.GetFCCurrentStuntStage();
		challenge_data["CurrentCoinsreward"]=(int)FriendChallengesMenuPage.GetFCRewardCoins();
		challenge_data["CurrentDollarsreward"]=(int)FriendChallengesMenuPage.GetFCRewardDollars();
		challenge_data["WhichBrakesSelected"]=(int)FriendChallengesMenuPage.GetFCBrakesIndex();
		challenge_data["WhichChassisSelected"]=(int)FriendChallengesMenuPage.GetFCChassisIndex();
		challenge_data["WhichEngineSelected"]=(int)FriendChallengesMenuPage.GetFCEngineIndex();
		challenge_data["WhichFrontSelected"]=(int)FriendChallengesMenuPage.GetFCFrontIndex();
		challenge_data["WhichGearboxSelected"]=(int)FriendChallengesMenuPage.GetFCGearboxIndex();
		challenge_data["WhichRearSelected"]=(int)FriendChallengesMenuPage.GetFCRearIndex();
		challenge_data["WhichRoofSelected"]=(int)FriendChallengesMenuPage.GetFCRoofIndex();
		challenge_data["WhichSidesSelected"]=(int)FriendChallengesMenuPage.GetFCSidesIndex();
		challenge_data["WhichTyresSelected"]=(int)FriendChallengesMenuPage.GetFCTyresIndex();
		
		FriendChallengesMenuPage.SetUpLevelsFromSelected();
		
		//WhichXSelected index to level
		challenge_data["brakesLevel"]=(int)FriendChallengesMenuPage.GetBrakesLevel();
		challenge_data["chassisLevel"]=(int)FriendChallengesMenuPage.GetChassisLevel();
		challenge_data["engineLevel"]=(int)FriendChallengesMenuPage.GetEngineLevel();
		challenge_data["frontLevel"]=(int)FriendChallengesMenuPage.GetFrontLevel();
		challenge_data["gearboxLevel"]=(int)FriendChallengesMenuPage.GetGearboxLevel();
		challenge_data["rearLevel"]=(int)FriendChallengesMenuPage.GetRearLevel();
		challenge_data["roofLevel"]=(int)FriendChallengesMenuPage.GetRoofLevel();
		challenge_data["sidesLevel"]=(int)FriendChallengesMenuPage.GetSidesLevel();
		challenge_data["wheelsLevel"]=(int)FriendChallengesMenuPage.GetTyresLevel();

		
		challenge_data["state"]=state;
		
		challenge_data["wins"]=wins;
		
		challenge_data["losses"]=losses;
		
		challenge_data["CurrentThreshold"]=threshold;
		
		challenge_data["LastStuntNum"] = (int)FriendChallengesMenuPage.GetFCLastStuntNum();
		challenge_data["LastStuntStage"] = (int)FriendChallengesMenuPage.GetFCLastStuntStage();
		challenge_data["LastCoinsreward"] = (int)FriendChallengesMenuPage.GetFCLastRewardCoins();
		challenge_data["LastDollarsreward"] = (int)FriendChallengesMenuPage.GetFCLastRewardDollars();
		challenge_data["LastThreshold"] = (int)FriendChallengesMenuPage.GetFCLastThreshold();
		challenge_data["LastAttempt"] = (int)FriendChallengesMenuPage.GetFCLastAttempt();
		
		challenge_data["nudge"]=0;
		
		//format publish
		ulong p_id = Convert.ToUInt64(all_challenge_data["player_id"]);
		ulong f_id = Convert.ToUInt64(all_challenge_data["friend_id"]);
		
		string s = challenge_formatter.formatUpdateChallengePackage(p_id,f_id);
	}
	
	/// <summary>
	/// Like setChallengeDataForResend, except that "CurrentThreshold" is left untouched.
	/// </summary>
	public static void setConcedeChallenge(int state, int wins, int losses){
		//Get challenge from array
		all_challenge_data = (Hashtable)allChallenges[challenge_selected];
		challenge_data = (Hashtable)all_challenge_data["challenge_data"];
	
		challenge_data["state"]=state;
		
		challenge_data["wins"]=wins;
		
		challenge_data["losses"]=losses;
	
		
		challenge_data["LastStuntNum"] = (int)FriendChallengesMenuPage.GetFCLastStuntNum();
		challenge_data["LastStuntStage"] = (int)FriendChallengesMenuPage.GetFCLastStuntStage();
		challenge_data["LastCoinsreward"] = (int)FriendChallengesMenuPage.GetFCLastRewardCoins();
		challenge_data["LastDollarsreward"] = (int)FriendChallengesMenuPage.GetFCLastRewardDollars();
		challenge_data["LastThreshold"] = (int)FriendChallengesMenuPage.GetFCLastThreshold();
		challenge_data["LastAttempt"] = (int)FriendChallengesMenuPage.GetFCLastAttempt();
		
		challenge_data["nudge"]=0;
		
		//format and publish
		ulong pid = Convert.ToUInt64(all_challenge_data["player_id"]);
		ulong fid = Convert.ToUInt64(all_challenge_data["friend_id"]);
		
		string s = challenge_formatter.formatUpdateChallengePackage(pid,fid);
	}

	/// <summary>
	/// A player_id still at its default 12345 counts as not logged in, and so does an empty
	/// friends_list.
	/// </summary>
	public static bool haveWeLoggedIn(){
		
		if(data_structures.player_id == 12345)
			return false;
		
		if(data_structures.friends_list.Count == 0)
			return false;
		
		return true;
			
	}

	/// <summary>
	/// Sets challenge_selected to the first entry whose ids match the pair saved by
	/// setPlayerandFriendIDs, so it follows the same challenge even if its position in
	/// allChallenges changed; with no match challenge_selected keeps its old value.
	/// </summary>
	public static void setChallengeNumberFromPlayerandFriendIDs(){
		
		for(int c=0;c<allChallenges.Count;c++){
				Hashtable hash = (Hashtable)allChallenges[c];
				ulong p_id = Convert.ToUInt64(hash["player_id"]);
				ulong f_id = Convert.ToUInt64(hash["friend_id"]);

				if(p_id == data_structures.currentChallenge_player_id 
					&& f_id == data_structures.currentChallenge_friend_id)
				{
						challenge_selected = c;
						break;
				}
					
		}
				
	}
}	
