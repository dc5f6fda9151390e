/*
 * Event payloads for Eventbus, which routes each one by its exact type to the handlers subscribed
 * for that type. Each sets its data once in the constructor and exposes it through get-only
 * properties. DestroyEvent and MultiplierIncreasedEvent carry nothing and signal by type alone.
 * FireEvents publishes DestroyEvent, StartRequestedEvent and StartDrivingEvent in that order to
 * start a run.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerCollisionEvent {
    public PlayerCollisionEvent(GameObject other) {
        Other = other;
    }

    public GameObject Other { get; }
}

public class PickUpCollectedEvent {
    public PickUpCollectedEvent(PickupValue pickup, GameObject player) {
        Pickup = pickup;
        GetPlayer = player;
    }

    public PickupValue Pickup { get; }
    public GameObject GetPlayer { get; }
}

public class PlayerSpawnedEvent {
    public PlayerSpawnedEvent(GameObject player) {
        GetPlayer = player;
    }

    public GameObject GetPlayer { get; }
}

public class StartDrivingEvent {
    /// <summary>
    /// SpawnPlayers hands over a fresh copy, so a handler that changes this list leaves
    /// PlayerManager's own list alone.
    /// </summary>
    public StartDrivingEvent(List<CarBehavior> players) {
        Players = players;
    }

    public List<CarBehavior> Players { get; }
}

public class PointsStashEvent {
    public PointsStashEvent(GameObject gameObject) {
        GetGameObject = gameObject;
    }

    public GameObject GetGameObject { get; }
}

public class StartRequestedEvent {
    public StartRequestedEvent(bool isChallengeMode) {
        IsChallengeMode = isChallengeMode;
    }

    public bool IsChallengeMode { get; }
}

public class DestroyEvent {
}

public class MultiplierIncreasedEvent {
}
