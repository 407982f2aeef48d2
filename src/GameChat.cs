/*
 * Shows in-game chat for all room members over Photon RPCs: Send builds a team-coloured line and
 * broadcasts it, and each received or local line is appended to a shared history text. Every
 * appended line schedules a ChatDestroy seven seconds later that removes the oldest line, so
 * messages leave one by one, and BGUpdate hides the background image whenever the history is
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameChat : Photon.MonoBehaviour
{

    [SerializeField]
    InputField if_chat;
    [SerializeField]
    Text txt_chatHistory;
    [SerializeField]
    Image img_chatBG;
    string s;
    // Start is called before the first frame update
    void Start()
    {
        if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
        {
            img_chatBG.color = new Color(0.513f, 0, 0.513f, 0.439f);
        }
        else
        {
            img_chatBG.color = new Color(0.603f, 0.27f, 0, 0.458f);
        }
    }


    public void Send()
    {
        // Removing every '<' keeps typed text from opening rich-text tags, leaving the colour tag
        // around the name as the only markup.
        if_chat.text = if_chat.text.Replace("<", string.Empty);
        if (if_chat.text != string.Empty)
        {
 
            if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
            {
                s = "<color=#ff33ff>" + PhotonNetwork.player.name + " : </color>" + if_chat.text;
            }
            else
            {
                s = "<color=#ffb833>" + PhotonNetwork.player.name + " : </color>" + if_chat.text;
            }
            // PhotonTargets.All includes the sender, so the local copy also arrives through
            // GameChatting.
            photonView.RPC("GameChatting", PhotonTargets.All, s);

        }
    }



    [PunRPC]
    void GameChatting(string c)
    {
        // The newline is added only when history exists, so the first line has no leading blank.
        if (txt_chatHistory.text != string.Empty)
        {
            txt_chatHistory.text = txt_chatHistory.text + "\n" + c  ;
        }
        else
        {
            txt_chatHistory.text += (c);
        }
        BGUpdate();
        Invoke("ChatDestroy", 7f);

    }

    public void LocalMessage(string a)
    {
        if (txt_chatHistory.text != string.Empty)
        {
            txt_chatHistory.text = txt_chatHistory.text + "\n" + a;
        }
        else
        {
            txt_chatHistory.text += a;
        }
        BGUpdate();
        Invoke("ChatDestroy", 7f);
    }

    public void Message(string a)
    {
        photonView.RPC("GameChatting", PhotonTargets.All, a);
    }
     

    void ChatDestroy()
    {
        // Index 0 is skipped while rebuilding, so a history of "a\nb\nc" becomes "b\nc".
        string[] temp = txt_chatHistory.text.Split('\n');
        string result = string.Empty;
        for(int i = 0; i < temp.Length; i++)
        {
            if (i != 0)
            {
                if (result != string.Empty)
                {
                    result = result + "\n" + temp[i];
                }
                else
                {
                    result += (temp[i]);
                }
            }


        }

        txt_chatHistory.text = result;
        BGUpdate();
    }

    void BGUpdate()
    {
        if (txt_chatHistory.text == string.Empty)
        {
            img_chatBG.enabled = false;
        }
        else
        {
            img_chatBG.enabled = true;
        }

    }
}
