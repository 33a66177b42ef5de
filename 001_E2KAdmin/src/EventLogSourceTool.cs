using System;
using System.Diagnostics;
namespace E2KAdmin
{
	class EventLogSourceTool
	{
		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				int myevent = 0;
				if (args.Length >= 3)
				{
					// A non-numeric third argument throws here, and the catch below reports it,
					// so no command runs.
					myevent = int.Parse(args[2]);
				}
				if (args[1].Equals("-Create"))
				{
					if (!EventLog.SourceExists(args[0]))
					{
						EventLog.CreateEventSource(args[0], "Application");
					}
					EventLog.SourceExists(args[0]);
				}
				if (args[1].Equals("-Delete"))
				{
					if (EventLog.SourceExists(args[0]))
					{
						EventLog.DeleteEventSource(args[0]);
					}
					EventLog.SourceExists(args[0]);
				}
				if (args[1].Equals("-Info"))
				{
					// Arguments are source, command, event number, message; fewer than four throws,
					// nothing is written and the catch below reports it.
					EventLog.WriteEntry(args[0],args[3],EventLogEntryType.Information,myevent);
				}
				if (args[1].Equals("-Error"))
				{
					EventLog.WriteEntry(args[0],args[3],EventLogEntryType.Error,myevent);
				}
			}
			catch(Exception e)
			{
				Console.Error.WriteLine(e.Message);
				Environment.ExitCode = 1;
			}
		}
	}
}
