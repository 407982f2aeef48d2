/*
 * Syncs a networked car. The owner streams pose and velocities; remote copies ease toward the
 * received pose, or snap to it while the game is paused. The owner also watches FunCarController's
 * speedboostON and sends BoostSync to the other clients only when it changes, which starts or
 * stops the remote copy's particle systems. Awake caches the controller only on the owned copy and
 * the particles only on remote copies, so each stays null on the other side.
 */
using UnityEngine;
using Photon;
public class CarSync : Photon.MonoBehaviour {
	Rigidbody m_Body;
	Vector3 correctPlayerPos = Vector3.zero;
	// We lerp towards this
	Quaternion correctPlayerRot = Quaternion.identity;
	// We lerp towards this
	FunCarController fcc;
	ParticleSystem[] boostParticals;
	bool boostStatus;
	
	void Awake ()
	{	
		m_Body = GetComponent<Rigidbody> ();
		if (photonView.isMine) {
			fcc = GetComponent<FunCarController> ();
		} else {
			boostParticals = gameObject.GetComponentsInChildren<ParticleSystem> ();
		}
	}
	
	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting) {
			stream.SendNext (transform.position);
			stream.SendNext (transform.rotation);
			stream.SendNext (m_Body.velocity);
			stream.SendNext (m_Body.angularVelocity);
		} else {		
			correctPlayerPos = (Vector3)stream.ReceiveNext ();	
			correctPlayerRot = (Quaternion)stream.ReceiveNext ();	
			m_Body.velocity = (Vector3)stream.ReceiveNext ();
			m_Body.angularVelocity = (Vector3)stream.ReceiveNext ();
		}
	}
	
	void Update ()
	{
		if (photonView.isMine) {
			if (fcc.speedboostON) {
				// boostStatus remembers the last value sent, so the RPC fires once per on/off
				// change rather than every frame.
				if (!boostStatus) {
					boostStatus = true;
					photonView.RPC ("BoostSync", PhotonTargets.Others, new object[]{ boostStatus });
				}
			} else {
				if (boostStatus) {
					boostStatus = false;
					photonView.RPC ("BoostSync", PhotonTargets.Others, new object[]{ boostStatus });
					
				}
			}
		} else {
			if (GameManager.Instance.gamePause) {
				transform.position = correctPlayerPos;
				transform.rotation = correctPlayerRot;
			} else {
				transform.position = Vector3.Lerp (transform.position, correctPlayerPos, Time.deltaTime * 5);
				transform.rotation = Quaternion.Lerp (transform.rotation, correctPlayerRot, Time.deltaTime * 5);
			}
		}
	}
	[PunRPC]

	void BoostSync (bool b)
	{
		if (b) {
			foreach (ParticleSystem i in boostParticals) {
				i.Play ();
			}
		} else {
			foreach (ParticleSystem i in boostParticals) {
				i.Stop ();			
			}
		}
	}
}
