using System.Collections;
using UnityEngine;

/// <summary>
/// Runs the training scene: camera mode, pause and the ball brought back after a goal.
/// </summary>
public class TrainingManager : MonoBehaviour
{
    private static TrainingManager _instance;

    [HideInInspector]
    public bool ballCam = true, gamePause = false;

    public GameObject Ball;

    public static TrainingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject TrainingManager = new GameObject("_TrainingManager");
                TrainingManager.AddComponent<TrainingManager>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        //set instance for static member.
        _instance = this;
    }

    public void ChangeCamera()
    {
        if (ballCam)
        {
            ballCam = false;
        }
        else
        {
            ballCam = true;
        }
    }

    public void Goal()
    {
        StartCoroutine(GoalDone());
    }

    IEnumerator GoalDone()
    {
        //hold the car while the ball is away.
        gamePause = true;
        yield return new WaitForSeconds(5);
        Rigidbody rgb = Ball.GetComponent<Rigidbody>();
        rgb.velocity = Vector3.zero;
        rgb.angularVelocity = Vector3.zero;
        Ball.transform.position = new Vector3(0f, Ball.GetComponent<SphereCollider>().radius, 0f);
        Ball.GetComponent<BallTrain>().ResetColor();
        Ball.SetActive(true);
        gamePause = false;
    }
}
