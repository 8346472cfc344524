/*
 * Shows and hides the social panel by activating it, reached through the instance set in Awake;
 * the scene starts with the panel hidden.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    [SerializeField]
    private GameObject socialPanel;

    void Awake()
    {
        instance = this;
    }

    public void OpenSocialUI()
    {
        socialPanel.SetActive(true);
    }

    public void CloseSocialUI()
    {
        socialPanel.SetActive(false);
    }
}
