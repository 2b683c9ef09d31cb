/*
 * Keeps a static handle to itself and a list of unlocked achievements, adding each one at most
 * once and only when the caller reports it done.
 */
using UnityEngine;
using System.Collections.Generic;

public enum Achievement { TAGGED_25_OBJECTS, EXPLODED_BOMB }

public class Achievements : MonoBehaviour {
	public static Achievements SP;

	public List<Achievement> unlocked = new List<Achievement>();

	void Awake()
	{
		SP = this;
	}

	public void CheckAchievement(Achievement achievement, bool done)
	{
		if (done && !unlocked.Contains(achievement)) unlocked.Add(achievement);
	}
}
