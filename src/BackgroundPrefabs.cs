/*
 * Streams background pieces in and out around the player, with one holder object per level and a
 * pool selected by level index. The level-indexed methods return early until Initialise has built
 * the holder array. CreateLevel seeds one piece. Each UpdateLevel then deactivates pieces that
 * have left the view. For every still-active piece, it spawns a pooled piece on each open edge
 * that lies in view, snapping it alongside and linking its other open edges to nearby pieces.
 * TranslateLevel shifts a whole level while keeping cached bounds in step.
 */
using UnityEngine;
using System.Collections.Generic;


public class BackgroundPrefabs : MonoSingleton<BackgroundPrefabs>
{
    public List<GameObject> levelPrefabs1;
    public List<GameObject> levelPrefabs2;
    
    /// <summary>
    /// Indexed by level; Initialise creates two, built from levelPrefabs1 and levelPrefabs2
    /// respectively.
    /// </summary>
    private GameObjectPool[] pool;
    private GameObject[] backgroundHolder;
    
    private int numLevels;
    
    // only allocate this list once and reuse it
    private List<Background> currBackgrounds = new List<Background>(32);
    /// <summary>
    /// Reused on every UpdateLevel call: currBackgrounds holds the level's pieces found at the
    /// start, and newBackgrounds holds those spawned during that call.
    /// </summary>
    private List<Background> newBackgrounds = new List<Background>(32);
    
    //---------------------------------------------------------------

    public void Initialise(int levelsRequired)
    {
        numLevels = levelsRequired;
        
        backgroundHolder = new GameObject[numLevels];
        if (backgroundHolder != null)
        {
            for (int a = 0; a < numLevels; ++a)
            {
                // Holders are named level0, level1, and so on; a piece's parent is its level
                // holder, which is how the later calls find that level's pieces.
                backgroundHolder[a] = new GameObject("level" + a.ToString());
                if (backgroundHolder[a] != null)
                {
                    backgroundHolder[a].transform.parent = transform;
                }
            }            
        }
        
        pool = new GameObjectPool[2];
        pool[0] = new GameObjectPool();
        pool[1] = new GameObjectPool();
        pool[0].Initialise("pool1", transform, levelPrefabs1, 8);
        pool[1].Initialise("pool2", transform, levelPrefabs2, 8);
    }

    //---------------------------------------------------------------
    
    public void CreateLevel(int level, Vector3 startPos, int initialDepth)
    {
        if (backgroundHolder == null)
        {
            return;
        }
        if (level < 0 || level >= numLevels)
        {
            return;
        }
        if (backgroundHolder[level] == null)
        {
            return;
        }

        Vector3 edgePos = startPos;

        // The pool is chosen by level index; if it hands out nothing, no piece is created.
        GameObject poolObject = pool[level].GetFreePoolObject(null);
        if (poolObject != null)
        {
            // With no neighbour and edge -1, the piece is placed at startPos without links.
            ActivatePoolObject(level, poolObject, edgePos, null, -1);
        }
    }

    //---------------------------------------------------------------

    public Background ActivatePoolObject(int level, GameObject poolObject, Vector3 defaultPos, Background connectedBg, int connectedEdge)
    {
        if (poolObject == null)
        {
            return null;
        }
        Background backgroundPiece = poolObject.GetComponent<Background>();
        if (backgroundPiece == null)
        {
            return null;
        }

        Vector3 pos = defaultPos;
        // When attached, the position starts from the neighbour's position and adds a full height
        // or width. Top adds the new piece's height and Bottom subtracts the neighbour's. Left
        // subtracts the new piece's width and Right adds the neighbour's. E.g. a neighbour at y 0
        // with a new piece of extents.y 10 puts Top at y 20.
        if (connectedBg != null)
        {
            pos = connectedBg.transform.position;
            switch ((Background.EdgeID)connectedEdge)
            {
                case Background.EdgeID.Top:
                    // Extents do not depend on position, so the size held in bounds before
                    // PoolActivate can be used here.
                    pos += new Vector3(0.0f, backgroundPiece.bounds.extents.y * 2.0f, 0.0f);
                    break;
                case Background.EdgeID.Bottom:
                    pos += new Vector3(0.0f, -connectedBg.bounds.extents.y * 2.0f, 0.0f);
                    break;
                case Background.EdgeID.Left:
                    pos += new Vector3(-backgroundPiece.bounds.extents.x * 2.0f, 0.0f, 0.0f);
                    break;
                case Background.EdgeID.Right:
                    pos += new Vector3(connectedBg.bounds.extents.x * 2.0f, 0.0f, 0.0f);
                    break;
            }
        }

        // Parenting under the level holder lets the level methods find the piece; the position is
        // set local to that holder.
        poolObject.transform.parent = backgroundHolder[level].transform;
        poolObject.transform.localPosition = pos;
        poolObject.transform.localRotation = Quaternion.identity;

        // Activated after positioning, so FindKitPieceBounds computes world bounds at the final
        // spot.
        backgroundPiece.PoolActivate();

        // assign to connected edges if attached to another background piece
		if (connectedBg != null) 
		{
            // The link is made after activation; e.g. attaching on the neighbour's Right (3) links
            // to the new piece's Left (2).
            Background.EdgeID paired = Background.GetPairedEdge((Background.EdgeID)connectedEdge);
            Background.PairEdges(connectedBg, connectedEdge, backgroundPiece, (int)paired);
		}
        
        return backgroundPiece;
    }
    
