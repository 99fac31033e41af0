/*
 * Draws a two-point LineRenderer between two transforms, lifted one unit up, and moves its ends
 * every frame. When either end or the line is gone, the loop ends and removes the line's object; a
 * second DestroyLine call does nothing.
 */
using System.Collections;
using UnityEngine;

// a line from a unit to the unit it attacks, kept between them while both exist
public class DrawLineUnit
{
	public Transform endPosition;

	private Transform startPosition;
	private LineRenderer line;

	public DrawLineUnit(string name, Transform startPosition, Transform endPosition, Material material)
	{
		this.startPosition = startPosition;
		this.endPosition = endPosition;

		line = new GameObject(name).AddComponent<LineRenderer>();
		line.material = material;
		line.SetVertexCount(2);
		// The coroutine runs on GameController.instance, which must exist, and it stops if that
		// object is disabled or destroyed.
		GameController.instance.StartCoroutine(Follow());
	}

	private IEnumerator Follow()
	{
		while (line != null && startPosition != null && endPosition != null)
		{
			line.SetPosition(0, startPosition.position + Vector3.up);
			line.SetPosition(1, endPosition.position + Vector3.up);
			yield return null;
		}
		DestroyLine(false);
	}

	public void DestroyLine(bool immediately)
	{
		if (line == null)
		{
			return;
		}

		if (immediately)
		{
			Object.DestroyImmediate(line.gameObject);
		}
		else
		{
			Object.Destroy(line.gameObject);
		}
		line = null;
	}
}
