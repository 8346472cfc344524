/*
 * Shared day, kill and move counters, reached through Instance set in Awake.
 */
using UnityEngine;

public class PlayerStats : MonoBehaviour
{
    public static PlayerStats Instance;

    public int Days;
    public int Kills;
    public int Moves;

    void Awake()
    {
        Instance = this;
    }
}
