/*
 * Keeps the day and night cycle. Update adds frame time to a timer; once the current phase's
 * length is reached it switches phase and resets the timer. Night fires NightStarted, while dawn
 * counts a day and then fires DayStarted and ReloadNPCLogic.
 */
using UnityEngine;

public class WorldManager : MonoBehaviour
{
    public static WorldManager Instance;

    public bool isDay = true;

    public event System.Action DayStarted;
    public event System.Action NightStarted;
    public event System.Action ReloadNPCLogic;

    [SerializeField]
    private float dayLength = 120f;

    [SerializeField]
    private float nightLength = 60f;

    private float timer;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        timer += Time.deltaTime;

        // With the defaults a day lasts 120 s and a night 60 s; time past the limit is dropped
        // when the timer resets to 0.
        if (timer < (isDay ? dayLength : nightLength))
            return;

        if (isDay)
        {
            StartNight();
        }
        else
        {
            StartDay();
        }
    }

    public void StartNight()
    {
        isDay = false;
        timer = 0;
        NightStarted?.Invoke();
    }

    public void StartDay()
    {
        isDay = true;
        timer = 0;
        PlayerStats.Instance.Days++;
        DayStarted?.Invoke();
        ReloadNPCLogic?.Invoke();
    }
}
