// Stand-in for the outside services the scripts report to (UnityEngine.Analytics; Steamworks and the
// global SteamManager helper script): nothing leaves the process; events and callbacks are kept for the host.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class AnalyticsEvent
    {
        // Host-readable: each event's name and a copy of its parameters, in order.
        public static List<KeyValuePair<string, Dictionary<string, object>>> Events { get; } =
            new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            Dictionary<string, object> copy = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            Events.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, copy));
            return AnalyticsResult.Ok;
        }

        internal static void Reset() { Events.Clear(); }
    }
}

namespace Steamworks
{
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate func;

        Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> c = new Callback<T>(func);
            CallbackRegistry.Handlers.Add(c);
            return c;
        }

        internal void Run(T value) { func(value); }
    }

    internal static class CallbackRegistry
    {
        internal static readonly List<object> Handlers = new List<object>();
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }
}

public class SteamManager : MonoBehaviour
{
    public static bool Initialized { get; private set; }

    // Host-side: mark the client running (or not).
    public static void SetRunning(bool running) { Initialized = running; }

    // Host-side: run every registered Callback<T> handler with value.
    public static void Raise<T>(T value)
    {
        foreach (object h in Steamworks.CallbackRegistry.Handlers.ToArray())
            if (h is Steamworks.Callback<T> c) c.Run(value);
    }

    internal static void Reset()
    {
        Initialized = false;
        Steamworks.CallbackRegistry.Handlers.Clear();
    }
}
