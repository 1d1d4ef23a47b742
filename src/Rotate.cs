using UnityEngine;

public class Rotate : MonoBehaviour {

	[SerializeField]
	private Level.RotationParameters rotationParameters;

	private float phase;
	private float initTime;

	public void Init (Level.RotationParameters rotationParameters) {
		phase = 0;
		initTime = Time.time;
		this.rotationParameters = rotationParameters;
	}

	void Update () {
		// A period of 0 fixes the phase, so the speed stays constant.
		if (this.rotationParameters.RotationPeriod == 0) {
			phase = this.rotationParameters.StartingPhase;
		} else {
			// Phase grows by pi every RotationPeriod seconds from Init, so speed goes from min to
			// max and back in 2 × RotationPeriod.
			phase = this.rotationParameters.StartingPhase + Mathf.PI * (Time.time - initTime) / this.rotationParameters.RotationPeriod;
		}
		float angularVelocity  = Mathf.Lerp 
							(
								rotationParameters.MinimalAngularVelocity, 
								rotationParameters.MaximalAngularVelocity, 
								(Mathf.Sin(phase) + 1	) * 0.5f
							);
		transform.Rotate(Vector3.forward * angularVelocity * Time.deltaTime);
	}

	public void Haste(float multiplier) {
		rotationParameters.MaximalAngularVelocity *= multiplier;
	}
}
