/*
 * Destroys its game object LifeSpan seconds after Start, three seconds by default.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
	public float LifeSpan = 3.0f;
	void Start()
	{
		GameObject.Destroy(gameObject, LifeSpan);
	}
}
