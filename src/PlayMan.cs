/*
 * Singleton that connects the game to the platform's social service. Awake picks per-platform
 * leaderboard and achievement ids and, on Android, initializes Play Games with saved games
 * enabled. PlayGamesUtility is the single entry for reports: it drops some unauthenticated calls,
 * defers calls made early in a scene, then authenticates or reports by report-type constant. On
 * Android, Start waits for Authenticated before loadgame pulls the cloud save.
 * OnSucessfullyLoadedData writes that save into PlayerPrefs and reloads the game; savegame pushes
 * the local copy up.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using AvoEx;
using UnityEngine.SocialPlatforms;


public class PlayMan : MonoBehaviour
{
	public static PlayMan _instance;

	/// <summary>
	/// When no instance exists, this creates a GameObject and adds PlayMan. That component's Awake
	/// runs during AddComponent and assigns _instance, so the getter returns the new component
	/// rather than null.
	/// </summary>
	public static PlayMan perform{
		get {
			if(_instance ==null)
			{
				GameObject go = new GameObject("PlaygamesManager");
				go.AddComponent<PlayMan>();
			}
			return _instance;
		}
	}
	//report types for each action
	public const string ReportGoals = "start";
	/// <summary>
	/// PlayGamesUtility compares its id against these constants to choose a branch. ReportGoals is
	/// also the default id, so a call with no arguments only authenticates, since Score 0 skips
	/// every goal report.
	/// </summary>
	public const string ReportCars = "reportcar";
	public const string ReportMostMvp = "reportplayedmatch";
	public const string ReportMvp = "reportmvp";
	InterstitialAd interstitial;
	//leaderboard and achievement ids, assigned per platform in Awake
	public string Leaderboard_goals_Id="";
	public	string Leaderboard_mvp_Id="";
	public string Achivement_goal_1_Id="";
	public string Achivement_goal_10_Id="";
	public string Achivement_goal_25_Id="";
	public string Achivement_goal_50_Id="";
	public string Achivement_goal_100_Id="";
	public string Achivement_goal_250_Id="";
	public string Achivement_goal_500_Id="";
	public string Achivement_goal_1000_Id="";
	public string Achivement_goal_2500_Id="";
	public string Achivement_mvp_1_Id="";
	public string Achivement_mvp_25_Id="";
	public string Achivement_mvp_50_Id="";
	public string Achivement_mvp_100_Id="";
	public string Achivement_mvp_500_Id="";
	public string Achivement_car_1_Id="";
	public string Achivement_car_last_Id="";
	public string Achivement_car_all_Id="";

	public int Counter=0;
	/// <summary>
	/// Set only from Authenticate callbacks; istart waits on it before loading the cloud save.
	/// </summary>
	public bool Authenticated;
	/// <summary>
	/// True only after the Android branch of Awake. Every other platform, the editor included,
	/// leaves it false, which skips Play Games activation, the istart coroutine and savegame.
	/// </summary>
	public bool Android; //bool to determine platform

	void Awake()
	{
		// A newer PlayMan replaces the existing one: the old GameObject and component are
		// destroyed and this instance becomes _instance, so only the latest survives across
		// scenes.
		if (_instance != null) {
			Destroy (_instance.gameObject);
			Destroy (_instance);
		}
		_instance = this;
		//initialization to determine platform and getting id for the achievements
		if (Application.platform == RuntimePlatform.Android) {
			// Builds the client configuration and installs it with InitializeInstance; the
			// platform itself is activated later, in the ReportGoals branch of PlayGamesUtility.
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			// enables saving game progress.
			.EnableSavedGames()
			.Build();
			
			CustomLog(" #################", 1);
			PlayGamesPlatform.InitializeInstance (config);
			Android = true;
			Leaderboard_goals_Id = "GPG_LEADERBOARD_GOALS_ID";
			Leaderboard_mvp_Id = "GPG_LEADERBOARD_MVP_ID";
			Achivement_goal_1_Id = "GPG_ACHIEVEMENT_GOAL_1_ID";
			Achivement_goal_10_Id = "GPG_ACHIEVEMENT_GOAL_10_ID";
			Achivement_goal_25_Id = "GPG_ACHIEVEMENT_GOAL_25_ID";
			Achivement_goal_50_Id = "GPG_ACHIEVEMENT_GOAL_50_ID";
			Achivement_goal_100_Id = "GPG_ACHIEVEMENT_GOAL_100_ID";
			Achivement_goal_250_Id = "GPG_ACHIEVEMENT_GOAL_250_ID";
			Achivement_goal_500_Id = "GPG_ACHIEVEMENT_GOAL_500_ID";
			Achivement_goal_1000_Id = "GPG_ACHIEVEMENT_GOAL_1000_ID";
			Achivement_goal_2500_Id = "GPG_ACHIEVEMENT_GOAL_2500_ID";
			Achivement_mvp_1_Id = "GPG_ACHIEVEMENT_MVP_1_ID";
			Achivement_mvp_25_Id = "GPG_ACHIEVEMENT_MVP_25_ID";
			Achivement_mvp_100_Id = "GPG_ACHIEVEMENT_MVP_100_ID";
			Achivement_mvp_500_Id = "GPG_ACHIEVEMENT_MVP_500_ID";
			Achivement_car_1_Id = "GPG_ACHIEVEMENT_CAR_1_ID";
			Achivement_car_last_Id = "GPG_ACHIEVEMENT_CAR_LAST_ID";
			Achivement_car_all_Id = "GPG_ACHIEVEMENT_CAR_ALL_ID";
		} else {
			Leaderboard_goals_Id = "GC_LEADERBOARD_GOALS_ID";
			Leaderboard_mvp_Id = "GC_LEADERBOARD_MVP_ID";
			Achivement_goal_1_Id = "GC_ACHIEVEMENT_GOAL_1_ID";
			Achivement_goal_10_Id = "GC_ACHIEVEMENT_GOAL_10_ID";
			Achivement_goal_25_Id = "GC_ACHIEVEMENT_GOAL_25_ID";
			Achivement_goal_50_Id = "GC_ACHIEVEMENT_GOAL_50_ID";
			Achivement_goal_100_Id = "GC_ACHIEVEMENT_GOAL_100_ID";
			Achivement_goal_250_Id = "GC_ACHIEVEMENT_GOAL_250_ID";
			Achivement_goal_500_Id = "GC_ACHIEVEMENT_GOAL_500_ID";
			Achivement_goal_1000_Id = "GC_ACHIEVEMENT_GOAL_1000_ID";
			Achivement_goal_2500_Id = "GC_ACHIEVEMENT_GOAL_2500_ID";
			Achivement_mvp_1_Id = "GC_ACHIEVEMENT_MVP_1_ID";
			Achivement_mvp_25_Id = "GC_ACHIEVEMENT_MVP_25_ID";
			Achivement_mvp_50_Id = "null";
			Achivement_mvp_100_Id = "GC_ACHIEVEMENT_MVP_100_ID";
			Achivement_mvp_500_Id = "GC_ACHIEVEMENT_MVP_500_ID";
			Achivement_car_1_Id = "GC_ACHIEVEMENT_CAR_1_ID";
			Achivement_car_last_Id = "GC_ACHIEVEMENT_CAR_LAST_ID";
			Achivement_car_all_Id = "GC_ACHIEVEMENT_CAR_ALL_ID";
		}
		
	}
	
	void Start ()
	{
		DontDestroyOnLoad (gameObject);

		if(Android)
		StartCoroutine (istart());//delay authentication and load game to prevent error occured from fast login
				
	}

	/// <summary>
	/// Android-only start-up: a fixed 5-second delay, then a wait that checks Authenticated each
	/// frame. If authentication never succeeds, loadgame is never reached from here.
	/// </summary>
	IEnumerator istart ()
	{
		CustomLog("START ME",1);
		yield return new WaitForSeconds(5f);
		CustomLog("WAIT FOR AUTHENTICATION",1);
		yield return new WaitUntil(() => Authenticated);
		CustomLog("CALL LOADGAME",1);
		loadgame ();

	}


	//buffer class to buffer report in case it is sent from the first scene as first scene might redirect request as we turn off local user authentication process when it is in offline
	IEnumerator RequestBuffer (string id, int score, int total)
	{
		// In the editor the request is only logged after the delay; elsewhere it is handed back to
		// PlayGamesUtility.
		yield return new WaitForSeconds (3f);
		if (Application.isEditor) {
			CustomLog ("Item  Reported: " + id + "  score " + score + " At " + Time.timeSinceLevelLoad + "  Applied", 1);
		} else {
			CustomLog ("Item  Reported: " + id + "  score " + score + " At " + Time.timeSinceLevelLoad + "  Applied", 1);
			PlayGamesUtility (id, score, total);
		}
	}

	//reports scores and achievements to the social platform, skipped when the local user is not authenticated outside the first scene
	public void PlayGamesUtility (string id = ReportGoals, int Score = 0, int total = 0)
	{
		//checking client status
		if (Application.loadedLevel != 0 && !Social.localUser.authenticated) {
			// Outside the first scene, an unauthenticated user's request is dropped, not buffered,
			// and no authentication is attempted; inside a room the same holds even in the first
			// scene.
			return;
		}
		if (PhotonNetwork.inRoom && !Social.localUser.authenticated) {
			return;
		}
		//buffering request if it is  sent within loadtme of the scene so the scene  prevent from redirection stopping report process or something
		if (Time.timeSinceLevelLoad < 5f || Application.isEditor) {
			// Requests in the first 5 seconds of a scene, and all requests in the editor, go
			// through RequestBuffer. A call at 1 s retries at 4 s, is buffered again, and is
			// processed at 7 s.
			CustomLog ("PGU " + id + " score" + Score + " At" + Time.timeSinceLevelLoad + "Added To Buffer!", 2);
			StartCoroutine (RequestBuffer (id, Score, total));
			return;
		}
		Counter++;
		CustomLog (Counter + string.Empty, 1);
		//main report system 
		if (id == ReportGoals) {
			// Activation and Authenticate run on every ReportGoals call; on Android, Play Games is
			// first made the active social platform.
			if (Android) {
				PlayGamesPlatform.DebugLogEnabled = true;
				PlayGamesPlatform.Activate ();
			}
			Social.localUser.Authenticate ((bool success) => {
				if (success) {
					CustomLog ("Authentication Success!!", 1);
					Authenticated = true;
				} else {
					Authenticated = false;
					CustomLog ("Authentication Failed!!", 2);
				}
				return;
			});	
			int goals = Score;
			// This reads the authentication state at this moment; nothing here waits for the
			// callback of the Authenticate call above.
			if (Social.localUser.authenticated && Score > 0) {
				Social.ReportScore (goals, Leaderboard_goals_Id, success1 => { ivoid = success1 ? CustomLog ("ledearboard score :: " + goals, 1)  : CustomLog ("ledearboard score  failed", 2); });
				// Thresholds are cumulative: with goals = 30, the leaderboard gets 30 and the 1,
				// 10 and 25 goal achievements are each reported at 100 percent.
				if (goals >= 1)
					Social.ReportProgress (Achivement_goal_1_Id, 100.0f, success1 => { ivoid = (success1) ? CustomLog ("score First", 1) : CustomLog ("score First failed", 2); });
				if (goals >= 10)
					Social.ReportProgress (Achivement_goal_10_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("score 10", 1) : CustomLog ("score 10 failed", 2); });

				if (goals >= 25)
					Social.ReportProgress (Achivement_goal_25_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("score 25", 1) : CustomLog ("score 25 failed", 2); });

				if (goals >= 50)
					Social.ReportProgress (Achivement_goal_50_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("score 50", 1) : CustomLog ("score 50 failed", 2); });
				if (goals >= 100)
					Social.ReportProgress (Achivement_goal_100_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("score 100", 1) : CustomLog ("score 100 failed", 2); });
				if (goals >= 250)
					Social.ReportProgress (Achivement_goal_250_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("score 250", 1) : CustomLog ("score 250 failed", 2); });
				if (goals >= 500)
					Social.ReportProgress (Achivement_goal_500_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("score 500", 1) : CustomLog ("score 500 failed", 2); });
				if (goals >= 1000)
					Social.ReportProgress (Achivement_goal_1000_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("score 1000", 1) : CustomLog ("score 1000 failed", 2); });
				if (goals >= 2500)
					Social.ReportProgress (Achivement_goal_2500_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("score 2500", 1) : CustomLog ("score 2500 failed", 2); });
				

			}
		} else if (id == ReportMvp) {
			// Achivement_mvp_1_Id needs Score exactly 0, while the others add up. Score 60 reports
			// the 25 and 50 ones but not Achivement_mvp_1_Id.
			if (Score == 0)
				Social.ReportProgress (Achivement_mvp_1_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("best player award", 1) : CustomLog ("best player award failed!", 2); });
			if (Score >= 25)
				Social.ReportProgress (Achivement_mvp_25_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("best player award", 1) : CustomLog ("best player award failed!", 2); });
			if (Score >= 50)
				Social.ReportProgress (Achivement_mvp_50_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("best player award", 1) : CustomLog ("best player award failed!", 2); });
			if (Score >= 100)
				Social.ReportProgress (Achivement_mvp_100_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("best player award", 1) : CustomLog ("best player award failed!", 2); });
			if (Score >= 500)
				Social.ReportProgress (Achivement_mvp_500_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("best player award", 1) : CustomLog ("best player award failed!", 2); });

			
		} else if (id == ReportMostMvp) {
			
			Social.ReportScore (Score, Leaderboard_mvp_Id, success1 => { ivoid = success1 ? CustomLog ("ledearboard score :: " + Score, 1)  : CustomLog ("ledearboard score  failed", 2); });

		} else if (id == ReportCars) {
			// Score above 0 reports Achivement_car_1_Id, and exactly 100 reports
			// Achivement_car_last_Id. Score equal to total and above 1 reports
			// Achivement_car_all_Id. With Score 5 and total 5, the car_1 and car_all achievements
			// are reported.
			if (Score > 0)
				Social.ReportProgress (Achivement_car_1_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("Buy A Car", 1) : CustomLog ("Buy A Car Error!", 2); });
			if (Score == 100)
				Social.ReportProgress (Achivement_car_last_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("Buy A last Car", 1) : CustomLog ("Buy A last Car Error", 2); });
			if (Score == total && Score > 1)
				Social.ReportProgress (Achivement_car_all_Id, 100.0f, success3 => { ivoid = (success3) ? CustomLog ("Buy A last Car", 1) : CustomLog ("Buy A last Car Error", 2); });

		}

	}

	/// <summary>
	/// When authenticated, runs one UI command by name, "leader", "achive", "save" or "load"; any
	/// other string does nothing. When not authenticated it only starts authentication, and the
	/// command is not run even if that succeeds.
	/// </summary>
	public void playgames (string a)
	{
		print ("Viking " + AndroidHelper.GetCurrentApplicationSignature ());
		if (Social.localUser.authenticated) {
			if (a == "leader") {
				Social.ShowLeaderboardUI ();
			} else if (a == "achive") {
				Social.ShowAchievementsUI ();
			} else if (a == "save") {
				savegame ();
			} else if (a == "load") {
				GPG_CloudSaveSystem.Instance.showUI ();
			}
		} else {
			Social.localUser.Authenticate ((bool success) => {
				if (success) {
					CustomLog ("Authentication Success!!", 1);
					Authenticated = true;
				} else {
					Authenticated = false;
					CustomLog ("Authentication Failed!!", 2);
				}
				return;
			});
		}
	}

	/// <summary>
	/// Receives the ?: expressions in the report callbacks, because a conditional expression cannot
	/// stand alone as a statement; its value is never read.
	/// </summary>
	bool ivoid;

	//custom log class so it much easier to differentiate log. just set type of debug log e.g Log Or Debug.LogError
	bool CustomLog (string log, int type = 1)
	{
		// Type 1 logs normally and 2 as an error, while any other type logs nothing. It always
		// returns true, so it can sit inside a conditional expression.
		if (type == 1) {
			Debug.Log ("(Viking) " + log);
		} else if (type == 2) {
			Debug.LogError ("(Viking) " + log);
		}
		return true;
	}
	//sends the local game data to be saved on the cloud (android only), loading from the cloud is done in loadgame function
	public void savegame ()
	{
		if (Android) {
			// Uploads the PlayerPrefs "GameData" string, or an encrypted default record when none
			// is stored.
			GPG_CloudSaveSystem.Instance.saveString = PlayerPrefs.GetString ("GameData", AesEncryptor.Encrypt ("Nobbie,0,0,0,0,0,0,0,0"));
			GPG_CloudSaveSystem.Instance.SaveToCloud ();
		}
	}

	public void loadgame ()
	{
		// Inside a room this uploads the local data instead of downloading it; only outside a room
		// on Android is the cloud copy requested.
		if (PhotonNetwork.inRoom) {
			GPG_CloudSaveSystem.Instance.saveString = PlayerPrefs.GetString ("GameData", AesEncryptor.Encrypt ("Nobbie,0,0,0,0,0,0,0,0"));
			GPG_CloudSaveSystem.Instance.SaveToCloud ();
			
		} else if (Android) {
			GPG_CloudSaveSystem.Instance.LoadFromCloud ();			
		}
	}


	//this function is called by callback when data is recieved from the cloud to replaace localdata
	public void OnSucessfullyLoadedData (string CloudData)
	{
		// Replaces the local save with the cloud string as received, then has NetworkManager
		// reload the game from it.
		PlayerPrefs.SetString ("GameData", CloudData);
		NetworkManager.Instance.ReLoadGame ();

	}
	



}
