/*
 * Every 0.1 s, sets the engine sound (first AudioSource) from throttle and rigidbody speed, and
 * plays or stops the boost sound (second) to follow the speedboostON flag of
 * FunCarControllerTrain.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class CarSoundTrain : MonoBehaviour
{

	private FunCarControllerTrain fcc;
	private Rigidbody rbody;
	public AudioSource[] ad;
	float rbodyvel;
	float difPitch;

	void Start()
	{
		fcc = GetComponent<FunCarControllerTrain>();
		rbody = GetComponent<Rigidbody>();
		ad = GetComponents<AudioSource>();
		difPitch = Mathf.Abs(0.5f);
		ad[0].Play();
		InvokeRepeating("SoundMaster", 0f, 0.1f);
	}
	//controls when where and to what extent sounds effect player
	void SoundMaster()
	{
		rbodyvel = rbody.velocity.magnitude;

		if (CrossPlatformInputManager.GetAxis("Vertical") != 0)
		{
			ad[0].volume = 0.7f;
		}
		else
		{
			ad[0].volume = 0.4f;
		}

		if (rbodyvel <= 100)
		{
			// Pitch rises linearly from 0.5 at rest to 1 at speed 100; e.g. speed 40 gives
			// 40*0.5/100+0.5 = 0.7.
			ad[0].pitch = (rbodyvel * difPitch / 100f) + 0.5f;
		}
		else { ad[0].pitch = 1f; }

		if (fcc.speedboostON) {
			if (!ad[1].isPlaying) 
			{
				ad[1].Play();
			}
		}
		else if (ad[1].isPlaying)
		{
			ad[1].Stop();
		}
	}
}
