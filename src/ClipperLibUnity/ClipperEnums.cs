/*
 * Declares option enums for polygon clipping and offsetting: end types, join types, polygon roles
 * and fill rules.
 */
namespace ClipperLibUnity {
public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound }
public enum EndType_ { etClosed, etButt, etSquare, etRound }
public enum JoinType { jtSquare, jtRound, jtMiter}
public enum PolyType { ptSubject, ptClip }
public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }
}
