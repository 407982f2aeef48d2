using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Match countdown; the master pushes authoritative time each whole minute and the room status
/// string every second.
/// </summary>
public class NetworkTimer : Photon.MonoBehaviour
{
		[SerializeField]
		Text minuteText, secondText;
		[SerializeField]
		AudioClip[] ui;
		AudioSource ad;
		int Minutes, Seconds,sec;
		char team = 'o';

		void Awake ()
		{
		//Getting time match length from the room properties and then converting it into seconds
				Minutes = int.Parse (PhotonNetwork.room.customProperties ["matchTime"] + string.Empty); 
				Seconds = Minutes * 60;
		//this properties will get synced if called witin awake function so we have to set it early to enable sync and reconnect when joining
				minuteText.text = Minutes.ToString ();
				secondText.text = "00";
				ad = GetComponent<AudioSource> ();
		if (PhotonNetwork.player.GetTeam () == PunTeams.Team.blue) {
						// Team letter is appended to notification text: 'p' for blue, 'o' for
						// everyone else.
						team = 'p';
		}
		}

		void Start ()
		{
		//calling a function every 1 seconds;
				InvokeRepeating ("Timer", 0f, 1f);
				// Buffered so players joining later still receive it and count this client as
				// ready.
				transform.GetComponent<PhotonView>().RPC ("recivesignal", PhotonTargets.OthersBuffered, new object[0]);
		}

		void Timer ()
		{
				if (!GameManager.Instance.gameOver) {
						if (Seconds > 0) {
								Seconds--;
								
								// Example: 125 seconds gives 2 minutes, and sec = 125 - 120 = 5,
								// shown as "05".
								Minutes = (Seconds / 60);
								minuteText.text = Minutes.ToString ();
								sec = Seconds - (60 * Minutes);
								if (sec > 9) {
										secondText.text = sec.ToString ();
								} else {
										secondText.text = "0" + sec.ToString ();
								}
								//sync if Minutes is  reached or pasued by possible Disconnect
								if (PhotonNetwork.isMasterClient && Seconds % 60 == 0) {
										photonView.RPC ("TimeSync", PhotonTargets.All, new object[]{ Seconds });
								}

								if (Seconds == 10) {
										GameManager.Instance.GenerateNotification ("10 Seconds Left!" + team.ToString (), 2f);
								}
								//to make sure to handle network time
								if (PhotonNetwork.isMasterClient) {//sync if Minutes is set while playing
										Hashtable setMatchTime1 = new Hashtable ();
										setMatchTime1.Add ("status", minuteText.text + ":" + secondText.text);
										PhotonNetwork.room.SetCustomProperties (setMatchTime1);
								}
						} else {//if timeout 
								GameManager.Instance.gameOver = true;
						}
				} else {
						// Once gameOver is set, the repeating timer stops itself.
						CancelInvoke ();
				}
		}
	[PunRPC]
	public void recivesignal()
	{
		print ("HELLO");
		GameManager.Instance.PlayerReadyCount++;
	}

		[PunRPC]//match Time off zero over
		void TimeSync (int s)
		{
				Seconds = s;
				if (s != 0) {
						GameManager.Instance.GenerateNotification ((Seconds / 60).ToString () + " Minute Left!" + team.ToString (), 2f);
				} else if (s == 0) {
						GameManager.Instance.gameOver = true;
						Minutes = 0;
						Seconds = 0;
						minuteText.text = "0";
						secondText.text = "00";
						GameManager.Instance.TimeOver ();
				}
		}
		
		public void AudioManager (int i)
		{
				ad.clip = ui [i];
				ad.Play ();
		}
}
