/*
 * Drives an arcade car on a training field with hand-built wheel colliders and direct Rigidbody
 * forces. Awake builds a sphere collider and a wheel component for each of the four wheel meshes,
 * and puts the front wheels under steering pivots. Update turns the public per-wheel touch flags
 * into ground counts, air time and an auto-upright timer. FixedUpdate reads the input axes and
 * uses those counts to apply throttle, grip, steering, boost, jumps and air pitch torque. The
 * boost gauge image and boostTime are shared with BoostRefill, and the camera, pause state and
 * ball come from the overridable scene hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class FunCarControllerTrain : MonoBehaviour {

    [Header("Meshes")]
    [Tooltip("Add a vehicle body here. we recommend creating an empty GameObject (reset it's transforms) and put your car body parts inside.")]
    public GameObject vehicleBody;
    [Tooltip("Add a front left wheel here. This should be fine as is but the same rule as the body can apply if you wish")]
    public GameObject wheelLeftFront;
    [Tooltip("Add a front right wheel here. This should be fine as is but the same rule as the body can apply if you wish")]
    public GameObject wheelRightFront;
    [Tooltip("Add a back left wheel here. This should be fine as is but the same rule as the body can apply if you wish")]
    public GameObject wheelLeftBack;
    [Tooltip("Add a back right wheel here. This should be fine as is but the same rule as the body can apply if you wish")]
    public GameObject wheelRightBack;


    [Header("Physics Materials")]
    [Tooltip("Add a Physics Material for the tires, To edit in the inspector select the material in the project folder. we recommend a low dynamic and static friction of 0.1, and Minimum Friction Combine")]
    public PhysicMaterial tirePhysicsMat;
    [Tooltip("Add a Physics Material for the body of the vehicle, To edit in the inspector select the material in the project folder. increase Bounciness above 0 will cause stronger bounce on collision")]
    public PhysicMaterial bodyPhysicsMat;

    Rigidbody rbody;

    GameObject colLB;
    GameObject colLF;
    GameObject colRB;
    GameObject colRF;

    GameObject turnLF;
    GameObject turnRF;

    /// <summary>
    /// Steering input eases toward the Horizontal axis each physics step, while inputY takes the
    /// raw Vertical axis.
    /// </summary>
    [HideInInspector]
    public float inputX;
    [HideInInspector]
    public float inputY;

    /// <summary>
    /// Car-local sideways and forward speeds, recomputed every physics step from the Rigidbody
    /// velocity.
    /// </summary>
    float xVel;
    [HideInInspector]
    public float zVel;

    [HideInInspector]
    public bool touchLB;
    [HideInInspector]
    public bool touchLF;
    [HideInInspector]
    public bool touchRB;
    [HideInInspector]
    public bool touchRF;

    /// <summary>
    /// Count of grounded wheels, rebuilt from the four touch flags every frame. The separate front
    /// and back counts gate throttle and reverse.
    /// </summary>
    [HideInInspector]
    public int tiresOnGround;
    int FtiresOnGround;
    int BtiresOnGround;

    /// <summary>
    /// Seconds with no wheel touching, zero while any wheel touches. unstableTime counts seconds
    /// with fewer than four wheels down.
    /// </summary>
    float airTime;
    float unstableTime;

    [Tooltip("If you want boost car then set this speedboost ON or OFF")]
    [HideInInspector]
    public bool speedboostON;

    ConstantForce cf;

    [HideInInspector]
    public float boostTime;

    /// <summary>
    /// Every ParticleSystem under the car, played and stopped together as the boost effect.
    /// </summary>
    ParticleSystem[] boostParticals;
    Image boostBack;

    float jumpAxis = 0;
    float boostAxis = 0;
    float speedboostStrength = 0.5f;

    /// <summary>
    /// True while the boost effect runs, so Play and Stop are not called again on each step.
    /// </summary>
    bool partical = false;

    bool boostUnlimited = true;

    /// <summary>
    /// A jump spends canJump. It is re-armed when the button is released with two wheels down, or
    /// in the air for the second jump.
    /// </summary>
    bool canJump = false;

    bool gamePause = false;

    public GameObject Ball;

    /// <summary>
    /// Dot product of the car's forward axis and the direction to the ball while boosting in the
    /// air, where 1 means facing the ball exactly.
    /// </summary>
    [HideInInspector]
    public float dir;
    /// <summary>
    /// Seconds spent in reverse, neutral and forward. Together they decide whether pressing reverse
    /// gives an extra braking pulse.
    /// </summary>
    [HideInInspector]
    public float car_input_yminus = 0;
    [HideInInspector]
    public float car_input_yzero = 0;
    [HideInInspector]
    public float car_input_yplus = 0;

    CarSoundTrain CS;

    bool Can_land = false;
    /// <summary>
    /// Marks that a mid-air jump is armed.
    /// </summary>
    bool Second_jump = false;

    [Header("Vehicle Tuning")]
    [Tooltip("Want to go faster? Pick a higher number")]
    [Range(0,3000)]
    [ContextMenuItem("Reset 'Horsepower' to default", "resetHorsepower")]
    public float horsepower = 220;

    [Tooltip("Want responsive steering? Go higher!")]
    [Range(0,300)]
    [ContextMenuItem("Reset 'Steering' to default", "resetSteering")]
    public float steering = 70;

    [Tooltip("Want to stop drifting sideways so much? Bigger number will help resist the soapy floor")]
    [Range(0,1000)]
    [ContextMenuItem("Reset 'Tire Grip' to default", "resetTireGrip")]
    public float tireGrip = 100;

    [Tooltip("Want to help your wheels stay on the floor? This will hang the wheels a little more (1 = half wheel radius) 1 or less is recommended")]
    [Range(0,10)]
    [ContextMenuItem("Reset 'Wheel Hang Distance' to default", "resetWheelHangDistance")]
    public float wheelHangDistance = 1;

    [Tooltip("Want to make the body swing around like babies rattle? Higher value is better. Each axis can be tweaked. Most times Y can equal 0")]
    [ContextMenuItem("Reset 'Suspension Lengths' to default", "resetSuspensionLengths")]
    public Vector3 suspensionLengths = new Vector3(0.4f, 0, 0.4f);

    [Tooltip("Want to limit the swing strength of the body? A higher value is less swing (more tension)")]
    [Range(0,100)]
    [ContextMenuItem("Reset 'Suspension Tension' to default", "resetSuspensionTension")]
    public float suspensionTension = 15;

    [Tooltip("Did you land on your head? This will fix that and flip you upright")]
    public bool autoCorrectRot = true;


    /// <summary>
    /// The repeated or largest dimension of the last wheel mesh measured by getDiameter. Each wheel
    /// collider reads it right after it is set.
    /// </summary>
    [HideInInspector]
    float boundSize = 1;

    void Awake() {

        SetCameraTarget();

        // The boost gauge is the sixth child of the canvas named CarControlsCanvas, and its fill
        // shows boostTime out of 5.
        boostBack = GameObject.Find("CarControlsCanvas").transform.GetChild(5).GetComponent<Image>();

        Mesh mesh = wheelLeftBack.GetComponentInChildren<MeshFilter>().mesh;
        // Must run before the radius below, which reads boundSize.
        getDiameter(mesh);

        colLB = new GameObject("colLB");
        SphereCollider col = colLB.AddComponent<SphereCollider>();
        // With a child under the wheel, the child's scale sizes the collider and the wheel
        // position is used as is. Without a child, the wheel's own scale is used and the mesh
        // bounds centre is added to the position. Example: boundSize 1 and scale 0.8 give a radius
        // of 0.4.
        if(wheelLeftBack.transform.childCount > 0) {
            col.radius = (boundSize / 2) * wheelLeftBack.transform.GetChild(0).transform.lossyScale.y;
            colLB.transform.position = wheelLeftBack.transform.position;
        } else {
            col.radius = (boundSize / 2) * wheelLeftBack.transform.lossyScale.y;
            colLB.transform.position = wheelLeftBack.transform.position + mesh.bounds.center;
        }
        col.material = tirePhysicsMat;
        col.center = new Vector3(0,0,0);
        // The collider object becomes a child of the car, so it moves with it.
        colLB.transform.SetParent(this.transform);
        // The wheel component is given its car, its visual wheel, its corner and the hang
        // distance. The other three wheels repeat this setup.
        WheelTrain setTireVariablesLB = colLB.AddComponent<WheelTrain>();
        setTireVariablesLB.vehicleObj = this.gameObject;
        setTireVariablesLB.wheelObj = wheelLeftBack;
        setTireVariablesLB.wheelLB = true;
        setTireVariablesLB.wheelHangDistance = wheelHangDistance;
        // Back wheels go directly under the car, while the front wheels go under turning pivots
        // below.
        wheelLeftBack.transform.SetParent(this.transform);

        mesh = wheelLeftFront.GetComponentInChildren<MeshFilter>().mesh;
        getDiameter(mesh);

        colLF = new GameObject("colLF");
        col = colLF.AddComponent<SphereCollider>();
        if(wheelLeftFront.transform.childCount > 0) {
            col.radius = (boundSize / 2) * wheelLeftFront.transform.GetChild(0).transform.lossyScale.y;
            colLF.transform.position = wheelLeftFront.transform.position;
        } else {
            col.radius = (boundSize / 2) * wheelLeftFront.transform.lossyScale.y;
            colLF.transform.position = wheelLeftFront.transform.position + mesh.bounds.center;
        }
        col.material = tirePhysicsMat;
        col.center = new Vector3(0,0,0);
        colLF.transform.SetParent(this.transform);
        WheelTrain setTireVariablesLF = colLF.AddComponent<WheelTrain>();
        setTireVariablesLF.vehicleObj = this.gameObject;
        setTireVariablesLF.wheelObj = wheelLeftFront;
        setTireVariablesLF.wheelLF = true;
        setTireVariablesLF.wheelHangDistance = wheelHangDistance;

        // A pivot at the wheel's position, aligned with the car, becomes the wheel's parent. It is
        // passed to the wheel component as turnObj, and the wheel is marked as a front tire.
        turnLF = new GameObject("turnLF");
        turnLF.transform.SetParent(this.transform);
        turnLF.transform.position = wheelLeftFront.transform.position;
        turnLF.transform.rotation = this.transform.rotation;
        wheelLeftFront.transform.SetParent(turnLF.transform);

        setTireVariablesLF.turnObj = turnLF;
        setTireVariablesLF.frontTire = true;

        mesh = wheelRightBack.GetComponentInChildren<MeshFilter>().mesh;
        getDiameter(mesh);

        colRB = new GameObject("colRB");
        col = colRB.AddComponent<SphereCollider>();
        if(wheelRightBack.transform.childCount > 0) {
            col.radius = (boundSize / 2) * wheelRightBack.transform.GetChild(0).transform.lossyScale.y;
            colRB.transform.position = wheelRightBack.transform.position;
        } else {
            col.radius = (boundSize / 2) * wheelRightBack.transform.lossyScale.y;
            colRB.transform.position = wheelRightBack.transform.position + mesh.bounds.center;
        }
        col.material = tirePhysicsMat;
        col.center = new Vector3(0,0,0);
        colRB.transform.SetParent(this.transform);
        WheelTrain setTireVariablesRB = colRB.AddComponent<WheelTrain>();
        setTireVariablesRB.vehicleObj = this.gameObject;
        setTireVariablesRB.wheelObj = wheelRightBack;
        setTireVariablesRB.wheelRB = true;
        setTireVariablesRB.wheelHangDistance = wheelHangDistance;
        wheelRightBack.transform.SetParent(this.transform);

        mesh = wheelRightFront.GetComponentInChildren<MeshFilter>().mesh;
        getDiameter(mesh);

        colRF = new GameObject("colRF");
        col = colRF.AddComponent<SphereCollider>();
        if(wheelRightFront.transform.childCount > 0) {
            col.radius = (boundSize / 2) * wheelRightFront.transform.GetChild(0).transform.lossyScale.y;
            colRF.transform.position = wheelRightFront.transform.position;
        } else {
            col.radius = (boundSize / 2) * wheelRightFront.transform.lossyScale.y;
            colRF.transform.position = wheelRightFront.transform.position + mesh.bounds.center;
        }
        col.material = tirePhysicsMat;
        col.center = new Vector3(0,0,0);
        colRF.transform.SetParent(this.transform);
        WheelTrain setTireVariablesRF = colRF.AddComponent<WheelTrain>();
        setTireVariablesRF.vehicleObj = this.gameObject;
        setTireVariablesRF.wheelObj = wheelRightFront;
        setTireVariablesRF.wheelRF = true;
        setTireVariablesRF.wheelHangDistance = wheelHangDistance;

        turnRF = new GameObject("turnRF");
        turnRF.transform.SetParent(this.transform);
        turnRF.transform.position = wheelRightFront.transform.position;
        turnRF.transform.rotation = this.transform.rotation;
        wheelRightFront.transform.SetParent(turnRF.transform);

        setTireVariablesRF.turnObj = turnRF;
        setTireVariablesRF.frontTire = true;

        CS = this.gameObject.GetComponent<CarSoundTrain>();
    }

    void Start() {

        // rbody is first assigned here, so nothing in Awake may use it.
        rbody = GetComponent<Rigidbody>();

        inputX = 0;
        inputY = 0;

        xVel = 0;
        zVel = 0;

        // The ConstantForce carries the air pitch torque, and its value persists between steps
        // until set again.
        cf = GetComponent<ConstantForce>();

        boostParticals = this.gameObject.GetComponentsInChildren<ParticleSystem>();
        // The gauge starts full, and 5 seconds is the scale used by every fillAmount below.
        boostTime = 5f;
        boostBack.fillAmount = 1f;

    }

    // The scene hooks: training answers them from its own scene, FunCarController from the match.
    protected virtual void SetCameraTarget() {
        Camera.main.GetComponent<RLCameraTrain>().target = this.gameObject.transform;
    }

    protected virtual bool Paused {
        get { return TrainingManager.Instance.gamePause; }
    }

    /// <summary>
    /// Target of the in-air boost homing and of the high jump's pull.
    /// </summary>
    protected virtual GameObject TargetBall {
        get { return TrainingManager.Instance.Ball; }
    }

    /// <summary>
    /// A wheel mesh is a disc, so two of its bounding sizes match and equal the diameter. The
    /// matching size is taken, otherwise the largest of the three. Example: x 0.4, y 1, z 1 gives 1
    /// by the second test, and 0.4, 0.9, 1 matches none and gives the maximum, 1.
    /// </summary>
    private void getDiameter(Mesh mesh) {
        if(mesh.bounds.size.z == mesh.bounds.size.x) {
            boundSize = mesh.bounds.size.z;
        } else if(mesh.bounds.size.z == mesh.bounds.size.y) {
            boundSize = mesh.bounds.size.z;
        } else if(mesh.bounds.size.x == mesh.bounds.size.y) {
            boundSize = mesh.bounds.size.x;
        } else {
            boundSize = mesh.bounds.size.z;
            if(mesh.bounds.size.x > boundSize) {
                boundSize = mesh.bounds.size.x;
            }
            if(mesh.bounds.size.y > boundSize) {
                boundSize = mesh.bounds.size.y;
            }
        }
    }

    void Update() {

        // Counts start from zero every frame, so a wheel counts only while its touch flag is set.
        tiresOnGround = 0;
        FtiresOnGround = 0;
        BtiresOnGround = 0;

        if(touchLB) {
            tiresOnGround += 1;
            BtiresOnGround += 1;
            airTime = 0;
        }
        if(touchLF) {
            tiresOnGround += 1;
            FtiresOnGround += 1;
            airTime = 0;
        }
        if(touchRB) {
            tiresOnGround += 1;
            BtiresOnGround += 1;
            airTime = 0;
        }
        if(touchRF) {
            tiresOnGround += 1;
            FtiresOnGround += 1;
            airTime = 0;
        }
        // airTime grows only with all four wheels off the ground, and any single touch clears it.
        if(tiresOnGround <= 0) {
            airTime += Time.deltaTime;
        }


        if(tiresOnGround >= 4) {
            unstableTime = 0;
        } else {
            unstableTime += Time.deltaTime;
        }

        // After more than 10 seconds without all four wheels down, and below 2 units per second,
        // the car snaps to world rotation zero. unstableTime then drops to 6, so another snap
        // needs at least 4 more unstable seconds.
        if(autoCorrectRot && unstableTime > 5) {
            if(rbody.velocity.magnitude < 2 && unstableTime > 10) {
                this.transform.rotation = Quaternion.Euler(0, 0, 0);
                unstableTime = 6;
            }
        }

    }

    void FixedUpdate() {

        // While paused, the held torque is cleared, any boost is stopped, and the step ends before
        // input is read.
        if(Paused) {
            cf.relativeTorque = Vector3.zero;
            if(partical) {
                partical = false;
                speedboostON = false;
                foreach(ParticleSystem child in boostParticals) {
                    child.Stop();
                }
            }
            return;
        }
        //MOVEMENT

        //Input
        inputX = Mathf.SmoothStep(inputX, CrossPlatformInputManager.GetAxis("Horizontal"), steering * 0.2f * Time.deltaTime);
        // Steering eases by t = steering × 0.2 × step, e.g. 70 × 0.2 × 0.02 = 0.28 per step.
        // Throttle, boost and jump use the raw axes.
        inputY = CrossPlatformInputManager.GetAxis("Vertical");
        boostAxis = CrossPlatformInputManager.GetAxis("Fire1");
        jumpAxis = CrossPlatformInputManager.GetAxis("Fire2");

        // Boosting in the air steers toward the ball, while boosting on the ground adds a forward
        // push of 40 × mass.
        if(speedboostON)
        {
            if (airTime > 0)
            {
                Quaternion targetRotation = Quaternion.LookRotation(TargetBall.transform.position - this.transform.position);
                Vector3 dirToBall = (TargetBall.transform.position - this.transform.position);
                dirToBall.Normalize();


                // dir above 0.95 means the ball is within about 18 degrees of straight ahead, with
                // the turn capped at 180 degrees per second. Only then does the car get an 80-unit
                // impulse toward the ball plus a force cancelling its weight; otherwise its weight
                // is added again.
                dir = Vector3.Dot(transform.forward, dirToBall);
                this.transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, 180 * Time.deltaTime);
                if (dir > 0.95f)
                {
                    rbody.AddForce(Vector3.Normalize(this.transform.position - TargetBall.transform.position) * -80, ForceMode.Impulse);
                    rbody.AddForce(Physics.gravity * rbody.mass * -1);
                }
                else
                {
                    rbody.AddForce(Physics.gravity * rbody.mass);
                }

            }
            else
            {
                rbody.AddForce(transform.forward * rbody.mass * 40);
            }
        }

        // Velocity in car space, where x is sideways slip and z is forward speed. Grip, downforce
        // and steering below all use both.
        xVel = this.transform.InverseTransformDirection(rbody.velocity).x;
        zVel = this.transform.InverseTransformDirection(rbody.velocity).z;

        // Throttle pushes only with a front wheel down, within 0.6 seconds of leaving the ground,
        // or while boosting. With horsepower 220, full input gives 220 × 400 × 0.02 = 1760 per
        // step.
        if(inputY > 0) {
            if(FtiresOnGround > 0 || airTime < 0.6f || speedboostON == true) {
                rbody.AddForce(inputY * transform.forward * (horsepower * 400) * Time.deltaTime);
            }
            // Holding forward for over 3 seconds clears the reverse and neutral timers, which
            // re-enables the braking pulse.
            car_input_yplus += Time.deltaTime;
            if(car_input_yplus > 3)
            {
                car_input_yminus = 0;
                car_input_yzero = 0;
            }
        } else if(inputY < 0) {
            // For the first 0.5 seconds of reverse, an extra backward force of 100 × mass acts.
            // Reverse drive itself needs a back wheel down.
            car_input_yminus += Time.deltaTime;
            if (car_input_yminus < 0.5f)
            {
                rbody.AddForce(transform.forward * rbody.mass * -100);
            }
            if (BtiresOnGround > 0) {
                rbody.AddForce(inputY * transform.forward * (horsepower * 400) * Time.deltaTime);
            }
            car_input_yplus = 0;
            car_input_yzero = 0;
        }
        else
        {
            // After more than a second in neutral, car_input_yminus becomes 1, past the 0.5 limit.
            // A later reverse press then gets no braking pulse until forward is held for 3
            // seconds.
            car_input_yzero += Time.deltaTime;
            if (car_input_yzero > 1)
            {
                car_input_yminus = 1;
            }
            car_input_yplus = 0;
        }

        // Near the ground (any wheel down, or under 0.3 seconds airborne), sideways slip is damped
        // and a downforce grows with forward speed. For example, tireGrip 100, 2 units/s of slip
        // and a 0.02 step give 560 against the slip. Longer in the air without boost, twice the
        // weight is added downward; with boost, Horizontal pushes along world x.
        if(tiresOnGround > 0 || airTime < 0.3f) {
            rbody.AddForce(transform.right * xVel * -(tireGrip * 140) * Time.deltaTime);
            rbody.AddForce(transform.up * (Mathf.Abs(zVel) * -5000) * Time.deltaTime);
        } else if(airTime > 0.3f && speedboostON == false) {
            rbody.AddForce(Physics.gravity * rbody.mass * 2);
        }
        else if(speedboostON)
        {
            rbody.AddForce(new Vector3(inputX, 0, 0) * rbody.mass * 3);
        }

        // The turn per step is clamped to |zVel| × 0.2 degrees, so a stopped car cannot turn. For
        // example, full input at steering 70 asks for 1.4 degrees, but at zVel 5 the cap is 1,
        // doubled when applied. The sign flips in reverse, so reversing turns the opposite way.
        float angle = (inputX * Time.deltaTime) * steering;
        if(angle > Mathf.Abs(zVel * 0.2f)) {
            angle = Mathf.Abs(zVel * 0.2f);
        } else if(angle < Mathf.Abs(zVel * 0.2f) * -1) {
            angle = Mathf.Abs(zVel * 0.2f) * -1;
        }
        if(zVel < 0) {
            angle = angle * -1;
        }

        // The body turns only while a wheel touches, when airTime is 0.
        if(airTime <= 0) {
            this.transform.Rotate(0, angle * 2, 0);
        }

        // Boost runs only while Fire1 reads exactly 1. With boostUnlimited true, boostTime is
        // never drained, so the gauge stays where Start or BoostRefill left it.
        if (boostAxis == 1) {
            if(tiresOnGround >= 0) {
                if(boostTime > 0) {
                    if(boostUnlimited == false) {
                        boostTime -= Time.deltaTime;
                    }
                    boostBack.fillAmount = boostTime / 5;
                    // The first boosting step starts every particle system and sets speedboostON,
                    // which the force code above reads on later steps.
                    if (partical == false)
                    {
                        partical = true;
                        speedboostON = true;
                        foreach (ParticleSystem child in boostParticals)
                        {
                            child.Play();
                        }
                    }
                } else {
                    if(partical) {
                        partical = false;
                        speedboostON = false;
                        foreach(ParticleSystem child in boostParticals) {
                            child.Stop();
                        }
                    }
                }
            } else if(partical) {
                partical = false;
                speedboostON = false;
                foreach(ParticleSystem child in boostParticals) {
                    child.Stop();
                }
            }
        } else if (partical) {
            partical = false;
            speedboostON = false;
            foreach(ParticleSystem child in boostParticals) {
                child.Stop();
            }
        }

        // A jump needs Fire2 at exactly 1, an armed canJump, and either two wheels down or an
        // armed second jump.
        if (jumpAxis == 1) {

            if (tiresOnGround >= 2 || Second_jump == true) {
                if (tiresOnGround >= 2)
                {
                    jumpAxis = 0;
                }

                if (canJump == true)
                {
                    canJump = false;

                    Can_land = true;
                    CS.ad[2].Play();

                    // Above a height of 20, the jump adds 40 along the car's up axis and pulls
                    // toward the ball; otherwise it adds 20.
                    if (transform.position.y > 20)
                    {
                        rbody.velocity = new Vector3(rbody.velocity.x, rbody.velocity.y, rbody.velocity.z) + transform.up * 40;
                        rbody.AddForce(Vector3.Normalize(this.transform.position - TargetBall.transform.position) * -80, ForceMode.Acceleration);
                        rbody.AddForce(Physics.gravity * rbody.mass * -1);
                    }

                    else if (Second_jump == true)
                    {
                        // Lerp clamps its factor, so from 1 second of air time jump_bg is exactly
                        // 1.9 and the second jump adds 40. Earlier, e.g. 0.8 seconds giving 1.64,
                        // it adds 20.
                        var jump_bg = Mathf.Lerp(0.6f, 1.9f, airTime);
                        if(jump_bg == 1.9f)
                        {
                            rbody.velocity = new Vector3(rbody.velocity.x, rbody.velocity.y, rbody.velocity.z) + transform.up * 40;
                        }
                        else
                        {
                            rbody.velocity = new Vector3(rbody.velocity.x, rbody.velocity.y, rbody.velocity.z) + transform.up * 20;
                        }
                    }

                    else
                    {
                        rbody.velocity = new Vector3(rbody.velocity.x, rbody.velocity.y, rbody.velocity.z) + transform.up * 20;
                    }
                    
                }
            }
        } else {
            // With the button released, two wheels down re-arm the ground jump. Between 0.5 and 2
            // seconds airborne, once the first jump is spent, the mid-air jump is armed.
            if (tiresOnGround >= 2) {
                canJump = true;
                Second_jump = false;
            } else if(airTime < 2f && airTime > 0.5f && canJump == false && Second_jump == false && jumpAxis == 0)
            {
                Second_jump = true;
                canJump = true;
            }
        }

        // Torque is reassigned on every branch because ConstantForce keeps its last value.
        // Airborne throttle or reverse pitches at 10000, while boosting only a stick past ±0.5
        // pitches, at 2000. Any wheel down clears it.
        if(inputY != 0 && boostAxis == 0) {
            if(inputY > 0) {
                if(tiresOnGround <= 0) {
                    cf.relativeTorque = new Vector3(10000, 0 , 0);
                } else {
                    cf.relativeTorque = Vector3.zero;
                }
            } else {
                if(tiresOnGround <= 0) {
                    cf.relativeTorque = new Vector3(-10000, 0 , 0);
                } else {
                    cf.relativeTorque = Vector3.zero;
                }
            }
        } else if (boostAxis == 1) {
            if(inputY > 0.5) {
                if(tiresOnGround <= 0) {
                    cf.relativeTorque = new Vector3(2000, 0 , 0);
                } else {
                    cf.relativeTorque = Vector3.zero;
                }
            } else if(inputY < -0.5) {
                if(tiresOnGround <= 0) {
                    cf.relativeTorque = new Vector3(-2000, 0 , 0);
                } else {
                    cf.relativeTorque = Vector3.zero;
                }
            } else {
                cf.relativeTorque = Vector3.zero;
            }
        } else {
            cf.relativeTorque = Vector3.zero;
        }
        
    }



    /// <summary>
    /// Sets the remaining boost and the gauge, where 5 means full, so 2.5 shows half.
    /// </summary>
    public void BoostRefill(float refilltime)
    {
        boostTime = refilltime;
        boostBack.fillAmount = refilltime / 5;
    }
}
