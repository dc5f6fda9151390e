using UnityEngine;

/// <summary>
/// Marks a pickup; ScoreManager gives a flat 10000 points for collecting one.
/// </summary>
public class PickupValue : MonoBehaviour {
}
