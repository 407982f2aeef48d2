using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Menu connection to Photon: region, quick play into a room, team and spawn for the player, and the match
/// start by the master client.
/// </summary>
public class NetworkManager : Photon.MonoBehaviour
{
    private static NetworkManager _instance;

    //region to connect to (CloudRegionCode).
    public int region = 0;

    //match length in minutes for the rooms this player creates.
    public int matchTime = 3;

    public static NetworkManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject NetworkManager = new GameObject("NetworkManager");
                NetworkManager.AddComponent<NetworkManager>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        //set instance for static member.
        _instance = this;
    }

    void Start()
    {
        if (!PhotonNetwork.connected)
        {
            //clients load the levels that the master client loads.
            PhotonNetwork.automaticallySyncScene = true;
            ConnectPhoton(region);
        }
    }

    public void ConnectPhoton(int region)
    {
        this.region = region;
        if (PhotonNetwork.connected)
        {
            //reconnects to the new region in OnDisconnectedFromPhoton.
            PhotonNetwork.Disconnect();
        }
        else
        {
            PhotonNetwork.ConnectToRegion((CloudRegionCode)region, "1.0");
        }
    }

    void OnDisconnectedFromPhoton()
    {
        PhotonNetwork.ConnectToRegion((CloudRegionCode)region, "1.0");
    }

    public void QuickPlay()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        //quick play rooms end in two digits.
        PhotonNetwork.CreateRoom("Room" + Random.Range(10, 100));
    }

    void OnCreatedRoom()
    {
        PhotonNetwork.room.SetCustomProperties(RoomProperties());
    }

    //the rules of the rooms this game opens: match length and both scores.
    public Hashtable RoomProperties()
    {
        Hashtable roomProperties = new Hashtable();
        roomProperties.Add("matchTime", matchTime);
        roomProperties.Add("orange_score", 0);
        roomProperties.Add("purple_score", 0);
        return roomProperties;
    }

    void OnJoinedRoom()
    {
        //the player joins the smaller team and takes the next spawn point in it.
        int orange = 0, purple = 0;
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (player.isLocal)
            {
                continue;
            }
            if (player.GetTeam() == PunTeams.Team.red)
            {
                orange++;
            }
            else
            {
                purple++;
            }
        }
        PunTeams.Team team = orange <= purple ? PunTeams.Team.red : PunTeams.Team.blue;
        PhotonNetwork.player.SetTeam(team);
        Hashtable playerProperties = new Hashtable();
        playerProperties.Add("spawn", team == PunTeams.Team.red ? orange : purple);
        PhotonNetwork.player.SetCustomProperties(playerProperties);
    }

    public void StartMatch()
    {
        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.LoadLevel(1);
        }
    }

    public void ReLoadGame()
    {
        //start again from the menu with the game data just stored.
        SceneManager.LoadScene(0);
    }
}
