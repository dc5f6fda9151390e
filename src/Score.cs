using UnityEngine;

/// <summary>
/// Points of the car's current drift chain. Near misses while drifting raise the multiplier; the
/// end of the chain stashes the points into the player's total.
/// </summary>
public class Score : MonoBehaviour {
    [SerializeField] private float pointsPerSecond = 100f;

    public float currentScore;
    private int multiplier = 1;
    private bool inChain;
    private CarBehavior car;

    void Start() {
        car = GetComponent<CarBehavior>();
        car.AddOnBeginDriftCallback(() => { inChain = true; });
        car.AddOnEndDriftCallback(() => {
            Eventbus.Instance.Publish(this, new PointsStashEvent(gameObject));
            currentScore = 0;
            multiplier = 1;
            inChain = false;
        });

        var detector = GetComponent<Detector>();
        Constants.pointRelevantTags.ForEach(tag => detector.RegisterBeginSpecificCallback(tag, () => {
            if (!inChain) return;
            multiplier++;
            Eventbus.Instance.Publish(this, new MultiplierIncreasedEvent());
        }));
    }

    void Update() {
        if (inChain && car.IsDrifting()) {
            currentScore += pointsPerSecond * multiplier * Time.deltaTime;
        }
    }
}
