/*
 * Shows the sun object by day and the moon object by night; SetDay and SetNight each turn one on
 * and the other off, through the instance set in Awake.
 */
using UnityEngine;

public class WorldVisualManager : MonoBehaviour
{
    public static WorldVisualManager Instance;

    [SerializeField]
    private GameObject dayObject;

    [SerializeField]
    private GameObject nightObject;

    void Awake()
    {
        Instance = this;
    }

    public void SetDay()
    {
        dayObject.SetActive(true);
        nightObject.SetActive(false);
    }

    public void SetNight()
    {
        dayObject.SetActive(false);
        nightObject.SetActive(true);
    }
}
