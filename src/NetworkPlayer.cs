using UnityEngine;
using Photon;

/// <summary>
/// One per car; the owner's Photon team sets the tag, and the owner alone keeps control, physics
/// force and sound.
/// </summary>
public class NetworkPlayer : Photon.MonoBehaviour
{
	void Start ()
	{
		// Every team other than red, including no team, is tagged "Purple".
		if (photonView.owner.GetTeam() == PunTeams.Team.red) {
			gameObject.tag = "Orange";
		} else {
			gameObject.tag = "Purple";
		}

		if (photonView.isMine) {//local player object only
			Camera.main.GetComponent<RLCamera> ().target = this.transform;//setting up camera target
			GetComponent<ConstantForce> ().enabled = true;//enable force gfor local player object
			GetComponent<FunCarController> ().enabled = true;//enabling player control
			GetComponent<CarSound> ().enabled = true;//enabling audio
			// The ball's collision check finds the local car by this exact name, so it must stay
			// "Player".
			gameObject.name = "Player";
		} else {
			//remote player objects
			Destroy (GetComponent<ConstantForce> ());//Disable Physics for Remote Player Object
			Destroy (GetComponent<FunCarController> ());//Disable control for Remote Player Object
			Destroy (GetComponent<CarSound> ());//disable script for remote player
			var sources = GetComponents<AudioSource> ();
			foreach (var source in sources) {
				Destroy (source);
			}//destroying all audio sourcers for remote player
			// Owner ID is appended so two remote players with the same name still get distinct
			// object names.
			gameObject.name = photonView.owner.name + photonView.owner.ID;
		}		
	}	
		
}
