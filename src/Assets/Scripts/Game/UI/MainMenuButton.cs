/*
 * Copies the four assigned sprites onto their matching Image components whenever Unity validates
 * this component, such as after an Inspector edit. The icon, text and their shadows then preview
 * in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuButton : MonoBehaviour {
    public Sprite IconShadowSprite;
    public Sprite IconSprite;
    public Sprite TextShadowSprite;
    public Sprite TextSprite;

    public Image IconShadow;
    public Image Icon;
    public Image TextShadow;
    public Image Text;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    void OnValidate() {
        IconShadow.sprite = IconShadowSprite;
        Icon.sprite = IconSprite;
        TextShadow.sprite = TextShadowSprite;
        Text.sprite = TextSprite;
    }
}
