using UnityEngine;

public class EffectsManager : MonoBehaviour {
	public static EffectsManager SP;

	void Awake()
	{
		SP = this;
	}

	public GameObject SpawnEffect(string effectName, Vector3 position)
	{
		return (GameObject) Instantiate(Resources.Load(effectName), position, Quaternion.identity);
	}
}
