/*
 * Lazily finds the loaded object of type T and caches it as the static Instance.
 */
using UnityEngine;

public class MonoBehaviourSingleton<T> : MonoBehaviour where T : Object
{ 
  private static T _Instance;

  public static T Instance
  {
    get
    {
      if (_Instance == null)
      {
        _Instance = FindObjectOfType<T>();
      }
      
      return _Instance;
    }
  }
}
