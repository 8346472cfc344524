/*
 * Pressing Space switches WorldManager between day and night, then deactivates this object, so the
 * switch happens only once.
 */
using UnityEngine;

public class TestWOrldTest : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (WorldManager.Instance.isDay)
            {
                WorldManager.Instance.StartNight();

                Debug.LogWarning("НОЧИ");
                this.gameObject.SetActive(false);

            }
            else
            {
                Debug.LogWarning("ДНЯ");
                WorldManager.Instance.StartDay();
            }
            this.gameObject.SetActive(false);

        }
    }
}