    //---------------------------------------------------------------

    public void DestroyLevel(int level)
    {
        if (backgroundHolder == null)
        {
            return;
        }
        if (level < 0 || level >= numLevels)
        {
            return;
        }
        if (backgroundHolder[level] == null)
        {
            return;
        }

        // Without includeInactive, pieces whose GameObjects are inactive are not returned, so they
        // are not deactivated again.
        Background[] pieces = backgroundHolder[level].GetComponentsInChildren<Background>();
        foreach (Background piece in pieces)
        {
            piece.PoolDeactivate();
        }
    }

    //---------------------------------------------------------------

    public void UpdateLevel(int level, Vector3 playerPos, Vector3 rangeVisible)
    {
        if (backgroundHolder == null)
        {
            return;
        }
        if (level < 0 || level >= numLevels)
        {
            return;
        }
        if (backgroundHolder[level] == null)
        {
            return;
        }
        
        currBackgrounds.Clear();
        
        // deactivate background pieces that are no longer visible
        Transform panel = backgroundHolder[level].transform;
        // Only direct children of the holder are gathered; inactive ones are included here and
        // filtered later by activeSelf.
        int childCount = panel.childCount;
        for (int a = 0; a < childCount; a++)
        {
            Transform child = panel.GetChild(a);
            if (child == null || child.gameObject == null)
            {
                continue;
            }
            Background bg = child.gameObject.GetComponent<Background>();
            if (bg == null)
            {
                continue;
            }
            
            currBackgrounds.Add(bg);
        }
        
        // Deactivation unpairs each piece, so its neighbours' matching edges are open again before
        // the spawn pass below.
        for (int a = 0; a < currBackgrounds.Count; ++a)
        {
            Background bg = currBackgrounds[a];
            if (!bg.IsVisible(playerPos, rangeVisible))
            {
                bg.PoolDeactivate();
            }
        }
        
        newBackgrounds.Clear();
        
        // add new background pieces to screen
        
        int numBackgrounds = currBackgrounds.Count;
        
        // numBackgrounds is fixed before spawning, and new pieces are never added to
        // currBackgrounds, so they are not extended in this call; the next call finds them as
        // holder children.
        for (int a = 0; a < numBackgrounds; ++a)
        {
            Background bg = currBackgrounds[a];
            
            // is bg active?
            if (!bg.gameObject.activeSelf)
            {
                continue;
            }
                
            for (int b = 0; b < bg.edges.Length; ++b)
            {
                // Linked edges are left as they are; each open edge gets at most one new piece,
                // because PairEdges then fills it.
                if (bg.edges[b] != null)
                {
                    continue;
                }

                // only extend the top of the background while it is low enough
                if (b == (int)Background.EdgeID.Top && bg.transform.position.y > -25.0f)
                {
                    // Top edges are extended only while the piece's y is at or below -25.
                    continue;
                }

                Vector3 edgeMin;
                Vector3 edgeMax;
                bg.GetEdgeBounds((Background.EdgeID)b, out edgeMin, out edgeMax);

                // Spawns only when the edge's segment overlaps the view rectangle.
                if (Background.IsRangeVisible(edgeMin, edgeMax, playerPos, rangeVisible))
                {
                    // get background piece from pool
                    GameObject poolObject = pool[level].GetFreePoolObject(null);
                    if (poolObject != null)
                    {
                        // Passing bg and edge b places the new piece beside bg and links it back.
                        Background newBg = ActivatePoolObject(level, poolObject, Vector3.zero, bg, b);
                        
                        // fill in any gaps we have created
                        MakeConnectionsToNewPiece(newBg, currBackgrounds, newBackgrounds);
                        
                        // Recorded so that pieces spawned later in this call can link to it too.
                        newBackgrounds.Add(newBg);
                    }
                }
            }
        }
    }
    
