using Photon;
using UnityEngine;
using ExitGames.Client.Photon;


/// <summary>
/// Networked ball; ownership moves to whoever's local car hits it, so that client simulates and
/// sends its physics.
/// </summary>
public class NetworkSphere : Photon.MonoBehaviour
{

		[SerializeField]
		GameObject projection;
		bool ballStable = true;
		[SerializeField]
		Material tex, lght;
		bool orng = false, prple = false;
		Rigidbody rgb;
		LensFlare[] lights;
		AudioSource ad;
		LineRenderer Lr;

		void Awake ()
		{
		//gathring all the lensFlare on the trail sphere
				lights = gameObject.GetComponentsInChildren<LensFlare> ();
		//setting all mesh to White
				tex.SetColor ("_RimColor", new Color32 (255, 255, 255, 255));
				lght.SetColor ("_Color", new Color32 (255, 255, 255, 255));
		//seting up camera main look at target
				Camera.main.GetComponent<RLCamera> ().lookatTarget = this.gameObject.transform;
				GameManager.Instance.Ball = gameObject;
				rgb = GetComponent<Rigidbody> ();
				ad = GetComponent<AudioSource> ();
				Lr = GetComponent<LineRenderer> ();//reference to the line Renderer component
				// Sleeping plus the delayed enableme keeps the ball still for its first 3 seconds.
				rgb.Sleep (); //to remove the initiall bounce
		//if master client transfer ball ownership to himself	
				if (PhotonNetwork.isMasterClient) {
						// The master client owns the ball at start so exactly one client simulates
						// it before anyone touches it.
						photonView.TransferOwnership (PhotonNetwork.player.ID);
				}
				Invoke ("enableme", 3f);
		}

		void enableme ()
		{
				print ("enableme");
				GetComponent<Rigidbody> ().isKinematic = false;//disable kinematic so it can bounce
		}
	
		void Start ()
		{
				// Toggles every lens flare on and off every 0.5 s for a blinking light.
				InvokeRepeating ("LightEffect", 0f, 0.5f);//using invoke as it prevent the use of coroutines which is hard to control between multiple project if not used wisely
		//instatiate a pointer of blobshadow type to point to the ball
				GameObject blob = (GameObject)Instantiate (projection, transform.position, projection.transform.rotation);
				blob.GetComponent<Projection> ().target = transform;//set target of shadow projection to the ball
		}
	void LateUpdate()
	{
		Lr.SetPosition (0, gameObject.transform.position);
		// Draws a line from the ball straight down to y = 0, showing where it sits over the
		// ground.
		Lr.SetPosition(1, new Vector3 (gameObject.transform.position.x, 0f, gameObject.transform.position.z));
	}

		void OnCollisionEnter (Collision col)
		{
				// Matches only the local car, since remote cars are renamed to player name plus
				// ID.
				if (col.gameObject.name == "Player") {
						if (!photonView.isMine) {
								// Taking ownership on contact makes the hitting client
								// authoritative, so the hit force below lands on the simulated
								// body.
								photonView.ownerId = PhotonNetwork.player.ID;
								photonView.TransferOwnership (PhotonNetwork.player.ID);
						}
						// Push scales with the car's speed: a car at 10 units/s gives a force of
						// 10 * 50 = 500 along the contact normal.
						rgb.AddForce (col.contacts [0].normal * col.gameObject.GetComponent<Rigidbody> ().velocity.magnitude * 50f);
						ad.pitch = 1f;
						ad.Play ();
				} else if (!ad.isPlaying) {
						// Lower pitch for non-car hits, and only when no sound is already playing,
						// so wall bounces do not cut off hit sounds.
						ad.pitch = 0.7f;
						ad.Play ();
				}
		}
	
		void OnCollisionExit (Collision col)
		{
		
				// Fires once, on the first time the ball leaves an Arena part; ballStable then
				// stays false.
				if (ballStable && col.gameObject.transform.root.gameObject.name == "Arena") {
						ballStable = false;
						GetComponent<ConstantForce> ().enabled = true;
						InvokeRepeating ("ColorEffect", 0f, 0.5f);
				}
		
		}
	
		/// <summary>
		/// Tints the ball orange on the z &gt; 0 half and purple otherwise; the flags make it
		/// re-colour only on crossing halves.
		/// </summary>
		void ColorEffect ()
		{
				if (transform.position.z > 0) {
						if (!orng) {
								orng = true;
								prple = false;
								tex.SetColor ("_RimColor", new Color32 (204, 91, 0, 255));
								lght.SetColor ("_Color", new Color32 (204, 91, 0, 255));
								foreach (LensFlare b in lights) {
										b.color = new Color32 (204, 91, 0, 255);
								}
						}
				} else if (!prple) {	
						prple = true;
						orng = false;
						tex.SetColor ("_RimColor", new Color32 (157, 0, 157, 255));
						lght.SetColor ("_Color", new Color32 (157, 0, 157, 255));
						foreach (LensFlare b in lights) {
								b.color = new Color32 (157, 0, 157, 255);
						}
				}
		}
		//this was made to change sprite animation into lensflare
		void LightEffect ()
		{
				foreach (LensFlare b in lights) {			
						b.enabled = !b.enabled;
				}
		}
}
