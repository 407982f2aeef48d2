using UnityEngine;

public class Projection : MonoBehaviour
{

	[HideInInspector]
	public Transform target;

	/// <summary>
	/// Runs after movement so the marker sits on the ball's final position for the frame.
	/// </summary>
	void LateUpdate()
	{
		if (target) { // position motion marker
			transform.position = target.position;
		} else { // remove marker if ball is destroyed
			// The marker removes itself, so the spawner need not track it.
			Destroy(gameObject);
		}
	}
}
