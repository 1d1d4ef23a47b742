using System.Collections;
using UnityEngine;

/// <summary>
/// CFX Auto Destruct Shuriken : if particle system is not alive then destroy
/// Optimized version to avoid using an update function
/// It checks every 0.5sec if PS is still playing or not.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;

	/// <summary>
	/// Checks every half second instead of every frame.
	/// </summary>
	void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
	}


	IEnumerator CheckIfAlive ()
	{

		ParticleSystem ps = GetComponent<ParticleSystem>();

		// Runs until the system and all its children stop, then disables or destroys the object.
		while( ps != null)
		{
			yield return new WaitForSeconds(0.5f);
			if(!ps.IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					this.gameObject.SetActive(false);
				}
				else Destroy(this.gameObject);
				break;
			}
		}
	}
}
