using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The tests share the one scene of the stand-in engine: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TemplateTests
{
	[Fact]
	public void TemplateEventRunsItsWholeLifecycleThroughEventManager()
	{
		Program.Run(TextWriter.Null, "start _Template");
		BaseEvent started = EventManager.SP.currentEvent;
		Assert.IsType<Event__Template>(started);
		Assert.True(started.enabled);

		Program.Execute("wait 1");
		Assert.False(started.enabled);
		Assert.Null(EventManager.SP.currentEvent);
		Assert.Null(EventManager.SP.GetComponent<BaseEvent>());
	}
}

public class StuntTests
{
	[Fact]
	public void AloneTheStuntPointsBeatTheGoalAndEarnTheReward()
	{
		Program.Run(TextWriter.Null, "start Stunt", "trick 6000", "land", "trick 5000", "land", "wait 1");
		Assert.Contains(" 10,000 ", EventGUI.SP.eventText);
		Assert.EndsWith(": 119", EventGUI.SP.eventText);

		Program.Execute("trick 900");
		Program.Execute("wait 120");
		Assert.Equal(Language.Get("EVENT_DONE", "Game"), EventGUI.SP.eventText);
		Assert.Equal(Language.Get("EVENT_FINALSCORE", "Game") + ": 11,000", EventGUI.SP.eventAnnouncement);
		Assert.Null(EventGUI.SP.feedback);
		Assert.Equal(1000, GameManager.SP.money);
	}

	[Fact]
	public void TheGoalRisesOnlyOnAWin()
	{
		Program.Run(TextWriter.Null, "start Stunt", "trick 10000", "land", "wait 121", "start Stunt");
		Assert.Equal(12500, EventManager.SP.currentEvent.singlePlayerGoal);

		Program.Execute("wait 121");
		Assert.Equal(Language.Get("EVENT_LOST_SINGLEPLAYER", "Game"), EventGUI.SP.feedback);
		Assert.Equal(Color.red, EventGUI.SP.feedbackColor);
		Program.Execute("start Stunt");
		Assert.Equal(12500, EventManager.SP.currentEvent.singlePlayerGoal);
	}
}

public class RaceTests
{
	static Vector3 Position(string name) { return GameObject.Find(name).transform.position; }

	[Fact]
	public void TheRaceFollowsTheCheckpointsAndEndsWhenTheOthersFinish()
	{
		Program.Run(TextWriter.Null, "join bob", "prop bob score 0.5", "prop bob inEvent 1", "start Race", "wait 2", "cp 2");
		Assert.Equal(Position("Checkpoint1"), EventGUI.SP.indicatorTarget);
		foreach (int i in new[] { 1, 2, 3 })
		{
			Program.Execute("cp " + i);
			Assert.Equal(Position("Checkpoint" + (i + 1) % 4), EventGUI.SP.indicatorTarget);
		}
		Assert.Equal(Color.red, GameObject.Find("Checkpoint0").GetComponent<Renderer>().sharedMaterial.color);
		Assert.Equal(new Color(0.2f, 0.2f, 0.2f), GameObject.Find("Checkpoint3").GetComponent<Renderer>().sharedMaterial.color);

		Program.Execute("wait 1");
		Program.Execute("cp 0");
		Program.Execute("wait 1");
		Assert.Equal(Language.Get("EVENT_FINISHTIME", "Game") + ": 3.00", EventGUI.SP.eventAnnouncement);
		Assert.True(EventManager.SP.currentEvent.enabled);

		Program.Execute("prop bob score 9950");
		Program.Execute("wait 1");
		Assert.Null(EventManager.SP.currentEvent);
		Assert.Equal(Language.Get("EVENT_DONE", "Game"), EventGUI.SP.eventText);
		Assert.Equal(Language.Get("SCORETAB_FINISH", "Game") + "\nme 3.00\nbob 50.00", EventGUI.SP.scoreTab);
		Assert.NotNull(GameObject.Find("eventwon"));
		Assert.Equal(14000, GameManager.SP.money);
		Program.Execute("start Stunt");
		Assert.Null(EventGUI.SP.scoreTab);
	}

	[Fact]
	public void TheRaceTimesOutTwentySecondsAfterTheFirstFinish()
	{
		Program.Run(TextWriter.Null, "join bob", "prop bob score 9970", "prop bob inEvent 1", "start Race", "wait 41");
		Assert.Equal(Language.Get("EVENT_HURRYUP", "Game"), EventGUI.SP.eventAnnouncement);
		BaseEvent race = EventManager.SP.currentEvent;

		Program.Execute("wait 10");
		Assert.Equal(4500, race.currentScore);
		Assert.Null(EventManager.SP.currentEvent);
		Assert.Equal(Language.Get("SCORETAB_FINISH", "Game") + "\nbob 30.00\nme " + Language.Get("EVENT_NOFINISH", "Game"), EventGUI.SP.scoreTab);
	}

