/*
 * Gives, through Instance, a new list of the Point components of active objects, looked up afresh
 * on each call.
 */
using System.Collections.Generic;
using UnityEngine;

public class PointManager : MonoBehaviour
{
    public static PointManager Instance;

    void Awake()
    {
        Instance = this;
    }

    public List<Point> GetActivePoints()
    {
        return new List<Point>(FindObjectsOfType<Point>());
    }
}
