/*
 * Unity component that hands back its assigned Leg as a BodyPart.
 */
using UnityEngine;

public class LegComponent : PartObject
{
    public Leg legData;

    public override BodyPart GetBodyPart()
    {
        return legData;
    }
}
