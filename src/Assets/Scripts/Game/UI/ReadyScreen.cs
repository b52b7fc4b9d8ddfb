/*
 * Shows or hides the ready screen by setting its Animator's Visible flag.
 */
using UnityEngine;

public class ReadyScreen : MonoBehaviour {
	public void Show() {
        GetComponent<Animator>().SetBool("Visible", true);
    }

    public void Hide() {
        GetComponent<Animator>().SetBool("Visible", false);
    }
}
