/*
 * Lobby chat over Photon RPCs that keeps an ever-growing history in a scrollable text and moves
 * the vertical scrollbar to value 0 after each new line.
 */
using UnityEngine;
using UnityEngine.UI;
public class LobbyChat : Photon.MonoBehaviour
{

    [SerializeField]
    ScrollRect sv_chat;
    [SerializeField]
    InputField if_chat;
    [SerializeField]
    Text txt_chatHistory;
    string s;


    public void Send()
    {
        // The /clear command is checked before any filtering and only empties the local history;
        // nothing is sent.
        if (if_chat.text == "/clear")
        {
            txt_chatHistory.text = string.Empty;
            return;
        }
        if_chat.text = if_chat.text.Replace("<", string.Empty);
        if (if_chat.text != string.Empty)
        {
            if(PhotonNetwork.player.GetTeam()== PunTeams.Team.blue)
            {
                s = "<color=#ff33ff>" + PhotonNetwork.player.name + " : </color>" + if_chat.text;
            }
            else
            {
                s = "<color=#ffb833>" + PhotonNetwork.player.name + " : </color>" + if_chat.text;
            }
            photonView.RPC("LobbyChatting", PhotonTargets.All, s);

        }
    }

    public void LocalMessage(string a)
    {
        // Unlike the in-game chat, a newline is always prepended, so the history begins with an
        // empty line.
        txt_chatHistory.text = txt_chatHistory.text + "\n" + a;
        sv_chat.verticalScrollbar.value = 0;

    }

    public void Message(string a )
    {
        photonView.RPC("LobbyChatting", PhotonTargets.All, a);
    }

    [PunRPC]
    void LobbyChatting(string c)
    {
        txt_chatHistory.text = txt_chatHistory.text + "\n" + c;
        sv_chat.verticalScrollbar.value = 0;

    }



}
