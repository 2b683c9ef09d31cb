/*
 * Base for game events, driven each frame. Update counts timeLeft down and calls the subclass's
 * EventUpdate. Once time runs out, it calls EventEnd(null) and disables itself, which EventManager
 * takes as the event's end. Every frame it also publishes currentScore as the local player's
 * "score" property, which the score tab and ranking read. Singleplayer goals scale with past wins
 * stored on EventManager, and a start-request flag in player properties lets the master answer
 * each asking client once.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseEvent : Photon.MonoBehaviour {
	public float timeLeft;
	public float currentScore;
	public bool useTimeLimit = true;
	public int singlePlayerGoal;

	int singlePlayerStep;
	string singlePlayerLostText;
	bool wonSingleplayer;
	List<PhotonPlayer> startRequestsAnswered = new List<PhotonPlayer>();

	public virtual void EventStart() {}
	public virtual void EventUpdate() {}
	public virtual void EventFixedUpdate() {}
	public virtual void EventEnd(PhotonPlayer winner) {}
	public virtual Vector3 GetIndicatorTarget() { return Vector3.zero; }
	public virtual string FormatScore(float score) { return score.ToString("N0"); }
	public virtual int GetPlayerReward() { return 0; }

	void Update()
	{
		if (useTimeLimit) timeLeft -= Time.deltaTime;
		EventUpdate();
		// Checking enabled keeps EventEnd from running when EventUpdate has already ended the
		// event.
		if (enabled && useTimeLimit && timeLeft <= 0)
		{
			EventEnd(null);
			enabled = false;
		}
		SetLocalProperty("score", currentScore);
	}

	void FixedUpdate()
	{
		EventFixedUpdate();
	}

	public bool IsSingleplayer()
	{
		return !PhotonNetwork.connected;
	}

	// The goal rises by step for each win of this event type so far.
	public void SetupSingleplayer(int goal, int step, string lostText)
	{
		// For example, goal 10, step 5 and two past wins give a goal of 20.
		singlePlayerGoal = goal + step * EventManager.SP.singlePlayerWins.GetValueOrDefault(GetType());
		singlePlayerStep = step;
		singlePlayerLostText = lostText;
	}

	// A negative step means lower is better.
	public void CheckSPWin(int value)
	{
		if (!IsSingleplayer()) return;
		// With step -2 and goal 60, a value of 55 wins; with step 2, the value must reach at least
		// the goal.
		wonSingleplayer = singlePlayerStep < 0 ? value < singlePlayerGoal : value >= singlePlayerGoal;
		if (wonSingleplayer)
		{
			EventManager.SP.singlePlayerWins[GetType()] = EventManager.SP.singlePlayerWins.GetValueOrDefault(GetType()) + 1;
		}
		else
		{
			EventGUI.SP.ShowFeedback(singlePlayerLostText, Color.red, 3.0f);
		}
	}

	public bool WonSingleplayer()
	{
		return wonSingleplayer;
	}

	// A client that joined without the event's state asks the master for it.
	public void TriggerStartRequestFlag()
	{
		SetLocalProperty("startRequest", true);
	}

	public void RemoveStartRequestFlag()
	{
		SetLocalProperty("startRequest", null);
	}

	// True once per request, on the master, for a player that asks.
	public bool CheckSendStartRequest(PhotonPlayer p)
	{
		// Dropping the player from the answered list once the flag is gone lets a later request
		// from the same player be answered again.
		if (!PhotonNetwork.isMasterClient || p.customProperties["startRequest"] == null)
		{
			startRequestsAnswered.Remove(p);
			return false;
		}
		if (startRequestsAnswered.Contains(p)) return false;
		startRequestsAnswered.Add(p);
		return true;
	}

	public static void SetLocalProperty(string key, object value)
	{
		var properties = new ExitGames.Client.Photon.Hashtable();
		properties[key] = value;
		PhotonNetwork.player.SetCustomProperties(properties);
	}
}
