// Stand-in for Photon PUN classic (PhotonNetwork, PhotonView, PhotonPlayer, Room, PunTeams, ScoreExtensions,
// ExitGames.Client.Photon.Hashtable) and, in place of Photon's cloud, a small in-process game server: regions
// with rooms, one local client, and other players that the host adds (Join/Leave), whose objects hold the
// state their owner last sent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key] { get => TryGetValue(key, out var v) ? v : null; set => base[key] = value; }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }
public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, none = 4, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, ru = 11, rue = 12 }

[AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }
public class PhotonMessageInfo { }

public class PhotonStream
{
    readonly List<object> data;
    int read;
    internal PhotonStream(bool writing, List<object> data) { isWriting = writing; this.data = data; }
    public bool isWriting { get; }
    public void SendNext(object value) => data.Add(value);
    public object ReceiveNext() => data[read++];
}

public class PunTeams
{
    public enum Team : byte { none, red, blue }
}

public static class TeamExtensions
{
    public static PunTeams.Team GetTeam(this PhotonPlayer player) => (PunTeams.Team)Convert.ToByte(player.customProperties["team"] ?? 0);
    public static void SetTeam(this PhotonPlayer player, PunTeams.Team team) => player.SetCustomProperties(new Hashtable { { "team", (byte)team } });
}

public static class ScoreExtensions
{
    public static int GetScore(this PhotonPlayer player) => Convert.ToInt32(player.customProperties["score"] ?? 0);
    public static void AddScore(this PhotonPlayer player, int scoreToAdd) => player.SetCustomProperties(new Hashtable { { "score", player.GetScore() + scoreToAdd } });
}

public class PhotonPlayer
{
    public readonly int ID;
    public string name;
    public readonly bool isLocal;
    public readonly Hashtable customProperties = new Hashtable();
    // The game's own bookkeeping per player (GameManager).
    public bool leftGame, mvp, orange;
    public int goal;

    public PhotonPlayer(bool isLocal, int id, string name) { this.isLocal = isLocal; ID = id; this.name = name; }
    public void SetCustomProperties(Hashtable properties) { foreach (var p in properties) customProperties[p.Key] = p.Value; }
    public override string ToString() => name;
}

public class RoomInfo
{
    public string name;
    public readonly Hashtable customProperties = new Hashtable();
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    public int playerCount => players.Count;
    public int maxPlayers = 6;
}

public class Room : RoomInfo
{
    internal PhotonPlayer master;
    public void SetCustomProperties(Hashtable properties) { foreach (var p in properties) customProperties[p.Key] = p.Value; }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID, ownerId;
    internal bool instantiated;
    internal List<object> sent;
    public PhotonPlayer owner => ownerId == 0 ? PhotonNetwork.masterClient : PhotonNetwork.Find(ownerId);
    public bool isMine => ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID;
    void Awake() { if (viewID == 0) viewID = ++PhotonNetwork.lastViewId; }
    public void TransferOwnership(int newOwnerId) => ownerId = newOwnerId;

    /// <summary>All and AllBuffered run here at once; Others reach no local copy.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered || target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient) return;
        foreach (var c in GetComponents<UnityEngine.MonoBehaviour>()) Engine.Send(c, methodName, parameters);
    }

    internal void Serialize(bool writing)
    {
        if (writing) sent = new List<object>();
        var stream = new PhotonStream(writing, sent);
        foreach (var c in GetComponents<UnityEngine.MonoBehaviour>()) Engine.Send(c, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
    }
}

public static class PhotonNetwork
{
    public static bool offlineMode, automaticallySyncScene;
    public static PhotonPlayer player = new PhotonPlayer(true, 1, "Guest");
    public static Room room;
    /// <summary>The latency the server answers (host: ping MS).</summary>
    public static int latency = 50;
    internal static int lastViewId, lastPlayerId = 1;
    static int region = -1;
    static readonly Dictionary<int, List<Room>> regions = new Dictionary<int, List<Room>>();

