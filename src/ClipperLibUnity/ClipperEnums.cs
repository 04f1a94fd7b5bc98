namespace ClipperLibUnity {
/// <summary>
/// PolyFillType picks which regions count as filled, by winding rule.
/// </summary>
public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound }
public enum EndType_ { etClosed, etButt, etSquare, etRound }
public enum JoinType { jtSquare, jtRound, jtMiter}
public enum PolyType { ptSubject, ptClip }
public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }
}
