/*
 * When the ball enters this trigger, the training ball is hidden, the goal sound plays and the
 * training manager is told of the goal. A wave effect is spawned and destroyed after 3 seconds,
 * and every collider named Player within 500 units of a point 30 below the goal is stopped and
 * blasted.
 */
using UnityEngine;

public class GoalPostTrain : Photon.MonoBehaviour
{

    [SerializeField]
    private GameObject wave;

    private Vector3 explosionPos;

    private AudioSource ad;

    void Awake()
    {
        // The blast origin sits below the goal, so players are pushed up and away.
        explosionPos = new Vector3(transform.position.x, -30, transform.position.z);
        ad = GetComponent<AudioSource>();
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Ball")
        {
            TrainingManager.Instance.Ball.SetActive(false);
            Goal();
        }
    
    }

    private void Goal()
    {
        ad.Play();
        TrainingManager.Instance.Goal();
        Destroy(Instantiate(wave, new Vector3(this.transform.position.x, 2, this.transform.position.z), Quaternion.identity), 3);

        Collider[] cols = Physics.OverlapSphere(explosionPos, 500);
        foreach(Collider col in cols)
        {
            if (col.gameObject.name == "Player")
            {
                Rigidbody rb = col.GetComponent<Rigidbody>();
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.AddExplosionForce(800000, explosionPos, 500);
            }
        }
        
    }
}
