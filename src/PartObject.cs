/*
 * Base component whose GetBodyPart yields null unless a subclass overrides it.
 */
using UnityEngine;

public class PartObject : MonoBehaviour
{
    public virtual BodyPart GetBodyPart() { return null;}
}
