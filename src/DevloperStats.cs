/*
 * Developer panel for Photon that, in the Windows editor, refreshes player and room counts once a
 * second and can make the local player master client. The public methods write a classified room
 * list to a text file, turn LEVEL into GOALS and MONEY figures, and start a coroutine that sums
 * counts across successive connections through NetworkManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DevloperStats : MonoBehaviour
{



    public Text Stats;
    int totalplayers;
    public bool ForceHost;
    public Toggle UiFH;

    public int LEVEL;
    public int GOALS;
    public int MONEY;
    public bool Antikick = true;
    string lastroom, mastersname;


    public void DevEnable()
    {
        ForceHost = UiFH.isOn;
    }
    void Start()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // UpdateOne is scheduled only in the Windows editor, so player builds never refresh
            // the stats text or force host.
            InvokeRepeating("UpdateOne", 1, 1);
          
        }
    }


    void UpdateOne()
    {
        totalplayers = 0;
        if ((PhotonNetwork.inRoom) && (!PhotonNetwork.isMasterClient))
        {
            if(ForceHost)
            {
                // Runs every second while ForceHost is on, so the local player reclaims master
                // client whenever another player holds it.
                PhotonNetwork.SetMasterClient(PhotonNetwork.player);
            }
           
        }


        Stats.text = "Total Players Online :"+(PhotonNetwork.countOfPlayers-1)+ "\nPlayers In Room: " + PhotonNetwork.countOfPlayersInRooms + "\nTotal Room: " +PhotonNetwork.countOfRooms;
    }


    public void saveall()
    {
        print("Saving players");
        string st = "SUPER ROCKET BALL Rooms ON " + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "   \r\n";
        int sps = 0;
        List<RoomInfo> myList = new List<RoomInfo>();
        myList = new List<RoomInfo>(PhotonNetwork.GetRoomList());

       

        int cust = 0;
        int quick = 0;
        string type;
        foreach (RoomInfo r in myList)
        {
            sps += 1;
            type = string.Empty;
            // A name longer than three characters ending in two digits counts as quick play:
            // "Room12" ends in "12" and is Q, while "abc" or "RoomAB" is C.
            if (r.name.Length>3)
            {
                string cmp = r.name.Substring(r.name.Length - 2);
                int cmpn = 0;
                if (int.TryParse(cmp, out cmpn))
                {
                    type = "Q";
                    quick += 1;
                }
                else
                {
                    type = "C";
                    cust += 1;
                }
            }
            else
            {
                type = "C";
                cust += 1;
            }
            st = st + sps + ")__" + r.name + "  "+type+" " + r.playerCount + " \r\n";
        }
        st = st + "Total Players Online :" + (PhotonNetwork.countOfPlayers-1) + "\r\nPlayers In Room: " + PhotonNetwork.countOfPlayersInRooms + "\r\nTotal Room: " + PhotonNetwork.countOfRooms ;
        st = st + "\r\nQuickplay:" + quick + "\r\n";
        st = st + "Custom Play:" + cust + "\r\n";
        // The share divides by the server's room count, not myList.Count, so 3 quick rooms of 12
        // gives 25 and the custom share 75.
        float percentage = (quick * 1.0f / (PhotonNetwork.countOfRooms*1.0f));
        percentage *= 100;
        st = st + "Quick Play %:" + percentage + "%\r\n";
        st = st + "Custom Play %:" + (100-percentage) + "%\r\n";
        string filename = Application.dataPath + "/roomLog_" + PhotonNetwork.ServerTimestamp+ ".txt";
        System.IO.File.WriteAllText(filename, st);
        print(string.Empty + st);
    }


  

    public void playerdatalog()
    {
        int gm = 0;
        GOALS = 0;
        MONEY = 0;


        // From level 17, goals grow by 240 per level above 17: LEVEL 20 gives 1120 + 3 * 240 =
        // 1840 goals and 920000 money.
        if (LEVEL>=17)
        {
            gm += 1120;
            LEVEL-=17;
            LEVEL *= 240;
            GOALS = LEVEL + gm;

            MONEY = GOALS* 500;
        }
        else if (LEVEL >= 1)
        {
            // Levels 1 to 16 use the table at index LEVEL - 1, so LEVEL 5 gives 120 goals and
            // 60000 money; LEVEL 0 or below leaves both at 0.
            int[] glist = { 10, 20, 40, 80, 120, 180, 220, 280, 340, 420, 500, 580, 680, 780, 880, 1000, 1120 };
            GOALS = glist[LEVEL - 1];

            MONEY = GOALS * 500;
        }
        LEVEL = 0;

    }


    public void Getalldata()
    {
        StartCoroutine(Roomhelper());
    }
    IEnumerator Roomhelper()
    {
        int playersonline = 0;
        int playersinroom = 0;
        int totalroom = 0;
        // Runs for i from 1 to 10 except 6 and 7, so eight connections are made through
        // NetworkManager.
        for(int i=1;i<11;i++)
        {
            if(i!=6&&i!=7)
            {
                PhotonNetwork.Disconnect();
                yield return new WaitUntil(() => PhotonNetwork.connectedAndReady);
                NetworkManager.Instance.ConnectPhoton(i);

                yield return new WaitUntil(() => PhotonNetwork.connectedAndReady);
                // Waits two more seconds after the connection is ready before reading the counters
                // and adding them to the totals.
                yield return new WaitForSeconds(2.0f);
                playersonline += PhotonNetwork.countOfPlayers - 1;
                playersinroom += PhotonNetwork.countOfPlayersInRooms;
                totalroom += PhotonNetwork.countOfRooms;
                print("TOTAL PLAYERS :: " + PhotonNetwork.countOfPlayers);
            }


        }
        print("TOTAL PLAYERS :: " + playersonline);
        print("TOTAL PLAYERS in room :: " + playersinroom);
        print("TOTAL room:: " + totalroom);
    }
}
