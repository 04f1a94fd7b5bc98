/*
 * Root of a polygon tree: it holds a flat list of every node beside its direct children. Clear,
 * which the finalizer also calls, empties both; GetFirst returns the first child or null; and
 * Total counts the flat list.
 */
using System.Collections.Generic;

namespace ClipperLibUnity
{
  public sealed class PolyTree : PolyNode
  {
    internal List<PolyNode> m_AllPolys = new List<PolyNode>();

    ~PolyTree(){Clear();}

    public void Clear()
    {
      for (int i = 0; i < m_AllPolys.Count; i++)
        m_AllPolys[i] = null;
      m_AllPolys.Clear();
      m_Childs.Clear();
    }

    public PolyNode GetFirst()
    {
      if (m_Childs.Count > 0)
        return m_Childs[0];
      else
        return null;
    }

    public int Total
    {
      get
      {
        return m_AllPolys.Count;
      }
    }
  }
}
