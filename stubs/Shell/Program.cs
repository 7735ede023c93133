// The start: a console program standing in for the workstation shell (the host program that loads
// Ops in the field). It does the host's part and no more: creates the processor, the data store and
// the devices, sets them going, then hands Ops one command a line from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Elmetor.Ops;
using Elmetor.PosCore.DataStore;

namespace Shell
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int workstationId = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 1;
            // The workstation's registry, as Windows 8.1 holds it (Registry/ beside the program): Mono reads it as the
            // machine's.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Registry"));
            var input = new CommandReader(Console.In);
            // The host's dispatcher on this, the command thread: work handed to it runs before the next line is read.
            input.Dispatcher = new CommandThreadDispatcher();
            SynchronizationContext.SetSynchronizationContext(input.Dispatcher);

            IOpsProcessor processor = OpsProcessorFactory.Create();
            var context = new ConsoleApplicationContext(input);
            processor.ApplicationContext = context;
            processor.DataStore = new DataStoreClient();
            processor.DeviceManager = new ConsoleDevices();
            processor.WorkstationID = workstationId;
            processor.Start();
            processor.Initialize();
            context.Ops = processor.OpsContext;
            input.Touch = context.Touch;
            // The host's screens are up: Ops may now change pages.
            processor.OpsContext.ProcessCommand(new OpsCommand(OpsCommandType.UIReady));

            OpsCommand command;
            while ((command = input.Next()) != null)
            {
                CommandResult result = RunOnOrdersScreen((OpsProcessor)processor, command)
                    ?? processor.OpsContext.ProcessCommand(command);
                Console.WriteLine("< {0}: {1}", command.Command, ConsoleApplicationContext.Printed(result));
            }

            processor.Stop();
            Console.WriteLine("* stopped");
            // Like the workstation shell closing, this ends the process with the workers Ops still runs
            // (the autofire and scheduler threads).
            Environment.Exit(0);
            return 0;
        }

        /// <summary>
        /// The host's delivery / take-out screen: the guest information typed into its fields
        /// (phone;first name;last name;vehicle;plate;postal code;city;address 1;address 2;state;country)
        /// is handed to Ops for the order, an order touched in its list (by check number) becomes
        /// the selected one, and an order's check box in its delivery dispatch list is ticked. Null
        /// for the commands that (then) go to Ops as they are.
        /// </summary>
        private static CommandResult RunOnOrdersScreen(OpsProcessor processor, OpsCommand command)
        {
            if (command.Command == OpsCommandType.DTOUpdateCustomerData)
            {
                return processor.ProcessDTOOrderCommand(command);
            }
            if (command.Command == OpsCommandType.DTOCheckSelectionChanged)
            {
                // The screen lists the orders of the open checks as they are now.
                var orders = processor.OpsContext.DeliveryTakeoutInfo;
                orders.UpdateDTOCheckList();
                var order = orders.MasterList.Find(c => c.CheckSummaryData.CheckNumber == command.Number);
                if (order == null)
                {
                    return CommandResult.Failure;
                }
                orders.SetSelectedCheck(order.CheckSummaryData.Guid);
                return CommandResult.Success;
            }
            if (command.Command == OpsCommandType.DTODeliveryCheckSelected)
            {
                // The check box of an order in the screen's delivery dispatch list, touched again to untick it.
                var orders = processor.OpsContext.DeliveryTakeoutInfo;
                orders.UpdateDTOCheckList();
                var order = orders.DeliveryDispatchCheckList == null ? null
                    : orders.DeliveryDispatchCheckList.Find(c => c.CheckSummaryData.CheckNumber == command.Number);
                if (order == null)
                {
                    return CommandResult.Failure;
                }
                order.DeliveryCheckSelected = !order.DeliveryCheckSelected;
                return CommandResult.Success;
            }
            if (command.Command == OpsCommandType.GuestProfileSearch)
            {
                // The guest search is opened from the screen, which shows its order lists.
                processor.OpsContext.DeliveryTakeoutInfo.UpdateDTOCheckList();
            }
            return null;
        }
    }

    /// <summary>
    /// The host's dispatcher of the command thread: work posted to it waits until the command thread runs it.
    /// </summary>
    internal sealed class CommandThreadDispatcher : SynchronizationContext
    {
        private readonly Queue<Action> mWork = new Queue<Action>();

        public override void Post(SendOrPostCallback work, object state)
        {
            lock (mWork)
            {
                mWork.Enqueue(() => work(state));
            }
        }

        public void RunPending()
        {
            while (true)
            {
                Action work;
                lock (mWork)
                {
                    if (mWork.Count == 0)
                    {
                        return;
                    }
                    work = mWork.Dequeue();
                }
                work();
            }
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

        /// <summary>
        /// Takes a line "@path text": a touch on the dialog open or the stacked page shown (see ConsoleApplicationContext.Touch).
        /// </summary>
        public Func<string, string, bool> Touch { get; set; }

        public CommandThreadDispatcher Dispatcher { get; set; }

        public OpsCommand Next()
        {
            return Next(null);
        }

        /// <summary>
        /// The next command, or null at the end of the input or when a touch leaves the dialog read for closed
        /// (open false).
        /// </summary>
        public OpsCommand Next(Func<bool> open)
        {
            Dispatcher?.RunPending();
            string line;
            while ((line = mReader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (line.StartsWith("@") && Touch != null)
                {
                    string[] touched = line.Substring(1).Split(new[] { ' ' }, 2);
                    Console.WriteLine("< touch: {0}", Touch(touched[0], touched.Length > 1 ? touched[1] : null) ? "OK" : "Failure");
                    if (open != null && !open())
                    {
                        return null;
                    }
                    continue;
                }
                string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                var command = new OpsCommand((OpsCommandType)Enum.Parse(typeof(OpsCommandType), parts[0], true));
                var key = CommandAttribute(command.Command);
                if (parts.Length > 1 && key != null && key.RequiredField == RequiredField.Index)
                {
                    // The key of a command that takes only an index (TransactionRvcIndex) carries its index.
                    command.Index = long.Parse(parts[1], CultureInfo.InvariantCulture);
                }
                else if (parts.Length > 1)
                {
                    command.Number = long.Parse(parts[1], CultureInfo.InvariantCulture);
                }
                if (parts.Length > 2 && parts[2].StartsWith("@"))
                {
                    // A touch on a screen area: "@sender data" gives the area touched (Sender) and
                    // what was touched in it (Data, also as Text).
                    string[] touch = parts[2].Substring(1).Split(new[] { ' ' }, 2);
                    command.Sender = touch[0];
                    if (command.Command == OpsCommandType.DataGridChanged && touch.Length > 1)
                    {
                        // A cell edited in a dialog's grid: "@row column value" gives the row (Sender), the
                        // column (Arguments) and the cell's new value (Data; a check box gives true or false).
                        string[] cell = touch[1].Split(new[] { ' ' }, 2);
                        bool flag;
                        command.Arguments = cell[0];
                        command.Data = cell.Length < 2 ? null : bool.TryParse(cell[1], out flag) ? (object)flag : cell[1];
                    }
                    else if (command.Command == OpsCommandType.OperationCommand && touch.Length > 1 && touch[1].IndexOf(' ') > 0)
                    {
                        // A button of a screen with an entry ("@SignatureCapture NextPage <signature>"): the
                        // button's operation (Text) and what was entered on the screen (Data).
                        string[] entry = touch[1].Split(new[] { ' ' }, 2);
                        command.Text = entry[0];
                        command.Data = entry[1];
                    }
                    else if (touch.Length > 1)
                    {
                        command.Data = touch[1];
                        command.Text = touch[1];
                    }
                }
                else if (parts.Length > 2 && parts[2].EndsWith("}") && parts[2].IndexOf('{') > 0)
                {
                    // What a screen of the host (a reservation or wait list dialog, the quick seat
                    // panel) hands Ops with the command: an object of the named type with the fields
                    // entered, written "TypeName{json}", or a value entered, "{5}"; a text the screen
                    // hands with it comes before ("checkAvailability TableRequestDO{...}", "2 {5}").
                    string data = parts[2];
                    int space = data.LastIndexOf(' ', data.IndexOf('{'));
                    if (space > 0)
                    {
                        command.Text = data.Substring(0, space);
                        data = data.Substring(space + 1);
                    }
                    command.Data = data.StartsWith("{") ? data.Substring(1, data.Length - 2) : ReadData(data);
                    var scan = command.Data as FingerPrintData;
                    if (scan != null && scan.fingerFeature != null)
                    {
                        // The fingerprint reader: the finger placed on it is captured and converted to its template
                        // (ISO) before the reader's command is handed to Ops.
                        ELMETOR.ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd =
                            new DPUruNet.DataResult<DPUruNet.Fmd>(new DPUruNet.Fmd(scan.fingerFeature.data, DPUruNet.Constants.Formats.Fmd.ISO, "1.0.0"));
                    }
                }
                else if (parts.Length > 2 && command.Command == OpsCommandType.MagCard)
                {
                    // A card swiped on the reader: the host hands Ops what the reader read, the tracks
                    // written "track 1|track 2|track 3" (as the test swipe, MagCardTest, takes them).
                    command.Data = Elmetor.PosCore.Common.Classes.MagStripeReaderData.FromTestString(parts[2]);
                }
                else if (parts.Length > 2 && parts[2].StartsWith("="))
                {
                    // A key set to go to a page ("NextPage 0 =2"): the host's button carries its next page.
                    command.NextPage = int.Parse(parts[2].Substring(1), CultureInfo.InvariantCulture);
                }
                else if (parts.Length > 2 && key != null && key.RequiredField == (RequiredField.Number | RequiredField.Index))
                {
                    // A key that carries a number and an index (CustomMenuLevel 1 2: the level, then its entry).
                    command.Index = long.Parse(parts[2], CultureInfo.InvariantCulture);
                }
                else if (parts.Length > 2)
                {
                    // A key carries its text in the field the command reads: Arguments for the
                    // commands that take arguments (tender, payment), else Text.
                    if (TakesArguments(command.Command))
                    {
                        command.Arguments = parts[2];
                    }
                    else if (parts[2].IndexOf('|') >= 0)
                    {
                        // A key with its text and its arguments, "text|arguments" (a table and a course,
                        // "2|1"; arguments only, "|1").
                        string[] fields = parts[2].Split(new[] { '|' }, 2);
                        command.Text = fields[0].Length > 0 ? fields[0] : null;
                        command.Arguments = fields[1];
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

        private static object ReadData(string text)
        {
            int brace = text.IndexOf('{');
            string name = text.Substring(0, brace);
            foreach (var assembly in new[] { typeof(OpsCommand).Assembly, typeof(DataStoreClient).Assembly })
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && type.Name == name)
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject(text.Substring(brace), type);
                    }
                }
            }
            throw new ArgumentException("no data type " + name);
        }

        private static bool TakesArguments(OpsCommandType type)
        {
            if (type == OpsCommandType.DataGridRowSelected)
            {
                // A row touched in a dialog's grid: the grid sends the row's id in Arguments.
                return true;
            }
            if (type == OpsCommandType.MagCardTest)
            {
                // The test swipe key sends its tracks ("track 1|track 2|track 3") in Arguments.
                return true;
            }
            if (type == OpsCommandType.LaunchSupportPage)
            {
                // A page button of the PMC screen sends the page to open ("Launch.State.ServiceLog")
                // in Arguments.
                return true;
            }
            if (type == OpsCommandType.SetTimedFireTime)
            {
                // A fire time button of the item selection dialog (timed fire, fire now) sends its change
                // ("INCREASEFIVEMIN", "HOLD") in Arguments.
                return true;
            }
            var attribute = CommandAttribute(type);
            return attribute != null
                && ((attribute.RequiredField & RequiredField.Arguments) != 0 || (attribute.AllowedField & AllowedField.Arguments) != 0)
                && (attribute.RequiredField & RequiredField.Text) == 0;
        }

        private static OpsCommandAttributeAttribute CommandAttribute(OpsCommandType type)
        {
            var field = typeof(OpsCommandType).GetField(type.ToString());
            return field == null ? null : (OpsCommandAttributeAttribute)Attribute.GetCustomAttribute(field, typeof(OpsCommandAttributeAttribute));
        }
    }
}
