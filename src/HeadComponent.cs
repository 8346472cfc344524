/*
 * Unity component that hands back its assigned Head as a BodyPart.
 */
using UnityEngine;

public class HeadComponent : PartObject
{
    public Head head;

    public override BodyPart GetBodyPart()
    {
        return head;
    }
}
