/*
 * Lays skid marks under an AI car's wheel: each late frame it reads the parent car's side slip
 * and, while that slip is large enough, extends a trail through the scene's Skidmarks component.
 */
using UnityEngine;

public class AIWheelSkid : MonoBehaviour
{
    [SerializeField]
    private float intensityModifier = 1.5f;
    private Skidmarks skidMarkController;
    private AICarBehavior playerCar;
    private int lastSkidId = -1;

    // Start is called before the first frame update
    void Start()
    {
        skidMarkController = FindObjectOfType<Skidmarks>();
        playerCar = GetComponentInParent<AICarBehavior>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        float sideslip = playerCar.sideSlipAmount;
        if (sideslip < 0)
        {
            sideslip = -sideslip;
            Mathf.Min(sideslip, 0.08f);
        }
        else
        {
            sideslip = Mathf.Max(sideslip, -0.08f);
        }

        // Above a slip magnitude of 0.05, the returned id is kept and passed back on the next
        // frame; otherwise the id returns to its starting value of -1.
        if (sideslip > 0.05f)
        {
            lastSkidId = skidMarkController.AddSkidMark(transform.position, transform.up, 0.5f, lastSkidId);
        }
        else
        {
            lastSkidId = -1;
        }
    }
}
