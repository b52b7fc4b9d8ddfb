using UnityEngine;

public class DisableOnLoad : MonoBehaviour
{
    /// <summary>
    /// Only direct children are deactivated; deeper objects go inactive through them.
    /// </summary>
    private void Awake()
    {
        // The parent is disabled in the Hierarchy in order to force early awake and avoid nasty flickering where game objects where not resolved yet
        // for renderers that checked in awake if modules were solved...
        for (int i = 0; i < this.transform.childCount; i++)
            this.transform.GetChild(i).gameObject.SetActive(false);
    }
}
