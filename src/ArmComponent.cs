/*
 * Unity component that hands back its assigned Arm as a BodyPart.
 */
using UnityEngine;

public class ArmComponent : PartObject
{
    public Arm armData;

    public override BodyPart GetBodyPart()
    {
        return armData;
    }
}
