/// <summary>
/// Names the five body parts: two arms, two legs and the head.
/// </summary>
public enum Body
{
    LeftArm,
    RightArm,
    LeftLeg,
    RightLeg,
    Head
}
