/*
 * Runs a networked tag game in which one player at a time carries a bomb and earns score for each
 * second held, winning at 60 seconds. The master client picks the first carrier and relays carrier
 * changes through the NewTarget RPC, which each receiving peer applies to currentTarget.
 * Collisions with the carrier and carrier respawns send change requests to the master. Each frame
 * the carrier's own peer adds to its held time, while every peer floats the bomb over the
 * carrier's car and checks players' "score" properties to end the event.
 */
using UnityEngine;

public class Event_KingOfTheCrown : BaseEvent {
	/// <summary>
	/// Total seconds a player must hold the bomb to win; it also caps currentScore and is the base
	/// of the countdown shown by FormatScore.
	/// </summary>
	private float timeNeededToWin = 60.0f;
	private GameObject bombModel;

	/// <summary>
	/// Network time of the last applied target switch; -1 lets the first switch pass the master's
	/// two-second check whenever PhotonNetwork.time is above 1.
	/// </summary>
	private double targetStartTime = -1;

	public PhotonPlayer currentTarget;

	/// <summary>
	/// Local real time of EventStart, used by EventUpdate to ignore end conditions during the first
	/// five seconds.
	/// </summary>
	private float localEventStartTime;

	public override void EventStart()
	{
		localEventStartTime = Time.realtimeSinceStartup;

		EventGUI.SP.SetScoreTabText(Language.Get ("SCORETAB_TIMELEFT", "Game"));
		currentScore = 0;
		useTimeLimit = false;
		
		if (PhotonNetwork.isMasterClient)
		{
			// Only the master picks the first carrier, uniformly from all players including
			// itself, and routes it through its own NewTarget so the cooldown and forwarding logic
			// spreads it to the others.
			PhotonPlayer newTarget = PhotonNetwork.playerList[Random.Range(0, PhotonNetwork.playerList.Length)];
			photonView.RPC ("NewTarget", PhotonNetwork.player, newTarget);
		}
		else
		{
			// The flag stays raised until a NewTarget reaches this peer; the master's EventUpdate
			// sends the carrier to any peer for which CheckSendStartRequest is true.
			TriggerStartRequestFlag();
		}
		
		// Spawned at the origin; EventFixedUpdate moves it onto the carrier's car.
		bombModel = (GameObject)Instantiate(Resources.Load("Bomb"), Vector3.zero, Quaternion.identity);
	}

	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		
	}

	// We can never have an active event if we are not online
	private void OnDisconnectedFromPhoton() {
		// we cannot stop it the imminent way, since the event is being created by the network. (trying to stop it imminently would result in creating a new one being send over net)
		EventManager.SP.ForceEventStop();
	}
	
	void OnPhotonPlayerDisconnected(PhotonPlayer disconnected)
	{
		// Only the master reassigns, and only when the leaving player held the bomb, passing that
		// player as the one to avoid.
		if (disconnected == currentTarget && PhotonNetwork.isMasterClient)
		{
			AssignRandomNewTarget(disconnected);
		}
	}

	[RPC]
	void NewTarget(PhotonPlayer newTarget, PhotonMessageInfo info)
	{
		// Cleared before the enabled check, so a late reply still clears the flag after the event
		// has ended.
		RemoveStartRequestFlag();

		if (!enabled) return;
		
		// Hackish way to prevent the problem of the server sending this before the client has its event upgraded to a event_kotc
		double timeSinceLastTargetSwitch = PhotonNetwork.time - targetStartTime;
		
		// The master forwards a change to the others only if more than two seconds have passed
		// since the last switch, and otherwise drops it if a carrier already exists. Example: a
		// switch at network time 100.0 and a request at 101.5 gives 1.5, so the request is
		// ignored; a request at 102.5 is forwarded and applied. Other peers apply whatever they
		// receive without this check.
		if (PhotonNetwork.isMasterClient)
		{
			if (timeSinceLastTargetSwitch > 2.0f)
			{
				photonView.RPC ("NewTarget", PhotonTargets.Others, newTarget);
			}
			else if (currentTarget != null)
			{
				return;
			}
		}
		
		EventManager.SP.markPlayerAsYellow = newTarget;

		if (newTarget == null) {
			Debug.LogError("Error Dana, KotC event received newtarget=null");
		}
		else {
			if (newTarget == PhotonNetwork.player)
			{
				EventGUI.SP.ShowFeedback (Language.Get("EVENT_YOUREIT", "Game"), Color.green, 0.75f);
			}
			else if (currentTarget == PhotonNetwork.player)
			{
				EventGUI.SP.ShowFeedback (Language.Get("EVENT_RUNAWAY", "Game"), Color.red, 1);
			}
			else
			{
				EventGUI.SP.ShowFeedback ("[ff4500]" + newTarget.name + " " + Language.Get("EVENT_PLAYER_GOT_CROWN", "Game"), Color.white, 1);
			}
		}
		
		currentTarget = newTarget;
		targetStartTime = PhotonNetwork.time;
	}
	
	private float rotY = 0;

	public override void EventFixedUpdate ()
	{
		if (currentTarget == null)
		{
			return;
		}
		
		GameObject currentCar = GameManager.SP.GetCarFromPlayer (currentTarget);
		
        if (currentCar != null)
        {
			// The bomb hovers four units above the car along its up axis and copies its rotation.
			// Because the rotation is reset each frame, rotY, which grows by 140 degrees per
			// second, is the total spin added on top.
			bombModel.transform.position = currentCar.transform.position + currentCar.transform.up * 4f;
			bombModel.transform.rotation = currentCar.transform.rotation;
			rotY += Time.deltaTime * 140f;
			bombModel.transform.RotateAround(bombModel.transform.position, bombModel.transform.up, rotY);
		}
		else
		{
			// With no car for the carrier, the bomb is parked far below the origin.
			bombModel.transform.position = Vector3.down * 1000f;
		}
	}
	
	void VehicleCollision(GameObject other)	
	{
		if (!enabled)
		{
			return;
		}

		// Touching the carrier's vehicle asks the master to make the local player the carrier. The
		// master's two-second cooldown stops rapid passing back and forth.
		if (other != null && other.GetPhotonView () != null)
		if (other.GetPhotonView ().owner == currentTarget)
		{
			photonView.RPC ("NewTarget", PhotonNetwork.masterClient, PhotonNetwork.player);
		}
	}

	// At this point we can be sure this method is called on the current target's peer
	public void WeGotRespawned()
	{
		// A carrier that respawns hands the bomb, through the master, to a random player other
		// than itself.
		if (currentTarget == PhotonNetwork.player)
		{
			AssignRandomNewTarget(PhotonNetwork.player);
		}
	}

	private PhotonPlayer GetRandomPlayer(PhotonPlayer avoid)
	{
		// Check if we are the only one in the game. If we are we cannot avoid being us. So just take that one player.
		if (PhotonNetwork.playerList.Length == 1 && PhotonNetwork.playerList[0] == avoid)
		{
			return PhotonNetwork.playerList[0];
		}
		// Picks uniformly and retries by recursion until the pick differs from avoid; if avoid is
		// not in the list, the first pick is kept.
		PhotonPlayer pickedNewTarget = PhotonNetwork.playerList[Random.Range(0, PhotonNetwork.playerList.Length)];
		if (pickedNewTarget == avoid)
		{
			return GetRandomPlayer(avoid);
		} else {
			return pickedNewTarget;
		}
	}

	private void AssignRandomNewTarget(PhotonPlayer avoid)
	{
		PhotonPlayer newTarget = GetRandomPlayer (avoid);
		photonView.RPC ("NewTarget", PhotonNetwork.masterClient, newTarget);
	}

	public override void EventUpdate ()
	{
		// Answers pending start requests by sending the current carrier directly to those peers.
		foreach (PhotonPlayer p in PhotonNetwork.otherPlayers) {
			if (CheckSendStartRequest (p)) {
				photonView.RPC ("NewTarget", p, currentTarget);
			}
		}

		// Only the carrier's own peer adds to its score, and it cannot boost while holding the
		// bomb.
		if (currentTarget == PhotonNetwork.player)
		{
			GameObject player = GameManager.SP.GetPlayer();
			player.GetComponent<PlayerController>().disableBoost = true;
			
			float oldScore = currentScore;
			currentScore += Time.deltaTime;

			if (currentScore > timeNeededToWin) { currentScore = timeNeededToWin; } // dont allow to get more score then win-time.

			EventGUI.SP.SetEventText(Language.Get("EVENTINFO_BOMB_IT", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (timeNeededToWin - currentScore).ToString("N2"));

			// Each cue fires once, in the frame where the remaining time crosses its mark.
			// Example: with oldScore at 56.98, 3.02 seconds remain; if currentScore reaches 57.01,
			// 2.99 remain, so "3!" shows. In the next frame the old value is already below 3, so
			// the cue does not fire again.
			if (timeNeededToWin - oldScore > 3.0f && 
			    timeNeededToWin - currentScore <= 3.0f)
			{
				EventGUI.SP.ShowFeedback ("3!", Color.red, 0.25f);
			}
			
			if (timeNeededToWin - oldScore > 2.0f && 
			    timeNeededToWin - currentScore <= 2.0f)
			{
				EventGUI.SP.ShowFeedback ("2!", Color.red, 0.25f);
			}
			
			if (timeNeededToWin - oldScore > 1.0f && 
			    timeNeededToWin - currentScore <= 1.0f)
			{
				EventGUI.SP.ShowFeedback ("1!", Color.red, 0.25f);
			}
			
		}
		else
		{
			GameObject player = GameManager.SP.GetPlayer();
			player.GetComponent<PlayerController>().disableBoost = false;
			
			EventGUI.SP.SetEventText(Language.Get("EVENTINFO_BOMB_NOT_IT", "Game"));
		}

		foreach (PhotonPlayer p in PhotonNetwork.playerList) {
			if (p.customProperties["score"] != null && (float) p.customProperties["score"] >= timeNeededToWin)
			{
				// A player without an "inEvent" property is only logged and does not end the
				// event.
				if (p.customProperties["inEvent"] == null) {
					Debug.LogError("DANA..Cancelled end. king event but this player isnt even IN event");
				}
				else {	
					if (localEventStartTime > Time.realtimeSinceStartup-5f) {
						// a bug can occur where the game can end IMMINENTLY over the network.
						continue;
					}
					EventEnd(null);
				}
			}
		}
	}

	public override void EventEnd (PhotonPlayer winner)
	{
		GameObject player = GameManager.SP.GetPlayer();
		if (player != null) {
			player.GetComponent<PlayerController>().disableBoost = false;
		}
		// From here on, NewTarget and VehicleCollision return early.
		enabled = false;
		
		if (bombModel != null)
		{
			EffectsManager.SP.SpawnEffect("BombExplosion", bombModel.transform.position);
            GameObject effect = AudioManager.SP.PlaySound("bomb-explode");
            effect.transform.position = bombModel.transform.position;
            Destroy (bombModel);
            
		}
		
		// Only the peer that held the bomb for the full time takes the win branch. Other peers see
		// the winner's name if one is passed; otherwise, as with the call from EventUpdate, they
		// see the loss text.
		if (currentScore >= timeNeededToWin)
		{
			// I exploded for a minute
			Achievements.SP.CheckAchievement (Achievement.EXPLODED_BOMB, true);

			EventGUI.SP.SetEventAnnouncement(Language.Get ("EVENT_WINNER_ALIVE", "Game"));
			AudioManager.SP.PlaySound("eventwon");

		} else {

			if (winner != null) {
				EventGUI.SP.SetEventAnnouncement(winner.name + "" + Language.Get ("EVENT_OTHERWON", "Game"));
			} else {
				EventGUI.SP.SetEventAnnouncement(Language.Get ("EVENT_LOST", "Game"));
			}
			AudioManager.SP.PlaySound("event-done");
		
		}
		
	}
	
	public override Vector3 GetIndicatorTarget()
	{
		if (currentTarget != null && currentTarget != PhotonNetwork.player) // only return indicator target if theres somebody with the bomb and its not us
		{
			// Vector3.zero is returned whenever there is no other carrier or the carrier's car is
			// missing.
			if (GameManager.SP.GetCarFromPlayer(currentTarget) == null) { return Vector3.zero; }
			return GameManager.SP.GetCarFromPlayer(currentTarget).transform.position;
		}
		return Vector3.zero;
	}
	
	public override string FormatScore(float score)
	{
		// Shows remaining time rather than held time, so a score of 45.5 reads "14.50".
		return (timeNeededToWin - score).ToString("N2");
	}
	
	public override int GetPlayerReward ()
	{
		// The cast applies before the division, so whole seconds are divided as integers: 44.9
		// gives 44 / 15 = 2, a reward of 2000, and the full 60 gives 4000.
		int score = (int) currentScore / 15;
		return score * 1000;
	}
}
