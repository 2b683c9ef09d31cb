/*
 * Scores a timed stunt event as the stunt points the local player earns after it starts, read from
 * VehicleStunting and measured against a baseline taken at start.
 */
using UnityEngine;

public class Event_Stunt : BaseEvent {
	VehicleStunting playerStunting;
	int startScore;
	
	public override void EventStart()
	{
		timeLeft = 120;
		playerStunting = GameManager.SP.GetPlayer().GetComponent<VehicleStunting>();
		// Ending any running sequence and taking totalScore as the baseline keep points earned
		// before the event out of the score.
		playerStunting.EndSequence();
		playerStunting.trickMultiplier = 1.0f;
		startScore = playerStunting.totalScore;
		SetupSingleplayer(10000, 2500, Language.Get ("EVENT_LOST_SINGLEPLAYER", "Game"));
	}
	
	public override void EventUpdate ()
	{
		currentScore = playerStunting.GetRealtimeScore () - startScore;
		
		if (IsSingleplayer())
		{
			EventGUI.SP.SetEventText(Language.Get("EVENTINFO_STUNT_SP1", "Game") + " " + singlePlayerGoal.ToString("N0") + "  " + Language.Get("EVENTINFO_STUNT_SP2", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (int) timeLeft);
		}
		else
		{
			EventGUI.SP.SetEventText(Language.Get("EVENTINFO_STUNT", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (int) timeLeft);
		}
	}
	
	public override void EventEnd (PhotonPlayer winner)
	{
		// The single-player check uses the score from before EndSequence; EventUpdate then
		// recomputes currentScore after the sequence is cancelled.
		CheckSPWin((int) currentScore);

		playerStunting.EndSequence(); // cancel the sequence, so it doesnt contribute to the stuntscore anymore.
		EventUpdate();
		EventGUI.SP.SetEventText(Language.Get ("EVENT_DONE", "Game"));
		EventGUI.SP.SetEventAnnouncement(Language.Get ("EVENT_FINALSCORE", "Game") + ": " + currentScore.ToString("N0"));
		
		if (EventManager.SP.ranking == 1 && (!IsSingleplayer() || WonSingleplayer()))
		{
			AudioManager.SP.PlaySound("eventwon");
		} else {
			AudioManager.SP.PlaySound("event-done");
		}
	}
	
	public override int GetPlayerReward ()
	{
		// Integer division pays 1000 per full 10000 points, so 25000 gives 2000.
		int score = (int) currentScore / 10000;
		return score * 1000;
	}
}
