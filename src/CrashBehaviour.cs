/*
 * Turns a car into a chaser. Init collects players announced by PlayerSpawnedEvent and clears them
 * on DestroyEvent. Each physics step, while the car's AICarBehavior is in play, it disables that
 * behaviour and steers toward the first player within detectionRadius. If the players checked are
 * out of reach, it re-enables the behaviour. Init must run before FixedUpdate, since the players
 * list is created there.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrashBehaviour : MonoBehaviour {
    [SerializeField] private float detectionRadius;
    [SerializeField] private float maxSpeed;
    [SerializeField] private float acceleration;
    [SerializeField] private float turnSpeed;
    [SerializeField] private float predictionFactor;
    private List<GameObject> players;
    private Rigidbody body;

    public void Init() {
        players = new List<GameObject>();
        body = GetComponent<Rigidbody>();
        Eventbus.Instance.Suscribe<PlayerSpawnedEvent>((sender, e) => { players.Add(e.GetPlayer); });
        Eventbus.Instance.Suscribe<DestroyEvent>((sender, e) => { players.Clear(); });
    }

    private void FixedUpdate() {
        var aiCarBehavior = GetComponent<AICarBehavior>();
        if (!aiCarBehavior.Play) return;

        // The first player in reach is chased and keeps the AI disabled; with none in reach it drives on.
        foreach (var player in players) {
            if (gameObject.GetDistance(player) < detectionRadius) {
                aiCarBehavior.enabled = false;
                Crash(player);
                break;
            }
            else {
                aiCarBehavior.enabled = true;
            }
        }
    }

    private void Crash(GameObject target) {
        // The car aims at where the target will be: its position plus its velocity times
        // predictionFactor. For example, at 4 m/s with a factor of 0.5 the aim point is 2 m ahead.
        Vector3 predictedPosition = target.transform.position + target.GetComponent<Rigidbody>().velocity * predictionFactor;
        Vector3 predictedRelativePosition = transform.InverseTransformPoint(predictedPosition);

        // A positive local x means the predicted point is to the right, so the car yaws right at
        // turnSpeed degrees per second. When x is exactly 0 it turns neither way.
        if (predictedRelativePosition.x > 0.0f) {
            transform.Rotate(new Vector3(0.0f, turnSpeed * Time.fixedDeltaTime, 0.0f));
        }

        if (predictedRelativePosition.x < 0.0f) {
            transform.Rotate(new Vector3(0.0f, -turnSpeed * Time.fixedDeltaTime, 0.0f));
        }

        if (body.velocity.magnitude < maxSpeed && transform.position.y < 0.5) {
            // The transform is moved directly instead of adding force, but the speed limit still
            // reads the rigidbody's velocity.
            transform.position += transform.forward * acceleration * Time.fixedDeltaTime;
        }
    }
}
