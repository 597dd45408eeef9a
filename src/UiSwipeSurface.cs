/*
 * Detects quick single-finger swipes that start on a UI object tagged SwipeSurface and raises
 * onSwipeLeft or onSwipeRight. Update follows one touch from its start, and RaycastForGameSurface
 * checks only the first UI hit from the current EventSystem. At most one swipe fires per touch,
 * because flagSwiped is cleared only when a touch begins on a surface.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class UiSwipeSurface : MonoBehaviour{
  public Canvas canvas;
  public float swipePxTrigger = 80f;
  public float timeThreshold = 0.4f;

  public UnityEvent onSwipeLeft, onSwipeRight;

  bool flagSwiped;
  float touchTime;
  Vector2 touchPosition;

  void Update(){
    if (Input.touchCount == 1) {
      Touch touch = Input.GetTouch(0);
      if (touch.phase == TouchPhase.Began && RaycastForGameSurface(touch.position)) {
        flagSwiped = false;
        touchPosition = touch.position;
        touchTime = 0f;
      } else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
        touchTime = touchTime + Time.deltaTime;
        Vector2 diff = touch.position - touchPosition;
        // The threshold is scaled from canvas units to screen pixels: with swipePxTrigger 80 and
        // scaleFactor 2, the finger must move more than 160 px within timeThreshold seconds. Only
        // the sign of x sets the direction.
        if (touchTime <= timeThreshold && diff.magnitude > swipePxTrigger * canvas.scaleFactor && !flagSwiped) {
          flagSwiped = true;
          if (diff.x < 0f) {
            onSwipeLeft.Invoke();
          } else {
            onSwipeRight.Invoke();
          }
        }
      } else {
        // A touch that began off a swipe surface, or has ended, gives no swipe.
        flagSwiped = true;
      }
    }
  }

  bool RaycastForGameSurface(Vector2 position){
    bool result = false;

    List<RaycastResult> raycasts = RaycastUi(position);
    if (raycasts.Count > 0){
      if (raycasts[0].gameObject.CompareTag("SwipeSurface")){
        result = true;
      }
    }

    return result;
  }

  List<RaycastResult> RaycastUi(Vector2 position){
    PointerEventData pointerData = new PointerEventData(EventSystem.current);
    List<RaycastResult> raycastResults = new List<RaycastResult>();

    pointerData.position = position;

    EventSystem.current.RaycastAll(pointerData, raycastResults);

    return raycastResults;
  }
}
