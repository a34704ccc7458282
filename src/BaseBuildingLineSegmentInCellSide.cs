/// <summary>
/// Four labels, A to D, numbered 0 to 3 in declared order.
/// </summary>
public enum BaseBuildingLineSegmentInCellSide {
    A,
    B,
    C,
    D
}
