using UnityEngine;

/// <summary>
/// Stands in for the third-party skid-mark renderer: keeps each mark in a fixed-size ring with the
/// index of the mark it continues (-1 starts a new strip), and draws nothing.
/// </summary>
public class Skidmarks : MonoBehaviour {
    public struct Mark {
        public Vector3 pos, normal;
        public float intensity;
        public int lastIndex;
    }

    public readonly Mark[] marks = new Mark[1024];
    public int count;

    public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex) {
        int index = count++ % marks.Length;
        marks[index] = new Mark {pos = pos, normal = normal, intensity = intensity, lastIndex = lastIndex};
        return index;
    }
}
