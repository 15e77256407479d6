/*
 * Builds a handler for any event signature from an Action, using a dynamic method.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Security;
using UnityEngine;

public class Delegates
{
	/// <summary>
	/// Shared queue of actions filled by Make and emptied by InvokeActs.
	/// </summary>
	private static event Action Acts;

	/// <summary>
	/// Takes the queued actions, clears the queue and then invokes them. Every queued action runs
	/// once, on the first call from any generated handler.
	/// </summary>
	static void InvokeActs ()
	{
		Action act = Acts;
		Acts = null;
		act?.Invoke();
	}

	/// <summary>
	/// Queues _action and emits a static method with the event's parameter and return types. The
	/// method ignores its arguments and only calls InvokeActs. The caller must attach the returned
	/// delegate to the event itself.
	/// </summary>
	public static Delegate Make (EventInfo _eventInfo, Action _action)
	{
		var delegateType = _eventInfo.EventHandlerType;
		Acts += _action;
		var handler = new DynamicMethod(string.Empty, MethodAttributes.Public | MethodAttributes.Static
		                                , CallingConventions.Standard, GetDelegateReturnType(delegateType)
		                                , GetDelegateParameterTypes(delegateType), typeof (Delegates)
		                                , false);

		var il = handler.GetILGenerator();
		il.EmitCall(OpCodes.Call, new Action(InvokeActs).Method, null);
		il.Emit(OpCodes.Ret);
		return handler.CreateDelegate(delegateType);
	}

	/// <summary>
	/// Reads parameter types from the delegate's Invoke method. Any type not derived directly from
	/// MulticastDelegate throws.
	/// </summary>
	private static Type[] GetDelegateParameterTypes (Type d)
	{
		if (d.BaseType != typeof (MulticastDelegate))
			throw new ApplicationException("Not a delegate.");

		MethodInfo invoke = d.GetMethod("Invoke");
		if (invoke == null)
			throw new ApplicationException("Not a delegate.");

		var parameters = invoke.GetParameters();
		var typeParameters = new Type[parameters.Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			typeParameters[i] = parameters[i].ParameterType;
		}

		return typeParameters;
	}

	private static Type GetDelegateReturnType (Type d)
	{
		if (d.BaseType != typeof (MulticastDelegate))
			throw new ApplicationException("Not a delegate.");

		MethodInfo invoke = d.GetMethod("Invoke");
		if (invoke == null)
			throw new ApplicationException("Not a delegate.");

		return invoke.ReturnType;
	}
}
