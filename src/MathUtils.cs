/*
 * Clamps each axis on its own between the same axis of min and max.
 */
using UnityEngine;

public static class MathUtils
{
    public static Vector3 ClampVector(Vector3 v, Vector3 min, Vector3 max)
    {
        return new Vector3(Mathf.Clamp(v.x, min.x, max.x), Mathf.Clamp(v.y, min.y, max.y), Mathf.Clamp(v.z, min.z, max.z));
    }
}
