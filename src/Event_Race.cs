/*
 * Runs a checkpoint race in which the player drives from the first checkpoint along the linked
 * chain and back to it, in the direction set by the track selection. While racing, the score is
 * the number of checkpoints passed plus the progress toward the next one. A finish stores 10000
 * minus the race time, and a timeout stores 4500. Finish times that other players publish in
 * Photon custom properties shorten the timeout, and the event ends once no player reports a score
 * below 4000.
 */
using UnityEngine;

public class Event_Race : BaseEvent {
	private int currentCheckpoint;
	public bool finished;
	public float raceTime;

	public RaceCheckpoint firstCheckpoint;
	public RaceCheckpoint prevCheckpoint, nextCheckpoint;

	/// <summary>
	/// Only lowered, in EventUpdate, to the earliest finish time seen plus the punish time.
	/// </summary>
	private float timeOutDuration = 180.0f; // dynamically growing when last person didnt finish on time

	public override void EventStart ()
	{
		EventGUI.SP.SetScoreTabText(Language.Get ("SCORETAB_FINISH", "Game"));
		firstCheckpoint = EventManager.SP.GetRaceFirstCheckpoint();
		firstCheckpoint.SetAllColors(0);
		
		prevCheckpoint = firstCheckpoint;
		
		// A positive selection follows nextCheckpoint links, otherwise prevCheckpoint links, so
		// one chain serves both directions.
		if (EventManager.SP.selectedRaceTrack > 0)
		{
			nextCheckpoint = prevCheckpoint.nextCheckpoint;
		}
		else 
		{
 			nextCheckpoint = prevCheckpoint.prevCheckpoint;
		}
		
		prevCheckpoint.SetColor(-1);
		nextCheckpoint.SetColor(1);

		SetupSingleplayer(180, -5, Language.Get ("EVENT_LOST_SINGLEPLAYER", "Game"));
		if (IsSingleplayer()) timeLeft = singlePlayerGoal;
		else useTimeLimit = false;
	}
	
	
	public override void EventUpdate ()
	{
		if (!finished)
		{
			float oldTime = raceTime;
			raceTime += Time.deltaTime;

			if (IsSingleplayer())
			{
				EventGUI.SP.SetEventText(Language.Get("TIME_LEFT", "Game") + ": ", timeLeft.ToString("N2"));
			}
			else
			{
				EventGUI.SP.SetEventText(Language.Get("TIME", "Game") + ": ", raceTime.ToString("N2"));
			}

			
			Vector3 distToPrev = GameManager.SP.GetPlayer().transform.position - prevCheckpoint.transform.position;
			Vector3 totalDist = nextCheckpoint.transform.position - prevCheckpoint.transform.position;
			float totalMag = totalDist.magnitude;
			
			Vector3 normalized = totalDist/totalMag;
		
			
			// Projection onto the segment divided by its length, 0 at prevCheckpoint and 1 at
			// nextCheckpoint; e.g. checkpoints 10 apart with the player 4 along give 0.4, and with
			// 2 passed the score is 2.4.
			float alpha = (Vector3.Dot(distToPrev, normalized)/totalMag);
			alpha = Mathf.Clamp(alpha, -3.0f, 3.0f); // this makes it dynamic, lets the progress stay when going ahead|back in race.
			
			currentScore = currentCheckpoint+alpha;

			// punish others//
			float punishTime = 20.0f; // when you are done, give all others 20 seconds to do the same, before you get your score.

			foreach (PhotonPlayer p in PhotonNetwork.playerList)
			{
				// Above 5000 means finished, with 10000 minus it as the time; e.g. 9945 is 55
				// seconds, cutting the timeout to 75.
				if (p.customProperties["score"] != null && (float) p.customProperties["score"] > 5000.0f)
				{
					float playerPlace = 10000.0f - (float) p.customProperties["score"];

					if (playerPlace + punishTime < timeOutDuration)
					{
						timeOutDuration = playerPlace + punishTime;
					}
				}
			}

			// True only on the frame that crosses ten seconds before the timeout, so the warning
			// shows once.
			if (oldTime < timeOutDuration-10.0f && raceTime >= timeOutDuration-10.0f)
			{
				EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_HURRYUP", "Game"));
			}

			if (raceTime > timeOutDuration) // dont let people take forever
			{
				// Between 4000 and 5000: shown as not finished, yet counted as done by the end
				// check.
				currentScore = 4500;
				finished = true;
				nextCheckpoint = null;
				firstCheckpoint.SetAllColors(-1);
			}
		}
		else
		{
			bool newWinner = true;
			foreach (PhotonPlayer p in PhotonNetwork.playerList)
			{
				// Scores below 4000 are checkpoint progress; players without a score are ignored.
				if (p.customProperties["score"] != null && (float) p.customProperties["score"] < 4000.0f) // player has not yet finished
				{
					newWinner = false;
				}
			}
			if (newWinner)
			{
				EventEnd(null);
			}
		}
	}
	
