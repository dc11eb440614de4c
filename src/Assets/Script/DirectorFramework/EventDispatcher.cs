/*
 * A single shared dispatcher maps each event name to one multicast delegate. Adding combines a
 * handler into it and removing takes it out. Dispatching calls every handler under that name, in
 * the order they were added.
 */
using System;
using System.Collections.Generic;

namespace RUI.DirectorFramework {
	public class EventDispatcher {
		public static readonly EventDispatcher Instance = new EventDispatcher();

		Dictionary<string, Action<EventArgs>> handlers = new Dictionary<string, Action<EventArgs>>();

		public void AddEventHandler(string name, Action<EventArgs> handler)
		{
			Action<EventArgs> current;
			handlers.TryGetValue(name, out current);
			handlers[name] = current + handler;
		}

		public void RemoveEventHandler(string name, Action<EventArgs> handler)
		{
			// A name never added throws KeyNotFoundException here, and removing the last handler
			// leaves null, which Dispatch skips.
			handlers[name] -= handler;
		}

		public void Dispatch(string name)
		{
			Dispatch(name, EventArgs.Empty);
		}

		public void Dispatch(string name, EventArgs args)
		{
			Action<EventArgs> handler;
			if (handlers.TryGetValue(name, out handler) && handler != null) handler(args);
		}
	}
}
