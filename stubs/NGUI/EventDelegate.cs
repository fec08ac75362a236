// Stand-in for NGUI: a callback that a UI event (an input's submit) runs.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();
	readonly Callback mCall;

	public EventDelegate(Callback call)
	{
		mCall = call;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
			if (d.mCall != null) d.mCall();
	}
}
