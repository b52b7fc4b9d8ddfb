/*
 * Plays optional one-shot clips through the object's AudioSource when a pointer enters, leaves or
 * presses the Button. Nothing plays while the button is not interactable. Start caches the
 * AudioSource and Button that all three pointer handlers use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class ButtonSounds : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler {
    public AudioClip OnHoverSound;
    public AudioClip OffHoverSound;
    public AudioClip ClickSound;

    private AudioSource _AudioSource;
    private Button _Button;

	void Start () {
        _AudioSource = GetComponent<AudioSource>();
        _Button = GetComponent<Button>();
	}
	
	void Update () {
		
	}

    public void OnPointerEnter(PointerEventData ped) {
        // Both checks must pass: a non-interactable button stays silent, and an unassigned clip
        // skips its sound.
        if (_Button.IsInteractable() && OnHoverSound != null)
            _AudioSource.PlayOneShot(OnHoverSound);
    }

    public void OnPointerExit(PointerEventData ped) {
        if (_Button.IsInteractable() && OffHoverSound != null)
            _AudioSource.PlayOneShot(OffHoverSound);
    }

    public void OnPointerDown(PointerEventData ped) {
        if (_Button.IsInteractable() && ClickSound != null)
            _AudioSource.PlayOneShot(ClickSound);
    }
}
