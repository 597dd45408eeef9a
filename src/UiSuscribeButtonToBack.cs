/*
 * Adds this object's Button to the assigned BackButtonController while enabled and removes it when
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;


public class UiSuscribeButtonToBack : MonoBehaviour{
  public BackButtonController backController;
  Button button;


  void Awake(){
    button = GetComponent<Button>();
  }

  void OnEnable(){
    backController.SuscribeButton(button);
  }

  void OnDisable(){
    backController.UnsuscribeButton(button);
  }
}
