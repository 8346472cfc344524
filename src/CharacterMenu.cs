/*
 * Slides a stats panel in and out horizontally on Tab, and rewrites its text every frame from the
 * PlayerStats singleton and the body-part health on the player's PlayerMovement. Start snaps the
 * panel to hiddenX and caches PlayerMovement, which UpdateProcent reads from the first Update
 * onward. The opened flag decides which of the two x positions each tween heads for.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class CharacterMenu : MonoBehaviour
{
    [Header("UI")]

    [SerializeField]
    private RectTransform panel;

    [Header("Animation")]

    [SerializeField]
    private float hiddenX = -550;

    [SerializeField]
    private float duration = 0.35f;

    [Header("Stats")]

    [SerializeField]
    private TMP_Text dayText;

    [SerializeField]
    private TMP_Text killText;

    [SerializeField]
    private TMP_Text moveText;

    [Space]
    [SerializeField]
    private TMP_Text LeftArmProcent;

    [SerializeField]
    private TMP_Text RightArmProcent;

    [SerializeField]
    private TMP_Text LeftLegProcent;

    [SerializeField]
    private TMP_Text RightLegProcent;

    [SerializeField]
    private TMP_Text HeadProcent;

    [SerializeField]
    float shownX;

    [Header("Player")]

    public GameObject player;

    PlayerMovement playerMovement;

    private bool opened = false;

    void Start()
    {
        panel.anchoredPosition = new Vector2(
            hiddenX,
            0
        );
        playerMovement = player.GetComponent<PlayerMovement>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            Debug.Log("TAB");
            AudioManager.Instance.Play("PopUp");
            Toggle();
        }

        // Both refreshes run every frame, whether the panel is open or hidden.
        RefreshStats();
        UpdateProcent();
    }
    public void UpdateProcent()
    {
        Debug.Log("Procent Update");
        LeftArmProcent.text = playerMovement.leftArm.currentHealth + "%";
        LeftLegProcent.text = playerMovement.leftLeg.currentHealth + "%";
        RightArmProcent.text = playerMovement.rightArm.currentHealth + "%";
        RightLegProcent.text = playerMovement.rightLeg.currentHealth + "%";
        HeadProcent.text = playerMovement.head.currentHealth + "%";
    }

    private void Toggle()
    {
        // Stopping the running tween lets a quick second Tab reverse from the panel's current
        // position, so two tweens never drive it at once.
        panel.DOKill();

        // Flipped before the tween, so the first press moves toward shownX.
        opened = !opened;

        panel.DOAnchorPosX(
            opened ? shownX : hiddenX,
            duration
        ).SetEase(Ease.OutCubic);
    }

    private void RefreshStats()
    {
        dayText.text = PlayerStats.Instance.Days.ToString();
        killText.text = PlayerStats.Instance.Kills.ToString();
        moveText.text = PlayerStats.Instance.Moves.ToString();
    }
}
