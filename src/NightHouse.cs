/*
 * Counts the slots of a house that are taken, up to capacity; Reserve takes one, and each morning
 * DayStarted from WorldManager frees them all.
 */
using UnityEngine;

public class NightHouse : MonoBehaviour
{
    [SerializeField]
    private int capacity = 1;

    private int reserved;

    public bool HasFreeSlot => reserved < capacity;

    void Start()
    {
        // Утром дома пустеют
        WorldManager.Instance.DayStarted += ReleaseAll;
    }

    public void Reserve()
    {
        reserved++;
    }

    public void ReleaseAll()
    {
        reserved = 0;
    }
}
