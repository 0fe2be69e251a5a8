// Stand-in for Unity's UnityEvent (UnityEngine.Events) and the editor's UnityEventTools, with which
// a scene's persistent listeners are wired. Persistent listeners name a target and a method, so a
// copy made by Instantiate calls the target's clone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal List<(Object target, MethodInfo method, object[] args)> persistent = new List<(Object, MethodInfo, object[])>();

		internal UnityEventBase CloneWith(Func<Object, Object> remap)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			copy.persistent = persistent.Select(p => (remap(p.target), p.method, p.args)).ToList();
			return copy;
		}

		protected void InvokePersistent()
		{
			foreach (var p in persistent.ToList())
				if (p.target)
				{
					try { p.method.Invoke(p.target, p.args); }
					catch (TargetInvocationException e) { EngineHost.ReportException(e.InnerException); }
				}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke()
		{
			InvokePersistent();
			foreach (var l in listeners.ToList()) l();
		}
	}
}

namespace UnityEditor.Events
{
	using UnityEngine.Events;

	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEventBase unityEvent, UnityAction call)
		{
			unityEvent.persistent.Add(((Object)call.Target, call.Method, null));
		}

		public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument)
		{
			unityEvent.persistent.Add(((Object)call.Target, call.Method, new object[] { argument }));
		}

		public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : Object
		{
			unityEvent.persistent.Add(((Object)call.Target, call.Method, new object[] { argument }));
		}
	}
}
