/*
 * Host-facing HUD state: callers set the event text, announcement, timed feedback and score tab
 * header. Each frame, Update expires the feedback and rebuilds the score tab from that header plus
 * one line per player with a published score, highest first.
 */
using UnityEngine;
using System.Linq;

// Holds what the HUD shows, for the host to draw.
public class EventGUI : MonoBehaviour {
	public static EventGUI SP;

	public string eventText, eventAnnouncement, feedback, scoreTab;
	public Color feedbackColor;

	string scoreTabHeader;
	float feedbackTimeLeft;

	// Where the arrow points: Vector3.zero for nowhere.
	public Vector3 indicatorTarget
	{
		get { return EventManager.SP.currentEvent == null ? Vector3.zero : EventManager.SP.currentEvent.GetIndicatorTarget(); }
	}

	void Awake()
	{
		SP = this;
	}

	public void SetScoreTabText(string text)
	{
		scoreTab = scoreTabHeader = text;
	}

	public void SetEventText(string text, object value = null)
	{
		// Plain concatenation, so a null value adds nothing and "Laps: " with 2 gives "Laps: 2".
		eventText = text + value;
	}

	public void SetEventAnnouncement(string text)
	{
		eventAnnouncement = text;
	}

	public void ShowFeedback(string text, Color color, float seconds)
	{
		feedback = text;
		feedbackColor = color;
		feedbackTimeLeft = seconds;
	}

	void Update()
	{
		feedbackTimeLeft -= Time.deltaTime;
		// Feedback lasts for the seconds given to ShowFeedback, then clears.
		if (feedbackTimeLeft < 0) feedback = null;

		BaseEvent currentEvent = EventManager.SP.currentEvent;
		if (currentEvent == null) return;

		scoreTab = scoreTabHeader;
		foreach (PhotonPlayer p in PhotonNetwork.playerList.Where(p => p.customProperties["score"] != null).OrderByDescending(p => (float) p.customProperties["score"]))
		{
			string line = p.name + " " + currentEvent.FormatScore((float) p.customProperties["score"]);
			// The player EventManager marks gets a yellow colour tag in front of the line.
			scoreTab += "\n" + (p == EventManager.SP.markPlayerAsYellow ? "[ffff00]" + line : line);
		}
	}
}
