using UnityEngine;

/// <summary>
/// Fades its CanvasGroup in or out over a duration, then sends the callback's name to the given
/// MonoBehaviour. A new fade replaces one still running.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UiFader : MonoBehaviour{
  bool fading;
  float fadeFrom, fadeTo, fadeDuration, fadeTime;
  MonoBehaviour fadeCallback;
  string fadeCallbackName;

  void Update(){
    if (fading) {
      fadeTime += Time.deltaTime;
      GetComponent<CanvasGroup>().alpha = Mathf.Lerp(fadeFrom, fadeTo, fadeTime / fadeDuration);
      if (fadeTime >= fadeDuration) {
        FadeEnd();
      }
    }
  }

  public void FadeIn(float duration, MonoBehaviour callback, string callbackName){
    gameObject.SetActive(true);
    FadeStart(1f, duration, callback, callbackName);
  }

  public void FadeOut(float duration, MonoBehaviour callback, string callbackName){
    FadeStart(0f, duration, callback, callbackName);
  }

  private void FadeStart(float to, float duration, MonoBehaviour callback, string callbackName){
    fading = true;
    fadeFrom = GetComponent<CanvasGroup>().alpha;
    fadeTo = to;
    fadeDuration = duration;
    fadeTime = 0f;
    fadeCallback = callback;
    fadeCallbackName = callbackName;

    // Hidden objects get no Update, so their fade ends at once.
    if (!isActiveAndEnabled) {
      FadeEnd();
    }
  }

  private void FadeEnd(){
    fading = false;
    GetComponent<CanvasGroup>().alpha = fadeTo;
    if (fadeTo <= 0f) {
      gameObject.SetActive(false);
    }
    fadeCallback.SendMessage(fadeCallbackName);
  }
}
