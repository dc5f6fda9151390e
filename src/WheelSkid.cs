using UnityEngine;

public class WheelSkid : MonoBehaviour
{
    [SerializeField]
    private float intensityModifier = 1.5f;
    private Skidmarks skidMarkController;
    private CarBehavior playerCar;
    private int lastSkidId = -1;

    // Start is called before the first frame update
    void Start()
    {
        skidMarkController = FindObjectOfType<Skidmarks>();
        playerCar = GetComponentInParent<CarBehavior>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Marks follow the car's drift state rather than a slip threshold; the id is reset to -1
        // when drifting stops.
        if (playerCar.IsDrifting())
        {
            lastSkidId = skidMarkController.AddSkidMark(transform.position, transform.up, 0.5f, lastSkidId);
        }
        else
        {
            lastSkidId = -1;
        }
    }
}
