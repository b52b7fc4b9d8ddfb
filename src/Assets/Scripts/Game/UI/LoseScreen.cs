/*
 * Drives the lose screen through two Animator flags. Show writes the message, sets Visible, clears
 * Fade and plays the attached AudioSource. FadeOut keeps Visible but sets Fade, and Hide clears
 * both flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoseScreen : MonoBehaviour {
    [SerializeField]
    private Text _SorryTextField;
    
    void Start() {}
    void Update() {}

    public void Show(string sorryMessage) {
        _SorryTextField.text = sorryMessage;
        GetComponent<Animator>().SetBool("Visible", true);
        GetComponent<Animator>().SetBool("Fade", false);
        GetComponent<AudioSource>().Play();
    }

    public void Hide() {
        GetComponent<Animator>().SetBool("Visible", false);
        GetComponent<Animator>().SetBool("Fade", false);
    }

    public void FadeOut() {
        GetComponent<Animator>().SetBool("Visible", true);
        GetComponent<Animator>().SetBool("Fade", true);
    }
}
