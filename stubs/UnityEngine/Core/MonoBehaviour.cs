// Stand-in for the engine's MonoBehaviour (UnityEngine): the lifecycle messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool enableCalled;
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName);
			// A missing method throws here; Unity logs an error that the coroutine could not be
			// started and goes on.
			if (m == null)
				throw new MissingMethodException(GetType().Name, methodName);
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			var co = new Coroutine(this, routine, methodName);
			coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in coroutines.Where(c => c.methodName == methodName).ToArray())
				co.Stop();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in coroutines.Where(c => c.root == routine).ToArray())
				co.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
				co.Stop();
		}

		internal void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.Ready(endOfFrame))
					co.Step();
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	/// <summary>A running coroutine; yielding it waits until it ends.</summary>
	public sealed class Coroutine
	{
		readonly MonoBehaviour _owner;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal readonly IEnumerator root;
		internal readonly string methodName;
		internal bool done;
		object _waitFor;
		int _frame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			_owner = owner;
			root = routine;
			this.methodName = methodName;
			_stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			_owner.coroutines.Remove(this);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (_waitFor is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || _frame == Time.frameCount)
				return false;
			if (_waitFor is WaitForSeconds)
				return Time.time >= ((WaitForSeconds)_waitFor).until;
			if (_waitFor is Coroutine)
				return ((Coroutine)_waitFor).done;
			if (_waitFor is WWW)
				return ((WWW)_waitFor).isDone;
			return true;
		}

		internal void Step()
		{
			_frame = Time.frameCount;
			while (!done)
			{
				IEnumerator top = _stack.Peek();
				if (!top.MoveNext())
				{
					_stack.Pop();
					if (_stack.Count == 0)
					{
						Stop();
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					_stack.Push((IEnumerator)y);
					continue;
				}
				if (y is WaitForSeconds)
					((WaitForSeconds)y).until = Time.time + ((WaitForSeconds)y).seconds;
				_waitFor = y;
				return;
			}
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		internal float until;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}
}
