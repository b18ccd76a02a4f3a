// Stand-in for the iTween asset, written from the game's calls: ShakePosition jitters an object's
// position within the amount for that time, then puts it back; Stop ends every shake.
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	static readonly List<iTween> shakes = new List<iTween>();
	static readonly System.Random jitter = new System.Random(7);
	Vector3 home, amount;
	float left;

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		iTween shake = target.AddComponent<iTween>();
		shake.home = target.transform.position;
		shake.amount = amount;
		shake.left = time;
		shakes.Add(shake);
	}

	public static void Stop()
	{
		foreach (iTween shake in shakes.ToArray()) shake.End();
	}

	void Update()
	{
		left -= Time.deltaTime;
		if (left <= 0)
		{
			End();
			return;
		}
		transform.position = home + new Vector3(Offset(amount.x), Offset(amount.y), Offset(amount.z));
	}

	static float Offset(float range) => ((float)jitter.NextDouble() * 2 - 1) * range;

	void End()
	{
		shakes.Remove(this);
		if (!this || !enabled) return;
		transform.position = home;
		enabled = false;
	}
}
