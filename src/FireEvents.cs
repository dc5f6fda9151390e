using UnityEngine;

/// <summary>
/// Starts a run: when the scene starts, and again on each restart.
/// </summary>
public class FireEvents : MonoBehaviour {
    [SerializeField] private bool challengeMode = false;

    void Start() {
        FireStartEvent();
    }

    public void FireStartEvent() {
        Eventbus.Instance.Publish(this, new DestroyEvent());
        Eventbus.Instance.Publish(this, new StartRequestedEvent(challengeMode));
        var players = FindObjectOfType<PlayerManager>().SpawnPlayers();
        Eventbus.Instance.Publish(this, new StartDrivingEvent(players));
        players.ForEach(car => car.StartPlay());
    }
}
