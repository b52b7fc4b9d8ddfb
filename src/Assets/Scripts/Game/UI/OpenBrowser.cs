/*
 * Exposes Application.OpenURL as a public method that takes the page address, so a UI event can
 * call it.
 */
using UnityEngine;

public class OpenBrowser : MonoBehaviour {
   public void OpenBrowserPage(string aPage) {
        Application.OpenURL(aPage);
   }
}
