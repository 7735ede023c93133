// The start: a console program standing in for the workstation shell (the host program that loads
// Ops in the field). It does the host's part and no more: creates the processor, the data store and
// the devices, sets them going, then hands Ops one command a line from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Elmetor.Ops;
using Elmetor.PosCore.DataStore;

namespace Shell
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int workstationId = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 1;
            var input = new CommandReader(Console.In);

            IOpsProcessor processor = OpsProcessorFactory.Create();
            var context = new ConsoleApplicationContext(input);
            processor.ApplicationContext = context;
            processor.DataStore = new DataStoreClient();
            processor.DeviceManager = new ConsoleDevices();
            processor.WorkstationID = workstationId;
            processor.Start();
            processor.Initialize();
            context.Ops = processor.OpsContext;

            OpsCommand command;
            while ((command = input.Next()) != null)
            {
                CommandResult result = processor.OpsContext.ProcessCommand(command);
                Console.WriteLine("< {0}: {1}", command.Command, result.IsSuccess ? "OK" : result.Id.ToString());
            }

            processor.Stop();
            Console.WriteLine("* stopped");
            // Like the workstation shell closing, this ends the process with the workers Ops still runs
            // (the autofire and scheduler threads).
            Environment.Exit(0);
            return 0;
        }
    }

    /// <summary>
    /// Turns input lines into commands: the OpsCommandType name, then its number, then its text.
    /// </summary>
    internal sealed class CommandReader
    {
        private readonly TextReader mReader;

        public CommandReader(TextReader reader)
        {
            mReader = reader;
        }

        public OpsCommand Next()
        {
            string line;
            while ((line = mReader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                var command = new OpsCommand((OpsCommandType)Enum.Parse(typeof(OpsCommandType), parts[0], true));
                if (parts.Length > 1)
                {
                    command.Number = long.Parse(parts[1], CultureInfo.InvariantCulture);
                }
                if (parts.Length > 2 && parts[2].StartsWith("@"))
                {
                    // A touch on a screen area: "@sender data" gives the area touched (Sender) and
                    // what was touched in it (Data, also as Text).
                    string[] touch = parts[2].Substring(1).Split(new[] { ' ' }, 2);
                    command.Sender = touch[0];
                    if (touch.Length > 1)
                    {
                        command.Data = touch[1];
                        command.Text = touch[1];
                    }
                }
                else if (parts.Length > 2)
                {
                    // A key carries its text in the field the command reads: Arguments for the
                    // commands that take arguments (tender, payment), else Text.
                    if (TakesArguments(command.Command))
                    {
                        command.Arguments = parts[2];
                    }
                    else
                    {
                        command.Text = parts[2];
                    }
                }
                return command;
            }
            return null;
        }

        private static bool TakesArguments(OpsCommandType type)
        {
            var field = typeof(OpsCommandType).GetField(type.ToString());
            var attribute = field == null ? null : (OpsCommandAttributeAttribute)Attribute.GetCustomAttribute(field, typeof(OpsCommandAttributeAttribute));
            return attribute != null
                && ((attribute.RequiredField & RequiredField.Arguments) != 0 || (attribute.AllowedField & AllowedField.Arguments) != 0)
                && (attribute.RequiredField & RequiredField.Text) == 0;
        }
    }
}
