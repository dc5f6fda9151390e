/*
 * Small helpers that copy one dictionary's entries into another, add a Vector3 to a list from
 * three floats, and return a shuffled copy of a list using one shared random generator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CollectionExtensions {
    /// <summary>
    /// Entries are added with Dictionary.Add, so a key already in source throws ArgumentException.
    /// Entries copied before that key stay in source.
    /// </summary>
    public static void AddAll<T, S>(this Dictionary<T, S> source, Dictionary<T, S> collection) {
        foreach (var item in collection) {
            source.Add(item.Key, item.Value);
        }
    }

    public static void Add(this List<Vector3> l, float x, float y, float z) {
        l.Add(new Vector3(x, y, z));
    }
    static readonly System.Random rng = new System.Random();

    /// <summary>
    /// This is a Fisher–Yates shuffle on a copy, so the input list keeps its order. For three
    /// items, n=2 swaps index 2 with a random index 0–2, then n=1 swaps index 1 with index 0 or 1.
    /// </summary>
    public static List<T> Shuffle<T> (this IList<T> list) {
        var clone = new List<T>(list);
        int n = clone.Count;
        while (n > 1) {
            n--;
            int k = rng.Next(n + 1);
            T value = clone[k];
            clone[k] = clone[n];
            clone[n] = value;
        }
        return clone;
    }
}
