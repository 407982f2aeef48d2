/*
 * Once a second, while connected and not in offline mode, reads the Photon round-trip ping. In
 * build scene 0 it publishes the ping as the player's "ping" property. There, the master client
 * inside a room also averages every published value into the room's "ping" property. In other
 * scenes it posts a red chat line after more than 30 readings above 150. These readings need not
 * be consecutive, because counter is reset only when the message is sent.
 */
using UnityEngine;
using System.Collections;
using Photon;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Ping : Photon.MonoBehaviour
{

		private bool mainMenu;
		int ping, roomPing, counter;


		void Start ()
		{
				if (SceneManager.GetActiveScene ().buildIndex == 0) {
						mainMenu = true;
				}
				InvokeRepeating ("PingUpdate", 0f, 1f);
		}

		void PingUpdate ()
		{
				if (PhotonNetwork.offlineMode) {
						return;
				}
				if (PhotonNetwork.connected) {
						ping = PhotonNetwork.GetPing ();
						if (mainMenu) {
								Hashtable playerPing = new Hashtable();
				playerPing.Add("ping", ping);
				PhotonNetwork.player.SetCustomProperties(playerPing);
				if(PhotonNetwork.inRoom&&PhotonNetwork.isMasterClient)
				{
					List<PhotonPlayer>players = new List<PhotonPlayer>();
					players = new List<PhotonPlayer>(PhotonNetwork.playerList);
					// A player who has just joined and not yet published a "ping" property is left
					// out of the average until it does.
					players.RemoveAll(b => b.customProperties["ping"] == null);
					foreach(PhotonPlayer b in players)
					{
						roomPing += int.Parse(b.customProperties["ping"]+string.Empty);
					}
					// For example, pings of 40 and 80 sum to 120 and give 60. roomPing is zeroed
					// afterwards so the next tick sums from scratch.
					roomPing /= players.Count;
					Hashtable setRoomPing = new Hashtable();
					setRoomPing.Add("ping", roomPing);
					PhotonNetwork.room.SetCustomProperties(setRoomPing);
					roomPing = 0;
				}//setting host pings
						} else if (ping > 150) {
								counter++;
								if (counter > 30) {
										counter = 0;
										GameManager.Instance.ChatMessage ("<color=#ff3333>" + PhotonNetwork.player.name + "'s Ping is " + ping.ToString () + "</color>");
								}
						}
				}
		}

}
