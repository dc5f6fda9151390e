using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns one car a player from the car prefab, each with its own pair of steering keys.
/// </summary>
public class PlayerManager : MonoBehaviour {
    [SerializeField] private GameObject carPrefab = null;
    [SerializeField] private int playerCount = 2;
    [SerializeField] private List<KeyCode> leftKeys = null;
    [SerializeField] private List<KeyCode> rightKeys = null;

    private readonly List<CarBehavior> cars = new List<CarBehavior>();

    public int GetPlayerCount() {
        return playerCount;
    }

    /// <summary>
    /// Destroys the last run's cars and spawns the new ones side by side from the prefab's place.
    /// </summary>
    public List<CarBehavior> SpawnPlayers() {
        cars.ForEach(car => Destroy(car.gameObject));
        cars.Clear();
        for (int i = 0; i < playerCount; i++) {
            var position = carPrefab.transform.position + Vector3.right * 4f * i;
            var car = Instantiate(carPrefab, position, carPrefab.transform.rotation, null).GetComponent<CarBehavior>();
            car.SetPlayerNumber(i);
            car.SetControls(leftKeys[i], rightKeys[i]);
            car.setRandomColor();
            cars.Add(car);
            Eventbus.Instance.Publish(this, new PlayerSpawnedEvent(car.gameObject));
        }

        return new List<CarBehavior>(cars);
    }
}
