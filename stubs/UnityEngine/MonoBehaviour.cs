// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts. The player (Player.cs) calls
// their Awake, OnEnable, Start, Update, ... by reflection, as Unity does; coroutines and Invoke run on its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableSent;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.Call(this, methodName, value, false) as IEnumerator;
			if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Coroutine.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Coroutine.Stop(this, c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutine.Stop(this, c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Coroutine.Stop(this, c => c == routine); }
		public void StopAllCoroutines() { Coroutine.Stop(this, c => true); }

		/// <summary>Calls the method by name after time seconds of game time.</summary>
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Player.invokes.Add(new Player.Invocation { owner = this, methodName = methodName, due = Time.time + time, repeatRate = repeatRate });
		}
		public void CancelInvoke() { Player.invokes.RemoveAll(i => i.owner == (object)this); }
		public void CancelInvoke(string methodName) { Player.invokes.RemoveAll(i => i.owner == (object)this && i.methodName == methodName); }
		public bool IsInvoking() { return Player.invokes.Exists(i => i.owner == (object)this); }
		public bool IsInvoking(string methodName) { return Player.invokes.Exists(i => i.owner == (object)this && i.methodName == methodName); }
	}

	/// <summary>Finds and calls a script's methods by name, from its own class up through its base classes.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) list.Add(m);
			return cache[(type, name)] = list.ToArray();
		}

		/// <summary>Calls the method with the value if it takes one, else without. Returns what it returns.</summary>
		internal static object Call(MonoBehaviour target, string name, object value, bool logMissing)
		{
			foreach (MethodInfo m in Find(target.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)) continue;
				if (ps.Length == 1 && value == null && ps[0].ParameterType.IsValueType) continue;
				return Invoke(target, m, ps.Length == 0 ? null : new object[] { value });
			}
			if (logMissing) Debug.LogError("Trying to call method " + target.GetType().Name + "." + name + " that couldn't be found.");
			return null;
		}

		/// <summary>SendMessage: true when the script has the method. A coroutine method runs as a coroutine.</summary>
		internal static bool Send(MonoBehaviour target, string name, object value)
		{
			if (Find(target.GetType(), name).Length == 0) return false;
			if (Call(target, name, value, false) is IEnumerator routine) target.StartCoroutine(routine);
			return true;
		}

		/// <summary>A life-cycle message: only the method without parameters (or with the one given).</summary>
		internal static object Life(MonoBehaviour target, string name, params object[] args)
		{
			foreach (MethodInfo m in Find(target.GetType(), name))
				if (m.GetParameters().Length == args.Length) return Invoke(target, m, args.Length == 0 ? null : args);
			return null;
		}

		internal static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name).Length > 0; }

		/// <summary>An exception in a script is logged and the player goes on, as in Unity.</summary>
		static object Invoke(MonoBehaviour target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}
	}
}