    //---------------------------------------------------------------
    
    public void MakeConnectionsToNewPiece(Background bg, List<Background> oldBackgrounds, List<Background> newBackgrounds )
    {
        // Each open edge of the new piece is tried first against pieces from before this update,
        // then against pieces spawned earlier in it, stopping at the first match.
        for (int a = 0; a < bg.edges.Length; ++a)
        {
            if (bg.edges[a] != null)
            {
                continue;
            }
            
            Vector3 edgeMin;
            Vector3 edgeMax;
            bg.GetEdgeBounds((Background.EdgeID)a, out edgeMin, out edgeMax);
            
            bool searchComplete = false;
            
            for (int b = 0; b < oldBackgrounds.Count; ++b)
            {
                Background thisBg = oldBackgrounds[b];
                if (SearchForNewConnection(bg, a, edgeMin, edgeMax, thisBg))
                {
                    searchComplete = true;
                    break;
                }
            }
            if (searchComplete)
            {
                continue;
            }
            
            for (int b = 0; b < newBackgrounds.Count; ++b)
            {
                Background thisBg = newBackgrounds[b];
                if (SearchForNewConnection(bg, a, edgeMin, edgeMax, thisBg))
                {
                    searchComplete = true;
                    break;
                }
            }
        }
    }
    
    //---------------------------------------------------------------
    
    public bool SearchForNewConnection(Background checkBg, int checkEdgeNo, Vector3 checkMin, Vector3 checkMax, Background thisBg )
    {
        // Each endpoint may be off by up to 5 world units, compared as squared distances against
        // 25.
        float maxDist = 5.0f;
        float maxDistSq = maxDist * maxDist;
        
        // Skip comparing against self
        if (checkBg == thisBg)
        {
            return false;
        }
        
        // Skip comparing against new bgs that are cancelled
        if (!thisBg.gameObject.activeSelf)
        {
            // Inactive pieces in the lists are ignored.
            return false;
        }
        
        // Only open edges on the other piece are tried; the edge kind is not compared, only the
        // endpoint distances.
        for (int c = 0; c < thisBg.edges.Length; ++c)
        {
            if (thisBg.edges[c] != null)
            {
                continue;
            }
            
            Vector3 checkWithMin;
            Vector3 checkWithMax;
            thisBg.GetEdgeBounds((Background.EdgeID)c, out checkWithMin, out checkWithMax);
            
            // E.g. segments (10,0)-(10,20) and (12,1)-(12,21) differ at each endpoint by 2² + 1² =
            // 5, under 25, so the edges pair.
            float minDist = (checkWithMin - checkMin).sqrMagnitude;
            float maxDist2 = (checkWithMax - checkMax).sqrMagnitude;
            
            // is there a fit?
            if (minDist < maxDistSq &&
                maxDist2 < maxDistSq)
            {
                // these are the same
                
                // attach to background
                Background.PairEdges(thisBg, c, checkBg, checkEdgeNo);
                
                return true;
            }
        }
        
        return false;
    }
    
    //---------------------------------------------------------------
    
    public void TranslateLevel(int level, Vector3 offset)
    {
        if (backgroundHolder == null)
        {
            return;
        }
        if (level < 0 || level >= numLevels)
        {
            return;
        }
        if (backgroundHolder[level] == null)
        {
            return;
        }

        // Each Translate moves both the transform and the cached world bounds, so later visibility
        // tests stay in step.
        Background[] pieces = backgroundHolder[level].GetComponentsInChildren<Background>();
        foreach (Background piece in pieces)
        {
            piece.Translate(offset);
        }
    }
}
