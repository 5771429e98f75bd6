// Stand-in for the old ClipperLib (Clipper 6) API, built over the Clipper2 2.0.0 package.
namespace ClipperLib
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }

    public enum PolyType { ptSubject, ptClip }

    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }

    public enum JoinType { jtSquare, jtRound, jtMiter }

    public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound }
}
