// Stand-in for NGUI: EventDelegate, a handler wired to a widget event (a script's method by name, as the inspector wires it).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public bool Execute()
	{
		// Only parameterless methods; NGUI delegates can also pass parameters.
		MethodInfo m = target == null ? null : target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		if (m == null)
		{
			return false;
		}
		try
		{
			m.Invoke(target, null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list != null)
		{
			foreach (EventDelegate d in list.ToArray())
			{
				d.Execute();
			}
		}
	}
}
