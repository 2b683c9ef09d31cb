/*
 * Plays a sound by instantiating the named resource at the origin, returning the object so callers
 * can destroy it.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
	public static AudioManager SP;

	void Awake()
	{
		SP = this;
	}

	public GameObject PlaySound(string soundName)
	{
		return (GameObject) Instantiate(Resources.Load(soundName), Vector3.zero, Quaternion.identity);
	}
}
