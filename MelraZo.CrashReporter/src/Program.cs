/*
 * Reads the crash log at Log/MelraZoCrash.log under the base directory and reports its text to
 * Google Analytics as two hits: an exception event with category "Crash", then a plain exception
 * hit. Main first initializes the shared tracker with the file version of MelraZo.exe, and if that
 * fails it stops without sending anything. The -AccountSDKException argument switches the event's
 * third argument from "Cortex" to "Natasha". Every failure is written to the console instead of
 * being rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;

using Ixtelin.GoogleAnalytics.Core;
using Ixtelin.GoogleAnalytics.Core.Parameters;

using MelraZo.GoogleAnalytics;

namespace MelraZo.CrashReporter
{
	internal class Program
	{
		private static void Main(string[] args)
		{
			try
			{
				InitializeGoogle();
			}
			catch (Exception ex)
			{
				Console.WriteLine("Initialize GoogleAnalytics failed.\r\n" + ex.ToString());
				return;
			}

			bool isAccountSDKException = false;
			foreach (string s in args)
			{
				// Case-insensitive, and the flag counts at any position; the loop stops at the
				// first match.
				if (string.Equals(s, "-AccountSDKException", StringComparison.InvariantCultureIgnoreCase))
				{
					isAccountSDKException = true;
					break;
				}
			}

			try
			{
				SendUnhandleExceptionToGoogle(isAccountSDKException);
				Console.WriteLine("Send crash data to GoogleAnalytics Successed");
			}
			catch (Exception ex)
			{
				Console.WriteLine("Send data failed.\r\n" + ex.ToString());
			}
		}

		private static void InitializeGoogle()
		{
			// The relative path resolves against the current working directory, and if the file is
			// missing the exception reaches Main's catch.
			string version = FileVersionInfo.GetVersionInfo("MelraZo.exe").FileVersion;
			CortexGAHitsTracker.Instance.Initialize(version, 30);
		}

		private static void SendUnhandleExceptionToGoogle(bool isAccountSDKException)
		{
			string exceptionString = GetExceptionDescription();
			// Blocking on Result keeps the synchronous Main alive until the send finishes.
			var result = CortexGAHitsTracker.Instance.SendExceptionEventHitAsync(exceptionString, "Crash", (isAccountSDKException ? "Natasha" : "Cortex")).Result;
			if (!result.Success)
			{
				if (result.Exception != null)
					Console.WriteLine("Send exception to crash account failed.\r\n{0}", result.Exception);
				else
					Console.WriteLine("Send exception to crash account failed, unkown error.");
			}

			// This hit is still sent when the first one failed.
			result = CortexGAHitsTracker.Instance.SendExceptionHitAsync(exceptionString, BooleanFlag.True).Result;
			if (!result.Success)
			{
				if (result.Exception != null)
					Console.WriteLine("Send exception to normal account failed.\r\n{0}", result.Exception);
				else
					Console.WriteLine("Send exception to normal account failed, unkown error.");
			}
		}

		private static string GetExceptionDescription()
		{
			string exceptionDescription = string.Empty;
			string exceptionFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "MelraZoCrash.log");
			// A missing log is not an error: the description stays empty, and no hit is sent for it.
			if (!File.Exists(exceptionFile))
				return exceptionDescription;

			try
			{
				// If reading fails, the description stays empty.
				using (var sr = new StreamReader(exceptionFile, System.Text.Encoding.UTF8))
				{
					exceptionDescription = sr.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Get exception description failed.");
				Console.WriteLine(ex.ToString());
			}

			return exceptionDescription;
		}
	}
}
