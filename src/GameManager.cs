/*
 * Runs one networked car-and-ball match on the client, from the starting countdown through goals
 * to the final results and the player's saved progress. Awake loads and decrypts the
 * comma-separated player record into splitArray and prepares the player list, team art and camera.
 * Start then spawns the car and ball and starts the repeating timers. Goal and GoalDone reset the
 * field between goals, and GameStarting runs the shared countdown. TimeOver ends the match: it
 * builds the results board, pays out coins, writes splitArray back through PlayerDataUpdate and
 * finally sends the client back to scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using System;
using System.Linq;
using GoogleMobileAds.Api;

public class GameManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so whichever GameManager wakes last becomes the instance that Instance
    /// returns.
    /// </summary>
    private static GameManager _instance;

    [HideInInspector]
    public bool ballCam = true, gamePause = true;

    [HideInInspector]
    public bool gameOver = false;

    [HideInInspector]
    public string BallName;

    [HideInInspector]
    public GameObject Ball;

    [HideInInspector]
    public GameObject PlayerCar;

    /// <summary>
    /// A snapshot of the room's players taken in Awake. Players who leave stay in the list with
    /// leftGame set, so both scoreboards can still show them in the crossed font.
    /// </summary>
    [HideInInspector]
    public List<PhotonPlayer> buffered_Players = new List<PhotonPlayer>();

    [SerializeField]
    private GameObject[] Cars;

    [SerializeField]
    private Transform[] orangeSpawn;

    [SerializeField]
    private Transform[] purpleSpawn;

    [SerializeField]
    private Image[] teamImages;

    [SerializeField]
    public Sprite[] purpleTeamSprites;

    [SerializeField]
    private AudioClip[] clips;

    [SerializeField]
    private GameObject scoreBoardPanel, matchOverScoreBoardPanel, quitPanel;

    [SerializeField]
    private Text txt_orangeTeamScore, txt_purpleTeamScore;

    [SerializeField]
    private TextMesh[] txtmesh_orangeDisplayScore, txtmesh_purpleDisplayScore;

    [SerializeField]
    private Text txt_orangeTotalScore, txt_purpleTotalScore;

    [SerializeField]
    private RectTransform scoreInfoHolder;

    [SerializeField]
    private GameObject scorePrefab;

    [SerializeField]
    private RectTransform orangeScoreInfoHolder;

    [SerializeField]
    private RectTransform purpleScoreInfoHolder;

    [SerializeField]
    private GameObject matchOverScorePrefab;

    [SerializeField]
    private Sprite orangeCar, purpleCar, orangeWin, purpleWin, matchDraw;

    [SerializeField]
    private Font crossedFont;

    [SerializeField]
    private GameObject countDown;

    [SerializeField]
    private GameObject notification;

    [SerializeField]
    private Sprite[] sprt_not;

    [SerializeField]
    private Image img_sound;

    [SerializeField]
    private Sprite[] sprt_sound;

    [SerializeField]
    private Text[] txt_earnmoney;

    /// <summary>
    /// Index into the team's spawn arrays. It starts from the player's "spawn" property, and
    /// RespawnCar then moves it through 0, 1 and 2.
    /// </summary>
    private int sp;

    private GameChat gc;

    /// <summary>
    /// Recomputed by TeamExistCheck after each disconnect; losing every player of one team ends the
    /// match.
    /// </summary>
    private bool orngTeamExist = true, prpleTeamExist = true;

    private string winningTeam = string.Empty;

    private float ballrd;

    private AudioSource ad;

    /// <summary>
    /// Handles to the running countdown and goal coroutines, kept so TimeOver can stop them.
    /// </summary>
    private IEnumerator gameStart, goal;

    /// <summary>
    /// The two start coroutines that race in startgame; each keeps the other's handle so the first
    /// to finish can stop the other.
    /// </summary>
    private IEnumerator S_START, B_START;

    private InterstitialAd interstitial;

    /// <summary>
    /// Guards Goal so a goal is handled once. It is set when a goal is handled and cleared only
    /// when the next countdown reaches "GO".
    /// </summary>
    private bool ballInstance;

    /// <summary>
    /// Pending NotificationInfo items, shown one at a time by nfihelper.
    /// </summary>
    private Queue Not_Queue = new Queue();

    /// <summary>
    /// True while nfihelper is draining the queue, so GenerateNotification starts at most one drain
    /// coroutine.
    /// </summary>
    private bool ntf_counter = false;

    private string gameData;

    /// <summary>
    /// The decrypted player record split on commas, nine fields used by index. Field 1 picks the
    /// car prefab and field 3 holds the coin total. Field 4 gains the local score, field 5 rises on
    /// MVP, field 6 on each online match, field 7 on a win, and field 8 rises in Awake and falls at
    /// match over.
    /// </summary>
    private string[] splitArray;

    /// <summary>
    /// Compared in Unitystart with the room's player count minus one, so the countdown can start
    /// before the timeout once that many players are counted.
    /// </summary>
    public int PlayerReadyCount;

    public class NotificationInfo
    {
        public float n_time;
        public string n_message = string.Empty;
    }

    /// <summary>
    /// Falls back to creating a "_GameManager" object. Adding the component runs its Awake, which
    /// assigns _instance before the getter returns it.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject GameManager = new GameObject("_GameManager");
                GameManager.AddComponent<GameManager>();
            }
            return _instance;
        }

    }

    /// <summary>
    /// The last character of message is a marker that nfihelper strips off and uses to pick the
    /// banner sprite; time is how long the banner stays up, in seconds.
    /// </summary>
    public void GenerateNotification(string message, float time)
    {
        NotificationInfo noti_info = new NotificationInfo();
        noti_info.n_message = message;
        noti_info.n_time = time;
        Not_Queue.Enqueue(noti_info);
        if (!ntf_counter)
        {
            ntf_counter = true;
            StartCoroutine(nfihelper());
        }
    }

    /// <summary>
    /// Shows queued notifications one after another, each for its own n_time, and clears
    /// ntf_counter once the queue is empty.
    /// </summary>
    IEnumerator nfihelper()
    {
        while (Not_Queue.Count > 0)
        {
            NotificationInfo temp_nfi = (NotificationInfo)Not_Queue.Dequeue();

            // A trailing "o" selects sprite 0 and a trailing "p" selects sprite 1; any other final
            // character selects sprite 2.
            if (temp_nfi.n_message.Substring(temp_nfi.n_message.Length - 1) == "o")
            {
                notification.GetComponent<Image>().sprite = sprt_not[0];
            }
            else if (temp_nfi.n_message.Substring(temp_nfi.n_message.Length - 1) == "p")
            {
                notification.GetComponent<Image>().sprite = sprt_not[1];
            }
            else
            {
                notification.GetComponent<Image>().sprite = sprt_not[2];
            }
            temp_nfi.n_message = temp_nfi.n_message.Remove(temp_nfi.n_message.Length - 1);
            // Turning the banner off and on again restarts its display for each message, even when
            // one follows another directly.
            notification.SetActive(false);
            notification.transform.GetChild(0).gameObject.GetComponent<Text>().text = temp_nfi.n_message;
            // Scales the animation to fill the display time. For example, a 2.5 second
            // notification runs the animator at speed 2.
            notification.GetComponent<Animator>().speed = 5.0f / temp_nfi.n_time;
            notification.SetActive(true);
            yield return new WaitForSeconds(temp_nfi.n_time);
        }
        ntf_counter = false;
    }

    private void Awake()
    {
        //set instance for static member.
        _instance = this;

        //receive game data from playerprefs
        gameData = PlayerPrefs.GetString("GameData", AvoEx.AesEncryptor.Encrypt("Nobbie,0,0,0,0,0,0,0,0"));
        // When nothing is stored yet, the default record decrypts to a starting name followed by
        // eight zero fields.
        gameData = AvoEx.AesEncryptor.Decrypt(gameData);
        splitArray = gameData.Split(',');

        // Online matches count both fields 6 and 8 up by one at load. MatchOverScoreBoard later
        // takes field 8 back down, so field 8 stays raised only for a match that never reaches the
        // results.
        if (!PhotonNetwork.offlineMode)
        {
            //add player game count
            int temp = int.Parse(splitArray[6]);
            temp++;
            splitArray[6] = temp.ToString();

            temp = int.Parse(splitArray[8]);
            temp++;
            splitArray[8] = temp.ToString();

            PlayerDataUpdate();
        }

        //assign ball info
        BallName = "Ball1";

        //get ball sphere collider radius from resource prefab.
        GameObject go = (GameObject)Resources.Load(BallName, typeof(GameObject));
        // The radius is used by BallSpawn as the ball's starting height, which places the sphere
        // resting on y = 0.
        ballrd = go.GetComponent<SphereCollider>().radius;

        //reference chatting component.
        gc = GameObject.Find("_GameChat").GetComponent<GameChat>();

        //update player information with buffered players
        buffered_Players = new List<PhotonPlayer>(PhotonNetwork.playerList);
        // Sorted by player ID so every client begins with the list in the same order.
        buffered_Players.Sort(delegate (PhotonPlayer x, PhotonPlayer y) { return x.ID.CompareTo(y.ID); });
        foreach (var player in buffered_Players)
        {
            player.leftGame = false;
            player.mvp = false;
            player.goal = player.GetScore();
            // A red team player counts as orange and any other player as purple; the same split is
            // used by the scoreboards and the payouts.
            if (player.GetTeam() == PunTeams.Team.red)
            {
                player.orange = true;
            }
            else
            {
                player.orange = false;
            }

        }

        //update team images and team score for the local player.
        sp = int.Parse(PhotonNetwork.player.customProperties["spawn"] + string.Empty);
        if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
        {
            // Relies on teamImages and purpleTeamSprites being parallel arrays, with each image
            // taking the sprite at the same index.
            for (int i = 0; i < teamImages.Length; i++)
            {
                teamImages[i].sprite = purpleTeamSprites[i];
            }
        }

        //reference camera object to apply render mode true or false based on the player customization.
        ad = GetComponent<AudioSource>();
        // Graphics setting 1, the default, uses forward rendering. Any other value switches to
        // vertex-lit, except in the scene with build index 7, which keeps its camera's path.
        if (PlayerPrefs.GetInt("Graphics", 1) == 1)
        {
            Camera.main.renderingPath = RenderingPath.Forward;
        }
        else if (SceneManager.GetActiveScene().buildIndex != 7)
        {
            Camera.main.renderingPath = RenderingPath.VertexLit;
        }

        //game audio is on or off based on the player customization.
        AudioUpdate();
    }

    // Use this for initialization
    void Start()
    {
        print(PlayerPrefs.GetString("PUNCloudBestRegion"));

        //spawn a car for the local player.
        CarSpawn();

        //spawn a ball if it is the master client.
        BallSpawn();

        //local players automatically updates team score every ten seconds.
        InvokeRepeating("TeamScoreUpdate", 0, 10);

        //score board is also updating in every ten seconds.
        InvokeRepeating("ScoreBoardUpdate", 0, 10);

        //Check for the disconnection and automaticall handle it.
        InvokeRepeating("Stabilizer", 0, 1);

        //game start
        Invoke("startgame", 0);

        // Loaded here at match start so the interstitial is ready when ViewAd runs after TimeOver
        // or on leaving the room.
        RequestInterstitial();
    }

    void RequestInterstitial()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";

        // Initialize an InterstitialAd.
        interstitial = new InterstitialAd(adUnitId);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }

    private void ViewAd()
    {
        interstitial.Show();
    }

    /// <summary>
    /// Starts two competing paths to the countdown: Unitystart waits for the ready count and
    /// GameStablizer waits at most three seconds. Whichever finishes first stops the other, so the
    /// countdown starts once.
    /// </summary>
    private void startgame()
    {
        S_START = Unitystart();
        B_START = GameStablizer();
        StartCoroutine(S_START);
        StartCoroutine(B_START);
    }

    IEnumerator Unitystart()
    {
        yield return new WaitUntil(() => PlayerReadyCount == PhotonNetwork.room.playerCount - 1);
        gameStart = GameStarting();
        StartCoroutine(gameStart);
        StopCoroutine(B_START);
    }

    IEnumerator GameStablizer()
    {
        yield return new WaitForSeconds(3);
        StopCoroutine(S_START);
        gameStart = GameStarting();
        StartCoroutine(gameStart);
    }

    private int balllostcount;

    /// <summary>
    /// On the master, every second with no ball raises the counter, and it is not cleared when a
    /// ball is found. On the 11th counted tick it calls Goal, which respawns the ball. Other
    /// clients count only consecutive seconds without a ball and then claim the master role
    /// themselves. The threshold grows with the player ID, so clients claim one at a time: ID 2
    /// waits more than 17 seconds and ID 3 more than 18.
    /// </summary>
    void Stabilizer()
    {
        if (PhotonNetwork.isMasterClient)
        {
            int bl = GameObject.FindGameObjectsWithTag("Ball").Length;
            if (bl == 0)
            {
                balllostcount++;
                if (balllostcount > 10)
                {
                    balllostcount = 0;
                    Goal();
                }
            }
        }
        else
        {
            int bl = GameObject.FindGameObjectsWithTag("Ball").Length;
            if (bl == 0)
            {
                balllostcount++;
                if (balllostcount > 15 + PhotonNetwork.player.ID)
                {
                    balllostcount = 0;
                    PhotonNetwork.SetMasterClient(PhotonNetwork.player);
                }
            }
            else
            {
                balllostcount = 0;
            }
        }
    }

    /// <summary>
    /// Only the master client creates the ball. As a scene object it stays in the room even if the
    /// master leaves.
    /// </summary>
    private void BallSpawn()
    {
        if (SceneManager.GetActiveScene().buildIndex != 0 && !gameOver && PhotonNetwork.isMasterClient)
        {
            //instantiate a ball for Game Scene.
            PhotonNetwork.InstantiateSceneObject(BallName, new Vector3(0f, ballrd, 0f), Quaternion.identity, 0, null);
        }
    }

    private void CarSpawn()
    {
        if (SceneManager.GetActiveScene().buildIndex != 0 && !gameOver)
        {
            //instantiate a car for the local player.
            if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
            {
                // Field 1 of the saved record picks the car prefab, and the spawn point is chosen
                // by team and sp.
                PlayerCar = PhotonNetwork.Instantiate(Cars[int.Parse(splitArray[1])].name, orangeSpawn[sp].position, Quaternion.identity, 0);
            }
            else
            {
                PlayerCar = PhotonNetwork.Instantiate(Cars[int.Parse(splitArray[1])].name, purpleSpawn[sp].position, Quaternion.identity, 0);
            }
            // Every spawned car is turned to face the centre of the field.
            PlayerCar.transform.LookAt(Vector3.zero);
        }
    }

    /// <summary>
    /// Moves sp to the next spawn point before moving the car: 2 becomes 0, and 0 or 1 goes up by
    /// one. So this only reads spawn indexes 0 to 2.
    /// </summary>
    private void RespawnCar()
    {
        if (SceneManager.GetActiveScene().buildIndex != 0 && !gameOver)
        {
            //reset velocity of the player car.
            if (sp > 1)
            {
                sp = 0;
            }
            else
            {
                sp++;
            }
            // Both velocities are cleared so the car does not keep moving after it is teleported.
            PlayerCar.GetComponent<Rigidbody>().velocity = Vector3.zero;
            PlayerCar.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
            {
                PlayerCar.transform.position = orangeSpawn[sp].position;
            }
            else
            {
                PlayerCar.transform.position = purpleSpawn[sp].position;
            }
            PlayerCar.transform.LookAt(Vector3.zero);
        }
    }

    public void ChangeCamera()
    {
        if (ballCam)
        {
            ballCam = false;
        }
        else
        {
            ballCam = true;
        }
    }

    /// <summary>
    /// Plays three 0.8-pitch ticks one second apart, then a 1.5-pitch "GO" sound. Play is unpaused
    /// and ballInstance is cleared at "GO", so goals can be scored again.
    /// </summary>
    IEnumerator GameStarting()
    {
        ad.pitch = 0.8f;
        AudioManager(0);
        countDown.transform.GetChild(0).gameObject.GetComponent<Text>().text = "3";
        countDown.SetActive(true);
        yield return new WaitForSeconds(1);
        ad.pitch = 0.8f;
        AudioManager(0);
        countDown.SetActive(false);
        countDown.transform.GetChild(0).gameObject.GetComponent<Text>().text = "2";
        countDown.SetActive(true);
        yield return new WaitForSeconds(1);
        ad.pitch = 0.8f;
        AudioManager(0);
        countDown.SetActive(false);
        countDown.transform.GetChild(0).gameObject.GetComponent<Text>().text = "1";
        countDown.SetActive(true);
        yield return new WaitForSeconds(1);
        ad.pitch = 1.5f;
        AudioManager(1);
        countDown.SetActive(false);
        countDown.transform.GetChild(0).gameObject.GetComponent<Text>().text = "GO";
        countDown.SetActive(true);
        gamePause = false;
        ballInstance = false;
        yield return new WaitForSeconds(1);
        countDown.SetActive(false);
        //enable ball collider and make it dynamic.
        if (Ball)
        {
            Ball.GetComponent<SphereCollider>().enabled = true;
            Ball.GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    /// <summary>
    /// Runs for a scored goal and also from Stabilizer when the ball is lost. The ballInstance
    /// guard means repeated calls before the next countdown have no effect, and nothing happens
    /// after gameOver.
    /// </summary>
    public void Goal()
    {
        if (!ballInstance && !gameOver)
        {
            ballInstance = true;

            //update score with local score.
            ScoreBoardUpdate();
            goal = GoalDone();
            StartCoroutine(goal);
        }
    }

    /// <summary>
    /// Leaves five seconds of play before pausing, respawning the car and ball and restarting the
    /// countdown.
    /// </summary>
    IEnumerator GoalDone()
    {
        yield return new WaitForSeconds(5);
        gamePause = true;
        RespawnCar();
        BallSpawn();
        gameStart = GameStarting();
        StartCoroutine(gameStart);
    }

    /// <summary>
    /// Shows the results at once, the ad after 10 seconds and leaves the match after 14. Each
    /// cleanup step is wrapped in its own try block so a failure, such as a coroutine that never
    /// started, does not stop the steps after it.
    /// </summary>
    public void TimeOver()
    {
        ScoreBoardUpdate();
        MatchOverScoreBoard();
        Invoke("MatchOver", 14.0f);
        Invoke("ViewAd", 10f);

        try
        {
            StopCoroutine(goal);
        }
        catch (Exception)
        {
        }

        try
        {
            StopCoroutine(gameStart);
        }
        catch (Exception)
        {
        }


        try
        {
            if (PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.DestroyAll();
            }
            PhotonNetwork.Destroy(PlayerCar.GetComponent<PhotonView>());
            PhotonNetwork.Destroy(Instance.Ball.GetComponent<PhotonView>());
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The master moves the whole room back to level 0. Other clients wait a further 10 seconds and
    /// then leave the room themselves, which ends in OnLeftRoom.
    /// </summary>
    private void MatchOver()
    {
        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.LoadLevel(0);
        }
        else
        {
            Invoke("Backup", 10f);
        }
    }

    private void Backup()
    {
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// Reached both through Quit and through Backup, and shows the interstitial before loading
    /// scene 0.
    /// </summary>
    private void OnLeftRoom()
    {
        ViewAd();
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// The leaving player keeps an entry with leftGame set instead of being removed, and the team
    /// check may then end the match.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        ScoreBoardUpdate();
        foreach (var item in buffered_Players)
        {
            if (player == item)
            {
                item.leftGame = true;
            }
        }
        gc.LocalMessage("<color=#ff3333>" + player.name + " Left The Game" + "</color>");
        TeamExistCheck();
    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        gc.LocalMessage("<color=#33ff33>" + player.name + " Join The Game" + "</color>");
    }

    public void ChatMessage(string s)
    {
        gc.Message(s);
    }

    /// <summary>
    /// Reads the live player list, unlike buffered_Players. Any player who is not red counts toward
    /// purple, and if either side is empty the match ends through TimeOver.
    /// </summary>
    private void TeamExistCheck()
    {
        orngTeamExist = false;
        prpleTeamExist = false;
        var PlayerList = new List<PhotonPlayer>();
        PlayerList = new List<PhotonPlayer>(PhotonNetwork.playerList);
        foreach (PhotonPlayer player in PlayerList)
        {
            if (player.GetTeam() == PunTeams.Team.red)
            {
                orngTeamExist = true;
            }
            else
            {
                prpleTeamExist = true;
            }
        }
        if ((!orngTeamExist || !prpleTeamExist) && !gameOver)
        {
            gameOver = true;
            TimeOver();
        }
    }

    public void TeamScoreUpdate()
    {
        //update team score from the room property for every 10s.
        txt_orangeTeamScore.text = PhotonNetwork.room.customProperties["orange_score"] + string.Empty;
        txt_purpleTeamScore.text = PhotonNetwork.room.customProperties["purple_score"] + string.Empty;
        foreach (var item in txtmesh_orangeDisplayScore)
        {
            item.text = txt_orangeTeamScore.text;
        }
        foreach (var item in txtmesh_purpleDisplayScore)
        {
            item.text = txt_purpleTeamScore.text;
        }
    }

    /// <summary>
    /// Only players still in the room get their goals refreshed, so anyone who left keeps the last
    /// count read.
    /// </summary>
    private void ScoreBoardUpdate()
    {
        foreach (var player in buffered_Players)
        {
            if (!player.leftGame)
            {
                player.goal = player.GetScore();
            }
        }
        //if scoreboard panel is active, update score board for every 10s.
        if (scoreBoardPanel.activeInHierarchy)
        {
            CreateScoreBoard();
        }
    }

    /// <summary>
    /// Rows are sorted by goals, highest first. Destroy takes effect at the end of the frame, so
    /// the child count stays stable while the loop runs.
    /// </summary>
    private void CreateScoreBoard()
    {
        //sorting
        buffered_Players.Sort(delegate (PhotonPlayer x, PhotonPlayer y) { return y.goal.CompareTo(x.goal); });

        //erase old scoreboard
        for (int i = 0; i < scoreInfoHolder.transform.childCount; i++)
        {
            Destroy(scoreInfoHolder.transform.GetChild(i).gameObject);
        }

        //create updated scoreboard
        for (int i = 0; i < buffered_Players.Count; i++)
        {
            // Rows are stacked 50 units apart from y = -25; for example, the third row (i = 2)
            // goes at -125.
            GameObject go = Instantiate(scorePrefab, new Vector3(scorePrefab.transform.position.x, -25 - (i * 50), scorePrefab.transform.position.z), Quaternion.identity);
            go.transform.SetParent(scoreInfoHolder, false);
            go.name = buffered_Players[i].name;
            if (buffered_Players[i].isLocal)
            {
                // The local player's row is marked by setting its background alpha to 0.196.
                Color alpha = go.GetComponent<Image>().color;
                alpha.a = 0.196f;
                go.GetComponent<Image>().color = alpha;
            }
            // The prefab's children are used by position: child 0 is the team car icon, child 1
            // the name and child 2 the goal count.
            for (int j = 0; j < go.transform.childCount; j++)
            {
                if (j == 0)
                {
                    if (buffered_Players[i].orange)
                    {
                        go.transform.GetChild(j).gameObject.GetComponent<Image>().sprite = orangeCar;
                    }
                    else
                    {
                        go.transform.GetChild(j).gameObject.GetComponent<Image>().sprite = purpleCar;
                    }
                }
                else if (j == 1)
                {
                    go.transform.GetChild(j).gameObject.GetComponent<Text>().text = buffered_Players[i].name;
                    if (buffered_Players[i].leftGame)
                    {
                        go.transform.GetChild(j).gameObject.GetComponent<Text>().font = crossedFont;
                    }
                }
                else if (j == 2)
                {
                    go.transform.GetChild(j).gameObject.GetComponent<Text>().text = buffered_Players[i].goal.ToString();
                }

            }
        }
    }

    /// <summary>
    /// Decides the winner by comparing the two room scores as integers. It then flags MVPs, pays
    /// coins to the local player, saves the record and builds one column of rows per team.
    /// </summary>
    private void MatchOverScoreBoard()
    {
        //close quit panel and score board panel.
        quitPanel.SetActive(false);
        scoreBoardPanel.SetActive(false);
        matchOverScoreBoardPanel.SetActive(true);

        //match over draw or win.
        if (int.Parse(PhotonNetwork.room.customProperties["orange_score"] + string.Empty) > int.Parse(PhotonNetwork.room.customProperties["purple_score"] + string.Empty))
        {
            matchOverScoreBoardPanel.GetComponent<Image>().sprite = orangeWin;
            winningTeam = "Orange";
        }
        else if (int.Parse(PhotonNetwork.room.customProperties["orange_score"] + string.Empty) < int.Parse(PhotonNetwork.room.customProperties["purple_score"] + string.Empty))
        {
            matchOverScoreBoardPanel.GetComponent<Image>().sprite = purpleWin;
            winningTeam = "Purple";
        }
        else
        {
            matchOverScoreBoardPanel.GetComponent<Image>().sprite = matchDraw;
            winningTeam = "Draw";
        }

        //make all players in scoreboard as non mvp. after results, mark player who has highest goal as mvp.
        buffered_Players.Sort(delegate (PhotonPlayer x, PhotonPlayer y) { return y.goal.CompareTo(x.goal); });
        int hs = 0;

        if (winningTeam == "Orange")
        {
            foreach (var player in buffered_Players)
            {
                if (player.orange && (!player.leftGame) && player.goal > hs)
                {
                    hs = player.goal;
                }
            }
            if (hs != 0)
            {
                foreach (var player in buffered_Players)
                {
                    if (player.orange && (!player.leftGame))
                    {
                        if (player.goal == hs)
                        {
                            player.mvp = true;
                        }
                        else
                        {
                            player.mvp = false;
                        }
                    }
                }
            }
        }
        else if (winningTeam == "Purple")
        {
            foreach (var player in buffered_Players)
            {
                if (!player.orange && (!player.leftGame) && player.goal > hs)
                {
                    hs = player.goal;
                }
            }
            if (hs != 0)
            {
                foreach (var player in buffered_Players)
                {
                    if (!player.orange && (!player.leftGame))
                    {
                        if (player.goal == hs)
                        {
                            player.mvp = true;
                        }
                        else
                        {
                            player.mvp = false;
                        }
                    }
                }
            }
        }
        else if (winningTeam == "Draw")
        {
            foreach (var player in buffered_Players)
            {
                if ((!player.leftGame) && player.goal > hs)
                {
                    hs = player.goal;
                }
            }
            if (hs != 0)
            {
                foreach (var player in buffered_Players)
                {
                    if ((!player.leftGame))
                    {
                        if (player.goal == hs)
                        {
                            player.mvp = true;
                        }
                        else
                        {
                            player.mvp = false;
                        }
                    }
                }
            }
        }

        //earn money offline and online
        int i_gm = 0, i_mvp = 0, i_won = 0, i_partc = 0, i_earn = 0, i_total = 0;
        // Online earnings are 500 per goal, 1000 for MVP, 500 for being on the winning team and
        // 300 for taking part; a draw pays no win bonus. For example, 2 goals as MVP on the
        // winning side earn 1000 + 1000 + 500 + 300 = 2800. Offline, every amount stays 0.
        if (!PhotonNetwork.offlineMode)
        {
            //if player in online mode , mvp or winning player give bonus
            i_gm = PhotonNetwork.player.GetScore() * 500;
            // The goal count passed here is recovered by dividing the goal money by 500.
            PlayMan.perform.PlayGamesUtility("start", (i_gm / 500), 0);
            if (PhotonNetwork.player.mvp)
            {
                PlayMan.perform.PlayGamesUtility("reportmvp", 0, 0);
                i_mvp = 1000;
                int temp = int.Parse(splitArray[5]);
                temp++;
                splitArray[5] = temp.ToString();
            }
            if ((winningTeam == "Orange" && PhotonNetwork.player.GetTeam() == PunTeams.Team.red) || (winningTeam == "Purple" && PhotonNetwork.player.GetTeam() == PunTeams.Team.blue))
            {
                //if player winning, he should get 500 coins as bonus.
                i_won = 500;
                int temp = int.Parse(splitArray[7]);
                temp++;
                splitArray[7] = temp.ToString();
            }
            i_partc = 300;
        }

        //calculate total amount.
        i_earn = i_gm + i_mvp + i_won + i_partc;

        //add to saved value
        i_total = int.Parse(splitArray[3]);
        i_total = i_total + i_earn;

        //save updated saved value and local score
        if (!PhotonNetwork.offlineMode)
        {
            splitArray[3] = i_total.ToString();
            int hgscore = int.Parse(splitArray[8]);
            // Takes back the field 8 increment made in Awake, now that the match has reached its
            // results.
            hgscore--;
            splitArray[8] = hgscore.ToString();

            int totalscore = int.Parse(splitArray[4]);
            totalscore = totalscore + ScoreExtensions.GetScore(PhotonNetwork.player);
            splitArray[4] = totalscore.ToString();

            PlayerDataUpdate();

            txt_earnmoney[0].text = "Goal (" + ScoreExtensions.GetScore(PhotonNetwork.player).ToString() + " x $500)";
        }
        else
        {
            txt_earnmoney[0].text = "Goal (" + ScoreExtensions.GetScore(PhotonNetwork.player).ToString() + " x $0)";
        }




        txt_earnmoney[1].text = "$" + i_gm.ToString();
        txt_earnmoney[2].text = "$" + i_mvp.ToString();
        txt_earnmoney[3].text = "$" + i_won.ToString();
        txt_earnmoney[4].text = "$" + i_partc.ToString();
        txt_earnmoney[5].text = "$" + i_earn.ToString();
        txt_earnmoney[6].text = "$" + i_total.ToString();

        //erase old scoreboard
        for (int i = 0; i < orangeScoreInfoHolder.transform.childCount; i++)
        {
            Destroy(orangeScoreInfoHolder.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < purpleScoreInfoHolder.transform.childCount; i++)
        {
            Destroy(purpleScoreInfoHolder.transform.GetChild(i).gameObject);
        }

        //create matchover scoreboard
        int hash_orangeCounter = -1, hash_purpleCounter = -1;
        for (int i = 0; i < buffered_Players.Count; i++)
        {
            GameObject go;
            if (buffered_Players[i].orange)
            {
                hash_orangeCounter++;
                go = Instantiate(matchOverScorePrefab, new Vector3(matchOverScorePrefab.transform.position.x, -25 - (hash_orangeCounter * 50), matchOverScorePrefab.transform.position.z), Quaternion.identity);
                go.transform.SetParent(orangeScoreInfoHolder, false);
                go.name = buffered_Players[i].name;
            }
            else
            {
                hash_purpleCounter++;
                go = Instantiate(matchOverScorePrefab, new Vector3(matchOverScorePrefab.transform.position.x, -25 - (hash_purpleCounter * 50), matchOverScorePrefab.transform.position.z), Quaternion.identity);
                go.transform.SetParent(purpleScoreInfoHolder, false);
                go.name = buffered_Players[i].name;
            }
            if (buffered_Players[i].isLocal)
            {
                Color alpha = go.GetComponent<Image>().color;
                alpha.a = 0.196f;
                go.GetComponent<Image>().color = alpha;
            }
            for (int j = 0; j < go.transform.childCount; j++)
            {
                if (j == 0)
                {
                    // Child 0 of the results row is an MVP marker that is shown only for flagged
                    // players.
                    go.transform.GetChild(j).gameObject.SetActive(buffered_Players[i].mvp);
                }
                else if (j == 1)
                {
                    go.transform.GetChild(j).gameObject.GetComponent<Text>().text = buffered_Players[i].name;
                    if (buffered_Players[i].leftGame)
                    {
                        go.transform.GetChild(j).gameObject.GetComponent<Text>().font = crossedFont;
                    }
                }
                else if (j == 2)
                {
                    go.transform.GetChild(j).gameObject.GetComponent<Text>().text = buffered_Players[i].goal.ToString();
                }

            }
        }

        //update final score for local score board in match over.
        txt_orangeTotalScore.text = PhotonNetwork.room.customProperties["orange_score"] + string.Empty;
        txt_purpleTotalScore.text = PhotonNetwork.room.customProperties["purple_score"] + string.Empty;
    }

    /// <summary>
    /// Clip 0 is the countdown tick and clip 1 is the "GO" sound; the caller sets the pitch
    /// beforehand.
    /// </summary>
    private void AudioManager(int s)
    {
        ad.clip = clips[s];
        ad.Play();
    }

    /// <summary>
    /// Switches the stored "Audio" setting between 1 and 0, where a missing value counts as 1 (on),
    /// and then applies it.
    /// </summary>
    public void Audio()
    {
        //audio on or off, while simle click
        if (PlayerPrefs.GetInt("Audio", 1) == 0)
        {
            PlayerPrefs.SetInt("Audio", 1);
        }
        else
        {
            PlayerPrefs.SetInt("Audio", 0);
        }

        AudioUpdate();

    }

    /// <summary>
    /// Chooses the sound icon by on/off state and team, using sprites 0 and 1 for on and 2 and 3
    /// for off. It pauses or resumes the global AudioListener, which affects every sound in the
    /// scene.
    /// </summary>
    private void AudioUpdate()
    {
        //update audio iamge
        if (PlayerPrefs.GetInt("Audio", 1) == 1)
        {
            if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
            {
                img_sound.sprite = sprt_sound[0];
            }
            else
            {
                img_sound.sprite = sprt_sound[1];
            }
            AudioListener.pause = false;
        }
        else
        {
            if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
            {
                img_sound.sprite = sprt_sound[2];
            }
            else
            {
                img_sound.sprite = sprt_sound[3];
            }
            AudioListener.pause = true;
        }
    }

    public void Quit()
    {
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// Rebuilds the record from the first nine fields only, encrypts it into PlayerPrefs and asks
    /// for a cloud save. It then starts the server upload. A failed cloud save is logged and the
    /// upload still runs.
    /// </summary>
    private void PlayerDataUpdate()
    {
        if (!PhotonNetwork.offlineMode)
        {
            gameData = splitArray[0] + "," + splitArray[1] + "," + splitArray[2] + "," + splitArray[3] + "," + splitArray[4] + "," + splitArray[5] + "," + splitArray[6] + "," + splitArray[7] + "," + splitArray[8];
            gameData = AvoEx.AesEncryptor.Encrypt(gameData);
            PlayerPrefs.SetString("GameData", gameData);
            try
            {
                PlayMan.perform.savegame();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
            StartCoroutine(UpdateData());
        }

    }

    /// <summary>
    /// Runs only when a nonzero "ID" is stored. It reads the record back from PlayerPrefs and
    /// decrypts it, then sends it escaped as a query parameter together with that ID. The response
    /// is not checked.
    /// </summary>
    IEnumerator UpdateData()
    {
        if (PlayerPrefs.GetInt("ID", 0) != 0)
        {
            string gameData = PlayerPrefs.GetString("GameData", AvoEx.AesEncryptor.Encrypt("Nobbie,0,0,0,0,0,0,0,0"));
            gameData = AvoEx.AesEncryptor.Decrypt(gameData);
            WWW www = new WWW("https://game-service.example/rocketleague/webservice/insertuserdata.php?uid=" + PlayerPrefs.GetInt("ID", 0) + "&datastr=" + Uri.EscapeDataString(gameData));
            yield return www;
        }
    }
}
