using UnityEngine;

/// <summary>Destroys its object delay seconds after it starts, as an effect that ends by itself.</summary>
public class Destroy : MonoBehaviour
{
	public float delay = 1f;

	void Start()
	{
		Destroy(gameObject, delay);
	}
}
