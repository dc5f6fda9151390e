/*
 * Drives a player car. FixedUpdate measures sideways slip, and once StartPlay has been called it
 * also applies ramped turning, forward thrust, a gradual turn toward the velocity and the timed
 * end of oil slickness. Update turns the slip value into drift start and drift end notifications
 * for the registered callbacks, and sets the engine audio pitch from speed. Collisions with cars
 * or borders end a drift at once, and oil triggers swap the capsule collider's friction. The
 * steering keys default to KeyCode.None until SetControls is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class CarBehavior : MonoBehaviour {
    [SerializeField, Header("Car")] 
    private float turnSpeed = 25.0f;

    [SerializeField] private float acceleration = 20.0f;
    [SerializeField] private float maxSpeed = 3.0f;

    /// <summary>
    /// This is the number of milliseconds the car may go without drifting before the end callbacks
    /// fire. The gap timer adds Time.deltaTime * 1000 each frame.
    /// </summary>
    [SerializeField] private float maxAllowedTimeBetweenDrifts = 500;

    [SerializeField] private float normalFriction = 0.6f;
    /// <summary>
    /// While in oil, this value is written to both dynamic and static friction of the capsule
    /// collider's material. normalFriction is restored once the wear-off time has passed.
    /// </summary>
    [SerializeField] private float slipperyFriction = 0.01f;

    private List<Action> onBeginDriftCallbacks = new List<Action>();
    private List<Action> onEndDriftCallbacks = new List<Action>();

    /// <summary>
    /// This flag only gates steering and thrust. Slip measuring, turn-to-velocity and oil recovery
    /// keep running when it is false.
    /// </summary>
    private bool canMove = true;
    public Vector3 LastPos => lastPos;

    public bool CanMove {
        get => canMove;
        set => canMove = value;
    }

    private Rigidbody body;
    private Vector3 lastPos;
    private Vector3 movement;
    /// <summary>
    /// IsDrifting reports true when the slip magnitude is above this value. FixedUpdate writes the
    /// slip value and Update reads it.
    /// </summary>
    [SerializeField] private float thresholdForDrifting;
    private float currentSpeed;
    private float pitch = 0;

    private KeyCode left;
    private KeyCode right;

    private float _sideSlipAmount;

    private int turnRightCounter;
    private int turnLeftCounter;

    private int playerNumber;

    /// <summary>
    /// This stays false until StartPlay is called. Until then, Update returns at once and
    /// FixedUpdate only measures slip.
    /// </summary>
    private bool play = false;


    /// <summary>
    /// Base wear-off time in milliseconds. It is scaled by the OIL_WEAR_OFF difficulty modifier.
    /// </summary>
    [SerializeField] private float oilWearOffTime = 2000f;
    void Start() {
        body = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// notification is fired on Drift start
    /// </summary>
    public void AddOnBeginDriftCallback(Action a) {
        onBeginDriftCallbacks.Add(a);
    }

    /// <summary>
    /// notification is fired on Drift end
    /// </summary>
    public void AddOnEndDriftCallback(Action a) {
        onEndDriftCallbacks.Add(a);
    }

    public void ClearAllCallbacks() {
        onBeginDriftCallbacks.Clear();
        onEndDriftCallbacks.Clear();
    }

    public void SetPlayerNumber(int num) {
        playerNumber = num;
    }

    public int GetPlayerNumber() {
        return playerNumber;
    }

    public void SetControls(KeyCode left, KeyCode right) {
        this.left = left;
        this.right = right;
    }


    private void LateUpdate() {
    }

    public void setRandomColor() {
        transform.GetComponent<MeshRenderer>().material.color =
            new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f),
                UnityEngine.Random.Range(0f, 1f));
    }

    void Update() {
        if (!play) return;

        // count is true only from the end of a drift until a new drift starts or the gap times
        // out. While it is true the gap grows, for example by about 16.7 ms per frame at 60 fps.
        if (count) {
            betweenDriftTime += Time.deltaTime * 1000;
        }

        if (IsDrifting()) {
            isDriftingThisFrame = true;
            // Begin callbacks fire at every drift start, including a new drift inside the allowed
            // gap, and the gap timer restarts.
            if (!wasDriftingLastFrame) {
                count = false;
                betweenDriftTime = 0;
                onBeginDriftCallbacks.ForEach(a => a());
            }
        } else {
            isDriftingThisFrame = false;
            if (wasDriftingLastFrame) {
                count = true;
            }

            // After a drift ends, the end callbacks fire on the first non-drifting frame where the
            // gap exceeds the limit, about 30 frames at 60 fps with 500 ms. The reset below stops
            // them from firing again on the next frame.
            if (betweenDriftTime > maxAllowedTimeBetweenDrifts) {
                onEndDriftCallbacks.ForEach(a => a());
            }
        }

        if (betweenDriftTime > maxAllowedTimeBetweenDrifts) {
            betweenDriftTime = 0;
            count = false;
        }

        // Speed is m/s times 3.6, which is km/h, and pitch is that value divided by maxSpeed. For
        // example, 2 m/s gives 7.2, and 7.2 / 3 gives a pitch of 2.4.
        currentSpeed = transform.GetComponent<Rigidbody>().velocity.magnitude * 3.6f;
        pitch = currentSpeed / maxSpeed;
        transform.GetComponent<AudioSource>().pitch = pitch;
        // This is stored last so the next Update can detect the edge between drifting and not
        // drifting.
        wasDriftingLastFrame = isDriftingThisFrame;
    }

    private void SetSideSlip() {
        // lastPos holds the previous physics step's position. Turning the difference into local
        // space makes movement.x the sideways part of the last step.
        var dist = (transform.position - lastPos);
        movement = transform.InverseTransformDirection(dist);
        lastPos = transform.position;
        // The factors reduce to x * 1000 * fixedDeltaTime. With a 0.02 s step, 0.05 m of sideways
        // motion gives 1.0.
        _sideSlipAmount = movement.x * 10 * Time.fixedDeltaTime * 100f;
    }

    public bool IsDrifting() {
        return Math.Abs(sideSlipAmount) > thresholdForDrifting;
    }

    public float sideSlipAmount => _sideSlipAmount;

    public void reloadScene() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private bool wasDriftingLastFrame;
    private bool count = false;
    private float betweenDriftTime = 0;
    private bool isDriftingThisFrame;

    private bool wasInOil;
    private bool isInOil;
    
    void FixedUpdate() {
        // This runs before the play check so lastPos keeps tracking the car before StartPlay.
        // Without it, the first played step would see one large jump in slip.
        SetSideSlip();
        if (!play) return;

        if (canMove) {
            if (Input.GetKey(right)) {
                // Turn rate ramps up by 5 per step to a cap of 70, then winds down by 4 per step
                // after release, stopping at 0.
                if (turnRightCounter < 70) {
                    turnRightCounter += 5;
                }

                // With turnSpeed 25 and a 0.02 s step, a full counter of 70 turns the car 35
                // degrees per step. The counter reaches 70 after 14 held steps.
                transform.Rotate(new Vector3(0.0f, turnSpeed * Time.fixedDeltaTime * turnRightCounter, 0.0f));
            }
            else if (turnRightCounter > 0) {
                turnRightCounter = Math.Max(turnRightCounter - 4, 0);
                transform.Rotate(new Vector3(0.0f, turnSpeed * Time.fixedDeltaTime * turnRightCounter, 0.0f));
            }
            else {
                turnRightCounter = 0;
            }


            // Left steering uses its own counter and a negative angle. Holding both keys applies
            // both rotations, which cancel when the counters are equal.
            if (Input.GetKey(left)) {
                if (turnLeftCounter < 70) {
                    turnLeftCounter += 5;
                }

                transform.Rotate(new Vector3(0.0f, -turnSpeed * Time.fixedDeltaTime * turnLeftCounter, 0.0f));
            }
            else if (turnLeftCounter > 0) {
                turnLeftCounter = Math.Max(turnLeftCounter - 4, 0);
                transform.Rotate(new Vector3(0.0f, -turnSpeed * Time.fixedDeltaTime * turnLeftCounter, 0.0f));
            }
            else {
                turnLeftCounter = 0;
            }


            // Thrust is applied only below maxSpeed, compared with the velocity magnitude, and
            // below a height of 0.5, so no force is added while airborne. With the defaults the
            // force is 20 * 220 * 0.02 = 88 per step.
            if (body.velocity.magnitude < maxSpeed && transform.position.y < 0.5) {
                body.AddRelativeForce(Vector3.forward * acceleration * 220.0f * Time.fixedDeltaTime);
            }
        }

        RotateToVelocity(turnSpeed * 0.01f,
            true); //NOTE: Rotating Free Fly after a drift to rotate to velocity instead of rotate to previously displayed orientation

         // The wear-off clock only runs after the car has left oil and while it stays outside.
         // Re-entering oil pauses the clock, and OnTriggerEnter resets it to zero.
         if (wasInOil && !isInOil) {
            oilwearOff += Time.fixedDeltaTime* 1000 ;
            // At difficulty 0 the modifier is 0, so friction comes back on the first step after
            // leaving oil. At the top level the modifier is 1, so it takes the full 2000 ms.
            if (oilwearOff >= (float) (Difficulty.Instance.getModifier(DifProperty.OIL_WEAR_OFF) *oilWearOffTime)) {
                var mat = GetComponent<CapsuleCollider>().material;
                mat.dynamicFriction = normalFriction;
                mat.staticFriction = normalFriction;
                wasInOil = false;
                oilwearOff = 0;
            }
        }
    }

    private float oilwearOff;

    /// <summary>
    /// The Slerp factor grows with speed, so faster cars align sooner. At 3 m/s, with turnSpeed
    /// 0.25 and a 0.02 s step, t is 0.015 per call. ignoreY flattens the velocity so the car only
    /// yaws, and Time.deltaTime inside FixedUpdate equals the fixed step.
    /// </summary>
    public void RotateToVelocity(float turnSpeed, bool ignoreY) {
        var direction = ignoreY ? new Vector3(body.velocity.x, 0, body.velocity.z) : body.velocity;
        Quaternion targetRotation = Quaternion.LookRotation(direction);
        Quaternion deltaRotation = Quaternion.Slerp(transform.rotation, targetRotation,
            direction.magnitude * turnSpeed * Time.deltaTime);
        body.MoveRotation(deltaRotation);
    }
    
   

    private void OnCollisionEnter(Collision collision) {
        // Every collision is published, whatever the other object's tag.
        Eventbus.Instance.Publish(this, new PlayerCollisionEvent(collision.gameObject));

        // Hitting a car or a border fires the end callbacks at once and stops the gap timer. This
        // keeps Update from firing them a second time for the same drift.
        if (collision.gameObject.CompareTag("AiCar") || collision.gameObject.CompareTag("TrackBorder") ||
            collision.gameObject.CompareTag("PlayerCar")) {
            onEndDriftCallbacks.ForEach(a => a());
            count = false;
            betweenDriftTime = 0;
        }
    }

    private void OnTriggerEnter(Collider collision) {
        if (collision.gameObject.CompareTag(Constants.Tags.pickup)) {
            Eventbus.Instance.Publish(this,
                new PickUpCollectedEvent(collision.gameObject.GetComponent<PickupValue>(), this.gameObject));
        }

        if (collision.gameObject.CompareTag(Constants.Tags.oil)) {
            print("found oil");
            // Entering oil makes the car slippery and restarts any wear-off already in progress.
            isInOil = true;
            var mat = GetComponent<CapsuleCollider>().material;
            mat.dynamicFriction = slipperyFriction;
            mat.staticFriction = slipperyFriction;
            oilwearOff = 0;
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.gameObject.CompareTag(Constants.Tags.oil)) {
            print("exit oil");
            isInOil = false;
            // Setting wasInOil starts the wear-off clock in FixedUpdate.
            wasInOil = true;
            
        }
    }

    /// <summary>
    /// Nothing moves, drifts or changes pitch until this is called. No code here sets play back to
    /// false.
    /// </summary>
    public void StartPlay() {
        play = true;
    }
}
