/*
 * Moves the camera after its target car every physics step, in one of two modes chosen by the
 * training manager's flag. Ball cam places the camera on the far side of the car from the ball and
 * looks at the ball. Car cam trails behind the car with damped yaw and height.
 */
using UnityEngine;

public class RLCameraTrain : MonoBehaviour
{
    [HideInInspector]
    public Transform target;
    [HideInInspector]
    public Transform lookatTarget;
    private Vector3 lookatTargetLastPosition;
    private Vector3 ballCamOffset;

    private float ballCamDistance = 10.0f;
    private float ballCamHeight = 2.0f;

    private float carCamDistance = 10.0f;
    private float carCamHeight = 2.0f;

    private float rotationDamping = 5.0f;
    private float heightDamping = 5.0f;

    private Vector3 diff;


    private void Awake()
    {
        ballCamOffset = new Vector3(0, ballCamHeight, 0);
    }

    private void FixedUpdate()
    {
        if (target)
        {
            if(TrainingManager.Instance.ballCam)
            {
                if (lookatTarget)
                {
                    // The last seen position is kept, so the camera still aims when lookatTarget
                    // is cleared.
                    lookatTargetLastPosition = lookatTarget.position;
                }


                // The flat direction from ball to car puts the camera 10 units beyond the car and
                // 2 up. With the car at the origin and the ball at z 10, the camera sits at (0, 2,
                // -10).
                diff = new Vector3(target.position.x, 0, target.position.z) - new Vector3(lookatTargetLastPosition.x, 0, lookatTargetLastPosition.z);
                transform.position = target.transform.position + ballCamOffset + diff.normalized * ballCamDistance;
                transform.LookAt(lookatTargetLastPosition);
            }
            else
            {
               
                var wantedRotationAngle = target.eulerAngles.y;
                var wantedHeight = target.position.y + carCamHeight;

                var currentRotationAngle = transform.eulerAngles.y;
                var currentHeight = transform.position.y;

                // Damping of 5 over a 0.02 step closes a tenth of the remaining gap per step.
                currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
                currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

                var currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

                transform.position = target.position;
                transform.position -= currentRotation * Vector3.forward * carCamDistance;

                transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

                transform.LookAt(target);
            }
        }
       
    }
}
