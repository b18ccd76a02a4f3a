// The start: dotnet run --project example -- [--prefs FILE] STEP...
using System;
using System.Collections.Generic;

static class Program
{
	static int Main(string[] args)
	{
		string prefs = null;
		var steps = new List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			// --prefs takes the next argument as its file. A --prefs with nothing after it is kept
			// as a step, which Step then rejects as unknown and exits with code 2.
			if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
			else steps.Add(args[i]);
		}
		var run = new Runner(prefs, Console.WriteLine);
		try
		{
			run.Run(steps.ToArray());
		}
		catch (ArgumentException e)
		{
			Console.Error.WriteLine(e.Message);
			return 2;
		}
		run.PrintPrefs();
		return 0;
	}
}
