using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clips element geometry against the convex polygon on top of UIManager.ClippingStack
/// (Sutherland-Hodgman). Clip polygons are kept in root layout space, the space of
/// UIUtility.CalculateRenderRect. Clip space is an element's own layout space: y down, origin at
/// its pivot, where the elements build their quads.
/// </summary>
public static class UIClipper
{
    /// <summary>
    /// None (no clipping in force) and Inside mean the same: the element is drawn whole.
    /// </summary>
    public enum ClipStatus
    {
        Invalid,
        None,
        Inside = None,
        Partial,
        Total,
    }

    /// <summary>
    /// Inside when all four corners of the element are inside the polygon, Total when all of them
    /// lie beyond one of its edges, Partial otherwise.
    /// </summary>
    public static ClipStatus CalculateClipStatus(UIElement element, Vector2[] clipPolygon)
    {
        Vector2[] poly = ConvertClipPolygonToClipSpace(element, clipPolygon);
        UIElement.Size s = element.RenderSize;
        float l = -element.Pivot.x * s.width;
        float t = -element.Pivot.y * s.height;
        Vector2[] quad = { new Vector2(l, t), new Vector2(l + s.width, t), new Vector2(l + s.width, t + s.height), new Vector2(l, t + s.height) };
        float o = Side(poly[0], poly[1], poly[2]);
        ClipStatus status = ClipStatus.Inside;

        for (int i = 0; i < poly.Length; i++)
        {
            int outside = 0;

            foreach (Vector2 q in quad)
            {
                if (Side(poly[i], poly[(i + 1) % poly.Length], q) * o < 0.0f)
                    outside++;
            }

            if (outside == quad.Length)
                return ClipStatus.Total;

            if (outside > 0)
                status = ClipStatus.Partial;
        }

        return status;
    }

    public static Vector2[] ConvertClipPolygonToClipSpace(UIElement element, Vector2[] clipPolygon)
    {
        Rect r = UIUtility.CalculateRenderRect(element);
        Vector2 origin = new Vector2(r.x + element.Pivot.x * r.width, r.y + element.Pivot.y * r.height);
        Vector2[] poly = new Vector2[clipPolygon.Length];

        for (int i = 0; i < poly.Length; i++)
            poly[i] = clipPolygon[i] - origin;

        return poly;
    }

    /// <summary>
    /// Clips a convex polygon (a quad) in clip space. The result is ready for a mesh: y and v
    /// flipped as in the unclipped paths, and fanned into triangles that keep the input winding.
    /// All outputs are null when nothing is left. UVs are carried along the cut edges, which suits
    /// any corner order, so rotated quads need nothing more. A null polygon leaves the quad whole.
    /// </summary>
    public static void ClipVertices(Vector2[] vertices, Vector2[] uvs, Vector2[] clipPolygon, out Vector3[] clippedVertices, out Vector2[] clippedUVs, out int[] clippedTriangles, bool rotated)
    {
        List<Vector3> v = new List<Vector3>();
        List<Vector2> u = new List<Vector2>();
        List<int> t = new List<int>();

        Clip(vertices, uvs, clipPolygon, v, u, t);
        Output(v, u, t, out clippedVertices, out clippedUVs, out clippedTriangles);
    }

    /// <summary>
    /// Clips a fan (centre first, then the rim, as UIImage builds radial fills) one triangle at a
    /// time, since the whole fan need not be convex. The fan's UVs already follow renderRect and
    /// uvRect, so carrying them along the cut edges gives the mapped values.
    /// </summary>
    public static void ClipVerticesNonQuad(Vector2[] vertices, Vector2[] uvs, Rect renderRect, Rect uvRect, Vector2[] clipPolygon, out Vector3[] clippedVertices, out Vector2[] clippedUVs, out int[] clippedTriangles)
    {
        List<Vector3> v = new List<Vector3>();
        List<Vector2> u = new List<Vector2>();
        List<int> t = new List<int>();

        for (int i = 1; i < vertices.Length - 1; i++)
            Clip(new Vector2[] { vertices[0], vertices[i], vertices[i + 1] }, new Vector2[] { uvs[0], uvs[i], uvs[i + 1] }, clipPolygon, v, u, t);

        Output(v, u, t, out clippedVertices, out clippedUVs, out clippedTriangles);
    }

    private static void Clip(Vector2[] vertices, Vector2[] uvs, Vector2[] clipPolygon, List<Vector3> meshVertices, List<Vector2> meshUVs, List<int> meshTriangles)
    {
        List<Vector2> v = new List<Vector2>(vertices);
        List<Vector2> u = new List<Vector2>(uvs);

        if (clipPolygon != null)
        {
            float o = Side(clipPolygon[0], clipPolygon[1], clipPolygon[2]);

            for (int i = 0; i < clipPolygon.Length && v.Count > 0; i++)
            {
                Vector2 a = clipPolygon[i];
                Vector2 b = clipPolygon[(i + 1) % clipPolygon.Length];
                List<Vector2> nv = new List<Vector2>();
                List<Vector2> nu = new List<Vector2>();

                for (int j = 0; j < v.Count; j++)
                {
                    int k = (j + 1) % v.Count;
                    float dj = Side(a, b, v[j]) * o;
                    float dk = Side(a, b, v[k]) * o;

                    if (dj >= 0.0f)
                    {
                        nv.Add(v[j]);
                        nu.Add(u[j]);
                    }

                    // The edge crosses the clip line: keep the crossing point.
                    if ((dj >= 0.0f) != (dk >= 0.0f))
                    {
                        float f = dj / (dj - dk);
                        nv.Add(Lerp(v[j], v[k], f));
                        nu.Add(Lerp(u[j], u[k], f));
                    }
                }

                v = nv;
                u = nu;
            }
        }

        if (v.Count < 3)
            return;

        int start = meshVertices.Count;

        for (int i = 0; i < v.Count; i++)
        {
            meshVertices.Add(new Vector3(v[i].x, -v[i].y, 0.0f));
            meshUVs.Add(new Vector2(u[i].x, 1.0f - u[i].y));
        }

        for (int i = 1; i < v.Count - 1; i++)
        {
            meshTriangles.Add(start);
            meshTriangles.Add(start + i);
            meshTriangles.Add(start + i + 1);
        }
    }

    private static void Output(List<Vector3> v, List<Vector2> u, List<int> t, out Vector3[] clippedVertices, out Vector2[] clippedUVs, out int[] clippedTriangles)
    {
        clippedVertices = (v.Count > 0) ? v.ToArray() : null;
        clippedUVs = (v.Count > 0) ? u.ToArray() : null;
        clippedTriangles = (v.Count > 0) ? t.ToArray() : null;
    }

    private static Vector2 Lerp(Vector2 a, Vector2 b, float f)
    {
        return new Vector2(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f);
    }

    /// <summary>
    /// Which side of the line a to b the point p is on; the sign flips with the polygon's winding.
    /// </summary>
    private static float Side(Vector2 a, Vector2 b, Vector2 p)
    {
        return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
    }
}