	public override void EventEnd (PhotonPlayer winner)
	{
		CheckSPWin((int) raceTime);

		enabled = false;
		EventGUI.SP.SetEventText(Language.Get ("EVENT_DONE", "Game"));
		if (EventManager.SP.ranking == 1 && (!IsSingleplayer() || WonSingleplayer()))
		{
			AudioManager.SP.PlaySound("eventwon");
		} else {
			AudioManager.SP.PlaySound("event-done");
		}
		
		firstCheckpoint.SetAllColors(-1);
	}
	
	public void CheckpointEnter(RaceCheckpoint checkpoint)
	{
		if (checkpoint == nextCheckpoint)
		{
			nextCheckpoint.SetColor(-1);

			// Reaching the first checkpoint again ends the race; e.g. 62.5 seconds stores 9937.5,
			// so faster is higher.
			if (nextCheckpoint.firstCheckpoint)
			{
				EventManager.SP.StopEventMusic();
				EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_FINISHTIME", "Game") + ": " + raceTime.ToString("N2"));
				currentScore = 10000.0f - raceTime;
				finished = true;
				nextCheckpoint = null;
			}
			else 
			{
				currentCheckpoint++;
				prevCheckpoint = nextCheckpoint;

				if (EventManager.SP.selectedRaceTrack > 0)
				{
					nextCheckpoint = prevCheckpoint.nextCheckpoint;
				}
				else 
				{
		 			nextCheckpoint = prevCheckpoint.prevCheckpoint;
				}

				nextCheckpoint.SetColor(1);
				if (nextCheckpoint.firstCheckpoint)
				{
					nextCheckpoint.SetColor(2);
				}
				AudioManager.SP.PlaySound("checkpoint");
			}
		}

	}

	public override Vector3 GetIndicatorTarget() {
		// Vector3.zero means no target, as after finishing when nextCheckpoint is null.
		if (enabled && !finished && (bool) nextCheckpoint) return nextCheckpoint.transform.position;
		return Vector3.zero;
	}
	
	public override string FormatScore(float score) {
		
		// a bit of a weird approach now, since currentscore isnt an average but time-high. we need 2 conversions
		if (score < 4000) {
			return "";
		} else {
			if (score < 5000) {
				return Language.Get ("EVENT_NOFINISH", "Game");
			} else {
				return (10000.0f - score).ToString("N2");	
			}
		}
	}
	
	public override int GetPlayerReward ()
	{
		if (currentScore > 5000)
		{
			int finishTime = (int) (10000.0f - currentScore);
			
			// Pays 14 minus the whole-second time divided by 5, times 1000; e.g. 42 seconds gives
			// 6000 and 69 gives 1000.
			if (finishTime < 70)
			{
				int score = 14 - finishTime/5;
				return score * 1000;
			}
		}
		
		return 0;
	}
}
