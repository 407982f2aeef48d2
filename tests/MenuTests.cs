/*
 * Runs the menu scene and checks connection and region switching, quick play rooms, lobby chat,
 * ping averaging, the Play Games paths, the developer statistics, graphics quality and the Android
 * helper. Each test starts with Menu, which resets the engine and loads the menu under a platform
 * string, so device-only paths are reached by passing "Android" or "WindowsEditor". Scripted
 * players are added with "join" lines before or after the local player acts.
 */
using System.IO;
using System.Linq;
using AvoEx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class MenuTests
{
    /// <summary>
    /// Sets the platform before the menu loads; the default is a desktop player.
    /// </summary>
    static void Menu(string platform = "LinuxPlayer") { Fresh(); Run("platform " + platform, "scene menu", "wait 0.1"); }

    [Fact]
    public void TheMenuConnectsSwitchesRegionAndReconnectsAfterADisconnect()
    {
        Menu();
        // The joined player's room is in the starting region: region 3 shows none, and going back
        // to region 0 finds it again.
        Run("join Ana blue");
        Assert.Equal(1, PhotonNetwork.countOfRooms);
        Run("click NetworkManager ConnectPhoton 3");
        Assert.True(PhotonNetwork.connected);
        Assert.Equal(0, PhotonNetwork.countOfRooms);
        // Right after Disconnect the client reports connected and ready again, still without
        // rooms.
        PhotonNetwork.Disconnect();
        Assert.True(PhotonNetwork.connectedAndReady);
        Assert.Equal(0, PhotonNetwork.countOfRooms);
        Run("click NetworkManager ConnectPhoton 0");
        Assert.Equal(1, PhotonNetwork.countOfRooms);
    }

    [Fact]
    public void QuickPlayCreatesARoomForTheMatchAndTheMasterStartsIt()
    {
        Menu();
        Run("click NetworkManager QuickPlay");
        // With no open room, quick play creates one named Room plus two digits, with matchTime 3
        // and both scores 0; the creator takes red and spawn slot 0.
        Assert.Matches("^Room[0-9]{2}$", PhotonNetwork.room.name);
        Assert.Equal(new object[] { 3, 0, 0 }, new[] { "matchTime", "orange_score", "purple_score" }.Select(k => PhotonNetwork.room.customProperties[k]));
        Assert.Equal(PunTeams.Team.red, PhotonNetwork.player.GetTeam());
        Assert.Equal(0, PhotonNetwork.player.customProperties["spawn"]);
        Run("click NetworkManager StartMatch", "wait 0.1");
        Assert.True(Find("_GameManager"));
    }

    [Fact]
    public void QuickPlayJoinsAnOpenRoomOnTheSmallerTeamAndOnlyTheMasterStarts()
    {
        Menu();
        // Two red players and one blue player already wait, so the local player joins blue as the
        // fourth and takes spawn 1; not being master, its StartMatch leaves it in the menu until
        // the master starts.
        Run("set NetworkManager matchTime 5", "join Ana red", "join Bob red", "join Cid blue", "click NetworkManager QuickPlay");
        Assert.Equal(4, PhotonNetwork.room.playerCount);
        Assert.Equal(PunTeams.Team.blue, PhotonNetwork.player.GetTeam());
        Assert.Equal(1, PhotonNetwork.player.customProperties["spawn"]);
        Run("click NetworkManager StartMatch", "wait 0.1");
        Assert.True(Find("NetworkManager"));
        Run("start Ana", "wait 1");
        Assert.True(Find("Player").activeInHierarchy);
        Assert.Equal("4", Text("Minutes"));
    }

    [Fact]
    public void LobbyChatShowsTeamColouredLinesClearsAndSendsNoEmptyLine()
    {
        Menu();
        Run("click NetworkManager QuickPlay", "type LobbyInput hi <b>there", "click LobbyChat Send");
        // Each line begins with a newline, orange names are #ffb833 and '<' is removed; the
        // scrollbar is at 0 after a send.
        Assert.Equal("\n<color=#ffb833>Guest : </color>hi b>there", Text("LobbyHistory"));
        Assert.Equal(0, Get<Scrollbar>("LobbyScrollbar").value);
        // /clear empties the history, and an empty input adds nothing.
        Run("type LobbyInput /clear", "click LobbyChat Send");
        Assert.Equal("", Text("LobbyHistory"));
        Run("type LobbyInput ", "click LobbyChat Send");
        Assert.Equal("", Text("LobbyHistory"));
        PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
        // On blue the name turns #ff33ff; LocalMessage adds text with no name.
        Run("type LobbyInput yo", "click LobbyChat Send", "click LobbyChat LocalMessage note");
        Assert.Equal("\n<color=#ff33ff>Guest : </color>yo\nnote", Text("LobbyHistory"));
    }

    [Fact]
    public void PingIsPublishedForThePlayerAndAveragedForTheRoomByTheMaster()
    {
        Menu();
        // The local ping is 90, then 120 when the other player joins, then 90 again; the master
        // averages the players' ping properties: (90 + 120) / 2 = 105.
        Run("ping 90", "click NetworkManager QuickPlay", "ping 120", "join Ana blue", "ping 90", "wait 1");
        Assert.Equal(90, PhotonNetwork.player.customProperties["ping"]);
        Assert.Equal(105, PhotonNetwork.room.customProperties["ping"]);
        Run("join Bob red", "ping 60");
        var bob = Other("Bob");
        // A player without a ping is left out of the average: local 60 and 120 give 90; once that
        // player reports 30, the mean is (60 + 120 + 30) / 3 = 70.
        bob.customProperties.Remove("ping");
        Run("wait 1");
        Assert.Equal(90, PhotonNetwork.room.customProperties["ping"]);
        bob.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "ping", 30 } });
        Run("wait 1");
        Assert.Equal(70, PhotonNetwork.room.customProperties["ping"]);
    }

    [Fact]
    public void PlayGamesSignsInShowsSavesLoadsAndReports()
    {
        Menu("Android");
        // The first leaderboard request only signs in; the second shows the board.
        Run("click PlayMan playgames leader");
        Assert.False(Logged("leaderboard shown"));
        Assert.True(Social.localUser.authenticated);
        Run("click PlayMan playgames leader", "click PlayMan playgames achive");
        Assert.True(Logged("leaderboard shown") && Logged("achievements shown"));
        string saved = AesEncryptor.Encrypt("Ace,1,0,900,3,0,2,1,0");
        // Load brings back the saved record over the overwritten value and reloads the scene,
        // which the near-zero time since level load shows.
        Run("prefs GameData " + saved, "click PlayMan playgames save", "prefs GameData other", "click PlayMan playgames load", "wait 0.1");
        Assert.Equal(saved, PlayerPrefs.GetString("GameData"));
        Assert.True(Time.timeSinceLevelLoad < 0.1f);
        // Reporting 30 goals posts the score and unlocks each goal achievement whose threshold, 1,
        // 10 or 25, it reaches.
        Run("wait 5", "click PlayMan PlayGamesUtility start 30");
        Assert.True(Logged("score 30 reported to GPG_LEADERBOARD_GOALS_ID"));
        Assert.Equal(new[] { "1", "10", "25" }, Debug.lines.Where(l => l.Contains("ACHIEVEMENT_GOAL")).Select(l => l.Split('_')[3]));
    }

    [Theory]
    [InlineData("reportmvp", 0, 0, "MVP_1")]
    [InlineData("reportmvp", 60, 0, "MVP_25,")]
    [InlineData("reportcar", 1, 1, "CAR_1")]
    [InlineData("reportcar", 100, 100, "CAR_1,CAR_LAST,CAR_ALL")]
    public void AchievementsAreReportedForEachThresholdReached(string report, int score, int total, string achievements)
    {
        Menu("Android");
        // The 5 s wait lets the scene settle before sign-in and report; each report then unlocks
        // every achievement of its kind whose threshold is reached, so 100 of 100 cars gives the
        // first, last and all car achievements.
        Run("wait 5", "click PlayMan playgames leader", $"click PlayMan PlayGamesUtility {report} {score} {total}");
        Assert.Equal(achievements.Split(','), Debug.lines.Where(l => l.StartsWith("Social: achievement")).Select(l => l.Substring(20).Split(" at ")[0].Replace("GPG_ACHIEVEMENT_", "").Replace("_ID", "")));
    }

    [Fact]
    public void ReportsWaitForTheSceneToSettleAndSkipWhenSignedOutInAMatch()
    {
        Menu("Android");
        // A report made right after load is held back until about 6 s have passed.
        Run("click PlayMan playgames leader", "click PlayMan PlayGamesUtility reportplayedmatch 7");
        Assert.False(Logged("score 7"));
        Run("wait 6.1");
        Assert.True(Logged("score 7 reported to GPG_LEADERBOARD_MVP_ID"));
        // Match starts a fresh engine, so the player is signed out and the in-match report is
        // dropped.
        Match();
        Run("wait 6", "click PlayMan PlayGamesUtility reportplayedmatch 8");
        Assert.False(Logged("score 8"));
    }

    [Fact]
    public void DeveloperStatsShowsCountsForcesHostSavesTheRoomLogAndTotalsRegions()
    {
        Menu("WindowsEditor");
        Run("join Ana blue", "click NetworkManager QuickPlay", "wait 1");
        Assert.Equal("Total Players Online :1\nPlayers In Room: 2\nTotal Room: 1", Text("StatsText"));
        Assert.False(PhotonNetwork.isMasterClient);
        // Forcing host through the toggle makes the local client master.
        Run("set ForceHostToggle isOn true", "click DevloperStats DevEnable", "wait 1");
        Assert.True(PhotonNetwork.isMasterClient);
        // Listing the files before the save lets the new log be picked out as the one file added.
        var before = Directory.GetFiles(Application.dataPath, "roomLog_*.txt");
        Run("click DevloperStats saveall");
        string log = File.ReadAllText(Directory.GetFiles(Application.dataPath, "roomLog_*.txt").Except(before).Single());
        // Each log line gives an index, the room name, Q for a quick play room and the player
        // count.
        Assert.Contains("1)__Ana's Room 12  Q 2 \r\n", log);
        Run("click NetworkManager ConnectPhoton 2", "join Bob red", "join Cid red");
        // After switching to region 2, where two more players join, Getalldata logs its totals
        // within 20 s.
        Run("click DevloperStats Getalldata", "wait 20");
        Assert.True(Logged("TOTAL PLAYERS :: 2") && Logged("TOTAL PLAYERS in room :: 2") && Logged("TOTAL room:: 1"));
    }

    [Theory]
    [InlineData("Room42", "Q")]
    [InlineData("Custom", "C")]
    [InlineData("R12", "C")]
    [InlineData("Room4x", "C")]
    public void TheRoomLogTellsQuickPlayRoomsByTwoFinalDigits(string room, string type)
    {
        Menu("WindowsEditor");
        Run("click NetworkManager ConnectPhoton 5");
        // Only Room plus exactly two digits counts as quick play (Q); every other name is custom
        // (C).
        PhotonNetwork.CreateRoom(room);
        Run("click DevloperStats saveall");
        Assert.True(Logged($"1)__{room}  {type} 1"));
    }

    [Theory]
    [InlineData(1, 10)]
    [InlineData(16, 1000)]
    [InlineData(17, 1120)]
    [InlineData(18, 1360)]
    public void PlayerDataLogTurnsALevelIntoGoalsAndMoney(int level, int goals)
    {
        Menu();
        // Turns a level into goals and money at $500 a goal, then resets LEVEL to 0: level 1 gives
        // 10 goals, 16 gives 1000, 17 gives 1120 and 18 gives 1360.
        Run($"set DevloperStats LEVEL {level}", "click DevloperStats playerdatalog");
        var stats = Get<DevloperStats>("DevloperStats");
        Assert.Equal(new[] { goals, goals * 500, 0 }, new[] { stats.GOALS, stats.MONEY, stats.LEVEL });
    }

    [Theory]
    [InlineData(1, "HighQuality", RenderingPath.Forward)]
    [InlineData(0, "LowQuality", RenderingPath.VertexLit)]
    public void GraphicsQualityPicksTheObjectAndTheRenderingPath(int graphics, string shown, RenderingPath path)
    {
        Fresh();
        // The Graphics preference picks the active quality object in the menu and the camera's
        // rendering path in the match: 1 gives high and Forward, 0 gives low and VertexLit.
        Run($"prefs Graphics {graphics}", "scene menu", "wait 0.1");
        Assert.Equal(new[] { shown }, new[] { "HighQuality", "LowQuality" }.Where(n => Find(n).activeSelf));
        Run("click NetworkManager QuickPlay", "click NetworkManager StartMatch", "wait 0.1");
        Assert.Equal(path, Camera.main.renderingPath);
    }

    [Fact]
    public void AndroidHelperAnswersFromTheDeviceAndNotSetOnADesktop()
    {
        Menu();
        // On a desktop platform the helper answers Not Set or null.
        Assert.Equal("Not Set", AndroidHelper.GetCurrentApplicationLabel());
        Assert.Equal("Not Set", AndroidHelper.GetCurrentApplicationSignature());
        Assert.Null(AndroidHelper.GetPackageInfo("com.example.carfootball"));
        Run("platform Android");
        Assert.Equal("Car Football", AndroidHelper.GetCurrentApplicationLabel());
        Assert.Equal("com.example.carfootball", AndroidHelper.GetCurrentPackageName());
        // After the platform switch the answers come from the device, including the expected
        // signature for the assigned bytes.
        AndroidDevice.signature = System.Text.Encoding.ASCII.GetBytes("debug key");
        Assert.Equal("68B3BDD6E1EF9583FC152D000A470352", AndroidHelper.GetCurrentApplicationSignature());
        Assert.Equal("com.example.carfootball", AndroidHelper.GetPackageInfo("com.example.carfootball").Get<string>("packageName"));
        // Unknown packages return null.
        Assert.Null(AndroidHelper.GetPackageInfo("com.other"));
        AndroidHelper.PerformanceLog("slow frame");
        Assert.True(Logged("Android log: slow frame"));
    }

    [Fact]
    public void TheColourReceiverShowsTheReceivedColourAsHex()
    {
        Menu();
        // A colour sent as three components is shown in a label as a hex string.
        Run("click ColorReceiver OnColorChange 0.5,1,0.5", "wait 0.1");
        Assert.True(Logged("GUI.Label: #007F7F"));
    }
}
