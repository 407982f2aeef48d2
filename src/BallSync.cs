/*
 * Keeps a physics ball consistent across Photon clients. The owner streams position, rotation,
 * velocity and angular velocity, and receivers read them back in that same order. Receivers copy
 * the velocities straight onto their Rigidbody, while Update eases the transform toward the last
 * received pose.
 */
using UnityEngine;
using Photon;
public class BallSync : Photon.MonoBehaviour {
	Rigidbody m_Body;
	Vector3 correctPlayerPos = Vector3.zero;
	// We lerp towards this
	Quaternion correctPlayerRot = Quaternion.identity;
	// We lerp towards this
	
	
	void Awake ()
	{	
		m_Body = GetComponent<Rigidbody> ();
	}
	
	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting) {
			stream.SendNext (transform.position);
			stream.SendNext (transform.rotation);
			stream.SendNext (m_Body.velocity);
			stream.SendNext (m_Body.angularVelocity);
			// The writer also stores its own pose as the target, so a client that loses ownership
			// eases toward its last sent pose rather than the zero default.
			correctPlayerPos = transform.position;
			correctPlayerRot = transform.rotation;
		} else {				
			if (!photonView.isMine) {
				correctPlayerPos = (Vector3)stream.ReceiveNext ();	
				correctPlayerRot = (Quaternion)stream.ReceiveNext ();	
				m_Body.velocity = (Vector3)stream.ReceiveNext ();
				m_Body.angularVelocity = (Vector3)stream.ReceiveNext ();
			}
		}
	}
	
	void Update ()
	{
		if (!photonView.isMine) {
			// The blend factor is Time.deltaTime * 5, so at 60 fps about 8 percent of the
			// remaining gap is closed each frame.
			transform.position = Vector3.Lerp (transform.position, correctPlayerPos, Time.deltaTime * 5);
			transform.rotation = Quaternion.Lerp (transform.rotation, correctPlayerRot, Time.deltaTime * 5);
		}
	}
}
