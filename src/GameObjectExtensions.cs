/*
 * Gives the straight-line world distance between two objects' transform positions.
 */
using UnityEngine;

public static class GameObjectExtensions {
    public static float GetDistance(this GameObject from, GameObject to) {
        return (from.transform.position - to.transform.position).magnitude;
    }
}
