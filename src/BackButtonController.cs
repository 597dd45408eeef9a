/*
 * Keeps an ordered list of subscribed buttons. When Escape is pressed, it invokes the onClick of
 * the button subscribed most recently, so nested panels close from the top down. The list may hold
 * duplicates, and Remove drops only the first match.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BackButtonController : MonoBehaviour {

    List<Button> suscribedButtons = new List<Button>();

    private void Update()
    {
        //ESC on Editor
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            InvokeLastSuscribedButton();
        }
    }

    public void SuscribeButton(Button button)
    {
        suscribedButtons.Add(button);
    }

    public void UnsuscribeButton(Button button)
    {
        if (suscribedButtons.Contains(button))
        {
            suscribedButtons.Remove(button);
        }
    }

    private void InvokeLastSuscribedButton()
    {
        if (suscribedButtons.Count > 0)
        {
            // Last returns the most recent Add, and the button stays in the list until it
            // unsubscribes.
            suscribedButtons.Last().onClick.Invoke();
        }
    }
}
