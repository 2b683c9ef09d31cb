/*
 * Checkpoints form a linked loop. SetColor picks from a four-colour table at index state+1,
 * SetAllColors follows nextCheckpoint until it is back at the start, and the local car entering
 * one sends CheckpointEnter to EventManager.
 */
using UnityEngine;

public class RaceCheckpoint : MonoBehaviour {
	public RaceCheckpoint nextCheckpoint, prevCheckpoint;
	public bool firstCheckpoint;

	// state -1: off, 0: idle, 1: next, 2: finish.
	public void SetColor(int state)
	{
		Color[] colors = { new Color(0.2f, 0.2f, 0.2f), Color.white, Color.green, Color.red };
		GetComponent<Renderer>().material.color = colors[state + 1];
	}

	// The whole loop that this checkpoint is on.
	public void SetAllColors(int state)
	{
		RaceCheckpoint checkpoint = this;
		do
		{
			checkpoint.SetColor(state);
			checkpoint = checkpoint.nextCheckpoint;
		} while (checkpoint != this);
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == GameManager.SP.GetPlayer())
		{
			EventManager.SP.SendMessage("CheckpointEnter", this);
		}
	}
}
