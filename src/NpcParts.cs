/*
 * Keeps five GameObject references set on this component and maps a Body value to the matching
 * one.
 */
using UnityEngine;

public class NpcParts : MonoBehaviour
{
    public GameObject legLeft;
    public GameObject legRight;
    public GameObject armLeft;
    public GameObject armRight;
    public GameObject head;

    public GameObject GetPart(Body part)
    {
        // The null checks use Unity's overloaded comparison, so a destroyed object is skipped like
        // an unassigned one.
        if(part == Body.LeftArm && armLeft != null)
            return armLeft;
        if(part == Body.RightArm && armRight != null)
            return armRight;
        if(part == Body.LeftLeg && legLeft != null)
            return legLeft;
        if(part == Body.RightLeg && legRight != null)
            return legRight;
        if(part == Body.Head && head != null)
            return head;

        // Reached when no field matches the value or the matching field is empty; callers must
        // handle null.
        return null;   
    }
}
