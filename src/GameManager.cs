/*
 * Holds the money total and finds a player's car by scanning PlayerControllers for one whose view
 * that player owns, else null.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
	public static GameManager SP;

	public int money;

	void Awake()
	{
		SP = this;
	}

	// The local car.
	public GameObject GetPlayer()
	{
		return GetCarFromPlayer(PhotonNetwork.player);
	}

	public GameObject GetCarFromPlayer(PhotonPlayer p)
	{
		foreach (PlayerController car in FindObjectsOfType<PlayerController>())
		{
			if (car.photonView.owner == p) return car.gameObject;
		}
		return null;
	}
}
