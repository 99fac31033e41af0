// Stand-in: the store answers a purchase a second later (on a later frame), as a real store does.
using System;
using UnityEngine;

public class BillingAnswer : MonoBehaviour
{
	Action answer;
	float at;

	public static void Later(Action answer)
	{
		BillingAnswer a = new GameObject("BillingAnswer").AddComponent<BillingAnswer>();
		a.answer = answer;
		a.at = Time.time + 1f;
	}

	void Update()
	{
		if (Time.time >= at)
		{
			Destroy(gameObject);
			answer();
		}
	}
}
