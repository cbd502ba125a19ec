/*
 * Sets the orthographic camera size from the screen's aspect ratio at startup and again every
 * frame, so resizes are followed.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    Camera mainCamera;

    private void Awake()
    {
        // For example, 1920x1080 gives 5.12 / 1.778 ≈ 2.88, which is raised to the floor of 3.
        float camSize = 5.12f / ((float)Screen.width / Screen.height);

        Camera.main.orthographicSize = camSize < 3f ? 3f:camSize;
    }

    private void Update()
    {
        float camSize = 5.12f / ((float)Screen.width / Screen.height);

        Camera.main.orthographicSize = camSize < 3f ? 3f : camSize;

    }
}
