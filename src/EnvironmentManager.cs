using UnityEngine;

public class EnvironmentManager : MonoBehaviour {
    /// <summary>
    /// The object the track hangs under; set in the scene.
    /// </summary>
    [SerializeField] private GameObject envObject = null;

    public GameObject EnvObject => envObject;
}
