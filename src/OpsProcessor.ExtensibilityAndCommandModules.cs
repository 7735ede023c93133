/*
 * Loads extension applications into named execution environments and sets up the loyalty,
 * stored-value and payment routers. ReloadExtensibilityIfRequired walks every revenue center's
 * applications, skips disabled ones, and passes each to LoadExtensionApp. LoadExtensionApp reads
 * content from the data store, writes .NET DLLs to disk, then loads Python, .NET and SIM content
 * into the environment, decrypting SIM scripts through DecryptIslScript. An existing environment
 * is rebuilt only when a dry-run load with doExecute false gives an environment that differs from
 * it. Command modules are loaded from assemblies together with the drivers their configuration
 * names; m_ignoreAppList is a lazily built cache that the reload clears when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

using EMC.Data.Constants;

using Microsoft.Win32;

using Newtonsoft.Json;

using Elmetor.Ops;
using Elmetor.Ops.DetailedTiming;
using Elmetor.Ops.SIM;
using Elmetor.Ops.State;
using Elmetor.Payment;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.CheckSharing;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.State;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Extensibility.Implementation;
using Elmetor.LES.EGateway;
using SimphonyUtilities;
using SimphonyUtilities.CPCPlatform;
using SimphonyUtilities.Security;
using InstallationInfo = Elmetor.LES.Monitoring.InstallationInfo;
using Elmetor.CommandModule;
using Elmetor.CommandModule.Loyalty;
using Elmetor.CommandModule.StoredValue;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using Elmetor.Engage.Hosting;

namespace Elmetor.Ops
{
	/// <summary>
	/// This is the OPS state machine controller object. It controls the life and times of all
	/// other things.
	/// </summary>
    internal partial class OpsProcessor : IHostApplication, IOpsProcessor, IPrintStateProvider
	{
		/// <summary>
		/// Byte that ends the text header of an encrypted SIM script; DecryptIslScript scans for it
		/// after the three-byte "!!!" marker.
		/// </summary>
		private const int END_ISL_SCRIPT_HEADER = 0x1A;

		/// <summary>
		/// Creates environments for newly seen applications, and rebuilds existing ones whose
		/// content has changed when reloading is allowed for them.
		/// </summary>
		internal void ReloadExtensibilityIfRequired()
		{
			//Exit immediatly if extensibility has been completelylly disabled
			if (_disableExtensibility)
			{
				// Returns before timing starts, so nothing is logged or timed and m_ignoreAppList
				// is left as it is.
				return;
			}

			// Recorded even when the method returns early below because UwsDef is null.
			ExtLastReinitDateTime = DateTime.Now;
			var timingWrapper = new TimingWrapper();
			int timingOperationId = timingWrapper.StartTiming("OpsProcessor.ReloadExtensibilityIfRequired");
			
			try
			{

				// Returning inside the try still runs the finally, which stops the timer and
				// clears the ignore list.
				if (UwsDef == null)
				{
					return;
				}

				// One environment hashtable is built per reload and shared by every environment
				// created or compared in this pass.
				Hashtable ha = this.BuildExtensibilityAppExecutionEnvironment();

                // Application names already handled in this pass; an application listed under
                // several revenue centers is processed once, using the record from the first
                // revenue center that lists it.
                Dictionary<string, string> processedApps = new Dictionary<string, string>();
				foreach (DbRevCtrTouchscreen rvc in UwsDef.RevenueCenters) 
					foreach (DbExtensionApplication item in DataStore.ReadAllExtensionApplications (rvc.RevCtrID)) {

                        if (processedApps.ContainsKey(item.Name))
                        {
                            continue;
                        }
                        else
                        {
                            processedApps.Add(item.Name, item.Name);
                        }

						// Disabled applications are skipped before any environment is looked up,
						// so an existing environment for one is left loaded.
						if (DisableExtensibilityApplication(item))
							continue;

						//Check to see if environment exists
						ExecutionEnvironment env = m_ExtensibilityEnvironments.GetExistingExecutionEnvironment(item.Name);
						if (null == env)
						{
							//Create execution environment and all contained dlls etc.
							env = m_ExtensibilityEnvironments.GetExecutionEnvironment(item.Name, (int)item.InterfaceID.Value, ha, null);
							// The first load of a new environment runs with doExecute true, so its
							// status lines are logged and SIM is initialized.
							LoadExtensionApp (item, env, true);
						}
						// Only reload scripts and SIM in dlls where development is enabled
						else
						{
							// Existing environments are reloaded only when the application allows
							// reloading scripts with DLLs or the environment reports it can
							// unload; otherwise the loaded version stays until restart.
							if(item.AllowReloadOfScriptsWithDlls || env.CanUnload)
							{
								//dry run to see if anything has changed
								ExecutionEnvironment tempEnv = ExecutionEnvironment.Create(item.Name, (int)item.InterfaceID.Value, ha);
								//Reload dlls to memory
								LoadExtensionApp (item, tempEnv, false);

								// Equals decides whether anything changed; when the two match,
								// tempEnv is dropped and the running environment stays.
								if(!tempEnv.Equals(env))
								{
									//New configuration reload environment
									OpsLogger.LogAlways("OpsProcessor.ReloadExtensibilityIfRequired : Extensibility application reload initiated.");
									// The old environment is destroyed before the new one is added
									// under the same name.
									m_ExtensibilityEnvironments.DestroyExecutionEnvironment(item.Name);
									// tempEnv is loaded a second time with doExecute true only
									// after it has been registered under the application name.
									if (m_ExtensibilityEnvironments.AddExecutionEnvironment(item.Name, tempEnv))
									{
										// This real load logs status and initializes SIM when
										// exactly one main SIM script is present.
										LoadExtensionApp (item, tempEnv, true);
										try
										{
											// Filled through the ref argument on the next line,
											// which also returns the event text.
											EventTypes startSimEventType = (EventTypes)0;
											string startSimEvent = new OpsStartSimEventArgs().GetSimEventInfo(ref startSimEventType);
											// A reloaded environment is sent the start SIM event
											// and the init event here, because it was not present
											// when those events were first raised.
											tempEnv.ExecuteSimEvent(startSimEventType, startSimEvent, EventUtil.MustProcess(startSimEventType), null);
											tempEnv.RaiseEvent(null, new OpsInitEventArgs());
										}
										catch (System.Exception exp)
										{
											// A failure in the start events is logged and the new
											// environment is kept.
											OpsLogger.Log("OpsProcessor.ReloadExtensibilityIfRequired : Error Executing OpsInitEvent. Exception: ", exp);
										}
										OpsLogger.LogAlways("OpsProcessor.ReloadExtensibilityIfRequired : A new version of extensibility application '" + item.Name + "' was loaded.");
									}
									else
									{
										OpsLogger.LogAlways("OpsProcessor.ReloadExtensibilityIfRequired : Could not add new version of extensibility application to execution environment.");
									}
								}
							}
						}
					}
			}
			finally
			{
				// Cleared after each reload, so the next DisableExtensibilityApplication call
				// splits _appText again and picks up its current value.
				m_ignoreAppList = null;
				timingWrapper.StopTiming(timingOperationId, "OpsProcessor.ReloadExtensibilityIfRequired");
			}
		}

		/// <summary>
		/// Returns the names of applications that are disabled on their record or listed in
		/// _appText; a name shows up once for each revenue center that lists it.
		/// </summary>
		internal IEnumerable<string> GetDisabledApplicationsList()
		{
			var list = new List<string>();
			foreach (DbRevCtrTouchscreen rvc in UwsDef.RevenueCenters)
				foreach (var item in DataStore.ReadAllExtensionApplications(rvc.RevCtrID))
					if (this.DisableExtensibilityApplication(item))
						list.Add(item.Name);

			return list;
		}

	    /// <summary>
	    /// Each read builds a new wrapper holding the manager's current execution environments.
	    /// </summary>
	    internal OpsExtensibilityApplications OpsExtensibilityApplications
	    {
	        get
	        {
	            return new OpsExtensibilityApplications() { ExecutionEnvironments = this.m_ExtensibilityEnvironments.GetExecutionEnvironments() };
	        }
	    }

		/// <summary>
		/// True when the record's DisableApplication flag is set, or when its name exactly matches
		/// (case-sensitive) an entry in the '|'-separated _appText list.
		/// </summary>
		private bool DisableExtensibilityApplication(DbExtensionApplication dba)
		{
			string appName = dba.Name;

			// Always Skip Disabled Application
			if (dba.DisableApplication)
				return true;

			// Initialize...
			if (m_ignoreAppList == null)
			{
				// With no _appText the cache stays null and only the record's own flag counts, so
				// _appText is checked again on each call.
				if ((_appText == null) || (_appText.Length <= 0))
					return false;

				// For example "AppA|AppB" becomes { "AppA", "AppB" }; an application named "appa"
				// would not match.
				m_ignoreAppList = _appText.Split('|');
			}

			foreach (string name in m_ignoreAppList)
				if (appName == name)
					return true;

			return false;
		}

		/// <summary>
		/// Does nothing when doExecute is false, which keeps dry-run loads silent; callers pass
		/// true to force exception lines through.
		/// </summary>
		private void LogExtensionApplicationStatus(ExecutionEnvironment env, bool doExecute, string fmt, params object[] data)
		{
			if (doExecute)
			{
				// fmt is a composite format string, so data fills its {0}, {1} placeholders.
				string line = string.Format(fmt, data);
				OpsLogger.LogAlways(line);
				env.RemoteLogger.Log(line);

				//also save to the application load log
				DateTime now = DateTime.Now;
				
				// Each load-log line is stamped with the local date, time and the environment's
				// context name.
				string lb = string.Format("{0} {1}: {2}: {3}", now.ToShortDateString(), now.ToLongTimeString(), env.Context.Name, line);
				ExtAppLoadLog.AddLast(lb);
				// The in-memory load log keeps the newest 250 lines; for example adding a 251st
				// line drops the oldest one.
				while (ExtAppLoadLog.Count > 250)
				{
					ExtAppLoadLog.RemoveFirst();
				}
			}
		}

		/// <summary>
		/// Reads the boolean setting "Debug.&lt;name&gt;.LoadDLLFromFileNameOrigin" from the
		/// gateway configuration and falls back to false when it is not set.
		/// </summary>
		private bool GetLoadDLLFromFileNameOrigin(string name)
		{
			string elemDebug = string.Format("Debug.{0}.LoadDLLFromFileNameOrigin", name);
			bool retBool = EGatewayEnvironment.Instance.GetBoolConfigValue(elemDebug, false);
			return (retBool);
		}

		/// <summary>
		/// Reverses one byte of the rolling cipher: subtracts offset times ROLLING_ADDEND_OFFSET,
		/// keeping only the low eight bits, then XORs with the key byte at index offset &amp; 0x1f.
		/// The key index repeats every 32 bytes, so offset 33 uses the same key index as offset 1.
		/// </summary>
		private byte isl_decrypt_byte(byte encryptedByte, uint offset)
		{
			uint addendum = offset * ROLLING_ADDEND_OFFSET;
			byte localTemp = (byte)(encryptedByte - addendum);
			byte xorKey = isl_xor_string[offset & 0x1f];
			return ((byte)(localTemp ^ xorKey));
		}

		/// <summary>
		/// Returns the script text from a stored SIM blob. Layout: "!!!", header text, the 0x1A
		/// terminator, a four-byte length, then that many encrypted bytes. Blobs that lack the
		/// marker are decoded as UTF-16 unchanged; a malformed encrypted blob gives an empty
		/// string.
		/// </summary>
		private string DecryptIslScript(byte[] script, ExecutionEnvironment env, bool doExecute)
		{
			string iszScript = string.Empty;
			// Sized to the input; decrypted text and any comment line fit in it, and unused bytes
			// stay zero so the trailing TrimEnd can remove them.
			byte[] output = new byte[script.Length];
			bool bOk = true;
			bool bNotEncrypted = false;
			uint encSize = 0;
			int fileTextSize = 0;
			byte[] islHeaderText = null;
			int endOfHeader = 0;
			int iStart = 0;

			// Blobs shorter than the marker, or without "!!!" at the start, take the plain-text
			// path.
			if (script.Length < 3)
			{
				bNotEncrypted = true;
				bOk = false;
			}
			if (script.Length >= 3)
			{
				if (script[0] != '!' || script[1] != '!' || script[2] != '!')
				{
					bNotEncrypted = true;
					bOk = false;
				}
			}
			if (bOk)
			{ // we're an encrypted file, or at least it has an encrypted file header
				// scan headers until we find the end, then point at the next byte to be the start of the next
				// header block
				int i = 3;
				bool bLoopEnd = false;
				do
				{  // two end of header conditions.  Either we find the end header byte, or we hit the end of the buffer
					if (script[i] == END_ISL_SCRIPT_HEADER)
					{
						// Example: "!!!AB" followed by 0x1A puts the terminator at index 5, so
						// endOfHeader is 6 and fileTextSize is 2.
						endOfHeader = i + 1; // start reading from this point
						fileTextSize = i - 3;
						bLoopEnd = true;
					}
					else
						i++;
				} while (!bLoopEnd && i < script.Length);

				// Without a terminator the blob is treated as a broken encrypted script, not as
				// plain text.
				if (bLoopEnd)
				{ // found the end of the header bytes, now extract it
					islHeaderText = new byte[fileTextSize];
					i = 3; // start of the encrypted script data
					for (int j = 0; j < fileTextSize; j++)
					{
						islHeaderText[j] = script[i];
						i++;
					}
				}
				else
					bOk = false;
			}

			// Now get the size
			if (bOk)
			{
				// Needs at least one byte past the four length bytes; with endOfHeader 6, the blob
				// must be longer than 10 bytes.
				if (script.Length > endOfHeader + 4)
				{
					byte[] intSize = new byte[4];
					int j = endOfHeader;
					for (int i = 0; i < 4; i++)
					{
						intSize[i] = script[j];
						j++;
					}
					// The length is read in the machine's byte order through BitConverter.
					encSize = BitConverter.ToUInt32(intSize, 0);
				}
				else
					bOk = false;
			}

			// now decrypt the data
			if (bOk)
			{
				// Encrypted data starts right after the length; in the example above that is index
				// 10, and the blob must hold 10 + encSize bytes.
				iStart = endOfHeader + 4;
				if (script.Length >= iStart + encSize)
				{
					int x = 0; //start of the section to write to, used in building the output
					// if header text not "ELMETOR Encrypted ISL Script File"
					// skip the header text and create a .slr header
					if (FILE_TEXT_S != System.Text.Encoding.UTF8.GetString(islHeaderText, 0, islHeaderText.Length))
					{
						// When the header text differs from FILE_TEXT_S it is kept as a "// "
						// comment line ending in CRLF ahead of the decrypted script.
						output[x] = (byte)'/';
						x++;
						output[x] = (byte)'/';
						x++;
						output[x] = (byte)' ';
						x++;
						for (int i = 0; i < fileTextSize; i++)
						{
							output[x] = islHeaderText[i];
							x++;
						}
						output[x] = (byte)'\r';
						x++;
						output[x] = (byte)'\n';
						x++;
					}
					// decrypt the bytes. When finished with the binary data, trim any trailing
					// extra bytes
					int z = iStart;
					// The loop counter, not the position in the blob, is the cipher offset, so the
					// first encrypted byte always uses offset 0.
					for (uint i = 0; i < encSize; i++)
					{
						output[x] = isl_decrypt_byte(script[z], i);
						z++;
						x++;
					}
					output[x] = (byte)'\0'; // trim exactly the size of the real script
				}
				else
					bOk = false;
			}

			// now we should have the new textual script, convert
			if (bOk)
			{
				// Encrypted scripts decode as UTF-8, while unencrypted ones below decode as
				// UTF-16, so the two formats differ in encoding.
				iszScript = System.Text.Encoding.UTF8.GetString(output, 0, output.Length);
				iszScript = iszScript.TrimEnd(new char[] { '\0' }); // trim any null values from the end
				LogExtensionApplicationStatus(env, doExecute, "DescryptIslScript: Script decrypted successfully.");
			}
			else if (bNotEncrypted)
			{
				// output.Length equals script.Length, so the whole original buffer is decoded.
				iszScript = System.Text.Encoding.Unicode.GetString(script, 0, output.Length); // use the original buffer
				LogExtensionApplicationStatus(env, doExecute, "DescryptIslScript: Script did not require decryption.");
			}
			else
				LogExtensionApplicationStatus(env, doExecute, "DescryptIslScript: Error occurred during decryption.");
			return (iszScript);
		}

		/// <summary>
		/// Returns the decoded text of a SIM content item's blob, logging the decryption result
		/// through the environment when doExecute is true.
		/// </summary>
		private string GetSimScript(DbExtensionApplicationContent dbc, ExecutionEnvironment env, bool doExecute)
		{
			string retScript = DecryptIslScript(dbc.ContentData.DataBlob, env, doExecute);
			return retScript;
		}

		/// <summary>
		/// Loads every content item of an application into env in two passes: the first reads all
		/// content data and writes the .NET DLLs to disk, the second loads each item by its load
		/// type and then initializes SIM. Called with doExecute false for dry runs used to compare
		/// environments.
		/// </summary>
		private void LoadExtensionApp(DbExtensionApplication dba, ExecutionEnvironment env, bool doExecute)
		{
			if (dba == null || dba.ContentList == null || env == null)
				return;

			// Exposes the environment's remote logger to loaded content under the name
			// "RemoteLogger".
			env.Context.AddObject("RemoteLogger", env.RemoteLogger);

			// These lines are passed doExecute false, so LogExtensionApplicationStatus discards
			// them.
			if (!doExecute)
			{
				LogExtensionApplicationStatus(env, doExecute, "=== Loading extensibility application [{0}], content list count {1}", dba.Name, dba.ContentList.Count);
				LogExtensionApplicationStatus(env, doExecute, "===    writing dlls to disk (if needed)");
			}
			
			string rootDirectory = MapPath(string.Empty);
			// Converts the mapped directory to the escaped path part of a URI before it is used as
			// the DLL root.
			rootDirectory = (new System.Uri(rootDirectory)).AbsolutePath;

			var dllList = new DllEntryList();

			//load all of the data first, so we don't have multiple calls to the
			// data base while setting up this app
			// load each time.  In theory the same result, but during development this
			// allows for faster updates
			foreach (DbExtensionApplicationContent dbc in dba.ContentList)
			{
				// Content data is read again on every load and attached to the content record, so
				// the second pass and LoadExtensibilityDll work from this copy.
				dbc.ContentData = DataStore.ReadContentDataByID((int)this.CurrentWsRvcId, dbc.ContentDataID);
				// Only content that is compatible with the current platform and has the .NET load
				// type is queued for writing to disk; its content data ID is kept so
				// LoadExtensibilityDll can find the written file.
				if (dbc.ContentData != null && dbc.ContentData.IsCurrentPlatformCompatible &&
				    ContentTypeManager.IsLoadType(dbc.ContentData.ContentTypeID, LoadType.Net))
					dllList.Add (dbc.ContentData.WriteToDiskFileName, dbc.ContentData.DataBlob, (int)dbc.ContentDataID.Value, dbc.WriteDLLIntoHandlersDirectory);
			}
			// Writes the queued DLLs under the root directory for this application, passing
			// doExecute along.
			ApplicationManager.WriteDllsToDisk (rootDirectory, dba.Name, dllList, doExecute);

			// now for each data blob add it to the runtime, with decryption as
			// needed.
			try
			{
                bool hasLoadedScript = false;
                // Counts content marked as the main SIM script; SIM is initialized only when
                // exactly one is found.
                int iFindMainSimScript = 0;
				foreach (DbExtensionApplicationContent dbc in dba.ContentList)
				{
					// Items whose content data could not be read, is for another platform, or has
					// no blob are skipped silently.
					if (dbc == null || dbc.ContentData == null || !dbc.ContentData.IsCurrentPlatformCompatible || dbc.ContentData.DataBlob == null)
						continue;

					try
					{
						LoadType lt = ContentTypeManager.FindLoadType(dbc.ContentData.ContentTypeID);
						if (lt == LoadType.Python)
						{
							LogExtensionApplicationStatus(env, doExecute, "===    loading python script [{0}]", dbc.ZoneableKey);
							// Python script text is stored as UTF-16.
							string sText = (new System.Text.UnicodeEncoding()).GetString(dbc.ContentData.DataBlob, 0, dbc.ContentData.DataBlob.Length);
							env.ExecutePythonScript(null, dba.Name, sText, doExecute);
						}
						else if (lt == LoadType.Net)
						{
							LoadExtensibilityDll(env, doExecute, dllList, dba, dbc);
						}
						else if (lt == LoadType.Sim)
						{
                            LogExtensionApplicationStatus(env, doExecute, "===    loading SIM script [{0}] [{1}]", dbc.ContentData.WriteToDiskFileName, dbc.ZoneableKey);
                            if(dbc.MainSIMContent)
                               iFindMainSimScript++;

							string sScript = GetSimScript(dbc, env, doExecute);
                            // Scripts are keyed by ZoneableKey and registered with their disk file
                            // name and main-script flag.
                            env.LoadSimScript(dbc.ZoneableKey, sScript, dbc.ContentData.WriteToDiskFileName, doExecute, dbc.MainSIMContent);
                            hasLoadedScript = true;
						}
						else
						{
							LogExtensionApplicationStatus(env, doExecute, "===    content type [{0}] ignore", lt);
						}
					}
					catch (System.Exception exception2)
					{
						// Passes true so exceptions are logged even during dry runs; one failing
						// item does not stop the rest.
						LogExtensionApplicationStatus(env, true, "===    exception [{0}]\n{1}", exception2.Message, exception2.StackTrace);
						if (exception2 is SyntaxException)
						{
							ShowError(((SyntaxException)exception2).ToString());
						}
					}
				}

                // The main-script check and SIM initialization happen only on real loads that
                // loaded at least one SIM script.
                if (hasLoadedScript && doExecute)
                {
                    if (iFindMainSimScript == 0)   // no main sim script set
                    {
                        string sError = string.Format(GetOpsText(Elmetor.Ops.OpsText.EErrorIds.EE_NoSimMainScriptFound), dba.Name);
                        // LoadErrorText holds the reason SIM was not started; it is cleared only
                        // after InitSim succeeds.
                        env.LoadErrorText = sError;
                        LogExtensionApplicationStatus(env, true, "===    SIM load exception: {0}", env.LoadErrorText);
                    }
                    else if (iFindMainSimScript > 1) // too many sim main scripts
                    {
                        string sError = string.Format(GetOpsText(Elmetor.Ops.OpsText.EErrorIds.EE_TooManySimMainScriptsFound), dba.Name);
                        env.LoadErrorText = sError;
                        LogExtensionApplicationStatus(env, true, "===    SIM load exception: {0}", env.LoadErrorText);
                    }
                    else
                    {
                        LogExtensionApplicationStatus(env, true, "===    initializing SIM");
                        OpsSimContext context = new OpsSimContext(this);
                        // The SIM context wraps this processor, so SIM scripts reach OPS through
                        // it.
                        env.InitSim(doExecute, context, dba.Name);
                        env.LoadErrorText = null;
                    }
                 
                }
			}

			catch (System.Exception e)
			{
				LogExtensionApplicationStatus(env, true, "===    exception encountered: {0}", e.ToString());
			}
		}

		/// <summary>
		/// Loads one .NET content item from one of three sources: FileNameOrigin when the
		/// application's FileNameOrigin setting is on, the in-memory blob when no disk file name is
		/// given, and otherwise the file that WriteDllsToDisk produced.
		/// </summary>
		private void LoadExtensibilityDll(ExecutionEnvironment env, bool doExecute, DllEntryList dllList,
			DbExtensionApplication dba, DbExtensionApplicationContent dbc)
		{
			// Content flagged as not to be loaded is still written to disk by the first pass; only
			// loading is skipped.
			if (dbc.DoNotLoadDLL)
			{
				LogExtensionApplicationStatus(env, doExecute, "===    DLL not configured to load ('do not load bit set'): [{0}] [{1}]", dbc.ContentData.WriteToDiskFileName, dbc.ZoneableKey);
				return;
			}

			if (ApplicationManager.GetLoadDLLFromFileNameOrigin(dba.Name))
			{
				if (!string.IsNullOrEmpty(dbc.ContentData.FileNameOrigin))
				{
					string strFile = dbc.ContentData.FileNameOrigin;
					LogExtensionApplicationStatus(env, doExecute, "===    loading DLL from FileNameOrigin: [{0}] [{1}]", strFile, dbc.ZoneableKey);
					// A false result means no type implementing IExtensibilityAssemblyFactory was
					// found, which is logged as a warning only.
					bool bSuccess = env.LoadManagedAssemblyFromFile(strFile, doExecute);
					if (!bSuccess && doExecute)
						LogExtensionApplicationStatus(env, doExecute, "===       No extension app in DLL implementing IExtensibilityAssemblyFactory, warning only [{0}] [{1}]", strFile, dbc.ZoneableKey);
					else if (bSuccess && doExecute)
						LogExtensionApplicationStatus(env, doExecute, "===       extension app found in [{0}] [{1}]", strFile, dbc.ZoneableKey);
					return;
				}
				else
				{
					LogExtensionApplicationStatus(env, doExecute, "===       extension app programmed to be loaded from File Name Origin but text was empty [{0}]", dbc.ZoneableKey);
					return;
				}
			}
			else
			{
				// Looked up by content data ID, the key the first pass used when queueing the DLL,
				// and used only in the disk-file branch.
				var dllEntry = dllList.FindByContentDataID((int)dbc.ContentDataID.Value);

				if (System.String.IsNullOrEmpty(dbc.ContentData.WriteToDiskFileName))
				{
					LogExtensionApplicationStatus(env, doExecute, "===    DLL disk file name not specified, attempting to load from memory");
					bool bSuccess = env.LoadManagedAssembly(dbc.ContentData.DataBlob, dbc.ContentData.FileNameOrigin, doExecute);
					if (!bSuccess && doExecute)
						LogExtensionApplicationStatus(env, doExecute, "===       No extension app in DLL implementing IExtensibilityAssemblyFactory, warning only.");
					else if (bSuccess && doExecute)
						LogExtensionApplicationStatus(env, doExecute, "===       extension app found");
					return;
				}
				else
				{
					// now make it visible for later use
					LogExtensionApplicationStatus(env, doExecute, "===    loading DLL [{0}] [{1}]", dbc.ContentData.WriteToDiskFileName, dbc.ZoneableKey);
					// FinalDiskFilename is the path chosen when the DLL was written, which can
					// differ from WriteToDiskFileName.
					bool bSuccess = env.LoadManagedAssemblyFromFile(dllEntry.FinalDiskFilename, doExecute);
					if (!bSuccess && doExecute)
						LogExtensionApplicationStatus(env, doExecute, "===       No extension app in DLL implementing IExtensibilityAssemblyFactory, warning only [{0}] [{1}]", dbc.ContentData.WriteToDiskFileName, dbc.ZoneableKey);
					else if (bSuccess && doExecute)
						LogExtensionApplicationStatus(env, doExecute, "===       extension app found in [{0}] [{1}]", dbc.ContentData.WriteToDiskFileName, dbc.ZoneableKey);
					return;
				}
			}
		}

        /// <summary>
        /// Convinience method for getting an execution environment
        /// </summary>
        /// <param name="strName">The name of the execution environment to get</param>
        /// <returns>The execution environment that was requested. If one does not
        /// exist then null will be returned.</returns>
        internal ExecutionEnvironment GetExistingExecutionEnvironment(string strName)
        {
            return m_ExtensibilityEnvironments.GetExistingExecutionEnvironment(strName);
        }

	    /// <summary>
	    /// Passes the current session's guest check, or null when there is no session, to the
	    /// peer-to-peer check info of every revenue center, then asks the check summary updater to
	    /// run now.
	    /// </summary>
	    public void UpdateP2PCheckInfo()
        {
            GuestCheck check = null;
            if (CheckSession != null)
            {
                check = CheckSession.GuestCheck;
            }
            CheckInfoRepository.UpdateP2PCheckInfoAllRvcs(check);
            OpsContext.CheckSummaryUpdater.ScheduleNow();
        }

		#region Implementations for IHostApplication
		/// <summary>
		/// Always reports an invalid command and returns no reply datagram.
		/// </summary>
		public EGatewayDefs.EGatewayRC HandleMessage(NetDatagram dgIn, out NetDatagram dgOut, EGatewayAppParams appParams)
		{
			dgOut = null;
			return EGatewayDefs.EGatewayRC.ERC_InvalidCmd; // we don't care about this portion
		}

		public void Log(string text)
		{
			// we don't have a log interface
		}
		#endregion

		/// <summary>
		/// Encrypts with the plain session key and marks the key as used, but only after encryption
		/// succeeds; returns false without touching KeyUsed when encryption is not possible or
		/// fails.
		/// </summary>
		public bool EncryptWithSessionKey(byte[] bPlainData, out byte[] bEncryptedData)
		{
			bEncryptedData = null;

			if (!OpsAuthenticationState.CanEncrypt)
				return (false);

			if (!EncryptWithKey(OpsAuthenticationState.PlainSessionKey, bPlainData, out bEncryptedData))
				return (false);

			OpsAuthenticationState.KeyUsed = true;

			return (true);
		}

		/// <summary>
		/// Encrypts with the security API's default symmetric algorithm; a null key or any result
		/// other than ESECRc_OK returns false.
		/// </summary>
		internal static bool EncryptWithKey(byte[] btKey, byte[] bPlainData, out byte[] bEncryptedData)
		{
			ESECRc rc;

			bEncryptedData = null;

			if (btKey == null)
				return (false);

			rc = SimphonyUtilities.Security.SecurityApi.SecEncryptData(btKey, SimphonyUtilities.Security.SecurityApi.SecDefaultSymEncAlg, bPlainData, out bEncryptedData);

			if (rc != ESECRc.ESECRc_OK)
				return (false);

			return (true);
		}

		/// <summary>
		/// Builds the loyalty and stored-value routers; a router is created only when module
		/// loading did not fail, and an empty module set still gets a router.
		/// </summary>
		private void InitCommandModules()
		{
            var loyaltyModuleList = this.GetCommandModulesOfType(AssemblyModuleType.Loyalty, AssemblyModuleType.LoyaltyDriver);
			if (loyaltyModuleList != null)
			{
				m_LoyaltyRouter = new LoyaltyRouter(loyaltyModuleList);
				PrepareCommandModuleRouter(m_LoyaltyRouter);
			}

            var storedValueModuleList = this.GetCommandModulesOfType(AssemblyModuleType.StoredValue, AssemblyModuleType.StoredValueDriver);
			if (storedValueModuleList != null)
			{
				m_StoredValueRouter = new StoredValueRouter(storedValueModuleList);
				PrepareCommandModuleRouter(m_StoredValueRouter);
			}
		}

        /// <summary>
        /// Sets the router's default language and its language list, then prepares its modules; any
        /// exception while adding languages is logged and module preparation still runs.
        /// </summary>
        private void PrepareCommandModuleRouter(CommandModuleRouter moduleRouter)
		{
			DbLanguages langRecord = this.DataStore.ReadLanguages();
			if (langRecord != null)
			{
				moduleRouter.DefaultLangId = langRecord.DefaultLangID;
			}
			
			try
			{
				foreach (DbLanguageInformation DbLangInfo in langRecord.Values)
				{
					moduleRouter.AddLanguage(new LanguageInfo((int)DbLangInfo.LangID, DbLangInfo.Name.ToString(), 
						DbLangInfo.AltTrnFile, DbLangInfo.LocaleString, DbLangInfo.LocaleID, 0));
				}
			}
			catch (Exception e)
			{
				OpsLogger.Log("OpsProcessor - Error initializing command module subsystem languages. Exception: ", e);
			}
			
			moduleRouter.PrepareModules();
		}

		/// <summary>
		/// Returns the command modules of one type keyed by module ID, each initialized with the
		/// driver its configuration names; returns null only when an exception escapes the
		/// per-assembly handling.
		/// </summary>
		private IDictionary<String, ICommandModule> GetCommandModulesOfType(AssemblyModuleType assemblyModuleType, AssemblyModuleType assemblyDriverType)
		{
			try
			{
				string localDir = EGatewayEnvironment.Instance.MapPath("Handlers");
                IDictionary<String, ICommandModule> moduleCollection = new Dictionary<String, ICommandModule>();

                //Retrieve assembly list from database
				List<DbAssemblyConfig> moduleList = DataStore.ReadAssemblyConfigByType(OpsContext.RvcID, (int)assemblyModuleType);

				// Each module assembly is looked for in the Handlers directory first; the stored
				// blob is used only when that file is missing.
				if (moduleList.Count > 0)
				{
					//Loop through assembly list retrieved from db
					foreach (DbAssemblyConfig item in moduleList)
					{
						DbContentData dbc = item.ContentData;
						if (dbc.IsCurrentPlatformCompatible)
						{
							try
							{
								Assembly a;
								string fileName = Path.Combine(localDir, SimphonyEnvironment.CPCRuntime.GetFileName(dbc.FileNameOrigin));

								//Check local directory first
								if (File.Exists(fileName))
								{
									a = Assembly.LoadFrom(fileName);
								}
								else if (dbc.DataBlob != null && dbc.DataBlob.Length > 0)
								{
									a = Assembly.Load(dbc.DataBlob);
								}
								else
								{
									//Configuration Error
									OpsLogger.LogAlways(string.Format("GetCommandModulesOfType Configuration Error: Record has no content. HierStrucID={0}, AssemblyConfigID={1}", item.HierStrucID.Value, item.AssemblyConfigID));
									continue;
								}

								//Find drivers associated with this module
                                IDictionary<string, ICommandDriver> driverCollection = this.GetCommandModuleDrivers(assemblyDriverType);

								foreach (Type t in a.GetTypes())
								{
									// does this type implement IHandler interface
                                    if (PaymentBase.ImplementsInterface(t, "Elmetor.CommandModule.ICommandModule") && !t.IsAbstract)
									{
										// instantiate the handler
                                        ICommandModule module = a.CreateInstance(t.FullName) as ICommandModule;
										// Types whose instance is not an ICommandModule are
										// skipped.
										if (module != null)
										{
                                            module.RegisterSerializedTypes();
                                            CommandModuleConfiguration config = module.GetNewConfigurationObject<CommandModuleConfiguration>();

											//Deserialize configuration
											if (!string.IsNullOrEmpty(dbc.Configuration))
											{
                                                config.Deserialize(dbc.Configuration);

												// A module is kept only when its configured DriverID
												// names a loaded driver; that driver receives the
												// module configuration before the module is
												// initialized.
												if(driverCollection.ContainsKey(config.DriverID))
												{
													driverCollection[config.DriverID].ModuleConfiguration = config;
													module.Initialize(config, localDir, driverCollection[config.DriverID]);
													// A repeated module ID makes Add throw; the catch
													// below logs it and the remaining types in that
													// assembly are not processed.
													moduleCollection.Add(module.ModuleName.ModuleID, module);
												}
												else
												{
													OpsLogger.LogAlways(string.Format("GetCommandModulesOfType Driver Not Found for Module {0}", config.ModuleName.ToString()));
												}
											}
											else
											{
												OpsLogger.LogAlways(string.Format("GetCommandModulesOfType Config Could Not Be Deserialized for Assembly {0}", item.AssemblyName));
											}
										}
									}
								}
							}
							catch (Exception e)
							{
								OpsLogger.Log("GetCommandModulesOfType Load Assembly exception: ", e);
							}
						}
					}
				}

				return moduleCollection;
			}
			catch (Exception e)
			{
				OpsLogger.Log("OpsProcessor - Error initializing command module subsystem. Exception: ", e);
				return null;
			}
		}
		
        /// <summary>
        /// Returns the drivers of one type keyed by driver ID, each initialized from plain or
        /// encrypted configuration; assemblies that fail to load are logged and skipped.
        /// </summary>
        private IDictionary<String, ICommandDriver> GetCommandModuleDrivers(AssemblyModuleType assemblyDriverType)
		{
			string localDir = EGatewayEnvironment.Instance.MapPath("Handlers");
            IDictionary<String, ICommandDriver> driverCollection = new Dictionary<String, ICommandDriver>();

			//Retrieve assembly list from database
			List<DbAssemblyConfig> driverList = DataStore.ReadAssemblyConfigByType(OpsContext.RvcID, (int)assemblyDriverType);
			
			if (driverList.Count > 0)
			{
				//Loop through assembly list retrieved from db
				foreach (DbAssemblyConfig item in driverList)
				{
					DbContentData dbc = item.ContentData;
					
					if (dbc.IsCurrentPlatformCompatible)
					{
						try
						{
							Assembly a;
							string fileName = Path.Combine(localDir, SimphonyEnvironment.CPCRuntime.GetFileName(dbc.FileNameOrigin));
							
							//Check local directory first
							if (File.Exists(fileName))
							{
								a = Assembly.LoadFrom(fileName);
							}
							else if (dbc.DataBlob != null && dbc.DataBlob.Length > 0)
							{
								a = Assembly.Load(dbc.DataBlob);
							}
							else
							{
								//Configuration Error
								OpsLogger.LogAlways(string.Format("GetCommandModuleDrivers Configuration Error: Record has no content. HierStrucID={0}, ObjectNumber={1}", item.HierStrucID.Value, item.ObjectNumber));
								continue;
							}
							
							foreach (Type t in a.GetTypes())
							{
								// does this type implement IHandler interface
								if (PaymentBase.ImplementsInterface(t, "Elmetor.CommandModule.ICommandDriver") && !t.IsAbstract)
								{
									// instantiate the command driver
                                    ICommandDriver driver = a.CreateInstance(t.FullName) as ICommandDriver;
                                    driver.RegisterSerializedTypes();
                                    CommandDriverConfiguration config = driver.GetNewConfigurationObject<CommandDriverConfiguration>();
									
									//Deserialize configuration
                                    if (string.IsNullOrEmpty(dbc.Configuration) && dbc.EncConfiguration != null)
                                    {
                                        byte[] dataBytes = null;
                                        SecurityApi.SecDecryptDPAPI(7412478320144796358, false, dbc.EncConfiguration, out dataBytes);
                                        config.Deserialize(Encoding.UTF8.GetString(dataBytes));
                                        driver.Initialize(config);
                                        driverCollection.Add(driver.DriverName.ModuleID, driver);
                                    }
                                    else if (!string.IsNullOrEmpty(dbc.Configuration))
                                    {
                                        config.Deserialize(dbc.Configuration);
                                        driver.Initialize(config);
                                        driverCollection.Add(driver.DriverName.ModuleID, driver);
                                    }
                                    else
                                    {
                                        OpsLogger.LogAlways(string.Format("GetCommandModuleDrivers Config Could Not Be Deserialized for Assembly {0}", item.AssemblyName));
                                    }
								}
							}
						}
						catch (Exception e)
						{
							OpsLogger.Log("GetCommandModuleDrivers Load Assembly exception: ", e);
						}
					}
				}
			}
			
			return driverCollection;
		}

		/// <summary>
		/// Creates the payment router, points it at the Handlers directory, hooks its events, loads
		/// languages with translated payment texts and applies payment configuration. Failures are
		/// logged and rethrown, so a payment setup error stops the caller.
		/// </summary>
		private void InitPayment()
		{
			var timingWrapper = new TimingWrapper();
			int timingOperationId = timingWrapper.StartTiming("OpsProcessor.InitPayment");

			try
			{
				m_PaymentRouter = new PaymentRouter(this);

				string dir = string.Empty;
				//Call the Directory explicitly to get correct Root path.
				dir = EGatewayEnvironment.Instance.MapPath("Handlers");
				m_PaymentRouter.SetConfigurationDirectory(dir);
				m_PaymentRouter.LogMessage += m_PaymentRouter_LogMessage;
				m_PaymentRouter.RegisterExtensibility += new RegisterExtensibilityEventHandler(m_PaymentRouter_RegisterExtensibility);

				DbLanguages lval = DataStore.ReadLanguages();

				if (lval != null)
				{
					m_PaymentRouter.DefaultLangId = lval.DefaultLangID;
				}

				try
				{
					// Language errors are caught on their own, so payment configuration below
					// still runs.
					foreach (DbLanguageInformation dbValue in lval.Values)
					{
						var temp = new LanguageInfo((int)dbValue.LangID, dbValue.Name.ToString(), dbValue.AltTrnFile,
						                            dbValue.LocaleString, dbValue.LocaleID, 0);

						temp.TranslatedTexts = this.GetTranslatedTextForPayment(dbValue);
						m_PaymentRouter.AddLanguage(temp);
					}

				}
				catch(Exception e)
				{
					OpsLogger.Log("OpsProcessor - Error initializing payment subsystem languages. Exception: ", e);
				}

				this.InitializePaymentConfig(dir);
				
			}
			catch (Exception e)
			{
				OpsLogger.Log("OpsProcessor - Error initializing payment subsystem. Exception: ", e);
				// On failure the timing is closed under a separate ".Exception" name before
				// rethrowing.
				timingWrapper.StopTiming(timingOperationId, "OpsProcessor.InitPayment.Exception");
				throw e;
			}
			
			// Reached only on success, so each timing is stopped once.
			timingWrapper.StopTiming(timingOperationId, "OpsProcessor.InitPayment");
		}
	}
}
