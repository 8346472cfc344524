/*
 * Shows an animated banner whenever WorldManager announces day or night, and switches world
 * visuals and background music to match. ShowDay and ShowNight each pick one of two themes at
 * random, stop the other period's themes, and hand the text and icon to Show. Show builds one
 * DOTween sequence that slides the panel in, holds it and slides it out. Awake puts the panel in
 * its hidden state before any event can fire.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DayNightUI : MonoBehaviour
{
    [SerializeField]
    private RectTransform panel;

    [SerializeField]
    private Image icon;

    [SerializeField]
    private TMP_Text text;

    [SerializeField]
    private Sprite sunSprite;

    [SerializeField]
    private Sprite moonSprite;

    [SerializeField]
    private Image background;

    [SerializeField]
    private Sprite dayPanelBackground;

    [SerializeField]
    private Sprite nightPanelBackground;

    [SerializeField]
    private float showY = -70f;

    [SerializeField]
    private float hiddenY = 250f;

    Sequence sequence;

    void Awake()
    {
        panel.anchoredPosition = new Vector2(
            0,
            hiddenY
        );

        text.alpha = 0;

        icon.transform.localScale = Vector3.zero;
    }

    void Start()
    {
        // Subscribing here needs WorldManager.Instance to be set before this Start runs.
        WorldManager.Instance
            .DayStarted += ShowDay;

        WorldManager.Instance
            .NightStarted += ShowNight;
    }

    public void ShowDay()
    {
        Debug.Log("SHOWDAY");
        WorldVisualManager.Instance.SetDay();
        Show("Наступает утро", sunSprite);
        background.sprite = dayPanelBackground;

        // Random.value lies between 0 and 1, so each theme is picked about half the time.
        if (Random.value > 0.5f)
        {
            AudioManager.Instance.Play("DayTheme1");
        }
        else
        {
            AudioManager.Instance.Play("DayTheme2");
        }

        AudioManager.Instance.Stop("NightTheme1");
        AudioManager.Instance.Stop("NightTheme2");
    }

    public void ShowNight()
    {
        Debug.Log("SHOWNIGHT");
        WorldVisualManager.Instance.SetNight();
        Show("Наступает ночь", moonSprite);
        background.sprite = nightPanelBackground;

        if (Random.value > 0.5f)
        {
            AudioManager.Instance.Play("NightTheme1");
        }
        else
        {
            AudioManager.Instance.Play("NightTheme2");
        }

        AudioManager.Instance.Stop("DayTheme1");
        AudioManager.Instance.Stop("DayTheme2");
    }

    private void Show(string message, Sprite sprite)
    {
        // Killing the old sequence and the icon's own tweens lets a new announcement restart from
        // the hidden state even mid-animation. The rotation tweens are separate from the sequence,
        // so killing the sequence alone would not stop them.
        sequence?.Kill();

        icon.transform.DOKill();

        icon.transform.localScale = Vector3.zero;
        icon.transform.localRotation = Quaternion.identity;

        icon.sprite = sprite;

        text.text = message;

        panel.anchoredPosition = new Vector2(
            0,
            hiddenY
        );

        text.alpha = 0;

        // Timeline: a 0.5 s slide-in with the icon scale and text fade joined at its start, a
        // rotation callback at 0.5 s, a 2 s hold, a reset callback at 2.5 s, then a 0.45 s
        // slide-out ending near 2.95 s.
        sequence = DOTween.Sequence();

        // Появление панели
        sequence.Append(
            panel.DOAnchorPosY(
                showY,
                0.5f
            ).SetEase(Ease.OutBack)
        );

        // Появление иконки
        sequence.Join(
            icon.transform.DOScale(
                1f,
                0.45f
            ).SetEase(Ease.OutBounce)
        );

        // Текст
        sequence.Join(
            text.DOFade(
                1f,
                0.35f
            )
        );

        // ==========================
        // ВРАЩЕНИЕ 
        // ==========================
        sequence.AppendCallback(() =>
        {
            // Солнце
            if (sprite == sunSprite)
            {
                // FastBeyond360 makes a 360 degree target a full turn; without it the target
                // equals the start and the icon would not spin.
                icon.transform
                    .DORotate(
                        new Vector3(
                            0,
                            0,
                            360
                        ),
                        1.2f,
                        RotateMode.FastBeyond360
                    )
                    .SetEase(Ease.OutQuad);
            }

            // Луна — покачивание
            else
            {
                // Four yoyo loops of 0.35 s tilt the icon to 8 degrees and back twice, ending
                // upright after 1.4 s, inside the 2 s hold.
                icon.transform
                    .DORotate(
                        new Vector3(0, 0, 8),
                        0.35f
                    )
                    .SetLoops(
                        4,
                        LoopType.Yoyo
                    )
                    .SetEase(Ease.InOutSine);
            }
        });

        // Удержание
        sequence.AppendInterval(2f);

        // Возвращаем ровное положение
        sequence.AppendCallback(() =>
        {
            // Clears any rotation still running so the icon leaves level.
            icon.transform.DOKill();

            icon.transform.localRotation = Quaternion.identity;
        });

        sequence.Append(
            panel.DOAnchorPosY(
                hiddenY,
                0.45f
            ).SetEase(Ease.InBack)
        );

        sequence.Join(
            text.DOFade(
                0,
                0.25f
            )
        );

        // The icon shrinks only to half size here, and the next Show resets it to zero.
        sequence.Join(
            icon.transform.DOScale(
                0.5f,
                0.25f
            )
        );
    }
}
