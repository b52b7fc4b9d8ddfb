/*
 * Puts a congratulation message into its text field and sets the Animator's Visible flag to show
 * the screen, or clears it to hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinScreen : MonoBehaviour
{
    [SerializeField] private Text _CongratulationTextField;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Show(string congratulationMessage)
    {

        _CongratulationTextField.text = congratulationMessage;
        GetComponent<Animator>().SetBool("Visible", true);
    }

    public void Hide()
    {
        GetComponent<Animator>().SetBool("Visible", false);
    }
}
