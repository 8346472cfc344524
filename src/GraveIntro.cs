/*
 * Plays a one-off grave scene as a DOTween sequence. After a delay the coffin lid slides aside,
 * the zombie's WakeUp trigger fires, the zombie jumps forward once, and half a second later it is
 * hidden.
 */
using DG.Tweening;
using UnityEngine;

public class GraveIntro : MonoBehaviour
{
    [Header("Objects")]

    [SerializeField]
    private Transform coffinLid;

    [SerializeField]
    private Transform zombie;

    [SerializeField]
    private Animator zombieAnimator;

    [Header("Timing")]

    [SerializeField]
    private float startDelay = 2f;

    [SerializeField]
    private float lidMoveDuration = 1f;

    [SerializeField]
    private float jumpDuration = 0.6f;

    [Header("Movement")]

    [SerializeField]
    private Vector3 lidOffset = new Vector3(1.5f, 0, 0);

    [SerializeField]
    private float jumpHeight = 0.8f;

    [SerializeField]
    private float jumpForward = 0.5f;

    public void PlayIntro()
    {
        Sequence seq = DOTween.Sequence();

        // Lid and jump targets are computed now, when PlayIntro runs, from the current positions,
        // not when those steps begin.
        seq.AppendInterval(startDelay);

        // Крышка гроба
        seq.Append(
            coffinLid
                .DOMove(
                    coffinLid.position + lidOffset,
                    lidMoveDuration
                )
                .SetEase(Ease.OutCubic)
        );

        // With the default timings the trigger fires at 3.3 s and the zombie disappears at 4.4 s.
        seq.AppendInterval(0.3f);

        seq.AppendCallback(() =>
        {
            zombieAnimator.SetTrigger("WakeUp");
        });

        // Прыжок
        seq.Append(
            zombie
                .DOJump(
                    zombie.position + zombie.forward * jumpForward,
                    jumpHeight,
                    1,
                    jumpDuration
                )
                .SetEase(Ease.OutQuad)
        );

        seq.AppendInterval(0.5f);

        seq.AppendCallback(() =>
        {
           zombie.gameObject.SetActive(false);
        });
    }
}
