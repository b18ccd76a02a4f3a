// Stand-in for the Thinkscroller parallax asset, written from the game's calls: the Parallax
// object's child layers move by each scroll vector times the base speed.
using UnityEngine;

namespace ThinksquirrelSoftware.Thinkscroller
{
	public class Parallax : MonoBehaviour
	{
		public static Parallax instance;
		public float baseSpeed = 1;

		void Awake() => instance = this;

		public float GetBaseSpeed() => baseSpeed;
		public void SetBaseSpeed(float speed) => baseSpeed = speed;

		public static void Scroll(Vector2 scrollVector)
		{
			if (!instance) return;
			foreach (Transform layer in instance.transform)
				layer.position += (Vector3)(scrollVector * instance.baseSpeed);
		}

		public static void Scroll(float x, float y) => Scroll(new Vector2(x, y));
	}
}
