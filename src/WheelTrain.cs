using UnityEngine;

/// <summary>
/// One wheel of FunCarControllerTrain: reports ground contact into the car's touch flags and steers the
/// front wheel pivots.
/// </summary>
public class WheelTrain : MonoBehaviour {

    [HideInInspector]
    public GameObject vehicleObj;
    [HideInInspector]
    public GameObject wheelObj;
    [HideInInspector]
    public bool wheelLB, wheelLF, wheelRB, wheelRF;
    [HideInInspector]
    public float wheelHangDistance = 1;
    [HideInInspector]
    public GameObject turnObj;
    [HideInInspector]
    public bool frontTire;

    // Largest steering angle of a front wheel, in degrees, at full input.
    float maxSteerAngle = 30;

    FunCarControllerTrain car;
    Rigidbody carBody;
    SphereCollider col;

    void Start() {
        car = vehicleObj.GetComponent<FunCarControllerTrain>();
        carBody = vehicleObj.GetComponent<Rigidbody>();
        col = GetComponent<SphereCollider>();
    }

    void FixedUpdate() {
        // The ray reaches the wheel radius plus wheelHangDistance half radii below the wheel centre.
        float radius = col.radius * transform.lossyScale.y;
        bool touch = false;
        foreach(RaycastHit hit in Physics.RaycastAll(transform.position, -vehicleObj.transform.up, radius + wheelHangDistance * radius / 2)) {
            if(hit.collider.attachedRigidbody != carBody) {
                touch = true;
            }
        }

        if(wheelLB) {
            car.touchLB = touch;
        } else if(wheelLF) {
            car.touchLF = touch;
        } else if(wheelRB) {
            car.touchRB = touch;
        } else if(wheelRF) {
            car.touchRF = touch;
        }

        if(frontTire) {
            turnObj.transform.localRotation = Quaternion.Euler(0, car.inputX * maxSteerAngle, 0);
        }
    }
}
