/*
 * Tracks a list of goal objects. Refresh reactivates all of them, and GoalsLeft returns one tag
 * for each goal that is still active, so a tag shared by several goals appears several times.
 */
using UnityEngine;
using System.Collections.Generic;

public class Restart : MonoBehaviour {

	public List<GameObject> goals;

	void Start () {
	}

	void Update () {
	}

	public void Refresh () {
		foreach (GameObject t in goals)
		{
			t.SetActive (true);
		}
	}

	public List<string> GoalsLeft () {
		List<string> goalsTags = new List <string> ();
		foreach (GameObject t in goals) {
			if (t.activeSelf) {
				goalsTags.Add (t.tag);
			}
		}
		return goalsTags;
	}
}
