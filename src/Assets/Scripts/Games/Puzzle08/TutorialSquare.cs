using UnityEngine;

public class TutorialSquare : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Visibility is driven by the Animator's "Visible" bool on this object.
    /// </summary>
    public void Show()
    {
        GetComponent<Animator>().SetBool("Visible", true);
    }

    public void Hide()
    {
        GetComponent<Animator>().SetBool("Visible", false);
    }
}