	[Fact]
	public void AloneAWinShortensTheTimeLimitAndRunningOutLoses()
	{
		Program.Run(TextWriter.Null, "start Race", "cp 1", "cp 2", "cp 3", "cp 0", "wait 1", "start Race");
		Assert.Equal(175, EventManager.SP.currentEvent.timeLeft);

		Program.Execute("wait 176");
		Assert.Equal(Language.Get("EVENT_LOST_SINGLEPLAYER", "Game"), EventGUI.SP.feedback);
	}
}

public class TagTests
{
	static Color PropColor(int i) { return GameObject.Find("prop" + i).GetComponent<Renderer>().sharedMaterial.color; }

	[Fact]
	public void PropsHitInAComboAreClaimedAndCanBeStolen()
	{
		Program.Run(TextWriter.Null, "join bob", "start Tag", "hit prop0", "hit prop1", "hit terrain", "trick 500", "land");
		BaseEvent tag = EventManager.SP.currentEvent;
		Assert.Equal(2, tag.currentScore);
		Assert.Equal(new Color(0.5f, 1.0f, 0), PropColor(1));
		Assert.Equal("ObjectsClaimed(500, [0, 1]) to Others", PhotonNetwork.sent.Last());

		Program.Execute("claim bob 900 0");
		Assert.Equal(1, tag.currentScore);
		Assert.StartsWith("bob " + Language.Get("EVENT_STOLE", "Game") + " 1 ", EventGUI.SP.feedback);
		Assert.Equal(new Color(0.95f, 0.1f, 0.1f), PropColor(0));
	}

	[Fact]
	public void AComboMustBeatThePropsBestAndAHitIsForgottenAfterFiveSeconds()
	{
		Program.Run(TextWriter.Null, "join bob", "start Tag", "claim bob 900 0", "hit prop0", "trick 100", "land");
		Assert.Contains(" 900 ", EventGUI.SP.feedback);

		Program.Execute("hit prop2");
		Program.Execute("wait 6");
		Program.Execute("trick 50");
		Program.Execute("land");
		Assert.Equal(0, EventManager.SP.currentEvent.currentScore);
		Assert.Equal(Color.white, PropColor(2));
	}
}

public class KingOfTheCrownTests
{
	static PhotonPlayer Holder() { return ((Event_KingOfTheCrown) EventManager.SP.currentEvent).currentTarget; }
	static bool Boost() { return GameManager.SP.GetPlayer().GetComponent<PlayerController>().Boost(); }

	[Fact]
	public void HittingTheHolderTakesTheCrownAndSixtySecondsWin()
	{
		Program.Run(TextWriter.Null, "join bob", "start KingOfTheCrown", "wait 3", "newtarget bob bob", "wait 3");
		Assert.Equal(GameObject.Find("bob").transform.position, EventGUI.SP.indicatorTarget);
		Program.Execute("hit bob");
		Assert.Equal(PhotonNetwork.player, Holder());
		Program.Execute("wait 1");
		Assert.False(Boost());

		Program.Execute("wait 60");
		Assert.Null(EventManager.SP.currentEvent);
		Assert.Equal(Language.Get("EVENT_WINNER_ALIVE", "Game"), EventGUI.SP.eventAnnouncement);
		Assert.Contains(Achievement.EXPLODED_BOMB, Achievements.SP.unlocked);
		Assert.NotNull(GameObject.Find("BombExplosion"));
		Assert.True(Boost());
		Assert.Equal(4000, GameManager.SP.money);
	}

	[Fact]
	public void RespawnAndLeavingPassTheCrownOn()
	{
		Program.Run(TextWriter.Null, "join bob", "start KingOfTheCrown", "wait 3", "newtarget bob me", "wait 3", "respawn");
		Assert.Equal("bob", Holder().name);

		Program.Execute("wait 3");
		Program.Execute("leave bob");
		Assert.Equal(PhotonNetwork.player, Holder());
	}

	[Fact]
	public void AClientAsksTheMasterForTheHolderAndIsAnsweredOnce()
	{
		Program.Run(TextWriter.Null, "join bob", "master bob", "start KingOfTheCrown");
		Assert.NotNull(PhotonNetwork.player.customProperties["startRequest"]);
		Program.Execute("newtarget bob bob");
		Assert.Null(PhotonNetwork.player.customProperties["startRequest"]);
		Assert.Equal("bob", Holder().name);

		Program.Run(TextWriter.Null, "join bob", "start KingOfTheCrown", "prop bob startRequest 1", "wait 1");
		Assert.Single(PhotonNetwork.sent, rpc => rpc.EndsWith(" to bob"));
	}
}
