// Stand-in for BepInEx and for MonoMod's detours with its generated On.* hook events, not their code.
using System;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Version is kept as text here, while BepInEx parses it into a System.Version.
        /// </summary>
        public string GUID, Name, Version;

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    /// <summary>
    /// This class is empty here, whereas BepInEx's BaseUnityPlugin is a Unity MonoBehaviour that
    /// also gives the plug-in its Logger and Config.
    /// </summary>
    public abstract class BaseUnityPlugin
    {
    }
}

namespace MonoMod.RuntimeDetour
{
    public static class HookChain
    {
        // Wraps original in each hook, the last added outermost, so that each gets orig.
        public static T Build<T>(Delegate hooks, T original, Func<Delegate, T, T> wrap)
        {
            foreach (Delegate hook in hooks?.GetInvocationList() ?? new Delegate[0])
                original = wrap(hook, original);
            return original;
        }
    }
}

namespace On
{
    using MonoMod.RuntimeDetour;

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;

        internal static void Run(global::RainWorld self, orig_OnModsInit original) =>
            HookChain.Build(OnModsInit, original, (hook, next) => s => ((hook_OnModsInit)hook)(next, s))(self);
    }

    public static class RoomCamera
    {
        public delegate void orig_ChangeRoom(global::RoomCamera self, global::Room newRoom, int cameraPosition);
        public delegate void hook_ChangeRoom(orig_ChangeRoom orig, global::RoomCamera self, global::Room newRoom, int cameraPosition);
        public static event hook_ChangeRoom ChangeRoom;

        internal static void Run(global::RoomCamera self, global::Room newRoom, int cameraPosition, orig_ChangeRoom original) =>
            HookChain.Build(ChangeRoom, original, (hook, next) => (s, r, c) => ((hook_ChangeRoom)hook)(next, s, r, c))(self, newRoom, cameraPosition);
    }
}
