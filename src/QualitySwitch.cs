/*
 * Activates the high-quality object when the stored Graphics setting is 1 or unset, otherwise the
 * low-quality one.
 */
using UnityEngine;

public class QualitySwitch : MonoBehaviour
{

	public GameObject Highquality;
	public GameObject Lowquality;

	void Start()
	{
		if (PlayerPrefs.GetInt("Graphics", 1) == 1)
		{
			Highquality.gameObject.SetActive(true);
		}
		else
		{
			Lowquality.gameObject.SetActive(true);
		}
	}
}
