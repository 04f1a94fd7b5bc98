using System;
using UnityEngine;

/// <summary>
/// Render transform of an element: applied after layout, so it moves, turns and scales the drawn
/// element without changing the space it takes.
/// </summary>
[Serializable]
public class UITransform
{
    public float angle;
    public Vector3 rotation;
    public Vector2 pivot;
    public Vector2 scale = new Vector2(1.0f, 1.0f);
    public Vector2 offset;
}
