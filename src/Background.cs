/*
 * Represents one background tile that a pool can reuse and that links to neighbouring tiles on its
 * four sides. On first use it caches the combined size of its child meshes relative to its own
 * position. Each activation or translation then rebuilds world-space bounds from that cache,
 * without rescanning. PairEdges and UnpairEdges write both pieces' slots, using the opposite edge
 * on the other piece. Deactivation clears every link before the base class runs. Visibility and
 * edge tests use only x and y, against a view rectangle centred on the player.
 */
using UnityEngine;

public sealed class Background : GamePoolObject
{
    public enum EdgeID
    {
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>
    /// Union of all child mesh renderer bounds, with its centre stored relative to the piece
    /// position at the time it was first computed.
    /// </summary>
    private Bounds baseBounds;
    private bool baseBoundsInitialised;
    /// <summary>
    /// World-space copy of baseBounds, rebuilt by FindKitPieceBounds and shifted by Translate;
    /// visibility and edge tests read it.
    /// </summary>
    [System.NonSerialized] public Bounds bounds;
    /// <summary>
    /// Neighbour pieces indexed by (int)EdgeID; a null slot is an open edge that BackgroundPrefabs
    /// may fill.
    /// </summary>
    public Background[] edges;

    //-------------------------------------------------------------------------

	public Background()
	{
	}
	
    //-------------------------------------------------------------------------
    
    public override void PoolInitialise()
    {
        // cache the local bounds
        FindKitPieceBounds();
        
        // create a list of edges to store the pieces connected to this one
        if (edges == null || edges.Length == 0)
        {
            edges = new Background[4];
            for (int a = 0; a < edges.Length; ++a)
            {
                edges[a] = null;
            }
        }
        
		base.PoolInitialise();
    }
	
	//-------------------------------------------------------------------------
	
	public override void PoolActivate()
    {
        base.PoolActivate();
        
        // Refreshes world bounds for the new position; once a size has been cached, the renderer
        // scan is skipped.
        FindKitPieceBounds();
    }
	
	//-------------------------------------------------------------------------
	
	public override void PoolDeactivate()
	{
        if (edges != null)
        {
            for (int a = 0; a < edges.Length; ++a)
            {
                Background piece = edges[a];
                if (piece != null)
                {
                    // split this piece from its connections
                    EdgeID connectedEdge = GetPairedEdge((EdgeID)a);
                    // Edge a on this piece links to the opposite edge on the neighbour, so this
                    // piece's Top (0) is cleared together with the neighbour's Bottom (1).
                    UnpairEdges(this, a, piece, (int)connectedEdge);
                }
            }
        }
        
        base.PoolDeactivate();
	}
    
    //-------------------------------------------------------------------------

    public static void PairEdges(Background bg1, int edge1, Background bg2, int edge2)
    {
        bg1.edges[edge1] = bg2;
        bg2.edges[edge2] = bg1;
    }

    //-------------------------------------------------------------------------

    public static void UnpairEdges(Background bg1, int edge1, Background bg2, int edge2)
    {
        bg1.edges[edge1] = null;
        bg2.edges[edge2] = null;
    }

    //-------------------------------------------------------------------------

    public bool FindKitPieceBounds()
    {
        // The scan runs on each call until at least one MeshRenderer has been found;
        // includeInactive true also counts renderers on disabled children.
        if (!baseBoundsInitialised)
        {
            // find the bounds of the hierarchy (world bounds)
            MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>(true);
            foreach (MeshRenderer renderer in renderers)
            {
                if (!baseBoundsInitialised)
                {
                    baseBounds = renderer.bounds;
                    baseBoundsInitialised = true;
                }
                else
                {
                    baseBounds.Encapsulate(renderer.bounds);
                }
            }

            // make the bounds local
            if (baseBoundsInitialised)
            {
                // Keeps the centre as an offset from the pivot, e.g. a world centre of (12,5,0)
                // with the piece at (10,0,0) is stored as (2,5,0).
                baseBounds.center -= transform.position;
            }
        }

        // return world bounds
        bounds = baseBounds;
        // Re-applies the current position; with no renderers this leaves a zero-size box at the
        // pivot and returns false.
        bounds.center += transform.position;
        return baseBoundsInitialised;
    }

    //-------------------------------------------------------------------------

    public static bool IsRangeVisible(Vector3 min, Vector3 max, Vector3 playerPos, Vector3 worldThruScreenVisible)
    {
        // The view half-size goes each way from the player, e.g. player (0,0) with visible (20,30)
        // gives x -10..10 and y -15..15.
        Vector3 viewMin = playerPos - (worldThruScreenVisible * 0.5f);
        Vector3 viewMax = playerPos + (worldThruScreenVisible * 0.5f);

        // A range is rejected only when it lies wholly outside the view on x or on y; touching
        // counts as visible.
        if (max.x < viewMin.x ||
            min.x > viewMax.x)
        {
            return false;
        }

        if (max.y < viewMin.y ||
            min.y > viewMax.y)
        {
            return false;
        }

        return true;
    }

    //-------------------------------------------------------------------------

    public bool IsVisible(Vector3 playerPos, Vector3 worldThruScreenVisible)
    {
        // is bg visible on y axis?
        return IsRangeVisible(bounds.min, bounds.max, playerPos, worldThruScreenVisible);
    }

    //-------------------------------------------------------------------------

    public void Translate(Vector3 offset)
    {
        transform.position += offset;
        bounds.center += offset;
    }

    //-------------------------------------------------------------------------

    public static EdgeID GetPairedEdge(EdgeID edge)
    {
        switch (edge)
        {
            // Each edge maps to the one facing it on a neighbour; an unknown value falls to Top
            // and so returns Bottom.
            default:
            case EdgeID.Top:
                return EdgeID.Bottom;
            case EdgeID.Bottom:
                return EdgeID.Top;
            case EdgeID.Left:
                return EdgeID.Right;
            case EdgeID.Right:
                return EdgeID.Left;
        }
    }

    //-------------------------------------------------------------------------

    public void GetEdgeBounds(EdgeID edge, out Vector3 min, out Vector3 max)
    {
        min = bounds.min;
        max = bounds.max;
        // Flattened to z 0 so that edges of pieces at different depths compare in the plane.
        min.z = 0.0f;
        max.z = 0.0f;

        switch (edge)
        {
            // Collapses the box to one side as a segment, e.g. Top of a box with y 0..20 gives y
            // 20..20 with x unchanged; an unknown value acts as Top.
            default:
            case EdgeID.Top:
                min.y = max.y;
                break;
            case EdgeID.Bottom:
                max.y = min.y;
                break;
            case EdgeID.Left:
                max.x = min.x;
                break;
            case EdgeID.Right:
                min.x = max.x;
                break;
        }
    }

    //-------------------------------------------------------------------------
}
