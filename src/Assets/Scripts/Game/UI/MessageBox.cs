/*
 * Modal message box run by a coroutine. ShowModalCr fills the icon, text and button labels, adds
 * listeners that record which button was pressed, shows the box and waits a frame at a time for a
 * click. It then hides the box, which removes the listeners, waits 0.1 s, and only then runs the
 * chosen action. The Animator it toggles is cached in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour {
    public enum MessageType {
        Info,
        Warning,
        Error
    }

    [SerializeField]
    private Button _OkButton;
    [SerializeField]
    private Button _CancelButton;
    [SerializeField]
    private Image _IconField;
    [SerializeField]
    private Text _TextField;
    [SerializeField]
    private Text _OkTextField;
    [SerializeField]
    private Text _CancelTextField;
    [SerializeField]
    private Sprite _InfoSprite;
    [SerializeField]
    private Sprite _WarningSprite;
    [SerializeField]
    private Sprite _ErrorSprite;

    private Animator _Animator;

    void Awake() {
        _Animator = GetComponent<Animator>();
    }

    void Update() {}

    public Coroutine ShowModal(MessageType type, string text, string okText = "Ok", Action okAction = null, string cancelText = "Cancel", Action cancelAction = null) {
        return StartCoroutine(ShowModalCr(type, text, okText, okAction, cancelText, cancelAction));
    }

    public IEnumerator ShowModalCr(MessageType type, string text, string okText, Action okAction, string cancelText, Action cancelAction) {
        Sprite sprite = null;
        // The icon follows the message type; any value outside the three cases leaves the icon
        // null.
        switch (type) {
            case MessageType.Info: sprite = _InfoSprite; break;
            case MessageType.Warning: sprite = _WarningSprite; break;
            case MessageType.Error: sprite = _ErrorSprite; break;
        }

        _IconField.sprite = sprite;
        _TextField.text = text;
        _OkTextField.text = okText;
        _CancelTextField.text = cancelText;

        bool closeMessageBox = false;
        Action actionSelected = null;

        // A new OK listener is added on each call, and Hide removes it afterwards. A null okAction
        // still closes the box, just with no action to run.
        _OkButton.onClick.AddListener(() => {
            closeMessageBox = true;
            actionSelected = okAction;
        });

        // Without a cancel action the cancel button is hidden and only OK is offered; cancelText
        // is still written to its label.
        if (cancelAction != null) {
            _CancelButton.gameObject.SetActive(true);    
            _CancelButton.onClick.AddListener(() => {
                closeMessageBox = true;
                actionSelected = cancelAction;
            });
        } else {
            _CancelButton.gameObject.SetActive(false);
        }

        _Animator.SetBool("Visible", true);

        // The listener lambdas capture these locals, so a click sets closeMessageBox and this
        // per-frame loop ends.
        while (!closeMessageBox) {
            yield return null;
        }

        Hide();
        yield return new WaitForSeconds(0.1f);

        // The action runs only after Hide has removed this box's listeners. An action that opens
        // another message box therefore keeps its new listeners.
        if (actionSelected != null) {
            actionSelected();
        }
    }

    public void Hide() {
        // Removes every runtime listener on both buttons, not only those this box added.
        // Persistent listeners set in the Inspector stay.
        _OkButton.onClick.RemoveAllListeners();
        _CancelButton.onClick.RemoveAllListeners();
        _Animator.SetBool("Visible", false);
    }
}
