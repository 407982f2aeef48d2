/*
 * Positions and aims the camera each physics step around target, the followed car, and does
 * nothing while target is null. With GameManager.Instance.ballCam on, it sits on the car's far
 * side from lookatTarget and looks at the ball. How far it can tilt upward is capped by a limit
 * that eases with horizontal distance. Otherwise CarFollow trails the car with damped yaw and
 * height.
 */
using UnityEngine;

public class RLCamera : MonoBehaviour
{

	[HideInInspector]
	public Transform target;				
	[HideInInspector]
	public Transform lookatTarget;
	private Vector3 lookatTargetLastPosition;
	private Vector3 ballCamOffset;			
	private Vector3 diff;
	public float Difference_Y;
	public float Distance_Y;
	public float Distance_in_m;
	public float ballCamDistance = 10f;
	public float ballCamHeight = 2f;        
	public float carCamDistance = 10f;
	public float carCamHeight = 2f;
	[SerializeField]
	private float rotationDamping = 1.74f;
	[SerializeField]
	private float heightDamping = 5f;
	public float Max_LookAt_height = 60f;

	void Awake()
	{
		ballCamOffset = new Vector3(0f, ballCamHeight, 0f);				// calculate camera offset				
	}

	void FixedUpdate()
	{
		if (target)
		{
			if (GameManager.Instance.ballCam)
			{
				if (lookatTarget)
				{
					// The aim point is the ball lowered by Difference_Y; when lookatTarget is
					// missing, the last computed point is reused below.
					lookatTargetLastPosition = lookatTarget.position - new Vector3(0f, Difference_Y, 0f);
					Distance_Y = lookatTargetLastPosition.y - target.transform.position.y;
					
					Distance_in_m = Vector3.Distance(target.transform.position, new Vector3(lookatTarget.transform.position.x, 0, lookatTarget.transform.position.z));
					Distance_in_m = Distance_in_m - 6;
					
					// The tilt limit eases toward 60 at distance 200 or more, toward 40 from 130,
					// and toward 5 below that.
					if (Distance_in_m >= 200){
						Max_LookAt_height = Mathf.Lerp(Max_LookAt_height, 60f, Time.deltaTime * 1.5f);
						
					}
					else if (Distance_in_m >= 130){
						Max_LookAt_height = Mathf.Lerp(Max_LookAt_height, 40f, Time.deltaTime * 1.5f);
					}
					else{
						Max_LookAt_height = Mathf.Lerp(Max_LookAt_height, 5f, Time.deltaTime * 1.5f);
						
					}

					if (Distance_Y <= Max_LookAt_height)
					{	
						
						ballCamHeight = Mathf.Lerp(ballCamHeight, 2f, Time.deltaTime * 2);

						
						if (Distance_in_m < 100 && Distance_Y > 10){
							Difference_Y = Mathf.Lerp(Difference_Y, 15f, Time.deltaTime);}
						
						else{
							Difference_Y = Mathf.Lerp(Difference_Y, 0f, Time.deltaTime);}
						
						transform.LookAt(lookatTargetLastPosition);
					}
					else
					{
						
						// When the ball is above the limit, the aim drops by the excess, so the
						// camera looks at most Max_LookAt_height above the car; e.g. ball 50 above
						// with limit 40 aims 40 above.
						transform.LookAt(lookatTargetLastPosition - new Vector3(0f, Distance_Y - Max_LookAt_height, 0f));	
					}
				}
				else
				{
					transform.LookAt(lookatTargetLastPosition);
				}
	
				ballCamOffset = new Vector3(0f, ballCamHeight, 0f);
				diff = new Vector3(target.position.x, 0f, target.position.z) - new Vector3(lookatTargetLastPosition.x, 0f, lookatTargetLastPosition.z);
				// diff points flat from ball to car, so the camera sits ballCamDistance further
				// out, opposite the ball.
				Vector3 pos = target.transform.position + ballCamOffset + diff.normalized * ballCamDistance;
			
			
				if (pos.y < 0.5f)
				{
					pos = new Vector3(pos.x, 0.5f, pos.z);
				}
			
				transform.position = pos;				
			}
			else
			{
				CarFollow();
			}
		}
	}
	
	
	void CarFollow()
	{
		
		var behind = target.eulerAngles.y;				
		var currentRotAngle = transform.eulerAngles.y;			
		var wantedHeight = target.position.y + carCamHeight;
		var currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotAngle = Mathf.LerpAngle(currentRotAngle, behind, rotationDamping * Time.deltaTime);
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		var currentRotation = Quaternion.Euler(0, currentRotAngle, 0);

		transform.position = target.position;	
	
		// The camera moves back carCamDistance along the damped yaw, then its height is replaced
		// by the damped height.
		transform.position -= currentRotation * Vector3.forward * carCamDistance;
	
		transform.position = new Vector3(transform.position.x,currentHeight ,transform.position.z); 
		
		transform.LookAt(target);
	}
}
