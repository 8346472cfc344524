/*
 * A place to wait; each read of ActualWaitTime draws a new time, 1 to 3 s by default.
 */
using UnityEngine;

public class Point : MonoBehaviour
{
    [SerializeField]
    private float minWaitTime = 1f;

    [SerializeField]
    private float maxWaitTime = 3f;

    public float ActualWaitTime => Random.Range(minWaitTime, maxWaitTime);
}
