using System;
using System.Collections.Generic;

/// <summary>
/// Hands each published event to the handlers subscribed to its type, in the order they subscribed.
/// </summary>
public class Eventbus {
    private readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

    public static Eventbus Instance { get; } = new Eventbus();

    public void Suscribe<T>(Action<object, T> handler) {
        if (!handlers.TryGetValue(typeof(T), out var list)) {
            handlers[typeof(T)] = list = new List<Delegate>();
        }

        list.Add(handler);
    }

    public void Publish<T>(object sender, T e) {
        if (handlers.TryGetValue(typeof(T), out var list)) {
            // Handlers of components that were destroyed, as on a scene load, no longer run.
            foreach (Action<object, T> handler in list.ToArray()) {
                if (handler.Target is UnityEngine.Object owner && !owner) continue;
                handler(sender, e);
            }
        }
    }
}
