/// <summary>
/// Names three entity animations, IDLE, RUN and JUMP, valued 0 to 2.
/// </summary>
public enum EntityAnimation
{
    IDLE,
    RUN,
    JUMP,
}
