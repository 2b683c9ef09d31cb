using UnityEngine;
using System.Collections.Generic;

public class EventManager : MonoBehaviour {
	public static EventManager SP;

	public BaseEvent currentEvent;
	public int selectedRaceTrack = 1; // 1: track 1 forward, -1: track 1 reversed
	public RaceCheckpoint[] raceTracks; // the first checkpoint of each track
	public GameObject stuntObjectsRoot;
	public PhotonPlayer markPlayerAsYellow;
	public Dictionary<System.Type, int> singlePlayerWins = new Dictionary<System.Type, int>();

	GameObject eventMusic;

	void Awake()
	{
		SP = this;
	}

	// eventName is the part after "Event_": Stunt, Race, Tag, KingOfTheCrown, _Template.
	public void StartEvent(string eventName)
	{
		System.Type eventType = System.Type.GetType("Event_" + eventName);
		if (eventType == null || !eventType.IsSubclassOf(typeof(BaseEvent)))
		{
			Debug.LogError("No such event: " + eventName);
			return;
		}
		currentEvent = (BaseEvent) gameObject.AddComponent(eventType);
		BaseEvent.SetLocalProperty("inEvent", true);
		eventMusic = AudioManager.SP.PlaySound("eventmusic");
		EventGUI.SP.SetScoreTabText(null); // the last event's tab stays up until the next one starts
		currentEvent.EventStart();
	}

	void Update()
	{
		if (currentEvent != null && !currentEvent.enabled)
		{
			GameManager.SP.money += currentEvent.GetPlayerReward();
			BaseEvent.SetLocalProperty("inEvent", null);
			BaseEvent.SetLocalProperty("score", null);
			StopEventMusic();
			Destroy(currentEvent);
			currentEvent = null;
		}
	}

	// 1 + the players whose published score beats ours.
	public int ranking
	{
		get
		{
			int rank = 1;
			foreach (PhotonPlayer p in PhotonNetwork.otherPlayers)
			{
				if (p.customProperties["score"] != null && (float) p.customProperties["score"] > currentEvent.currentScore) rank++;
			}
			return rank;
		}
	}

	public RaceCheckpoint GetRaceFirstCheckpoint()
	{
		return raceTracks[Mathf.Abs(selectedRaceTrack) - 1];
	}

	public void StopEventMusic()
	{
		Destroy(eventMusic);
	}

	// Stops the current event here, without the network.
	public void ForceEventStop()
	{
		if (currentEvent != null) currentEvent.enabled = false;
	}
}