    static PhotonNetwork()
    {
        Engine.beforeFrame += () =>
        {
            foreach (var v in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<PhotonView>()).ToArray())
                if (v.isMine) v.Serialize(true); else if (v.sent != null) v.Serialize(false);
        };
        Engine.resetHooks += () =>
        {
            regions.Clear(); region = -1; room = null; offlineMode = automaticallySyncScene = false; latency = 50; lastPlayerId = 1;
            player = new PhotonPlayer(true, 1, "Guest");
        };
    }

    static List<Room> Rooms => regions.TryGetValue(region, out var r) ? r : regions[region] = new List<Room>();
    public static bool connected => offlineMode || region >= 0;
    public static bool connectedAndReady => connected;
    public static bool inRoom => room != null;
    public static bool isMasterClient => offlineMode || inRoom && room.master == player;
    public static PhotonPlayer masterClient => room?.master;
    public static PhotonPlayer[] playerList => room?.players.ToArray() ?? new[] { player };
    public static int countOfRooms => connected ? Rooms.Count : 0;
    public static int countOfPlayersInRooms => Rooms.Sum(r => r.playerCount);
    public static int countOfPlayers => connected ? countOfPlayersInRooms + (inRoom ? 0 : 1) : 0;
    public static int ServerTimestamp => Environment.TickCount;
    public static int GetPing() => latency;
    public static RoomInfo[] GetRoomList() => Rooms.ToArray();
    internal static PhotonPlayer Find(int id) => playerList.FirstOrDefault(p => p.ID == id);

    public static bool ConnectToRegion(CloudRegionCode code, string gameVersion)
    {
        region = (int)code;
        Debug.Log("Photon: connected to region " + code);
        Engine.Broadcast("OnConnectedToMaster");
        return true;
    }

    public static void Disconnect()
    {
        if (inRoom) Leave(room, player);
        room = null;
        region = -1;
        Engine.Broadcast("OnDisconnectedFromPhoton");
    }

    public static bool JoinRandomRoom()
    {
        var open = Rooms.FirstOrDefault(r => r.playerCount < r.maxPlayers);
        if (open == null) { Engine.Broadcast("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" }); return false; }
        Enter(open, player);
        return true;
    }

    public static bool CreateRoom(string roomName)
    {
        if (Rooms.Any(r => r.name == roomName)) { Engine.Broadcast("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "Game already exists" }); return false; }
        var created = new Room { name = roomName };
        Rooms.Add(created);
        Enter(created, player);
        return true;
    }

    static void Enter(Room r, PhotonPlayer p)
    {
        r.players.Add(p);
        if (r.master == null) r.master = p;
        if (p.isLocal)
        {
            room = r;
            if (r.master == p) Engine.Broadcast("OnCreatedRoom");
            Engine.Broadcast("OnJoinedRoom");
        }
        else if (r == room) Engine.Broadcast("OnPhotonPlayerConnected", p);
    }

    static void Leave(Room r, PhotonPlayer p)
    {
        r.players.Remove(p);
        if (r.players.Count == 0) Rooms.Remove(r);
        else if (r.master == p) r.master = r.players.OrderBy(x => x.ID).First();
    }

    public static void LeaveRoom()
    {
        if (inRoom) Leave(room, player);
        room = null;
        Engine.Broadcast("OnLeftRoom");
    }

    public static void SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        room.master = masterClientPlayer;
        Engine.Broadcast("OnMasterClientSwitched", masterClientPlayer);
    }

    public static void LoadLevel(int levelNumber) => SceneManager.LoadScene(levelNumber);

    /// <summary>Host: another player, master of the local room, loads a level; with the scene sync on, it loads here too.</summary>
    public static void LoadLevel(string masterName, int levelNumber)
    {
        if (masterClient == null || masterClient.isLocal || masterClient.name != masterName) throw new ArgumentException(masterName + " is not the master client of this room");
        if (automaticallySyncScene) SceneManager.LoadScene(levelNumber);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) => Spawn(prefabName, position, rotation, player.ID);

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (!isMasterClient) { Debug.LogError("Photon: only the master client instantiates scene objects"); return null; }
        return Spawn(prefabName, position, rotation, 0);
    }

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int owner) =>
        Engine.Clone((GameObject)Resources.Load(prefabName, typeof(GameObject)), position, rotation, go =>
        {
            var view = go.GetComponent<PhotonView>();
            view.viewID = ++lastViewId;
            view.ownerId = owner;
            view.instantiated = true;
        });

    public static void Destroy(PhotonView view)
    {
        if (view.isMine || isMasterClient) UnityEngine.Object.Destroy(view.gameObject);
        else Debug.LogError("Photon: cannot destroy view " + view.viewID + " of another player");
    }

    public static void DestroyAll()
    {
        foreach (var v in Engine.objects.SelectMany(g => g.GetComponents<PhotonView>()).Where(v => v.instantiated).ToArray())
            UnityEngine.Object.Destroy(v.gameObject);
    }

    /// <summary>Host: another player joins the local room (or, with none, opens one of their own in this region with these properties).</summary>
    public static PhotonPlayer Join(string name, PunTeams.Team team, Hashtable roomProperties)
    {
        var p = new PhotonPlayer(false, ++lastPlayerId, name);
        Room r = room ?? Rooms.FirstOrDefault(x => x.playerCount < x.maxPlayers);
        if (r == null) { Rooms.Add(r = new Room { name = name + "'s Room " + (10 + lastPlayerId) }); r.SetCustomProperties(roomProperties); }
        p.SetCustomProperties(new Hashtable { { "team", (byte)team }, { "spawn", r.players.Count(x => x.GetTeam() == team) }, { "ping", latency } });
        Enter(r, p);
        return p;
    }

    /// <summary>Host: another player leaves; their objects go with them.</summary>
    public static void Leave(string name)
    {
        var p = room?.players.FirstOrDefault(x => x.name == name && !x.isLocal);
        if (p == null) return;
        var oldMaster = room.master;
        foreach (var v in Engine.objects.SelectMany(g => g.GetComponents<PhotonView>()).Where(v => v.instantiated && v.ownerId == p.ID).ToArray())
            UnityEngine.Object.Destroy(v.gameObject);
        Leave(room, p);
        if (oldMaster != room.master) Engine.Broadcast("OnMasterClientSwitched", room.master);
        Engine.Broadcast("OnPhotonPlayerDisconnected", p);
    }

    /// <summary>Host: the car (or other object) of another player, holding the state its owner sent.</summary>
    public static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        var go = Spawn(prefabName, position, rotation, owner.ID);
        go.GetComponent<PhotonView>().Serialize(true);
        return go;
    }
}
