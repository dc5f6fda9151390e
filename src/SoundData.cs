using UnityEngine;

/// <summary>
/// A clip for an event type, named as Type.GetType resolves it (for example MultiplierIncreasedEvent).
/// </summary>
[System.Serializable]
public class SoundData {
    public string type;
    public AudioClip clip;
}
