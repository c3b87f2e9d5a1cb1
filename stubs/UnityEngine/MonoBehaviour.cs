// Stand-in for Unity's MonoBehaviour and coroutines: not Unity's code. Awake, Start and Update are
// found by name and called by the engine loop (EngineHost), as Unity does, so this class declares
// none of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			c.Step();
			if (!c.done) EngineHost.coroutines.Add(c);
			return c;
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		/// <summary>Calls the named method after time seconds (a coroutine method is not run, as in Unity).</summary>
		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add(new EngineHost.Invocation { target = this, method = methodName, at = Time.time + time });
		}

		internal override Component CloneFor(GameObject go)
		{
			MonoBehaviour c = (MonoBehaviour)base.CloneFor(go);
			c.started = false;
			return c;
		}

		internal MethodInfo Message(string name)
		{
			for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) return m;
			}
			return null;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>A running coroutine: a stack of iterators (a yielded IEnumerator runs nested).</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object waitingFor;
		float waitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready()
		{
			if (waitingFor is WWW www) return www.isDone;
			if (waitingFor is Coroutine c) return c.done;
			if (waitingFor is WaitForSeconds) return Time.time >= waitUntil;
			return true;
		}

		internal void Step()
		{
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					break;
				}
				if (!more) { stack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator nested) { stack.Push(nested); continue; }
				waitingFor = current;
				if (current is WaitForSeconds w) waitUntil = Time.time + w.seconds;
				return;
			}
			stack.Clear();
			done = true;
		}
	}
}
