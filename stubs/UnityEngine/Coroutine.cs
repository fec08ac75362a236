// Stand-in for the Unity engine: coroutines and what they yield. A coroutine runs at once up to its first
// yield, then the player resumes it on later frames when what it waits for is done: null (next frame),
// WaitForSeconds (game time), WaitForEndOfFrame, a nested Coroutine or IEnumerator, WWW, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator routine;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		// what it waits for
		int readyFrame;
		float readyTime;
		bool endOfFrame;
		Func<bool> until;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			c.stack.Push(routine);
			running.Add(c);
			c.Step();
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in running.ToArray())
				if (c.owner == (object)owner && match(c)) c.done = true;
			running.RemoveAll(c => c.done);
		}

		/// <summary>Resumes the coroutines whose wait is over (the end-of-frame ones in that phase).</summary>
		internal static void RunAll(bool endOfFramePhase)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (c.endOfFrame != endOfFramePhase || Time.frameCount < c.readyFrame) continue;
				if (Time.time < c.readyTime || (c.until != null && !c.until())) continue;
				c.Step();
			}
			running.RemoveAll(c => c.done);
		}

		void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); done = true; return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				Wait(y);
				return;
			}
		}

		void Wait(object y)
		{
			readyFrame = Time.frameCount + 1;
			readyTime = 0f;
			endOfFrame = false;
			until = null;
			switch (y)
			{
				case WaitForSeconds w: readyTime = Time.time + w.seconds; break;
				case WaitForEndOfFrame _: endOfFrame = true; readyFrame = Player.inEndOfFrame ? Time.frameCount + 1 : Time.frameCount; break;
				case Coroutine other: until = () => other.done; break;
				case WWW www: until = () => www.isDone; break;
				case AsyncOperation op: until = () => op.isDone; break;
			}
		}
	}

	/// <summary>An operation that finishes later: a scene loading, a web request sent.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> finished;
		public bool isDone { get { return finished(); } }
		public float progress { get { return isDone ? 1f : 0f; } }
	}
}
