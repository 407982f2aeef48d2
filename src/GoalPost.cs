/*
 * When the ball enters this trigger on the master client, the opposite team's score in the room's
 * custom properties goes up by one. The ball's owner gets a personal point only when the goal
 * counts for their side. An RPC then sends a message built from the owner's name to every client.
 * On each client, the Goal RPC plays a sound, destroys the networked ball and updates the
 * GameManager. It also spawns a short-lived wave effect and blasts every object named "Player"
 * away from a point below the post.
 */
using UnityEngine;

public class GoalPost : Photon.MonoBehaviour
{
    [SerializeField]
    GameObject wave;

    string lastTouchPlayer;
    Vector3 explosionPos;
    AudioSource ad;

    private void Awake()
    {
        // Explosion centre sits 30 units below the post so the blast pushes players upward and
        // outward.
        explosionPos = new Vector3(transform.position.x, -30f, transform.position.z);
        ad = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Ball" && PhotonNetwork.isMasterClient)
        {
            // Turning off the ball's collider stops it from entering this trigger again before the
            // RPC destroys it, so one goal is not counted twice.
            GameManager.Instance.Ball.GetComponent<SphereCollider>().enabled = false;

            if (gameObject.name == "GoalPostOrange")
            {
                int newScore;

                ExitGames.Client.Photon.Hashtable setScore = new ExitGames.Client.Photon.Hashtable();
                // Concatenating with string.Empty turns the stored object into text for int.Parse;
                // a stored 2 becomes "2", then 3 is written back.
                newScore = int.Parse(PhotonNetwork.room.customProperties["purple_score"] + string.Empty);
                newScore += 1;
                setScore.Add("purple_score", newScore);

                // Room properties are shared, so every client sees the new total.
                PhotonNetwork.room.SetCustomProperties(setScore);
            }
            else
            {
                int newScore;

                ExitGames.Client.Photon.Hashtable setScore = new ExitGames.Client.Photon.Hashtable();
                newScore = int.Parse(PhotonNetwork.room.customProperties["orange_score"] + string.Empty);
                newScore += 1;
                setScore.Add("orange_score", newScore);

                PhotonNetwork.room.SetCustomProperties(setScore);
            }

            // The ball's PhotonView owner is the player credited or blamed for the goal.
            PhotonPlayer player = GameManager.Instance.Ball.GetComponent<PhotonView>().owner;

            if (player.GetTeam() == PunTeams.Team.blue)
            {
                lastTouchPlayer = player.name;

                if (gameObject.name != "GoalPostPurple")
                {
                    player.AddScore(1);
                    lastTouchPlayer += " Scored!p";
                }
                else
                {
                    lastTouchPlayer += " Scored Wrong!r";
                }
            }
            else
            {
                lastTouchPlayer = player.name;

                if (gameObject.name != "GoalPostOrange")
                {
                    player.AddScore(1);
                    lastTouchPlayer += " Scored!o";
                }
                else
                {
                    lastTouchPlayer += " Scored Wrong!r";
                }
            }
            // PhotonTargets.All includes the sender, so the master client also runs Goal.
            photonView.RPC("Goal", PhotonTargets.All, lastTouchPlayer);
        }
    }

    [PunRPC]
    void Goal(string s)
    {
        ad.Play();

        PhotonNetwork.Destroy(GameManager.Instance.Ball.GetComponent<PhotonView>());
        GameManager.Instance.Goal();
        GameManager.Instance.GenerateNotification(s, 5f);
        GameManager.Instance.TeamScoreUpdate();

        // Wave appears at height 2 above the post's x/z position and is removed after 3 seconds.
        Destroy(Instantiate(wave, new Vector3(transform.position.x, 2f, transform.position.z), Quaternion.identity), 3f);

        Collider[] cols = Physics.OverlapSphere(explosionPos, 500f);

        foreach (Collider col in cols)
        {
            if (col.gameObject.name == "Player")
            {
                Rigidbody rb = col.GetComponent<Rigidbody>();
                // Clearing velocities first gives every player the same push regardless of prior
                // motion.
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.AddExplosionForce(800000f, explosionPos, 500f);
            }
        }

    }

}
