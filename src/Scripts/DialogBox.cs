/*
 * Shows a timed dialog. Say activates the object, places it through MainUI and starts a coroutine
 * that fades the canvas group in over 0.2 s, waits, fades out and deactivates the object. The wait
 * is either passed in or estimated from the word count. The skip button, the space key or a close
 * check from the caller can cut it short.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class DialogBox : MonoBehaviour {
    [SerializeField] private Text _Text;
    [SerializeField] private Button _SkipButton;
    [SerializeField] private Text _SkipText;
    
    private float ComputeDuration(string text) {
        // Counts runs of non-whitespace as words: 15 words give 15*60/150 = 6 s, while 5 words
        // give 2 s, which is raised to the 3 s minimum.
        var regex = new Regex(@"[\S]+");
        var matches = regex.Matches(text);
        float duration = matches.Count * 60.0f / 150.0f; // 60 seconds per minute. 150 words per minute
        if (duration < 3.0f) duration = 3.0f;
        return duration;
    }

    public Coroutine Say(string text, 
                         bool canSkip = true, 
                         float? duration = null, 
                         MainUI.DialogBoxLocation loc = MainUI.DialogBoxLocation.Left
                         , System.Func<bool> closeMessage = null) {
        gameObject.SetActive(true);
        MainUI.Instance.SetRectTransformToLocation(GetComponent<RectTransform>(), loc);
        // The returned coroutine ends only after the fade-out, so a caller can yield on it to wait
        // until the dialog has closed.
        return StartCoroutine(SayCr(text, canSkip, duration, closeMessage));
    }

    IEnumerator SayCr(string text, 
                      bool canSkip = true, 
                      float? duration = null,
                      System.Func<bool> closeMessage = null) {
        _Text.text = text;
        _SkipText.gameObject.SetActive(canSkip);

        var cg = GetComponent<CanvasGroup>();
        
        // Fade in
        float timer = 0.0f;
        float fadeTime = 0.2f;
        while (timer < fadeTime) {
            float pct = timer / fadeTime;
            cg.alpha = pct;
            yield return null;
            timer += Time.deltaTime;
        }
        cg.alpha = 1.0f;

        // Compute duration. 150 words per minute.
        float theDuration = duration == null ? ComputeDuration(text) : (float)duration;
        // The interruptible wait is used only when something can end it early; otherwise the wait
        // is a plain timed one.
        if (canSkip || closeMessage != null) {
            bool skip = false;
            if (canSkip) {
                // The listener only sets a local that the predicate below reads.
                _SkipButton.onClick.AddListener(
                    delegate { 
                        skip = true; 
                    });
            }
            yield return InteruptibleWait(theDuration,
                               delegate { 
                                   bool theSkip = false;
                                   if (canSkip) {
                                       // The button and the space key count only when skipping is
                                       // allowed, and the close callback is asked only if neither
                                       // has fired.
                                       theSkip = skip || Input.GetKeyDown(KeyCode.Space); 
                                   }
                                   if (!theSkip && closeMessage != null) {
                                       theSkip = closeMessage();
                                   }
                                   return theSkip;
                               });
        } else {
            yield return new WaitForSeconds(theDuration);
        }

        // Fade out
        timer = 0.0f;
        while (timer < fadeTime) {
            float pct = timer / fadeTime;
            cg.alpha = 1.0f - pct;
            yield return null;
            timer += Time.deltaTime;
        }
        cg.alpha = 0.0f;
        gameObject.SetActive(false);
    }
    
    Coroutine InteruptibleWait(float duration, System.Func<bool> closeMessage) {
        return StartCoroutine(InteruptibleWaitCr(duration, closeMessage));
    }
    IEnumerator InteruptibleWaitCr(float duration, System.Func<bool> closeMessage) {
        float timer = 0;
        while (timer < duration && !closeMessage()) {
            yield return null;
            timer += Time.deltaTime;
        }
        // Removes every listener on the button, including the one SayCr added, so the next dialog
        // starts with none attached.
        _SkipButton.onClick.RemoveAllListeners();
    }
}
