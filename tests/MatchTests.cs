/*
 * Plays whole multiplayer matches through the Play helpers, then checks the scene, the Photon room
 * and player properties, the encrypted saved record and the log. Each test starts from Fresh by
 * way of Match or Kickoff, so engine, scene and network state are rebuilt every time. Scripted
 * players are added with "join" lines that give a name and a team. In Match the local player
 * creates the room on red, which plays as orange, so a player added on blue is the purple
 * opponent.
 */
using System.Linq;
using AvoEx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class MatchTests
{
    /// <summary>
    /// Read on each access, because a goal destroys the ball and a new one is spawned later.
    /// </summary>
    static GameObject Ball => GameManager.Instance.Ball;
    /// <summary>
    /// Decrypts the stored record and splits it on commas; index 3 holds the money total, as the
    /// end-of-match and offline tests show.
    /// </summary>
    static string[] SavedData => AesEncryptor.Decrypt(PlayerPrefs.GetString("GameData")).Split(',');

    [Fact]
    public void TheMatchCountsTheGameSpawnsCarAndBallAndCountsDown()
    {
        // Match leaves the game at its countdown, so the record is already written and both the
        // car and the ball exist before any wait.
        Match();
        Assert.Equal(new[] { "Nobbie", "0", "0", "0", "0", "0", "1", "0", "1" }, SavedData);
        Assert.True(GameManager.Instance.PlayerCar && Ball);
        // The local car spawns near z = 30; VecEq allows 1.5 units of drift.
        Assert.Equal(new Vector3(0, 0, 30), Find("Player").transform.position, new VecEq(1.5f));
        Run("wait 0.5");
        Assert.Equal("3", Text("CountDownText"));
        Run("wait 3");
        Assert.Equal("GO", Text("CountDownText"));
        Assert.False(GameManager.Instance.gamePause);
        // At GO play is unpaused, but the ball's collider stays off; one second later it collides
        // and is handed to physics.
        Assert.False(Ball.GetComponent<SphereCollider>().enabled);
        Run("wait 1");
        Assert.True(Ball.GetComponent<SphereCollider>().enabled && !Ball.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void TheReadySignalOfTheOthersStartsTheCountdownBeforeTheTimeout()
    {
        // With an opponent present the countdown waits for the others' ready signal, so it is
        // still hidden after one second; clicking the signal handler starts it at once.
        Match("Ana blue");
        Run("wait 1");
        Assert.False(Find("CountDown").activeSelf);
        Run("click NetworkTimer recivesignal", "wait 0.1");
        Assert.Equal("3", Text("CountDownText"));
    }

    [Fact]
    public void TheLocalCarDrivesAndOtherCarsHoldTheirOwnersPose()
    {
        Kickoff("Ana blue");
        var car = Find("Player");
        var ana = Find("Ana2");
        Vector3 anaAt = ana.transform.position;
        // Only the local car has the controller and sound; the remote car has neither, and its
        // position comes from its owner.
        Assert.True(car.tag == "Orange" && car.GetComponent<FunCarController>().enabled && car.GetComponent<CarSound>().enabled);
        Assert.True(ana.tag == "Purple" && ana.GetComponent<FunCarController>() == null && ana.GetComponents<AudioSource>().Length == 0);
        Assert.Same(car.transform, Get<RLCamera>("Main Camera").target);
        // Throttle and boost for 1.5 s take the car from z = 30 to below z = 20, because the local
        // car drives toward negative z.
        Run("axis Vertical 1", "axis Fire1 1", "wait 1.5");
        Assert.True(car.transform.position.z < 20);
        Assert.Equal(anaAt, ana.transform.position, new VecEq(0.1f));
        // The boost RPC plays the remote car's flame even though that car has no controller.
        ana.GetComponent<PhotonView>().RPC("BoostSync", PhotonTargets.All, true);
        Assert.True(ana.GetComponentInChildren<ParticleSystem>().isPlaying);
        var cam = Find("Main Camera").transform;
        // The default camera looks at the ball, within about 25 degrees (dot above 0.9).
        Assert.True(Vector3.Dot(cam.forward, (Ball.transform.position - cam.position).normalized) > 0.9f);
        Run("click _GameManager ChangeCamera", "axis Fire1 0", "axis Vertical 0", "wait 3");
        // After ChangeCamera and 3 s to settle, the camera sits within 2.5 units of a point 10
        // units behind the car.
        Assert.InRange(Vector3.Distance(cam.position, car.transform.position - car.transform.forward * 10), 0, 2.5f);
    }

    [Fact]
    public void TheBallIsTakenOverOnHitAndShowsItsTrailAndHalf()
    {
        Kickoff("Ana blue");
        var view = Ball.GetComponent<PhotonView>();
        // Giving the ball to the opponent first means the later isMine check shows that the local
        // hit took ownership back.
        view.TransferOwnership(Other("Ana").ID);
        Assert.False(view.isMine);
        Run("axis Vertical 1", "wait 4");
        Assert.True(view.isMine && Ball.GetComponent<Rigidbody>().velocity.z < -5);
        var line = Ball.GetComponent<LineRenderer>().positions;
        // The second point of the ball's line lies straight below the ball, at height zero.
        Assert.Equal(new Vector3(Ball.transform.position.x, 0, Ball.transform.position.z), line[1], new VecEq(0.01f));
        Run("wait 0.5");
        Assert.Equal(new Color(157 / 255f, 0, 157 / 255f), Ball.GetComponentInChildren<LensFlare>().color, new ColorEq());
    }

    [Fact]
    public void AGoalRaisesTheScoreCreditsTheScorerAndRespawns()
    {
        Kickoff();
        // Place zeroes the velocity, so only the position at the purple end decides the goal.
        Place(Ball, 0, 4, -60);
        Run("wait 0.1");
        // Within 0.1 s the goal raises the room's orange score and the scorer's own score,
        // destroys the ball and spawns the goal effect.
        Assert.Equal(1, PhotonNetwork.room.customProperties["orange_score"]);
        Assert.Equal(1, PhotonNetwork.player.GetScore());
        Assert.True(!Ball && Find("GoalWave(Clone)"));
        Assert.Equal("Guest Scored!", Text("NotificationText"));
        Assert.Equal("NoteOrange", Get<Image>("Notification").sprite.name);
        Assert.Equal("1", Text("OrangeScore"));
        // After 5.1 s a new ball exists, play is paused again for the next countdown, and the car
        // is at a spawn point.
        Run("wait 5.1");
        Assert.True(Ball && GameManager.Instance.gamePause);
        Assert.Equal(new Vector3(-10, 0, 35), Find("Player").transform.position, new VecEq(1.5f));
    }

    [Fact]
    public void TheNetFlashesWhenTheBallHitsItThenFades()
    {
        Kickoff();
        var net = Get<MeshRenderer>("NetPurple").material;
        // After the hit the net's alpha peaks near 1, then fades to about half within two more
        // seconds.
        Place(Ball, 0, 13, -62);
        Run("wait 0.5");
        Assert.InRange(net.color.a, 0.9f, 1);
        Run("wait 2");
        Assert.InRange(net.color.a, 0.45f, 0.51f);
    }

    [Fact]
    public void AnOwnGoalScoresForTheOtherTeamAndCreditsNobody()
    {
        Kickoff();
        // z = 60 is the local team's own end, so the point goes to purple and the local score
        // stays 0.
        Place(Ball, 0, 4, 60);
        Run("wait 0.1");
        Assert.Equal(1, PhotonNetwork.room.customProperties["purple_score"]);
        Assert.Equal(0, PhotonNetwork.player.GetScore());
        Assert.Equal("Guest Scored Wrong!", Text("NotificationText"));
        Assert.Equal("NoteRed", Get<Image>("Notification").sprite.name);
    }

    [Fact]
    public void ABoostPadRefillsThenHidesUntilItComesBack()
    {
        Kickoff();
        var pad = Find("BoostPad1");
        // Boost starts at 2 and the pad at x = 30 raises it to 5; the pad's collider and particles
        // turn off, and both are back by 51 s.
        Run("set Player boostTime 2");
        Place(Find("Player"), 30, 0.5f, 0);
        Run("wait 0.1");
        Assert.Equal(5, Get<FunCarController>("Player").boostTime);
        Assert.False(pad.GetComponent<SphereCollider>().enabled || pad.GetComponentInChildren<ParticleSystem>().isPlaying);
        Run("wait 51");
        Assert.True(pad.GetComponent<SphereCollider>().enabled && pad.GetComponentInChildren<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void OtherCarsCarryANameTagThatGoesWithThem()
    {
        Kickoff("Ana blue");
        // Name tags are children of HUDCanvas; the only remote player's tag carries its name and
        // the purple tint 128,0,128.
        var tag = Find("HUDCanvas").transform.GetChild(0).gameObject;
        Assert.Equal("Ana", tag.GetComponentInChildren<Text>().text);
        Assert.Equal(new Color(128 / 255f, 0, 128 / 255f), tag.GetComponent<Image>().color, new ColorEq());
        Run("leave Ana", "wait 0.1");
        Assert.Equal(0, Find("HUDCanvas").transform.childCount);
    }

    [Fact]
    public void TheTimerEndsTheMatchWithTheBoardEarningsSaveAdAndMenu()
    {
        Fresh();
        // Starts from the menu with a set id and record and a match time of 1 and no opponents;
        // the timer reads 0:05 at 55 s and the board is up 5 s later.
        Run("prefs ID 7", "prefs GameData " + AesEncryptor.Encrypt("Ann&Co,0,0,0,0,0,0,0,0"), "scene menu", "wait 0.1", "set NetworkManager matchTime 1", "click NetworkManager QuickPlay", "click NetworkManager StartMatch", "wait 5");
        // One goal for orange decides the winner and fills the first earnings line.
        Place(Ball, 0, 4, -60);
        Run("wait 50");
        Assert.Equal("0:05", Text("Minutes") + ":" + Text("Seconds"));
        Run("wait 5");
        Assert.True(Find("MatchOverBoard").activeInHierarchy);
        Assert.Equal("orangeWin", Get<Image>("MatchOverBoard").sprite.name);
        // Earn1 to Earn4 add up to Earn5: 500 + 1000 + 500 + 300 = 2300, and Earn6 repeats the
        // total.
        Assert.Equal(new[] { "Goal (1 x $500)", "$500", "$1000", "$500", "$300", "$2300", "$2300" },
            Enumerable.Range(0, 7).Select(i => Text("Earn" + i)));
        // The total goes into the money field, and several counters go from 0 to 1.
        Assert.Equal(new[] { "Ann&Co", "0", "0", "2300", "1", "1", "1", "1", "0" }, SavedData);
        // The upload log line carries the id and the URL-escaped record, with & as %26 and commas
        // as %2C.
        Assert.True(Logged("https://game-service.example/rocketleague/webservice/insertuserdata.php?uid=7&datastr=Ann%26Co%2C0%2C0%2C2300%2C1%2C1%2C1%2C1%2C0"));
        // The interstitial ad shows within 10 s of the board, and the menu is back 4 s later.
        Run("wait 10");
        Assert.True(Logged("Ads: interstitial shown"));
        Run("wait 4");
        Assert.True(Find("NetworkManager"));
    }

    [Fact]
    public void TheScoreBoardSortsByGoalsAndALeaverEndsTheMatchCrossedOut()
    {
        Kickoff("Ana blue");
        // The opponent's 2 goals outrank the local player's 1, so the opponent heads the board.
        Other("Ana").AddScore(2);
        PhotonNetwork.player.AddScore(1);
        Run("click ScoreBoard SetActive true", "wait 10");
        var holder = Find("ScoreInfoHolder").transform;
        Assert.Equal(new[] { "Ana", "Guest" }, new[] { 0, 1 }.Select(i => holder.GetChild(i).GetChild(1).GetComponent<Text>().text));
        // A player who joins mid-match is announced in chat and gets a car.
        Run("join Bob red", "wait 0.1");
        Assert.Contains("Bob Join The Game", Text("GameChatHistory"));
        Assert.True(Find("Bob3"));
        // When the last purple player leaves, the match ends at once and that player's row uses
        // the Crossed font.
        Run("leave Ana", "wait 0.1");
        Assert.True(Find("MatchOverBoard").activeInHierarchy);
        Assert.Equal("Crossed", Find("PurpleHolder").transform.GetChild(0).GetChild(1).GetComponent<Text>().font.name);
        Assert.Contains("Ana Left The Game", Text("GameChatHistory"));
        // The earnings are fixed once the match ends; a later leaver does not change them.
        string earned = Text("Earn6");
        Run("leave Bob", "wait 0.1");
        Assert.Equal(earned, Text("Earn6"));
    }

    [Fact]
    public void ChatLinesFadeAndHighPingIsWarnedInChat()
    {
        Kickoff();
        // '<' is stripped from typed text, so the bold tag arrives as plain "b>x" after the
        // orange-coloured name.
        Run("type GameChatInput hi <b>x", "click _GameChat Send");
        Assert.Equal("<color=#ffb833>Guest : </color>hi b>x", Text("GameChatHistory"));
        Assert.True(Get<Image>("GameChatBG").enabled);
        // A chat line and the chat background clear after about 7 s.
        Run("wait 7.1");
        Assert.Equal("", Text("GameChatHistory"));
        Assert.False(Get<Image>("GameChatBG").enabled);
        // A ping of 200 is not yet reported at 30 s, but it is warned in red by 32 s.
        Run("ping 200", "wait 30");
        Assert.Equal("", Text("GameChatHistory"));
        Run("wait 2");
        Assert.Equal("<color=#ff3333>Guest's Ping is 200</color>", Text("GameChatHistory"));
    }

    [Fact]
    public void NotificationsQueueWithASpriteByTheirLastLetter()
    {
        Kickoff();
        // The last letter picks the sprite (o orange, p purple, r red) and is dropped from the
        // text shown; the notifications then show in order, one per second.
        foreach (var message in new[] { "A!o", "B!p", "C!r" }) GameManager.Instance.GenerateNotification(message, 1);
        foreach (var (text, sprite) in new[] { ("A!", "NoteOrange"), ("B!", "NotePurple"), ("C!", "NoteRed") })
        {
            Assert.Equal(text, Text("NotificationText"));
            Assert.Equal(sprite, Get<Image>("Notification").sprite.name);
            Assert.Equal(5, Get<Animator>("Notification").speed);
            Run("wait 1");
        }
    }

    [Fact]
    public void AudioCameraAndQuitSettings()
    {
        Kickoff("Ana blue");
        // Audio toggles the global listener pause and swaps the button sprite between off and on.
        Run("click _GameManager Audio");
        Assert.True(AudioListener.pause);
        Assert.Equal("SoundOffOrange", Get<Image>("SoundButton").sprite.name);
        Run("click _GameManager Audio");
        Assert.False(AudioListener.pause);
        Assert.Equal("SoundOnOrange", Get<Image>("SoundButton").sprite.name);
        // Quit leaves the room, returns to the menu and shows an ad, with no exception logged.
        Run("click _GameManager Quit", "wait 0.1");
        Assert.False(PhotonNetwork.inRoom);
        Assert.True(Find("NetworkManager") && Logged("Ads: interstitial shown"));
        Assert.False(Logged("EXCEPTION"));
    }

    [Theory]
    [InlineData(4, 3, new[] { "Guest", "Bob" })]
    [InlineData(2, 3, new[] { "Ana" })]
    [InlineData(3, 3, new[] { "Ana" })]
    public void TheMvpIsTheTopScorerOfTheWinnersOrOfAllOnADraw(int orange, int purple, string[] mvps)
    {
        // Local and one other player are on red (orange), one is on blue (purple). At 4–3 orange
        // wins, and its two 2-goal players are joint MVPs; at 2–3 purple wins and its only player
        // is MVP; at 3–3 that player's 3 goals top everyone.
        Match("Bob red", "Ana blue");
        PhotonNetwork.player.AddScore(2);
        Other("Bob").AddScore(2);
        Other("Ana").AddScore(purple == orange ? 3 : 1);
        PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "orange_score", orange }, { "purple_score", purple } });
        GameManager.Instance.TimeOver();
        Assert.Equal(mvps.OrderBy(n => n), PhotonNetwork.playerList.Where(p => p.mvp).Select(p => p.name).OrderBy(n => n));
    }

    [Fact]
    public void OfflineTheMatchEarnsNothingAndSavesNothing()
    {
        Kickoff();
        PhotonNetwork.player.AddScore(2);
        // In offline mode each goal earns $0, the total is $0 and the money field stays 0.
        PhotonNetwork.offlineMode = true;
        GameManager.Instance.TimeOver();
        Assert.Equal("Goal (2 x $0)", Text("Earn0"));
        Assert.Equal("$0", Text("Earn5"));
        Assert.Equal("0", SavedData[3]);
    }
}

/// <summary>
/// Tolerance comparer for Assert.Equal: two vectors are equal when they lie within the given
/// distance of each other.
/// </summary>
class VecEq : System.Collections.Generic.IEqualityComparer<Vector3>
{
    readonly float within;
    public VecEq(float within) { this.within = within; }
    public bool Equals(Vector3 a, Vector3 b) => (a - b).magnitude <= within;
    /// <summary>
    /// The constant hash sends every comparison to Equals, so only the distance decides.
    /// </summary>
    public int GetHashCode(Vector3 v) => 0;
}
