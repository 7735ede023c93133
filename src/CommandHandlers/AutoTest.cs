/*
 * Provides the automated test commands: playback of a numbered or named test file, start and stop
 * of recording, and a macro facility. The macro facility records processor commands, saves them to
 * XML, loads them from XML and replays them. Replay runs through RunTest, which handles one
 * command per call and walks OP.OpsCommandsToReplay with a static index. ProcessRequest then
 * answers check selection requests using the command last replayed. The static fields are shared
 * by every instance and persist between commands, so only one replay position is tracked at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.State;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// 
    /// </summary>
    internal class AutoTestRun : CommandHandlerBase
    {
        /// <summary>
        /// Holds the repeat count set by a RUN macro argument.
        /// </summary>
        static int _runCounter = 0;
        /// <summary>
        /// Position of the next command to replay. RunTest advances it and resets it to 0 once the
        /// list is exhausted.
        /// </summary>
        static int i;
        /// <summary>
        /// The command most recently handed out by RunTest, read by ProcessRequest when it picks a
        /// check.
        /// </summary>
        static OpsCommand command;
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            // Refused while a playback is running, so a second start cannot overlap it.
            if (OP.AutoTest.PlaybackInProgress == true)
            {
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            // Any non-empty argument goes to the macro handling. Otherwise a test file name is
            // built for playback.
            if (string.IsNullOrEmpty(InitiatingCommand.Arguments) == false)
            {
                return RunInternalTest();
            }

            String filename;
            if (KeyboardData.IsEmpty == false)
            {
                int testNumber;
                if (!KeyboardData.Read(out testNumber, NumberRange.AnyPositiveLong, OP.OpsNumberFormatInfo))
                    return KeyboardData.LastReadResult;

                // A keyed number picks the file, so keying 7 plays Test7.txt. Without keyed input,
                // the command's own number is used the same way.
                filename = "Test" + testNumber + ".txt";
            }
            else if (StringUtils.IsBlank(InitiatingCommand.Arguments) == false)
            {
                filename = InitiatingCommand.Arguments;
            }
            else
                filename = "Test" + (int)InitiatingCommand.Number + ".txt";

            if (OP.AutoTest.StartPlayback(filename) == false)
                return CommandResult.Cancelled;

            
            
            OP.LastAction = new Elmetor.Ops.State.Action("Run Test");
                
            return CommandResult.Success;
        }

        /// <summary>
        /// Reads the argument as a macro keyword, optionally followed by a repeat count after a
        /// single space. For example, 'run 3' sets the replay counter to 3 and turns replay on.
        /// 'record' turns recording on, 'save' writes the recorded list, and 'load' reads a list
        /// back.
        /// </summary>
        private CommandResult RunInternalTest()
        {
            // submit to internal auto test as a string
            String argument = String.Empty;

            // parameters
            string[] args = InitiatingCommand.Arguments.Split(' ');

            // get the parameter string
            argument = args[0].ToUpper();

            // repeat instances
            int repeat = 1;

            // repeat count specification?
            if (args.Length>1)
            {
                // garbage string will be 0
                if (args[1] == "?")
                {
                    // A '?' count prompts the operator. Cancelling the prompt cancels the command,
                    // and an entry of zero or less becomes 1.
                    long? result = OP.OpsContext.RequestNumericEntry("Enter number of times to run macro", "Macro");
                    if (result.HasValue == false)
                    {
                        return CommandResult.Cancelled;
                    }
                    else
                    {
                        repeat = (int)result.Value;
                        if (repeat <= 0)
                        {
                            repeat = 1;
                        }
                    }
                }
                else
                {
                    CF.TryParse(args[1], out repeat);
                }
            }

            // Keywords are matched by substring in this order, so an argument containing both RUN
            // and SAVE takes the RUN branch. A RUN with a non-positive count leaves replay off. An
            // unknown keyword changes nothing and still succeeds.
            if (argument.Contains("RUN"))
            {
                if (repeat > 0)
                {
                    _runCounter = repeat;
                    OP.ReplayActive = true;
                }
            }
            else if (argument.Contains("RECORD"))
            {
                OP.RecordActive = true;
            }
            else if (argument.Contains("SAVE"))
            {
                OP.RecordActive = false;
                WriteCommandToFile();
            }
            else if (argument.Contains("LOAD"))
            {
                OP.RecordActive = false;
                ReadCommandToReplay();
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Lists .xml files in the current directory that show an OpsCommand element within their
        /// first four lines, and lets the operator choose one. The chosen file is deserialized as
        /// the replay list. Any read or parse failure is shown as a message, and the previous list
        /// stays in place.
        /// </summary>
        private void ReadCommandToReplay()
        {
            IEnumerable<String> files = Directory.GetFiles(Environment.CurrentDirectory).Where(s => s.Contains(".xml"));
            Elmetor.Ops.Input.SelectionRequest ButtonReq = new Elmetor.Ops.Input.SelectionRequest();
            ButtonReq.Init("Saved Macros", "Select The Macro To Load");
            if (files.Any())
            {
                int i = 1;
                foreach (var file in files)
                {
                    bool verified = false;
                    using(StreamReader sr = new StreamReader(file))
                    {
                        // Lets Verify its really a Macro before adding
                        for (int lineCount = 0; lineCount <= 3 && !verified; lineCount++)
                        {
                            try
                            {
                                // A file shorter than the lines checked makes ReadLine return
                                // null. The Contains call then throws, and the file counts as
                                // unverified.
                                verified = (sr.ReadLine().Contains("<OpsCommand>"));
                            }
                            catch
                            {
                                verified = false;
                            }
                        }
                    }

                    if (verified)
                    {
                        // Entries are numbered from 1 in directory order. Each carries its full
                        // path as data, which the loading step reads back.
                        ButtonReq.Add(i++, new FixedString(Path.GetFileName(file)), 0, file);
                    }
                }
                OP.RunRequest(ButtonReq);
            }
            
            if (ButtonReq.SelectedEntry == null)
            {
                OP.ShowMessage("No Entry Selected");
                return;
            }
            try
            {
                using (StreamReader writer = new StreamReader((String)ButtonReq.SelectedEntry.Data))
                using (XmlReader xmlReader = XmlReader.Create(writer, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XmlSerializer serial = new XmlSerializer(typeof(List<OpsCommand>));
                    List<OpsCommand> commands = (List<OpsCommand>)serial.Deserialize(xmlReader);
                    OP.OpsCommandsToReplay = commands;
                    OP.ShowMessage("Successfully Loaded " + (String)ButtonReq.SelectedEntry.Data);
                }
            }
            catch(Exception exc)
            {
                OP.ShowMessage(exc.ToString());
            }
        }

        /// <summary>
        /// Saves the current replay list as XML under the first name from TestFile_1.xml to
        /// TestFile_99.xml that does not yet exist in the current directory. It then shows the path
        /// used.
        /// </summary>
        private void WriteCommandToFile()
        {
      
            String FILENAME = "TestFile_";
            String filePath = String.Empty;
            // create an unique name for the file
            for (int filecount = 1; filecount < 100; filecount++)
            {
                filePath = string.Format("{0}{1}{2}", FILENAME,filecount,".xml");
                if (File.Exists(filePath) == false)
                {
                    // Setting the counter to 100 ends the loop at the first free name, leaving
                    // filePath pointing to it.
                    filecount = 100;
                }
            }

            // Nothing is written when the replay list is null or empty.
            if (string.IsNullOrEmpty(filePath) || OP.OpsCommandsToReplay == null || OP.OpsCommandsToReplay.Count <= 0)
            {
                OP.ShowMessage("Too Many files or No Commands to save");
                return;
            }
           // The writer opens in append mode, so an existing file of that name is extended rather
           // than replaced.
           using(StreamWriter writer = new StreamWriter(filePath, true))
           {
               XmlSerializer serial = new XmlSerializer(typeof(List<OpsCommand>));
               serial.Serialize(writer, OP.OpsCommandsToReplay);
           }
            OP.ShowMessage(filePath);
        }

        private void RunMacro()
        {
         
        }

        /// <summary>
        /// Replays one command per call. When the index has passed the end of the list, it turns
        /// replay off and rewinds. Otherwise it stores the command for ProcessRequest and sends it
        /// through the processor. With three commands, calls one to three replay them and the
        /// fourth ends the replay.
        /// </summary>
        public static void RunTest(OpsProcessor OP)
        {
            OP.RecordActive = false;


            if (i >= OP.OpsCommandsToReplay.Count)
            {
                OP.ReplayActive = false;
                i = 0;
                return;
            }

            command = OP.OpsCommandsToReplay[i];
            i++;
            OP.OpsContext.ProcessCommand(command);
        }

        /// <summary>
        /// During replay, answers a check selection request from the last replayed command instead
        /// of waiting for the operator. Other request types, and any request outside replay, are
        /// left untouched.
        /// </summary>
        internal static void ProcessRequest(OpsRequest request, OpsProcessor OP)
        {
            if (OP.ReplayActive)
            {

                switch(request.RequestType)
                {
                    case OpsRequestType.Check:
                        {
                            OpsCheckRequest checkTestRequest = (OpsCheckRequest)request;
                            CheckSummaryData selectedCheck = null;
                            long value = command.Number;
                            long index = command.Index;
                            // A positive Number picks the latest check with that check number.
                            // Number 0 with a non-negative Index picks by position: Index 2 in a
                            // list of five gives the third check, and an out-of-range index gives
                            // none. Anything else picks the latest check overall.
                            if (value > 0)
                            {
                                // Select the proper check
                                selectedCheck = checkTestRequest.CheckList.Where(x => x.CheckSummary.mCheckNumber.Equals((int)value)).OrderByDescending(x => x.CheckTime).FirstOrDefault();
                            }
                            else if (index >= 0 && value == 0)
                            {
                                selectedCheck = index < checkTestRequest.CheckList.Count ? (CheckSummaryData)checkTestRequest.CheckList[(int)index] : null;
                            }
                            else
                            {
                                selectedCheck = checkTestRequest.CheckList.OrderByDescending(x => x.CheckTime).FirstOrDefault();
                            }
                           

                            if (selectedCheck != null)
                            {
                                // done on purpose to ensure correct check is ultimately selected
                                checkTestRequest.SelectedCheck = selectedCheck;
                            }
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Starts recording unless a recording is already in progress. If OP.AutoTest refuses to start,
    /// the command is cancelled.
    /// </summary>
    internal class AutoTestStartRecording : CommandHandlerBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            if (OP.AutoTest.RecordingInProgress == true)
            {
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            if (OP.AutoTest.StartRecording() == false)
                return CommandResult.Cancelled;

            OP.LastAction = new Elmetor.Ops.State.Action("Start Recording");

            return CommandResult.Success;
        }
    }

    /// <summary>
    /// Counterpart of the start handler: allowed only while recording, and cancelled if OP.AutoTest
    /// refuses to stop.
    /// </summary>
    internal class AutoTestStopRecording : CommandHandlerBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            if (OP.AutoTest.RecordingInProgress == false)
            {
                return CommandResult.Cancelled;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            if (OP.AutoTest.StopRecording() == false)
                return CommandResult.Cancelled;

            OP.LastAction = new Elmetor.Ops.State.Action("Stop Recording");

            return CommandResult.Success;
        }
    }
}
