/*
 * Adds one kill to PlayerStats, reached through the instance set in Awake.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager instance;

    void Awake()
    {
        instance = this;
    }

    public void UpdateCountKill()
    {
        PlayerStats.Instance.Kills++;
    }
}
