/*
 * Marks its GameObject to persist across scene loads, with all its components.
 */
using UnityEngine;

public class KeepMusic : MonoBehaviour {
    void Start() {
        DontDestroyOnLoad(gameObject);
    }
    
    void Update() {
    
    }
}
