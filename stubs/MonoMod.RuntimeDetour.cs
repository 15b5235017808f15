// A small working replacement for MonoMod.RuntimeDetour, which is not served here: HookEndpointManager
// detours a method through Lib.Harmony. While a hook is added, every call of the method runs the
// hook delegate with orig (a delegate that runs what lies below it) and self, then the arguments.
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace MonoMod.RuntimeDetour.HookGen
{
	public static class HookEndpointManager
	{
		private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour.HookGen");
		private static readonly MethodInfo prefix = typeof(HookEndpointManager).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static);
		private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();
		// Set while orig runs the method itself, so that the prefix lets that one call through.
		[ThreadStatic] private static MethodBase runningOriginal;

		public static void Add(MethodBase method, Delegate hookDelegate)
		{
			if (!hooks.TryGetValue(method, out List<Delegate> methodHooks))
			{
				hooks[method] = methodHooks = new List<Delegate>();
				harmony.Patch(method, new HarmonyMethod(prefix));
			}
			methodHooks.Add(hookDelegate);
		}

		// A delegate equal to the added one (same method and target) takes it off; with no hook
		// left, the method is restored.
		public static void Remove(MethodBase method, Delegate hookDelegate)
		{
			if (!hooks.TryGetValue(method, out List<Delegate> methodHooks) || !methodHooks.Remove(hookDelegate))
				return;
			if (methodHooks.Count == 0)
			{
				hooks.Remove(method);
				harmony.Unpatch(method, prefix);
			}
		}

		private static bool Prefix(MethodBase __originalMethod, object __instance, object[] __args)
		{
			if (runningOriginal == __originalMethod)
			{
				runningOriginal = null;
				return true;
			}
			Run(__originalMethod, hooks[__originalMethod].Count - 1, __instance, __args);
			return false;
		}

		// Runs the hook at this index, the last added outermost; below the first hook is the method.
		private static void Run(MethodBase method, int index, object self, object[] args)
		{
			try
			{
				if (index < 0)
				{
					runningOriginal = method;
					method.Invoke(self, args);
					return;
				}
				Delegate hook = hooks[method][index];
				hook.DynamicInvoke(new[] { Orig(hook, method, index - 1), self }.Concat(args).ToArray());
			}
			catch (TargetInvocationException ex)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}

		// orig has the type of the hook's first parameter and runs Run one level down.
		private static Delegate Orig(Delegate hook, MethodBase method, int index)
		{
			Type origType = hook.GetType().GetMethod("Invoke").GetParameters()[0].ParameterType;
			ParameterExpression[] parameters = origType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
			Expression run = Expression.Call(typeof(HookEndpointManager).GetMethod(nameof(Run), BindingFlags.NonPublic | BindingFlags.Static),
				Expression.Constant(method, typeof(MethodBase)), Expression.Constant(index), Expression.Convert(parameters[0], typeof(object)),
				Expression.NewArrayInit(typeof(object), parameters.Skip(1).Select(p => Expression.Convert(p, typeof(object)))));
			return Expression.Lambda(origType, run, parameters).Compile();
		}
	}
}
