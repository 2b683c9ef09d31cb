/*
 * Runs a tagging event in which stunt props hit during a combo are recorded, and when the combo
 * ends each is claimed if the combo score ties or beats the prop's recorded best. Each newly owned
 * prop adds a point, and claims go by RPC to other clients. There, ObjectsClaimed takes props back
 * when the incoming score ties or beats the local one, and each prop lost costs a point. Props are
 * addressed by their index in allStuntProps, and maxScore and ownedByMe are parallel arrays over
 * the same indices.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_Tag : BaseEvent {
	int numStuntProps;
	/// <summary>
	/// Indices into this list go to other clients, so they only match when every client builds it
	/// in the same order.
	/// </summary>
	List<Transform> allStuntProps;

	float[] maxScore;
	bool[] ownedByMe;
	
	VehicleStunting playerStunting;
	
	/// <summary>
	/// Parallel to objectHitTime: entry k holds the prop index and the time it was last hit.
	/// </summary>
	List<int> objectsHit = new List<int>();
	List<float> objectHitTime = new List<float>();
	float objectHitTimeOut = 5.0f;
	public override void EventStart()
	{
		EventGUI.SP.SetScoreTabText(Language.Get ("SCORETAB_TAG", "Game"));
		timeLeft = 180.0f;
		playerStunting = GameManager.SP.GetPlayer().GetComponent<VehicleStunting>();
		SetupSingleplayer(6, 2, Language.Get ("EVENT_LOST_SINGLEPLAYER", "Game"));
		ResetStats();
	}
	
	void ResetStats()
	{
		var renderers = EventManager.SP.stuntObjectsRoot.GetComponentsInChildren<Renderer>();
		numStuntProps = renderers.Length;
		allStuntProps = new List<Transform>();
		
		maxScore = new float[numStuntProps];
		ownedByMe = new bool[numStuntProps];
		
		for (int i = 0; i < numStuntProps; i++)
		{
			allStuntProps.Add (renderers[i].transform);
			maxScore[i] = 0;
			ownedByMe[i] = false;
		}		
	}
	
	public override void EventUpdate () {

		// Hits age out only while no combo is scoring, so props touched during a combo stay
		// counted until it ends.
		if (playerStunting.currentCombo == null || playerStunting.currentCombo.score == 0)
		{
			for (int i = 0; i < objectsHit.Count; i++)
			{
				if (Time.time > objectHitTime[i] + objectHitTimeOut)
				{
					objectsHit.RemoveAt(i);
					objectHitTime.RemoveAt(i);
				}
			}
		}

		if (IsSingleplayer())
		{
			EventGUI.SP.SetEventText(Language.Get("EVENTINFO_TAG_SP1", "Game") + " " + singlePlayerGoal + "  " + Language.Get("EVENTINFO_TAG_SP2", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (int) timeLeft);
		}
		else
		{
			EventGUI.SP.SetEventText(Language.Get("EVENTINFO_TAG", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (int) timeLeft);
		}

		Achievements.SP.CheckAchievement (Achievement.TAGGED_25_OBJECTS, currentScore >= 25);
	}
	
	public void ComboEnded(int comboScore)
	{
		if (comboScore == 0)
		{
			return;
		}

		if (!enabled) { return; } // can't continuously get score after event even tho we might still be stunting.
		
		List<int> newObjectsTagged = new List<int>();
		
		int claimed = 0;
		int stolen = 0;
		int tooLowScore = 0;
		int maxScoreNeeded = 0;

		foreach (int i in objectsHit)
		{
			// Ties win; e.g. a combo of 800 claims a prop another player holds at 500, counted as
			// stolen, but not one at 1200, which sets maxScoreNeeded to 1200 for the feedback.
			if (comboScore >= maxScore[i])
			{
				newObjectsTagged.Add (i);
				SetColorOfObject(allStuntProps[i], new Color(0.5f, 1.0f, 0));
				// Retagging a prop already owned raises its maxScore and is sent to others, but
				// adds no score.
				if (!ownedByMe[i])
				{
					ownedByMe[i] = true;
					claimed++;
					if (maxScore[i] > 0)
					{
						stolen++;
					}
				}
				maxScore[i] = comboScore;		
			}
			else
			{
				if (!ownedByMe[i])
				{
					tooLowScore++;
					if (maxScore[i] > maxScoreNeeded)
					{
						maxScoreNeeded = (int) maxScore[i];
					}
				}
			}
		}
		
		// clear the objectshit
		objectsHit.Clear();
		// Both lists are cleared together, so the next combo starts with no hits and the lists
		// stay aligned.
		objectHitTime.Clear();

		
		if (claimed > 0)
		{
			currentScore += claimed;

			string feedback = Language.Get ("EVENT_TAGGED", "Game") + " " + claimed + " "+Language.Get("EVENT_TAGGED_2", "Game");

			if (stolen > 0) feedback += " (" + stolen + " " + Language.Get ("EVENT_STOLEN", "Game") + ")";
			EventGUI.SP.ShowFeedback(feedback, new Color (0.5f, 1.0f, 0), 3.0f);
			AudioManager.SP.PlaySound("tag");
			
			if (PhotonNetwork.connected)
				photonView.RPC ("ObjectsClaimed", PhotonTargets.Others, comboScore, newObjectsTagged.ToArray());
		} else {

			if (tooLowScore > 0)
			{
				EventGUI.SP.ShowFeedback(Language.Get ("EVENT_TAG_SCORENEEDED", "Game") + " " + maxScoreNeeded.ToString("N0") + " " + Language.Get("EVENT_TAG_SCORENEEDED_2", "Game"), new Color (0.95f, 0.1f, 0.1f), 4.5f);
			}

		}
	}
	
	[RPC]
	void ObjectsClaimed(int newScore, int[] propsList, PhotonMessageInfo info)
	{
		if (propsList == null) return;

		int nowStolen = 0;
		foreach (int i in propsList)
		{
			// Network indices are range-checked because they index the local arrays.
			if (i < 0 || i >= numStuntProps) continue;

			if (newScore >= maxScore[i])
			{
				// Colors change only while enabled; scores and ownership update either way.
				if (enabled)
				{
					SetColorOfObject(allStuntProps[i], new Color(0.95f, 0.1f, 0.1f));
				}
				maxScore[i] = newScore;
				
				if (ownedByMe[i])
				{
					ownedByMe[i] = false;
					nowStolen++;
				}
			}
		}
		
		if (nowStolen > 0)
		{
			currentScore -= nowStolen;
			EventGUI.SP.ShowFeedback(info.sender.name + " " + Language.Get("EVENT_STOLE", "Game") + " " + nowStolen + " " + Language.Get("EVENT_STOLE_2", "Game"), new Color(0.95f, 0.1f, 0.1f), 3.0f);
			AudioManager.SP.PlaySound("tag-stolen");
		}

	}
	
	public override void EventEnd(PhotonPlayer winner)
	{
		if (GameUtils.IsMobile()) { PlatformQualitySettings.SetMobileShader(); }
		CheckSPWin((int) currentScore);
		if (playerStunting != null)
		{
			playerStunting.EndCombo();
		}
		else
		{
			Debug.LogError("eventtag has a null playerstunting: eventend is called but eventstart was nevr called!? :S");
		}
		EventGUI.SP.SetEventText(Language.Get ("EVENT_DONE", "Game"));
		EventGUI.SP.SetEventAnnouncement(Language.Get ("EVENT_FINALSCORE", "Game") + ": " + currentScore);
		
		foreach (Transform t in allStuntProps)
		{
			SetColorOfObject(t, Color.white);
		}
		
		if (EventManager.SP.ranking == 1 && (!IsSingleplayer() || WonSingleplayer()))
		{
			AudioManager.SP.PlaySound("eventwon");
		} else {
			AudioManager.SP.PlaySound("event-done");
		}
	}

	public void SetColorOfObject(Transform objectToColorize, Color color)
	{
		// Changing sharedMaterial alters the material shared by other renderers, while materials
		// returns this renderer's own instances, so the color applies to this object only.
		objectToColorize.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("Diffuse");
		foreach (Material m in objectToColorize.GetComponent<Renderer>().materials)
		{
			m.color = color;
		}
		
	}



	void OnObjectHit(Transform newObjectHit)
	{
		if (newObjectHit.GetComponent<TerrainCollider>()) return; // dont count terrain hits, they are counteractive for stunting strategies.
		
		int newObjectIndex = allStuntProps.IndexOf(newObjectHit);
		if (newObjectIndex != -1) {
			int existingStoredIndex = objectsHit.IndexOf(newObjectIndex);
			// A repeated hit only refreshes the time, so each prop is listed once.
			if (existingStoredIndex == -1)
			{
				objectsHit.Add (newObjectIndex);
				objectHitTime.Add(Time.time);
			}
			else
			{
				objectHitTime[existingStoredIndex] = Time.time;
			}
		}
	}
	
	public override int GetPlayerReward ()
	{
		// currentScore is truncated before the integer division, so each full 5 tags earn 1000;
		// e.g. 12 gives 2000.
		int score = (int) currentScore / 5;
		return score * 1000;
	}
}
