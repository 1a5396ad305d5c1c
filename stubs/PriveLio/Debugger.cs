// Replacement for the framework's debugger: a failed assert prints "[assert] ..." and never throws.
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PriveLio.Diagnostics
{
	public static class Debugger
	{
		public static void Assert(bool condition, string message = null, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
		{
			if (!condition)
				Engine.Log("[assert] " + Path.GetFileName(file) + ":" + line + (message == null ? "" : " " + message));
		}

		public static void Log(string message) { Debug.Log(message); }
	}
}
