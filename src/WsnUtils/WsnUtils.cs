/*
 * Diagnostic helpers that write to standard error: two print only when their verbose flag is true,
 * and Die prints a message, a blank line and help text, then ends the process.
 */
using System;
using System.Collections.Generic;

namespace WsnUtils
{
	abstract class WsnUtils
	{
		public static void VerbosePrint(String s, bool verbose) {
			if(verbose == true) {
				Console.Error.WriteLine(s);
			}
		}
		
		public static void VerbosePrintDictionary(String s, Dictionary<String, String> dict, bool verbose) {
			if(verbose == false) {
				return;
			}
			
			Console.Error.WriteLine(s);
			foreach(String key in dict.Keys) {
				Console.Error.WriteLine("    {0}: {1}", key, dict[key]);
			}
		}
		
		public static void Die(String s, String helpString) {
			Console.Error.WriteLine(s);
			Console.Error.WriteLine(String.Empty);
			Console.Error.WriteLine(helpString);
			// Exit code 1 signals failure to the caller, and no code after a Die call runs.
			Environment.Exit(1);
		}
	}
}
