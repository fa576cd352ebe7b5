using System.Collections.Generic;

/// <summary>
/// A named state of a Timeline and the actions it runs, in order.
/// </summary>
[System.Serializable]
public class TimelineState
{
	public string name;
	public List<TimelineComponent> actions = new List<TimelineComponent>();

	public TimelineState(string name)
	{
		this.name = name;
	}

	/// <summary>
	/// Adds the action before the given one, or last when there is none.
	/// </summary>
	public void AddAction(TimelineComponent action, TimelineComponent before)
	{
		int index = before != null ? actions.IndexOf(before) : -1;
		if (index < 0)
		{
			actions.Add(action);
		}
		else
		{
			actions.Insert(index, action);
		}
	}
}
