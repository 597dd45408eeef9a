/*
 * Turns raw touches on the game surface into taps, pans and pinch zooms through a small state
 * machine. Update walks every touch each frame. A first touch that begins on a UI object tagged
 * GameSurface enters Touch, a second enters Zoom, and holding or dragging turns a Touch into a
 * Pan. A release that stays within the tolerance counts as a tap: it is raycast against the
 * difference markers and reported to the logic controller as a hit or a miss. Pan offsets and the
 * zoom ratio go to the UI controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class GameInputController : MonoBehaviour
{
    enum TouchState { None, Touch, Pan, Zoom }

    public LogicController logicController;
    public UiController uiController;
    public Canvas canvas;

    /// <summary>
    /// Multiplied by canvas.scaleFactor before comparing with screen positions, so with a scale
    /// factor of 2 a finger may drift 120 px and still count as a tap.
    /// </summary>
    public float touchPxTolerance = 60.0f;
    public float panTriggerTime   = 0.4f;
    public float zoomSpeed        = 0.008f;
    public float panSpeed         = 0.004f;

    /// <summary>
    /// Clamp01 keeps this in 0..1, and values under 0.01 snap back to 0 when a zoom ends.
    /// </summary>
    float zoomRatio;

    TouchState touchState;
    float touchTime;
    Vector2 touchPosition;

    /// <summary>
    /// A finger id is -1 when free, which matches no real touch, so the tracking branch ignores
    /// fingers that were never accepted.
    /// </summary>
    int fingerId1, fingerId2;
    Touch touch1, touch2;
    Vector2 touch1LastPos, touch2LastPos;


    void OnEnable()
    {
        ResetTouch();
        zoomRatio = 0.0f;       
    }


    void OnDisable()
    {
        // Resets the view only if the zoom was nearly undone; a larger zoom stays on screen.
        ZoomingEnd();
    }


    void Update()
    {
        for (var i = 0; i < Input.touchCount; i++)
        {
            Touch curTouch = Input.GetTouch(i);

            if (curTouch.phase == TouchPhase.Began)
            {
                // Touches that begin outside the game surface are ignored entirely, including as a
                // second finger.
                if (RaycastForGameSurface(curTouch.position))
                {
                    if (touchState == TouchState.None)
                    {
                        touchState = TouchState.Touch;

                        touch1LastPos = curTouch.position;
                        fingerId1     = curTouch.fingerId;
                        touch1        = curTouch;

                        touchPosition = curTouch.position;
                        touchTime     = 0.0f;

                    }
                    else if (touchState == TouchState.Touch || touchState == TouchState.Pan)
                    {
                        // A third finger during a zoom matches neither branch and is ignored.
                        touchState = TouchState.Zoom;

                        touch2LastPos = curTouch.position;
                        fingerId2     = curTouch.fingerId;
                        touch2        = curTouch;

                        uiController.GameZoomStart();
                    }
                }
            }

            else if (curTouch.fingerId == fingerId1 || curTouch.fingerId == fingerId2)
            {
                if (curTouch.phase == TouchPhase.Moved || curTouch.phase == TouchPhase.Stationary)
                {                    
                    if (touchState == TouchState.Touch)
                    {
                        touchTime += Time.deltaTime;
                        Vector2 posDifference = curTouch.position - touchPosition;

                        // Check if the time is beyond the pan trigger time or if the position has changed too much
                        if (touchTime >= panTriggerTime || posDifference.magnitude > touchPxTolerance * canvas.scaleFactor)
                        {
                            touchState = TouchState.Pan;

                            touch1LastPos = touch1.position;
                            fingerId1     = curTouch.fingerId;
                            touch1        = curTouch;
                        }
                    }

                    else if (touchState == TouchState.Pan)
                    {
                        // Moves of any other finger are ignored while panning.
                        if (curTouch.fingerId == fingerId1)
                        {
                            touch1LastPos = touch1.position;
                            touch1        = curTouch;
                            // The delta is negated before it reaches the UI, so a 10 px drag to
                            // the right passes (-10, 0) along with panSpeed.
                            uiController.GameZoomPanUpdate(-(touch1.position - touch1LastPos), panSpeed);
                        }
                    }

                    else if (touchState == TouchState.Zoom)
                    {
                        // Only the stored positions change here. The zoom itself is computed once
                        // per frame after the loop, from both fingers' last and current positions.
                        if (curTouch.fingerId == fingerId1)
                        {
                            touch1LastPos = touch1.position;
                            touch1        = curTouch;
                        }
                        else
                        {
                            touch2LastPos = touch2.position;
                            touch2        = curTouch;
                        }
                    }
                }

                else if (curTouch.phase == TouchPhase.Ended || curTouch.phase == TouchPhase.Canceled)
                {
                    if (touchState == TouchState.Touch)
                    {
                        Vector2 posDifference = curTouch.position - touchPosition;

                        // Both the tap test and the raycast use the start position, not the
                        // release point. A touch that drifted too far is dropped with no hit or
                        // miss.
                        if (posDifference.magnitude <= touchPxTolerance * canvas.scaleFactor)
                            RaycastForGameDifference(touchPosition);

                        ResetTouch();
                    }

                    else if (touchState == TouchState.Pan)
                        ResetTouch();

                    else if (touchState == TouchState.Zoom)
                    {
                        ZoomingEnd();

                        // Lifting one finger during a zoom hands control to the other, which keeps
                        // panning. If the first finger lifted, the second finger's data moves into
                        // the touch1 slot and its position becomes the pan start.
                        touchState = TouchState.Pan;

                        if (curTouch.fingerId == fingerId1)
                        {
                            touch1LastPos = touch2.position;
                            fingerId1     = fingerId2;
                            touch1        = touch2;
                        }
                    }
                }
            }
        }

        if (touchState == TouchState.Zoom)
        {
            // Zoom comes from the change in finger distance since the last update. Example:
            // distance 200 to 210 px with zoomSpeed 0.008 adds 0.08 to zoomRatio.
            var prevMag    = (touch1LastPos - touch2LastPos).magnitude;
            var currMag    = (touch1.position - touch2.position).magnitude;
            var difference = currMag - prevMag;

            zoomRatio = Mathf.Clamp01(zoomRatio + difference * zoomSpeed);
            uiController.GameZoomUpdate(zoomRatio);
        }
    }


    public void ResetZoom()
    {
        ResetTouch();

        zoomRatio = 0.0f;
        uiController.GameZoomReset();
    }


    void ResetTouch()
    {
        touchState = TouchState.None;
        fingerId1  = -1;
        fingerId2  = -1;
    }


    void ZoomingEnd()
    {
        // Zooming back to 1.0f at once
        if (zoomRatio < 0.01f)
        {
            zoomRatio = 0.0f;
            uiController.GameZoomReset();
        }
    }


    // RAYCASTING ####################################################################

    bool RaycastForGameSurface(Vector2 position)
    {
        var validTouch = false;

        foreach (var hit in RaycastUi(position))
        {
            if (hit.gameObject.CompareTag("GameSurface"))
            {
                validTouch = true;
                break;
            }
        }

        return (validTouch);
    }


    void RaycastForGameDifference(Vector2 position)
    {
        int    imageId    = 0;                     // 1 = ImageA and 2 = ImageB
        int    diffId     = 0;                     // 0 = Didn't hit a difference
        string hitName;

        foreach (RaycastResult hit in RaycastUi(position))
        {
            hitName = hit.gameObject.name;

            // Every hit is checked, so the last image_a or image_b hit in the list sets the image
            // id, and with neither hit it stays 0.
            imageId = hitName.Equals("image_a") ? 1 :
                      hitName.Equals("image_b") ? 2 : imageId;

            if (hit.gameObject.CompareTag("GameDifference"))
            {
                // The difference number is the last character of the object name, so only ids 1 to
                // 9 work. A name ending in 0 reads as a miss, and a non-digit throws
                // FormatException.
                diffId = int.Parse(hitName.Substring(hitName.Length - 1));
            }
        }

        if (diffId > 0)
            logicController.GameHit(diffId);
        else
            logicController.GameMiss(imageId, position);
    }


    List<RaycastResult> RaycastUi(Vector2 position)
    {
        // EventSystem.current must exist. RaycastAll queries every raycaster in the scene and
        // fills the list sorted front to back.
        var pointer           = new PointerEventData(EventSystem.current);
        var results           = new List<RaycastResult>();

        pointer.position      = position;
        EventSystem.current.RaycastAll(pointer, results);

        return (results);
    }
}
