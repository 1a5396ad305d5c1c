// Stand-in for the native platform bridge: a native alert prints and waits for the player's `answer yes|no`.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
	public static class Platform
	{
		static readonly Stack<(bool hasCancel, Action<bool> callback)> pending = new Stack<(bool, Action<bool>)>();
		static Platform() { Engine.OnReset += () => pending.Clear(); }

		public static void Init() { }

		public static void SystemAlert(string title, string message, string okText, string cancelText, Action<bool> callback)
		{
			Engine.Log("[alert] " + title + ": " + message + " [" + okText + (cancelText == null ? "" : "/" + cancelText) + "]");
			pending.Push((cancelText != null, callback));
		}

		// Answers the newest open alert, which covers the others; one without a cancel button can only be confirmed.
		public static void Answer(bool yes)
		{
			if (pending.Count == 0)
			{
				Engine.Log("[alert] no alert open");
				return;
			}
			var alert = pending.Pop();
			if (alert.callback != null)
				alert.callback(yes || !alert.hasCancel);
		}
	}
}
