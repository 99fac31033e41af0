using UnityEngine;

// summon particle: raised to the middle of the summoned pet's height, removed when played
public class SummonSettings : MonoBehaviour
{
	public float offset;

	void Start()
	{
		transform.position += Vector3.up * offset * 0.5f;
		Destroy(gameObject, 2f);
	}
}
