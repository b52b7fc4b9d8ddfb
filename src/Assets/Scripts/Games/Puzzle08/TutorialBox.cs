/*
 * Shows a tutorial message box at a marker's position and holds a coroutine until its OK button is
 * clicked, then hides the box and runs an optional callback. ShowModal starts ShowModalCr, which
 * adds one click listener and sets the Animator's Visible flag. Hide removes all click listeners
 * and clears the flag.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialBox : MonoBehaviour
{
    [SerializeField] private Button _OkButton;
    [SerializeField] private Text _TextField;
    [SerializeField] private Text _OkTextField;
    [SerializeField] private Image _Shadow;
    [SerializeField] private Color _DefaultShadowColor;

    private Animator _Animator;

    private void Awake()
    {
        _Animator = GetComponent<Animator>();
    }

    private void Update()
    {
    }

    public Coroutine ShowModal(RectTransform marker, string text, string okText = "Next >>", Action okAction = null, Color? colorOverride = null)
    {
        return StartCoroutine(ShowModalCr(marker, text, okText, okAction, colorOverride));
    }

    /// <summary>
    /// When MetaGame capture mode is on, the coroutine ends at once, so nothing is shown and
    /// okAction is never invoked.
    /// </summary>
    public IEnumerator ShowModalCr(RectTransform marker, string text, string okText, Action okAction, Color? colorOverride)
    {
        if (!MetaGame.Instance.CaptureMode)
        {
            transform.position = marker.position;
            _TextField.text = text;
            _OkTextField.text = okText;
            if (colorOverride.HasValue)
            {
                _Shadow.color = colorOverride.Value;
            }
            else
            {
                _Shadow.color = _DefaultShadowColor;
            }

            bool closeMessageBox = false;
            _OkButton.onClick.AddListener(() =>
            {
                closeMessageBox = true;
            });

            _Animator.SetBool("Visible", true);
            while (!closeMessageBox)
            {
                yield return null;
            }
            Hide();
            // The short wait after hiding runs before okAction, so a callback that opens another
            // box does so after this one's Visible flag is cleared.
            yield return new WaitForSeconds(0.1f);
            if (okAction != null)
                okAction.Invoke();
        }
    }

    public void Hide()
    {
        _OkButton.onClick.RemoveAllListeners();
        _Animator.SetBool("Visible", false);
    }
}
