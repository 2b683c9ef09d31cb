/*
 * Boost moves the car 10 units along z unless disabled, Respawn returns it to where Awake found
 * it, and hits on the local car only are passed to EventManager by message.
 */
using UnityEngine;

public class PlayerController : Photon.MonoBehaviour {
	public bool disableBoost;

	Vector3 startPosition;

	void Awake()
	{
		startPosition = transform.position;
	}

	public bool Boost()
	{
		if (disableBoost) return false;
		transform.position += new Vector3(0, 0, 10.0f);
		return true;
	}

	void OnCollisionEnter(Collision collision)
	{
		if (gameObject != GameManager.SP.GetPlayer()) return;
		EventManager.SP.SendMessage("VehicleCollision", collision.gameObject);
		EventManager.SP.SendMessage("OnObjectHit", collision.transform);
	}

	public void Respawn()
	{
		transform.position = startPosition;
		EventManager.SP.SendMessage("WeGotRespawned");
	}
}
