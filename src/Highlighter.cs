using UnityEngine;

namespace PokemonData
{
	// the ring under the aimed unit; topTransform is its marker over the unit's head
	public class Highlighter : MonoBehaviour
	{
		public Transform topTransform;
	}
}
