/*
 * Shows or hides the level menu by setting the Animator's Visible flag; the animation does the
 * transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMenu : MonoBehaviour {
    void Start() {
    }

    void Update() {
    }

    public void Show() {
        GetComponent<Animator>().SetBool("Visible", true);
    }

    public void Hide() {
        GetComponent<Animator>().SetBool("Visible", false);
    }
}
