using UnityEngine;

namespace Common.Components
{
	public sealed class WallComponent : MonoBehaviour
	{
		private void OnTriggerEnter(Collider other)
		{
			// Over 90 degrees means the object is heading against the wall's right.
			var angle = Vector3.Angle(other.transform.forward, transform.right);
			if (angle > 90)
				other.transform.rotation = Quaternion.LookRotation(-transform.right);
			else
				other.transform.rotation = Quaternion.LookRotation(transform.right);
		}
	}
}
