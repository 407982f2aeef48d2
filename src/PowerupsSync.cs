/*
 * Runs a boost pickup synchronised over Photon. When an object named Player with boost time at
 * most 4 touches it, the player gets BoostRefill(5). Every client then runs Power(false), which
 * stops the particles, plays the pickup sound and disables the trigger. After 30 to 50 s, Refill
 * sends Power(true) to show it again.
 */
using UnityEngine;

public class PowerupsSync : Photon.MonoBehaviour{

	private ParticleSystem[] powerParticals;
	private SphereCollider sc;
	private AudioSource ad;


	void Awake () {
		powerParticals = gameObject.GetComponentsInChildren<ParticleSystem>();
		sc = GetComponent<SphereCollider>();
		ad = GetComponent<AudioSource>();
	}
	

	void OnTriggerEnter(Collider col) {
		if (col.gameObject.name == "Player" && col.gameObject.GetComponent<FunCarController>().boostTime <= 4f) {
			col.gameObject.GetComponent<FunCarController>().BoostRefill(5f);
			photonView.RPC("Power", PhotonTargets.All, false);
			Invoke ("Refill", Random.Range (30f, 50f));	
		}
	}

	void Refill() {
		photonView.RPC("Power", PhotonTargets.All, true);

	}

	[PunRPC]
	void Power (bool b) {
		if (b){
			foreach (ParticleSystem par in powerParticals) {
				par.Play();
			}
			sc.enabled = true;
		} else {
			foreach (ParticleSystem par in powerParticals) {
				par.Stop();
			}
			ad.Play ();
			sc.enabled = false;
		}
	}
}
