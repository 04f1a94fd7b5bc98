using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the mesh of a border: a frame of the border's thickness around the outer rect, with the
/// centre too when filled. Solid and Material borders spread the texture over the whole rect;
/// NineSlice maps the sprite's corners, edges and centre onto the matching cells, so corners keep
/// their size and edges stretch.
/// </summary>
public class UIBorderDrawer
{
    public struct DataIN
    {
        public UIAtlas atlas;
        public string atlasSprite;
        public RectOffset border;
        public Color colour;
        public bool fill;
        public bool generateUV2;
        public Material material;
        // In the element's layout space: y down, origin at its pivot.
        public Rect outer;
        public UIBorder.BorderType type;
    }

    public struct DataOUT
    {
        public List<Vector3> meshVertices;
        public List<Color> meshColours;
        public List<Vector2> meshUVs;
        public List<Vector2> meshUV2s;
        public List<int> meshTriangles;
    }

    /// <summary>
    /// Fills dataOUT with new lists. They stay empty when the element is fully clipped or a
    /// nine-slice sprite is not found; a partly clipped border is cut by UIClipper. UV2 spans the
    /// outer rect from 0 to 1.
    /// </summary>
    public void BuildMesh(UIElement element, UIClipper.ClipStatus clipStatus, DataIN dataIN, ref DataOUT dataOUT)
    {
        dataOUT.meshVertices = new List<Vector3>();
        dataOUT.meshColours = new List<Color>();
        dataOUT.meshUVs = new List<Vector2>();
        dataOUT.meshUV2s = new List<Vector2>();
        dataOUT.meshTriangles = new List<int>();

        if (clipStatus == UIClipper.ClipStatus.Total)
            return;

        Rect o = dataIN.outer;
        RectOffset b = dataIN.border;
        float[] x = { o.xMin, o.xMin + b.left, o.xMax - b.right, o.xMax };
        float[] y = { o.yMin, o.yMin + b.top, o.yMax - b.bottom, o.yMax };
        float[] u = { 0.0f, b.left / o.width, 1.0f - b.right / o.width, 1.0f };
        float[] v = { 0.0f, b.top / o.height, 1.0f - b.bottom / o.height, 1.0f };

        if (dataIN.type == UIBorder.BorderType.NineSlice)
        {
            UIAtlas.SpriteUVs uvs = dataIN.atlas ? dataIN.atlas.GetNamedSpriteUVs(dataIN.atlasSprite) : null;

            if (uvs == null)
                return;

            // The sprite's own border, turned from pixels into UVs.
            RectOffset p = dataIN.atlas.GetBorderSizeInPixels(dataIN.atlas.GetNamedSpriteInfo(dataIN.atlasSprite), uvs);
            UIElement.Size s = dataIN.atlas.GetSizeInPixels(uvs);

            u = new float[] { uvs.left, uvs.left + p.left * uvs.width / s.width, uvs.right - p.right * uvs.width / s.width, uvs.right };
            v = new float[] { uvs.top, uvs.top + p.top * uvs.height / s.height, uvs.bottom - p.bottom * uvs.height / s.height, uvs.bottom };
        }

        Vector2[] clipPolygon = null;

        if (clipStatus == UIClipper.ClipStatus.Partial)
            clipPolygon = UIClipper.ConvertClipPolygonToClipSpace(element, UIManager.Instance.GetClipPolygon());

        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i == 1 && j == 1 && !dataIN.fill)
                    continue;

                Vector2[] cellVertices = { new Vector2(x[i], y[j]), new Vector2(x[i + 1], y[j]), new Vector2(x[i + 1], y[j + 1]), new Vector2(x[i], y[j + 1]) };
                Vector2[] cellUVs = { new Vector2(u[i], v[j]), new Vector2(u[i + 1], v[j]), new Vector2(u[i + 1], v[j + 1]), new Vector2(u[i], v[j + 1]) };
                Vector3[] meshVertices;
                Vector2[] meshUVs;
                int[] meshTriangles;

                UIClipper.ClipVertices(cellVertices, cellUVs, clipPolygon, out meshVertices, out meshUVs, out meshTriangles, false);

                if (meshVertices == null)
                    continue;

                foreach (int t in meshTriangles)
                    dataOUT.meshTriangles.Add(t + dataOUT.meshVertices.Count);

                foreach (Vector3 m in meshVertices)
                {
                    dataOUT.meshColours.Add(dataIN.colour);

                    if (dataIN.generateUV2)
                        dataOUT.meshUV2s.Add(new Vector2((m.x - o.x) / o.width, 1.0f - (-m.y - o.y) / o.height));
                }

                dataOUT.meshVertices.AddRange(meshVertices);
                dataOUT.meshUVs.AddRange(meshUVs);
            }
        }
    }

    /// <summary>
    /// The drawer holds no engine objects, so there is nothing to free.
    /// </summary>
    public void OnDestroy()
    {
    }
}
