/*
 * Extension helpers that convert between 2D track coordinates and the 3D ground plane, where a
 * Vector2's y becomes the Vector3's z and height is set separately.
 */
using UnityEngine;

public static class VectorExtensions
{
    /// <summary>
    /// Rotates the vector 90 degrees clockwise; for example, (1, 0) becomes (0, -1).
    /// </summary>
    public static Vector2 GetNormal(this Vector2 vec)
    {
        return new Vector2(vec.y, -(vec.x));
    }

    public static TrackGenerator.HullGenerator.Node ToNode(this Vector2 vec)
    {
        return new TrackGenerator.HullGenerator.Node(vec.x, vec.y, 0);
    }

    public static float AbsDistanceTo (this Vector2 v, Vector2 other)
    {
        return System.Math.Abs(Vector2.Distance(v, other));
    }

    public static Vector3 AsVec3 (this Vector2 v)
    {
        return new Vector3(v.x, 0.0f, v.y);
    }

    public static Vector3 SetYToZero (this Vector2 v)
    {
        return new Vector3(v.x, 0.0f, v.y);
    }

    public static Vector3 SetYToZero (this Vector3 v)
    {
        return new Vector3(v.x, 0.0f, v.z);
    }

    public static Vector3 SetYToValue (this Vector3 v, float value)
    {
        return new Vector3(v.x, value, v.z);
    }

    public static Vector3 AddToYValue (this Vector3 v, float value)
    {
        return new Vector3(v.x, v.y + value, v.z);
    }

    /// <summary>
    /// Shortens the vector to the given length when it is longer, keeping its direction; for
    /// example, (3, 4, 0) limited to 2.5 gives (1.5, 2, 0).
    /// </summary>
    public static Vector3 Limit (this Vector3 v, float value)
    {
        if (v.magnitude > value)
        {
            return v.normalized * value;
        }
        else
        {
            return v;
        }
    }
}
