/*
 * Glides a camera from its current pose to a target pose over moveTime seconds, then shows a
 * return button whose handler deactivates this object once the move has finished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroUIAndCamera : MonoBehaviour
{
    [Header("Camera")]

    [SerializeField]
    private Transform cameraTransform;

    [SerializeField]
    private Transform cameraTarget;

    [SerializeField]
    private float moveTime = 4f;

    [Header("UI")]

    [SerializeField]
    private GameObject returnButton;

    private bool introFinished = false;

    void Start()
    {
        if (returnButton != null)
        {
            returnButton.SetActive(false);
        }

        StartCoroutine(MoveCamera());
    }

    IEnumerator MoveCamera()
    {
        Vector3 startPos = cameraTransform.position;
        Quaternion startRot = cameraTransform.rotation;

        Vector3 endPos = cameraTarget.position;
        Quaternion endRot = cameraTarget.rotation;

        float t = 0f;

        while (t < moveTime)
        {
            t += Time.deltaTime;

            // SmoothStep clamps and eases: at 2 s into a 4 s move, progress is 0.5, but motion is
            // slow at both ends.
            float progress = Mathf.SmoothStep(0f, 1f, t / moveTime);

            cameraTransform.position = Vector3.Lerp(startPos, endPos, progress);
            cameraTransform.rotation = Quaternion.Slerp(startRot, endRot, progress);

            yield return null;
        }

        // Snapping to the exact target also covers a moveTime of 0 or less, when the loop never
        // runs.
        cameraTransform.position = endPos;
        cameraTransform.rotation = endRot;

        introFinished = true;

        if (returnButton != null)
        {
            returnButton.SetActive(true);
        }
    }

    public void ReturnToGame()
    {
        // Clicks before the camera arrives are ignored.
        if (!introFinished)
            return;

        gameObject.SetActive(false);
    }
}
