/*
 * Each frame, after other updates, copies the camera's forward direction onto this object so a
 * flat sprite stays parallel to the view.
 */
using UnityEngine;

// Для спрайтов чтобы не крутились при повороте камеры
public class Billboard : MonoBehaviour
{
    public Camera cam;

    public void Awake()
    {
        cam = Camera.main;

        if (cam == null)
        {
            cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        }
    }

    void LateUpdate()
    {
        if (cam == null)
        {
            return;
        }

        transform.forward = cam.transform.forward;
    }
}
