/*
 * Controls the enrollment form. Start keeps the two gender toggles opposite and makes the sign
 * button raise OnFormSigned, then leave edit mode. EnterEditForm disables the form's BoxCollider
 * and shows the sign button. ExitEditForm reverses both and copies the names, next of kin and
 * gender into MetaGame. EnableForm and DisableForm only switch the form object on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class Registration : MonoBehaviourSingleton<Registration> {
    [SerializeField]
    private InputField _FirstNameField;
    [SerializeField]
    private InputField _LastNameField;
    [SerializeField]
    private Toggle _MaleToggle;
    [SerializeField]
    private Toggle _FemaleToggle;
    [SerializeField]
    private InputField _NextOfKinField;
    [SerializeField]
    private GameObject _EnrollmentForm;
    [SerializeField]
    private Button _SignAndTurnInButton;

    public delegate void OnFormSignedDelegate();
    public OnFormSignedDelegate OnFormSigned;

    private bool _IgnoreValueChange;

    void Start() {
        // Setting the other toggle fires that toggle's own listener; the flag stops the echo.
        // Turning Male on sets Female off once, and Female's listener then does nothing.
        _MaleToggle.onValueChanged.AddListener((newVal) => {
            if(!_IgnoreValueChange) {
                _IgnoreValueChange = true;
                _FemaleToggle.isOn = !newVal;
                _IgnoreValueChange = false;
            }
        });

        _FemaleToggle.onValueChanged.AddListener((newVal) => {
            if(!_IgnoreValueChange) {
                _IgnoreValueChange = true;
                _MaleToggle.isOn = !newVal;
                _IgnoreValueChange = false;
            }
        });

        // OnFormSigned runs before ExitEditForm copies the fields, so its handlers still see
        // MetaGame's earlier values.
        _SignAndTurnInButton.onClick.AddListener(() => {
            if(OnFormSigned != null) {
                OnFormSigned();
            }

            ExitEditForm();
        });
    }
    
    public void EnableForm() {
        _EnrollmentForm.gameObject.SetActive(true);
    }

    public void DisableForm() {
        _EnrollmentForm.gameObject.SetActive(false);
    }

    private void EscapeKeyHandler() {
        ExitEditForm();
    }

    public void EnterEditForm() {
        _EnrollmentForm.GetComponent<BoxCollider>().enabled = false;
        _SignAndTurnInButton.gameObject.SetActive(true);
    }

    public void ExitEditForm() {
        _SignAndTurnInButton.gameObject.SetActive(false);
        _EnrollmentForm.GetComponent<BoxCollider>().enabled = true;

        MetaGame.Instance.PlayerFirstName = _FirstNameField.text;
        MetaGame.Instance.PlayerLastName = _LastNameField.text;
        MetaGame.Instance.PlayerNextOfKin = _NextOfKinField.text;
        // Gender is Male when the male toggle is on and Female otherwise, including when neither
        // toggle is on.
        MetaGame.Instance.PlayerGender = _MaleToggle.isOn ? MetaGame.Gender.Male : MetaGame.Gender.Female;
    }
}
