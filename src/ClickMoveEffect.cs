/*
 * Drives two particle effects from a single touch, or from the left mouse button when no touch is
 * present. A press places both effects at the pointer and plays the click burst. A drag starts the
 * trail effect and then moves it with the pointer, and a release stops the trail. Status carries
 * the gesture state across Update calls.
 */
using UnityEngine;
public class ClickMoveEffect : MonoBehaviour
{

    public ParticleSystem MoveEffect;
    public ParticleSystem ClickEffect;
    public Camera MyCamera;
    public RenderTexture ShowTexture;
    /// <summary>
    /// Gesture state: 0 means idle, 1 means pressed but the trail has not started yet, and 2 means
    /// the trail is playing and following the pointer.
    /// </summary>
    int Status = 0;
    void Awake()
    {
        // Sizes the render texture to the main camera's pixel size so its resolution matches the
        // screen.
        ShowTexture.width = Camera.main.pixelWidth;
        ShowTexture.height = Camera.main.pixelHeight;
    }
    void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began && Status == 0)
            {
                Status = 1;
                Vector3 pos = MyCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
                // Z is flattened to 0 so both effects sit on the z = 0 plane regardless of the
                // camera's depth.
                pos.z = 0;
                MoveEffect.transform.localPosition = pos;
                ClickEffect.transform.localPosition = pos;
                ClickEffect.Play();
            }
            // Began and Moved are different phases of touch 0, so on touch the trail starts in a
            // later frame than the press, once the finger first moves.
            if (Input.GetTouch(0).phase == TouchPhase.Moved && Status == 1)
            {
                MoveEffect.Play();
                Status = 2;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved && Status == 2)
            {
                Vector3 pos = MyCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
                pos.z = 0;
                MoveEffect.transform.localPosition = pos;

            }
            // Ending or cancelling the touch only stops the trail; the click burst is left to
            // finish on its own.
            if (Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                if (Status > 0)
                {
                    Status = 0;
                    MoveEffect.Stop();
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                Status = 1;
                Vector3 pos = MyCamera.ScreenToWorldPoint(Input.mousePosition);
                pos.z = 0;
                MoveEffect.transform.localPosition = pos;
                ClickEffect.transform.localPosition = pos;
                ClickEffect.Play();
            }
            // GetMouseButton is already true in the frame GetMouseButtonDown fires, so with a
            // mouse Status goes 0 → 1 → 2 in the press frame and the trail starts immediately,
            // unlike with touch.
            if (Input.GetMouseButton(0) && Status == 1)
            {
                MoveEffect.Play();
                Status = 2;
            }
            else if (Input.GetMouseButton(0) && Status == 2)
            {
                Vector3 pos = MyCamera.ScreenToWorldPoint(Input.mousePosition);
                pos.z = 0;
                MoveEffect.transform.localPosition = pos;
            }
            if (Input.GetMouseButtonUp(0) && Status > 0)
            {
                Status = 0;
                MoveEffect.Stop();
            }
        }
    }
}
