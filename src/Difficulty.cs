/*
 * Holds one global difficulty level from 0 to 4 and, for each difficulty property, a list of five
 * values selected by that level. The single instance is built the first time the class is used.
 * Its constructor fills the table, and validate throws if any list does not have exactly five
 * entries. getModifier returns dynamic, so callers cast the result, as CarBehavior does for
 * OIL_WEAR_OFF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Difficulty {
    private Dictionary<DifProperty, dynamic> map;

    private Difficulty() {
        List<List<dynamic>> setup = new List<List<dynamic>> {
            new List<dynamic> {DifProperty.SPEED, new List<float> {1f, 1.1f, 1.2f, 1.3f, 1.5f}},
            new List<dynamic> {DifProperty.SPEED_AROUND_CORNER, new List<float> {1f, 1.1f, 1.2f, 1.3f, 1.5f}},
            new List<dynamic> {DifProperty.RISKY_OBSTACLE_COUNT, new List<int> {1, 2, 2, 3, 4}},
            new List<dynamic> {DifProperty.ANGLE_MIN, new List<float> {12f, 16f, 20f, 24f, 28f}},
            new List<dynamic> {DifProperty.PICKUP_DISTANCE, new List<int> {100, 80, 60, 40, 20}},
            new List<dynamic> {DifProperty.OIL_WEAR_OFF, new List<float> {0f, 0.4f, 0.6f, 0.8f, 1f }},
            new List<dynamic> {DifProperty.FOREST_DENSITY, new List<int> {5, 4, 3, 2, 1}}
        };
        // Each row's first item becomes the key and its list becomes the value. A repeated
        // property would make ToDictionary throw.
        map = setup.ToDictionary(m => (DifProperty) m[0], m => m[1]);
        validate();
    }

    private static readonly Difficulty elem = new Difficulty();

    private const int maxDifficulty = 5;
    private int curDifficulty;

    /// <summary>
    /// The level is clamped to 0–4. For example, changeDifficulty(5) from level 3 gives 8, which is
    /// clamped to 4, and negative amounts stop at 0.
    /// </summary>
    public void changeDifficulty(int amount = 1) {
        curDifficulty += amount;
        curDifficulty = Mathf.Clamp(curDifficulty, 0, maxDifficulty - 1);
    }

    public void SetDifficulty(int amount) {
        curDifficulty = amount;
        curDifficulty = Mathf.Clamp(curDifficulty, 0, maxDifficulty - 1);
    }

    public static Difficulty Instance => elem;
    public int CurDifficulty => curDifficulty;

    public int MaxDifficulty => maxDifficulty;

    public dynamic getModifier(DifProperty prop) {
        // Returns the value at the current level's index. At level 2, SPEED gives 1.2f and
        // PICKUP_DISTANCE gives 60.
        return map[prop][curDifficulty];
    }

    private void validate() {
        bool hasCorrectAssociation = map.All(pair => pair.Value.Count == maxDifficulty);

        if (!hasCorrectAssociation) {
            Debug.LogError("not all Enums have exact " + maxDifficulty + " Difficulty values associated");
            throw new ArgumentException(
                "not all Enums have exact " + maxDifficulty + " Difficulty values associated");
        }
        
        // Unused enum values only log a warning. Calling getModifier with such a value makes the
        // dictionary throw KeyNotFoundException.
        if (map.Count != Enum.GetValues(typeof(DifProperty)).Length) {
            Debug.LogWarning("not all Enums used");
        }
    }
}
