/*
 * Raises myUnityEvent when this rect's size changes, but only while the component is active and
 * listen is true.
 */
using UnityEngine;
using UnityEngine.Events;

public class UiRectChangeListener : MonoBehaviour{
  public UnityEvent myUnityEvent;
  public bool listen = true;

  public void SetListen(bool value){
    listen = value;
  }

  private void OnRectTransformDimensionsChange(){
    if (isActiveAndEnabled && listen) {
      myUnityEvent.Invoke();
    }
  }
}
