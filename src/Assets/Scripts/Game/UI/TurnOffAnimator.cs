/*
 * Disables the Animator and enables the CameraTilt component on the same object, handing control
 * over from the animation.
 */
using UnityEngine;

public class TurnOffAnimator : MonoBehaviour {
    public void TurnOff() {
        GetComponent<Animator>().enabled = false;
        GetComponent<CameraTilt>().enabled = true;
    }
}
