/*
 * Fires onTouch once a pointer has stayed down on this object for holdSeconds. Releasing earlier
 * cancels the hold, and after firing it waits for a new press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UiHoldableButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{
  public UnityEvent onTouch;
  public float holdSeconds = 5f;

  bool holdingFlag;
  float holdingTime;

  void Update(){
    if (holdingFlag) {
      UpdateTick();
    }
  }

  public void OnPointerDown(PointerEventData data){
    holdingFlag = true;
    holdingTime = 0f;
  }

  public void OnPointerUp(PointerEventData data){
    holdingFlag = false;
  }

  private void UpdateTick(){
    holdingTime += Time.deltaTime;
    if (holdingTime >= holdSeconds){
      holdingFlag = false;
      onTouch.Invoke();
    }
  }
}
