using UnityEngine;

/// <summary>
/// Drives the AI car straight on once driving starts; CrashBehaviour disables it while it chases a
/// player.
/// </summary>
public class AICarBehavior : MonoBehaviour {
    [SerializeField] private float acceleration = 20.0f;
    [SerializeField] private float maxSpeed = 3.0f;

    private Rigidbody body;
    private Vector3 lastPos;
    private float _sideSlipAmount;

    public bool Play { get; private set; }

    public float sideSlipAmount => _sideSlipAmount;

    void Start() {
        body = GetComponent<Rigidbody>();
        lastPos = transform.position;
        GetComponent<CrashBehaviour>()?.Init();
        Eventbus.Instance.Suscribe<StartDrivingEvent>((sender, e) => { Play = true; });
    }

    void FixedUpdate() {
        // Sideways movement in local space since the last physics step, scaled as in CarBehavior.
        var movement = transform.InverseTransformDirection(transform.position - lastPos);
        lastPos = transform.position;
        _sideSlipAmount = movement.x * 10 * Time.fixedDeltaTime * 100f;
        if (!Play) return;

        if (body.velocity.magnitude < maxSpeed && transform.position.y < 0.5) {
            body.AddRelativeForce(Vector3.forward * acceleration * 220.0f * Time.fixedDeltaTime);
        }
    }
}
