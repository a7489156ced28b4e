/// <summary>
/// Where a tap circle was tapped: FAILED is a miss or a time-out, the others are the rings hit.
/// </summary>
public enum TapCircleResult
{
    FAILED,
    OUTER,
    MIDDLE,
    INNER,
}

public delegate void TapCircleTapped(QTETapCircle id, TapCircleResult result);
