/*
 * Builds a text report of hotfix markers: public static string fields whose names start with
 * "hotfix", found by loading every DLL under the service log root path. The "RunReport" command
 * calls Report, which turns any failure into Text and notifies the view, and "Save" writes the
 * current Text through LogUtils. ProcessAssemblies fills m_ProcessedFiles and m_HotfixMarkers.
 * RunReport then keys the markers by value in a sorted list, giving duplicates numbered suffixes,
 * and writes the summary, DLL list, detail and processed-file sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using Elmetor.Ops.Posting.ServiceLog;
using Elmetor.Ops.PMC.Support.Log;
using Elmetor.Ops.OpsText;
using Elmetor.Ops;
using Elmetor.Portability;
using System.Runtime.CompilerServices;
using Elmetor.EGatewayHandlerCommon;

namespace Elmetor.Ops.PMC.Support.Workstation
{
	class HotfixReport : BaseForm
	{
        public override string Title
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.HOT_FIX_REPORT, OP.CurrentLangId); }
        }

        public string Text { get; set; }

		#region BaseForm Overrides

		public override void Init()
		{
			// Placeholder text, shown until a report has run.
			this.Text = OP.Text.GetString( OpsText.EPMCTEXTIds.ONE_MOMENT_PLEASE, OP.CurrentLangId );
		}

		public override CommandResult HandleCommand(OpsCommand command)
		{
			if ( command.Command == OpsCommandType.PMCCommand && command.Text.Equals( "RunReport" ) )
			{
				Report();
				return CommandResult.Success;
			}

			if (command.Command == OpsCommandType.Save)
			{
				LogUtils.WriteLog(this, "HotfixReport", Text);
				return CommandResult.Success;
			}

			// Commands other than RunReport and Save return NotImplemented.
			return CommandResult.NotImplemented;
		}

		#region Report Generator

		/// <summary>
		/// Both lists are replaced by ProcessAssemblies at the start of each run.
		/// </summary>
		private			List<HotfixMarker>		m_HotfixMarkers = new List<HotfixMarker>();
		private			List<string>			m_ProcessedFiles = new List<string>();

		private void Report()
		{
			try
			{
				RunReport();
			}

			catch (Exception e)
			{
				// Any exception's message replaces the report text.
				Text = e.Message;
			}

			// The view is notified after success and after failure alike.
			OnPropertyChanged("Text");
		}

		private void RunReport()
		{
			ProcessAssemblies(ServiceLogEntryGenerator.GetRootPath());

			//sorted list of hot fix markers, key is the MarkerValue
			//note that we ASSUME that marker value is "Jira ID"
			SortedList<string, HotfixMarker> list = new SortedList<string, HotfixMarker>();

			//set of processed dlls
			UniqueSet<string> dllList = new UniqueSet<string>();

			//make up list above.  make sure the list sorts properly, we need to eliminate duplicate
			//hot fix values, which can occur from static "inheritence"
			foreach ( HotfixMarker marker in m_HotfixMarkers )
			{
				if ( ! list.ContainsKey( marker.MarkerValue ) )
				{
					list.Add( marker.MarkerValue, marker );
				}

				else
				{
					// Repeated values get the first free numbered key, e.g. three markers valued
					// "X" become keys "X", "X (2)" and "X (3)", and all three are reported.
					int count = 2;
					while ( list.ContainsKey( FormatDuplicateMarker( marker, count ) ) )
					{
						++count;
					}

					list.Add( FormatDuplicateMarker( marker, count ), marker );
				}

				// DllName is the assembly's simple name, so the DLL list has one entry per
				// assembly name.
				if ( ! dllList.Contains( marker.DllName ) )
				{
					dllList.Add( marker.DllName );
				}
			}

            StringBuilder builder = new StringBuilder();
            TextWriter writer = new StringWriter(builder);
            // When no markers are found, the three marker sections are skipped, but the processed
            // files are still listed.
            if (list.Count == 0)
            {
                writer.WriteLine("No hotfix markers found.");
                writer.WriteLine();
            }
            else
            {
                WriteSummary(list, writer);
                WriteDllList(dllList, writer);
                WriteDetail(list, writer);
            }

            WriteProcessedFiles(writer);
            writer.Close();

            Text = builder.ToString();
        }

        public void ProcessAssemblies( string directory )
        {
            m_ProcessedFiles = new List<string>();
            m_HotfixMarkers = new List<HotfixMarker>();

            object progress = null;
            try
            {
                List<string> files = new List<string>();
                GetAllFiles( files, directory, "*.dll" );
                // The progress window is sized to the number of DLLs found.
                progress = OP.ApplicationContext.StartProgress(OP.GetOpsText(OpsText.EProgressWindowTextIds.WINDOW_NAME), OP.GetOpsText(OpsText.EProgressWindowTextIds.WAIT), files.Count);

                int count = 0;
                foreach ( string file in files )
                {
                    // The percentage is computed before the counter advances, e.g. 4 files show 0,
                    // 25, 50 and 75; with no files the loop never runs, so there is no division by
                    // zero.
                    int percent = count * 100 / files.Count;
                    string progressText = string.Format(OP.GetOpsText(OpsText.EProgressWindowTextIds.PERCENT_DONE), percent);
                    OP.ApplicationContext.UpdateProgress(progress, progressText, count++);
                    // Each file is recorded before the load attempt, so DLLs that fail to load
                    // still appear under PROCESSED DLLs.
                    m_ProcessedFiles.Add(file);
                    try
                    {
                        // Load or reflection errors are swallowed, and such a file contributes no
                        // markers.
                        Assembly assembly = Assembly.LoadFrom( file );
                        ProcessAssembly( assembly, file );
                    }

                    catch (Exception) { } //ignore all exceptions
                }
            }
            finally
            {
                // The progress window is closed even if the file search throws.
                OP.ApplicationContext.EndProgress(progress);
            }
        }

        private void ProcessAssembly( Assembly assembly, string @file )
        {
            // GetTypes throws when any type cannot be loaded; the caller's catch then skips the
            // whole assembly.
            Type[] types = assembly.GetTypes();
            foreach( Type type in types )
            {
                FieldInfo[] fields = type.GetFields( BindingFlags.Public | BindingFlags.Static );
                foreach ( FieldInfo field in fields )
                {
                    // The lower-cased name makes the match case-insensitive, e.g. "HotFix_Pay" and
                    // "HOTFIX" both match.
                    if ( ! field.Name.ToLower().StartsWith( "hotfix" ) ) continue;

                    HotfixMarker marker = new HotfixMarker();
                    marker.File = @file;
                    marker.Assembly = assembly;
                    marker.Type = type;
                    marker.MarkerName = field.Name;
                    // Static fields are read with a null instance; a field that is not a string
                    // yields null and is ignored below.
                    marker.MarkerValue = field.GetValue( null ) as string;

                    if ( marker.MarkerValue != null )
                    {
                        m_HotfixMarkers.Add( marker );
                        Log( "Found {0} value {1}", marker.MarkerName, marker.MarkerValue );
                    }

                    else
                    {
                        Log( "Ignoring {0}", marker.MarkerName );
                    }
                }
            }
        }

        private void GetAllFiles( List<string> result, string path, string searchPattern )
        {
            // Walks depth-first, adding the files in each directory before those in its
            // subdirectories.
            result.AddRange( Directory.GetFiles( path, searchPattern ) );

            string[] directories = Directory.GetDirectories( path );

            foreach ( string directory in directories )
            {
                GetAllFiles( result, directory, searchPattern );
            }
        }

        /// <summary>
        /// The body is empty, so the Log calls above produce no output.
        /// </summary>
        private void Log( string fmt, params object [] args )
        {
        }

        #endregion		//Report Generator

		#endregion		//BaseForm Overrides

		#region Step-Up

		public override bool OkToRun( OpsProcessor op )
		{
			// The form may run only when CheckForHtmlDisallow returns true.
			return CheckForHtmlDisallow( op );
		}

		#endregion		//Step-Up

        #region Reporting

        private void WriteDllList(UniqueSet<string> dllList, TextWriter writer)
        {
            writer.WriteLine("DLL LIST");
            writer.WriteLine();
            foreach (string file in dllList)
            {
                // Entries are assembly names without an extension, so ".dll" is appended for
                // display.
                writer.WriteLine("{0}.dll", file);
            }
            writer.WriteLine();
            writer.WriteLine();
        }

        private static void WriteDetail( SortedList<string, HotfixMarker> list, TextWriter writer )
        {
            writer.WriteLine( "DETAIL OF HOT FIX MARKERS" );
            writer.WriteLine();
            foreach (HotfixMarker marker in list.Values)
            {
                writer.WriteLine( "Hotfix: {0}", marker.MarkerValue );
                writer.WriteLine( "File: {0}", marker.File );
                writer.WriteLine( "Marker Name: {0}", marker.MarkerName );
                writer.WriteLine( "Marker Origin Type: {0}", marker.Type.FullName );
                // Prints the assembly's full display name rather than just its simple name.
                writer.WriteLine( "Assembly: {0}", marker.Assembly.GetName() );
                writer.WriteLine();
            }
        }

        private static void WriteSummary(SortedList<string, HotfixMarker> list, TextWriter writer)
        {
            writer.WriteLine( "SUMMARY OF HOT FIX MARKERS" );
            writer.WriteLine();
            foreach (HotfixMarker marker in list.Values)
            {
                // The summary shows only the file name; the detail section gives the full path.
                string trimmedFile = Path.GetFileName( marker.File );
                writer.WriteLine( "{0} ({1})", marker.MarkerValue, trimmedFile );
            }
            writer.WriteLine();
            writer.WriteLine();
        }

        private void WriteProcessedFiles(TextWriter writer)
        {
            writer.WriteLine( "PROCESSED DLLs" );
            writer.WriteLine();
            foreach ( string file in m_ProcessedFiles )
            {
                string useFile = file;
                // Removes a leading ".\" so relative paths are listed without it.
                if ( file.StartsWith( ".\\" ) ) useFile = file.Substring(2);
                writer.WriteLine( useFile );
            }
            writer.WriteLine();
            writer.WriteLine();
        }

        private static string FormatDuplicateMarker( HotfixMarker marker, int count )
        {
            // Builds the suffixed key for repeated values, e.g. "X (2)".
            return string.Format( "{0} ({1})", marker.MarkerValue, count );
        }

        #endregion  //Reporting
    }

    /// <summary>
    /// One matching field, together with the file, assembly and type it came from.
    /// </summary>
    class HotfixMarker
    {
        public string File;
        public Assembly Assembly;
        public Type Type;
        public string MarkerName;
        public string MarkerValue;
        /// <summary>
        /// Reads the simple name from Assembly, so Assembly must be set before this is used.
        /// </summary>
        public string DllName { get { return Assembly.GetName().Name; } }
    }
}
