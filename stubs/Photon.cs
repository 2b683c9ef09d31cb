// Stand-in for Photon PUN 1 (the client and the room's server): a plain in-process room of the local
// player and the remote players that the host adds. RPCs for others are recorded as sent, not delivered.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	public class Hashtable : System.Collections.Hashtable { }
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public enum PhotonTargets { Others }

public class PhotonPlayer
{
	public string name;
	public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();

	public PhotonPlayer(string name) { this.name = name; }

	// Merges the properties in; a null value removes the key.
	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable properties)
	{
		foreach (System.Collections.DictionaryEntry property in properties)
		{
			if (property.Value == null) customProperties.Remove(property.Key);
			else customProperties[property.Key] = property.Value;
		}
	}
}

public class PhotonMessageInfo
{
	public PhotonPlayer sender;
	public PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

public class PhotonView : Component
{
	public PhotonPlayer owner;

	public void RPC(string methodName, PhotonPlayer target, params object[] parameters)
	{
		if (target == PhotonNetwork.player) Receive(PhotonNetwork.player, methodName, parameters);
		else PhotonNetwork.Send(methodName, target.name, parameters);
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.Send(methodName, target.ToString(), parameters);
	}

	// Stand-in only: an RPC from sender arrives at this view's GameObject.
	public void Receive(PhotonPlayer sender, string methodName, params object[] parameters)
	{
		gameObject.Broadcast(methodName, parameters.Append(new PhotonMessageInfo(sender)).ToArray());
	}
}

public static class PhotonNetwork
{
	public static bool connected;
	public static PhotonPlayer player;
	static List<PhotonPlayer> room;
	public static List<string> sent; // stand-in only: the RPCs sent to others, for the host to print

	static PhotonNetwork() { Reset(); }

	public static PhotonPlayer[] playerList { get { return room.ToArray(); } }
	public static PhotonPlayer[] otherPlayers { get { return room.Where(p => p != player).ToArray(); } }
	public static PhotonPlayer masterClient { get { return room[0]; } }
	public static bool isMasterClient { get { return masterClient == player; } }
	public static double time { get { return 3600.0 + Time.time; } } // the server's clock started long before us

	public static void SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		room.Remove(masterClientPlayer);
		room.Insert(0, masterClientPlayer);
	}

	public static void Disconnect()
	{
		room.RemoveAll(p => p != player);
		connected = false;
		SendToAll("OnDisconnectedFromPhoton", null);
	}

	// Stand-in only: a fresh room that holds just the local player, not connected.
	public static void Reset()
	{
		connected = false;
		player = new PhotonPlayer("me");
		room = new List<PhotonPlayer> { player };
		sent = new List<string>();
	}

	// Stand-in only: a remote player joins the room.
	public static PhotonPlayer Join(string name)
	{
		var newPlayer = new PhotonPlayer(name);
		room.Add(newPlayer);
		connected = true;
		return newPlayer;
	}

	// Stand-in only: a remote player leaves the room.
	public static void Leave(PhotonPlayer otherPlayer)
	{
		room.Remove(otherPlayer);
		SendToAll("OnPhotonPlayerDisconnected", otherPlayer);
	}

	static void SendToAll(string methodName, object value)
	{
		foreach (var behaviour in Object.FindObjectsOfType<UnityEngine.MonoBehaviour>()) Engine.Call(behaviour, methodName, value);
	}

	internal static void Send(string methodName, string target, object[] parameters)
	{
		sent.Add(methodName + "(" + string.Join(", ", parameters.Select(Format)) + ") to " + target);
	}

	static string Format(object value)
	{
		if (value is PhotonPlayer p) return p.name;
		if (value is int[] list) return "[" + string.Join(", ", list) + "]";
		return value == null ? "null" : value.ToString();
	}
}

public static class PhotonExtensions
{
	public static PhotonView GetPhotonView(this GameObject gameObject) { return gameObject.GetComponent<PhotonView>(); }
}
