/*
 * Drives the training ball. On wake it resets the shared ball and light materials to white, gives
 * its transform to the main camera's RLCameraTrain as look target, and caches its rigidbody and
 * audio. Start spawns a Projection marker that follows the ball and schedules two callbacks every
 * half second: one toggles each lens flare, the other colours materials and flares orange or
 * purple by which side of z = 0 the ball is on. ResetColor returns everything to white and clears
 * the side flags so the next colour tick recolours.
 */
using UnityEngine;

public class BallTrain : MonoBehaviour
{

	[SerializeField]
	private GameObject projection;
	[SerializeField]
	private Material tex;
	[SerializeField]
	private Material lght;
	/// <summary>
	/// orng and prple record which side colour is applied, so ColorEffect sets colours only when
	/// the ball crosses z = 0, not on every tick.
	/// </summary>
	private bool orng = false;
	private bool prple = false;
	private Rigidbody rgb;
	private LensFlare[] lights;
	private AudioSource ad;

	void Awake()
	{
		lights = gameObject.GetComponentsInChildren<LensFlare>(); // get all lens flares for effects
		tex.SetColor("_RimColor", new Color32(255, 255, 255, 255)); // resets ball color on train
		lght.SetColor("_Color", new Color32(255, 255, 255, 255)); // resets light color on train
		Camera.main.GetComponent<RLCameraTrain>().lookatTarget = gameObject.transform; // train look follow
		rgb = GetComponent<Rigidbody>();
		ad = GetComponent<AudioSource>();
	}
	
	void Start()
	{
		// Both repeat every 0.5 s from now, so each flare is lit for 0.5 s, then dark for 0.5 s.
		InvokeRepeating("LightEffect", 0f, 0.5f);
		InvokeRepeating("ColorEffect", 0f, 0.5f);
		GameObject projectionInstance = Instantiate(projection, transform.position, projection.transform.rotation);
		projectionInstance.GetComponent<Projection>().target = transform; // ball marker for players to see ball
	}

	void OnCollisionEnter(Collision col)
	{
		if (col.gameObject.name == "Player") {
			// The push follows the first contact normal, scaled by the player's speed times 50;
			// e.g. a player moving at 20 gives a force of 1000.
			rgb.AddForce(col.contacts[0].normal * col.gameObject.GetComponent<Rigidbody>().velocity.magnitude * 50f);
			ad.pitch = 1f;
			ad.Play();
		}
		else if (!ad.isPlaying) 
		{ 
			// Other contacts play a lower-pitched bounce only when nothing is playing, so bounces
			// never cut off a player hit.
			ad.pitch = 0.7f;
			ad.Play();
		}

	}

	void ColorEffect()
	{
		//changes development of train color and light color bassed from z position
		if (transform.position.z > 0f) {
			// At exactly z = 0 neither branch runs, so the current colour stays.
			if (!orng) {
				orng = true;
				prple = false;
				tex.SetColor("_RimColor", new Color32(204, 91, 0, 255)); 
				lght.SetColor("_Color", new Color32(204, 91, 0, 255)); 
				foreach (LensFlare lf in lights) {
					lf.color = new Color32 (204, 91, 0, 255);
				}
			}
		} else if (transform.position.z < 0f & !prple) {
			prple = true;
			orng = false;
			tex.SetColor ("_RimColor", new Color32 (157, 0, 157, 255));
			lght.SetColor ("_Color", new Color32 (157, 0, 157, 255));
			foreach (LensFlare lf in lights) {
				lf.color = new Color32 (157, 0, 157, 255);
			}
		}
	}

	void LightEffect()
	{
		//makes lights flicker
		foreach (LensFlare lf in lights) {
			lf.enabled = !lf.enabled;
		}
	}

	public void ResetColor()
	{
		orng = false;
		prple = false;
		tex.SetColor("_RimColor", new Color32(255, 255, 255, 255));
		lght.SetColor("_Color", new Color32(255, 255, 255, 255));
		foreach (LensFlare lf in lights) {
			lf.color = new Color32 (255, 255, 255, 255);
		}
	}

}
