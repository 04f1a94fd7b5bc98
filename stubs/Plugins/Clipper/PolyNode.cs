// Stand-in for Clipper's PolyNode: only the child list that PolyTree uses.
using System.Collections.Generic;

namespace ClipperLibUnity
{
  public class PolyNode
  {
    internal List<PolyNode> m_Childs = new List<PolyNode>();
  }
}
