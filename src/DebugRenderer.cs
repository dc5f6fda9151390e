/*
 * Draws a temporary two-point line in the scene by creating a GameObject with a LineRenderer,
 * which is destroyed after duration seconds (120 by default).
 */
using UnityEngine;
// TESTING ---------------------------------------
public class DebugRenderer {
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 120.0f) {
        GameObject myLine = new GameObject();
        myLine.transform.position = start;
        myLine.AddComponent<LineRenderer>();
        LineRenderer lr = myLine.GetComponent<LineRenderer>();
        lr.SetColors(color, color);
        lr.SetWidth(0.1f, 0.1f);
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        GameObject.Destroy(myLine, duration);
    }
}
