// Stand-in for the device's local notifications: alarms are kept in Alarm.Registered (listed by the player's `show`).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
	public static class Alarm
	{
		public static readonly Dictionary<string, (string title, string body, DateTime fireTime)> Registered =
			new Dictionary<string, (string, string, DateTime)>();
		static Alarm() { Engine.OnReset += () => Registered.Clear(); }

		public static void Register(string id, string title, string body, DateTime fireTime)
		{
			Registered[id] = (title, body, fireTime);
			Engine.Log("[alarm] " + id + " at " + fireTime.ToString("yyyy-MM-dd HH:mm") + ": " + title + " / " + body);
		}

		public static void Unregister(string id)
		{
			if (Registered.Remove(id))
				Engine.Log("[alarm] " + id + " removed");
		}

		public static void AllUnregister()
		{
			Registered.Clear();
			Engine.Log("[alarm] all removed");
		}
	}
}
