using UnityEngine;

/// <summary>
/// A trigger at the finish line: a player car driving over it finishes the run.
/// </summary>
public class FinishLine : MonoBehaviour {
    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag(Constants.Tags.playerCar)) {
            FindObjectOfType<UIManager>().Finished();
        }
    }
}
