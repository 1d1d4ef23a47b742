using UnityEngine;

namespace Common.Components
{
	public sealed class WallComponent : MonoBehaviour
	{
		private void OnTriggerEnter(Collider other)
		{
			// The value is an angle in degrees, not a dot product; over 90 means the object is
			// heading against the wall's right.
			var dot = Vector3.Angle(other.transform.forward, transform.right);
			if (dot > 90)
				other.transform.rotation = Quaternion.LookRotation(-transform.right);
			else
				other.transform.rotation = Quaternion.LookRotation(transform.right);
		}
	}
}
