// The start: does the host's part. Builds the scene Unity would load, runs each command typed on
// standard input (one a line) through the game's own code, and prints the HUD and the RPCs sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	/// <summary>
	/// Set by Run and used by Execute and PrintHud, so Run must be called before Execute is used on
	/// its own.
	/// </summary>
	static TextWriter output;
	/// <summary>
	/// Count of PhotonNetwork.sent entries already printed, so each HUD print shows only the RPCs
	/// sent since the previous command; BuildScene sets it back to 0.
	/// </summary>
	static int rpcsPrinted;

	public static void Main()
	{
		Run(Console.Out, Lines());
	}

	static IEnumerable<string> Lines()
	{
		// Yields standard input lazily, one command per line, until ReadLine returns null at end
		// of input.
		string line;
		while ((line = Console.ReadLine()) != null) yield return line;
	}

	// A fresh scene, then each command.
	public static void Run(TextWriter writer, params IEnumerable<string> commands)
	{
		output = writer;
		// BuildScene resets Engine and PhotonNetwork first, so every Run starts with no earlier
		// objects, players or RPCs.
		BuildScene();
		foreach (string command in commands) Execute(command);
	}

	static void BuildScene()
	{
		Engine.Reset();
		PhotonNetwork.Reset();
		rpcsPrinted = 0;

		var game = new GameObject("Game");
		// This is the view Execute takes from EventManager.SP to feed in the claim and newtarget
		// RPCs.
		game.AddComponent<PhotonView>();
		game.AddComponent<EventGUI>();
		game.AddComponent<EventManager>();
		game.AddComponent<GameManager>();
		game.AddComponent<AudioManager>();
		game.AddComponent<EffectsManager>();
		game.AddComponent<Achievements>();
		// AddCar spaces cars 10 units apart on x by player count, so with one player this local
		// car sits at x 0.
		AddCar(PhotonNetwork.player);

		var track = new RaceCheckpoint[4];
		var checkpointMaterial = new Material(); // one asset for all, as in the checkpoint prefab
		for (int i = 0; i < track.Length; i++)
		{
			var checkpoint = new GameObject("Checkpoint" + i);
			// Checkpoints stand at x 0, 100, 200 and 300.
			checkpoint.transform.position = new Vector3(100 * i, 0, 20);
			checkpoint.AddComponent<Renderer>().sharedMaterial = checkpointMaterial;
			track[i] = checkpoint.AddComponent<RaceCheckpoint>();
		}
		for (int i = 0; i < track.Length; i++)
		{
			// Next is i+1 and prev is i+3 mod 4, which is i-1, so checkpoint 0 has next 1 and prev
			// 3, closing the ring.
			track[i].nextCheckpoint = track[(i + 1) % track.Length];
			track[i].prevCheckpoint = track[(i + 3) % track.Length];
		}
		track[0].firstCheckpoint = true;
		// Only one track, and GetRaceFirstCheckpoint uses Abs(selectedRaceTrack)-1, so both 1 and
		// -1 pick index 0.
		EventManager.SP.raceTracks = new[] { track[0] };

		EventManager.SP.stuntObjectsRoot = new GameObject("StuntProps");
		for (int i = 0; i < 3; i++)
		{
			var prop = new GameObject("prop" + i);
			prop.transform.parent = EventManager.SP.stuntObjectsRoot.transform;
			prop.transform.position = new Vector3(50 * i, 0, -50);
			prop.AddComponent<Renderer>();
		}
		new GameObject("terrain").AddComponent<TerrainCollider>();
	}

	static void AddCar(PhotonPlayer owner)
	{
		var car = new GameObject(owner.name);
		// x is 10 times one less than the number of players at the time of the call.
		car.transform.position = new Vector3(10 * (PhotonNetwork.playerList.Length - 1), 0, 0);
		car.AddComponent<PhotonView>().owner = owner;
		car.AddComponent<PlayerController>();
		car.AddComponent<VehicleStunting>();
		car.AddComponent<Collider>();
	}

	static PhotonPlayer Player(string name)
	{
		// First throws when no player has that name, so leave, master, prop, claim and newtarget
		// need a name that is present.
		return PhotonNetwork.playerList.First(p => p.name == name);
	}

	public static void Execute(string command)
	{
		// Repeated spaces are dropped, and a blank line does nothing and prints nothing.
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		GameObject car = GameManager.SP.GetPlayer();
		PhotonView view = EventManager.SP.GetComponent<PhotonView>();
		output.WriteLine("> " + command);
		switch (words[0])
		{
			case "join": AddCar(PhotonNetwork.Join(words[1])); break;
			case "leave":
				// The car carries its owner's name from AddCar, which is how Find locates it.
				Object.Destroy(GameObject.Find(words[1]));
				PhotonNetwork.Leave(Player(words[1]));
				break;
			case "master": PhotonNetwork.SetMasterClient(Player(words[1])); break;
			case "disconnect":
				// Only other players' cars are destroyed; the local car stays.
				foreach (PhotonPlayer p in PhotonNetwork.otherPlayers) Object.Destroy(GameObject.Find(p.name));
				PhotonNetwork.Disconnect();
				break;
			case "start":
				// The track defaults to 1 without a third word; "start Race -1" gives -1.
				EventManager.SP.selectedRaceTrack = words.Length > 2 ? int.Parse(words[2]) : 1;
				EventManager.SP.StartEvent(words[1]);
				break;
			case "wait":
				// Seconds become whole frames by truncation: 0.5 seconds at a frame time of 0.02
				// runs 25 frames, and anything under one frame runs none.
				for (int frames = (int) (float.Parse(words[1]) / Engine.FrameTime); frames > 0; frames--) Engine.RunFrame();
				break;
			case "trick": car.GetComponent<VehicleStunting>().AddTrick(int.Parse(words[1])); break;
			case "land": car.GetComponent<VehicleStunting>().EndCombo(); break;
			case "hit": car.SendMessage("OnCollisionEnter", new Collision(GameObject.Find(words[1]))); break;
			// The word is appended to "Checkpoint", and the car's Collider reaches
			// RaceCheckpoint.OnTriggerEnter, which reacts only to the local car.
			case "cp": GameObject.Find("Checkpoint" + words[1]).SendMessage("OnTriggerEnter", car.GetComponent<Collider>()); break;
			case "boost": output.WriteLine(car.GetComponent<PlayerController>().Boost() ? "boost!" : "no boost"); break;
			case "respawn": car.GetComponent<PlayerController>().Respawn(); break;
			case "prop":
				var properties = new ExitGames.Client.Photon.Hashtable();
				// The value is always a float, the type EventGUI and ranking cast scores to.
				properties[words[2]] = float.Parse(words[3]);
				Player(words[1]).SetCustomProperties(properties);
				break;
			// Words after the third are the claimed ids: "claim Bob 2 5 7" sends 2 and the array
			// [5, 7].
			case "claim": view.Receive(Player(words[1]), "ObjectsClaimed", int.Parse(words[2]), words.Skip(3).Select(int.Parse).ToArray()); break;
			case "newtarget": view.Receive(Player(words[1]), "NewTarget", Player(words[2])); break;
			// Returning skips PrintHud, so an unknown command prints only this line.
			default: output.WriteLine("unknown command: " + words[0]); return;
		}
		PrintHud();
	}

	static void PrintHud()
	{
		EventGUI gui = EventGUI.SP;
		BaseEvent currentEvent = EventManager.SP.currentEvent;
		// "(ended)" marks an event that has disabled itself but that EventManager.Update has not
		// yet removed.
		Show("event", currentEvent == null ? "none" : currentEvent.GetType().Name + (currentEvent.enabled ? "" : " (ended)"));
		Show("text", gui.eventText);
		Show("announcement", gui.eventAnnouncement);
		Show("feedback", gui.feedback == null ? null : gui.feedback + " " + gui.feedbackColor);
		Show("score tab", gui.scoreTab == null ? null : gui.scoreTab.Replace("\n", " | "));
		Show("indicator", gui.indicatorTarget.magnitude == 0 ? null : gui.indicatorTarget.ToString());
		// Lists only renderers whose material is not plain white, such as recoloured checkpoints.
		Show("colours", string.Join(", ", Object.FindObjectsOfType<Renderer>().Where(r => !r.sharedMaterial.color.Equals(Color.white)).Select(r => r.name + " " + r.sharedMaterial.color)));
		Show("money", GameManager.SP.money.ToString());
		Show("achievements", string.Join(", ", Achievements.SP.unlocked));
		Show("my properties", string.Join(", ", PhotonNetwork.player.customProperties.Keys.Cast<object>().Select(key => key + "=" + PhotonNetwork.player.customProperties[key])));
		foreach (string rpc in PhotonNetwork.sent.Skip(rpcsPrinted)) Show("sent", rpc);
		// Records how far the list has been printed, so the next HUD starts after these.
		rpcsPrinted = PhotonNetwork.sent.Count;
	}

	static void Show(string label, string value)
	{
		// A null or empty value hides the whole line.
		if (!string.IsNullOrEmpty(value)) output.WriteLine("  " + label + ": " + value);
	}
}
