/*
 * Skeleton event with empty hooks whose end passes a fixed score of 1 to CheckSPWin.
 */
using UnityEngine;

public class Event__Template : BaseEvent {
	
	public override void EventStart()
	{
	}
	
	public override void EventFixedUpdate ()
	{
	}
	
	public override void EventUpdate ()
	{
	}
	
	public override void EventEnd (PhotonPlayer winner)
	{
		CheckSPWin(1);
	}
	
}
