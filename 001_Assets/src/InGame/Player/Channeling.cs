using UnityEngine;
using System.Collections;

public delegate void CraftingEvent(bool successful);

/// <summary>
/// Channeling: the player has to stand still for the channel time to harvest or craft. When the time is up, or as
/// soon as the player moves, craftingEvent tells whether the channeling succeeded.
/// </summary>
public class Channeling : MonoBehaviour
{
	public static event CraftingEvent craftingEvent;

	// how far the player may move before the channeling breaks
	public float maxMovement = 0.1f;

	private Player channelingPlayer;
	private float channelTime;

	public void ChannelingSetup(float time, Player p)
	{
		channelingPlayer = p;
		channelTime = time;
		StopCoroutine("Channel");
		StartCoroutine("Channel");
	}

	private IEnumerator Channel()
	{
		Vector3 startPosition = channelingPlayer.transform.position;
		float startTime = Time.time;

		while (Time.time - startTime < channelTime)
		{
			yield return null;
			if ((channelingPlayer.transform.position - startPosition).sqrMagnitude > maxMovement * maxMovement)
			{
				Finish(false);
				yield break;
			}
		}
		Finish(true);
	}

	private void Finish(bool successful)
	{
		if (craftingEvent != null)
		{
			craftingEvent(successful);
		}
	}
}
