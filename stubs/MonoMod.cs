// Stand-in for MonoMod's HookGen, detouring through Harmony: one hook a method; a call of the
// method runs hook(orig, self), and orig runs the method's own body.
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        private static readonly Dictionary<MethodBase, Delegate> hooks = new();

        [ThreadStatic]
        private static bool callingOwnBody;

        public static void Add(MethodBase method, Delegate hook)
        {
            if (!hooks.ContainsKey(method))
                new Harmony(nameof(HookEndpointManager)).Patch(method, new HarmonyMethod(typeof(HookEndpointManager), nameof(Prefix)));
            // A second Add replaces the earlier hook; MonoMod's HookGen stacks every added hook.
            hooks[method] = hook;
        }

        public static void Remove(MethodBase method, Delegate hook)
        {
            if (hooks[method] == hook)
                hooks[method] = null;
        }

        private static bool Prefix(object __instance, MethodBase __originalMethod)
        {
            var hook = hooks[__originalMethod];
            var ownBody = callingOwnBody || hook == null;
            callingOwnBody = false;
            if (!ownBody)
            {
                Action<object> orig = self =>
                {
                    callingOwnBody = true;
                    // orig passes no arguments, so only parameterless methods work here.
                    __originalMethod.Invoke(self, null);
                };
                hook.DynamicInvoke(Delegate.CreateDelegate(hook.Method.GetParameters()[0].ParameterType, orig.Target, orig.Method), __instance);
            }
            return ownBody;
        }
    }
}
