using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AmbientIntensityController : MonoBehaviour
{
    public float DesiredAmbientIntensity;

    // Use this for initialization
    private void Start()
    {        
    }

    // Update is called once per frame
    private void Update()
    {
        // Written every frame and in edit mode, so any other writer of the global ambient
        // intensity is overridden.
        RenderSettings.ambientIntensity = DesiredAmbientIntensity;
    }
}
