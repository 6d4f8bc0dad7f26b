using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ValviRix
{
    static class ValviRix
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] arrayOfArgs)
        {
            // We need to see if we need to re-invoke ourselves with elevated privileges. If we
            // are running under Vista and we are not an administrator, we need to re-invoke
            // ourselves to get elevated privelages. 

            // We need to perform the "deferred actions" before we do anything else -- including
            // ReInvokeElevated(). If we will DEFER the action to a later time, then we do not
            // need to re-invoke as an administrator. Also, we need to clean up all the pending
            // calls from the defer file before we perform ReInvokeElevated().

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // True only when the last deferred-action switch scanned was /RESET or /DEFER; those
            // runs queue or clear the file and exit without elevating.
            bool skipPostDeferProcessingReInvoke = false;
            List<string> deferLines = new List<string>();
            foreach (string arg in arrayOfArgs)
            {
                // The scan only looks at leading switches, so "/DEFER /RESET" clears the file and
                // "/RESET /DEFER" queues this command line into a fresh file.
                if (0 == arg.ToUpper().CompareTo(@"/RESET"))
                {
                    // clears all deferred actions without executing any of them
                    ProcessDeferFileActions(DeferFileActions.Delete, ref deferLines);
                    // Nothing read here is executed, so the list is emptied to keep a later /EXEC
                    // from seeing stale lines.
                    deferLines.Clear();

                    skipPostDeferProcessingReInvoke = true;
                }
                else if (0 == arg.ToUpper().CompareTo(@"/DEFER"))
                {
                    // Add rewrites the file with every old line plus this process's whole command
                    // line, so the queue keeps its order.
                    ProcessDeferFileActions(DeferFileActions.Add, ref deferLines);
                    deferLines.Clear();

                    skipPostDeferProcessingReInvoke = true;
                }
                else if (0 == arg.ToUpper().CompareTo(@"/EXEC"))
                {
                    // creates a list of all the actions that have been queued up for later
                    ProcessDeferFileActions(DeferFileActions.Read, ref deferLines);
                    // /EXEC ends the scan and the run continues, so the queued lines still run
                    // even if /RESET or /DEFER came earlier on the line.
                    skipPostDeferProcessingReInvoke = false;
                    break;
                }
                else
                {
                    // any other argument ends the scan for the deferred-action switches
                    break;
                }
            }

            // if the command line supplied directly on the command line included one
            // of "RESET" or "DEFER", then we can exit silently without performing
            // any elevation tests, etc. 
            if (skipPostDeferProcessingReInvoke)
            {
                // Exits before the elevation check, so queuing or clearing never raises a UAC
                // prompt.
                return 0;
            }


            // If we're Vista and not an administrator, we need to re-invoke ourselves
            // to elevate our privileges.
            string strMsg = "";
            int ret;
            // Elevation is checked only after the defer file was read; an elevated child starts
            // with its own empty list and reads the file again itself.
            ret = ReInvokeElevated(ref strMsg);
            switch (ret)
            {
                case (-2):                      // error occurred -- invocation was possibly cancelled
                    System.Windows.Forms.MessageBox.Show(strMsg,
                        "Syrolin ZENTAVIO 12 Configuration",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1);
                    // Zero would tell the calling process that setup succeeded.
                    return 1;       // IMPORTANT TO USE A NON-ZERO RETURN VALUE TO STOP THE CALLING PROCESS

                default:                        // re-invocation (or not) performed() -- execution is over
                    // Exit code of the elevated child, passed on as this process's exit code.
                    return ret;

                // Only this branch runs Execute, so in a non-elevated parent nothing is executed
                // or shown.
                case (-1):                      // only if we did NOT re-invoke -- allow us to perform the deferred actions if appropriate
                    if (0 != deferLines.Count)
                    {
                        foreach (string strCmdLine in deferLines)
                        {
                            // Each queued line is parsed again, because the file holds raw
                            // command-line text.
                            Trace.WriteLine(String.Format("{0}ValviRix: Defer file executing \"{1}\".", '\n', strCmdLine));
                            string[] parms = QuickParseCmdLine(strCmdLine);
                            // Only the exit code of the last queued line is kept; earlier failures
                            // are not seen by the check below.
                            ret = Execute(parms);
                        }

                        // we need to assume that the calling process will queue up commands from multiple
                        // processes, such as the installer and configuration reset. We need to use
                        // the last command line supplied to VALVIRIX and run it -- if we forget to do that,
                        // then the configuration reset will not occur. We only have to do this if we
                        // have one or more lines culled from the defer file.
                        if (ret == 0)
                        {
                            // The current command line runs only if it holds something besides the
                            // defer switches; a bare "/EXEC" runs just the queued lines.
                            foreach (string arg in arrayOfArgs)
                            {
                                // Upper-cased, as in the scan above, so "/exec" is a defer
                                // switch here too.
                                if ((0 != arg.ToUpper().CompareTo(@"/DEFER")) && (0 != arg.ToUpper().CompareTo(@"/RESET")) && (0 != arg.ToUpper().CompareTo(@"/EXEC")))
                                {
                                    Trace.WriteLine(String.Format("{0}ValviRix: Defer finally executing \"{1}\".", '\n', System.Environment.CommandLine));
                                    ret = Execute(arrayOfArgs);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        ret = Execute(arrayOfArgs);
                    }
                    return ret;
            }
        }


        /// <summary>
        /// Parses one argument list into a fresh dialog and runs it; returns 255 after a parse
        /// error, otherwise 0 once the dialog closes.
        /// </summary>
        private static int Execute(string[] arrayOfArgs)
        {
            MainForm eMainForm = new MainForm();

            eMainForm.Text = "Create Syrolin ZENTAVIO 12 Virtual Directory";
            string sError = string.Empty;

            // holds the computed virtual directory name when one is derived from the "/DEV" options
            string strComputedVDirName = null;


            // If there was no error parsing the command line we'll continue with our
            // normal processing. (Typically, we do not expect an error here):
            if (sError.Length == 0)
            {
                // Now we'll process each command-line parameter
                for (int i = 0; i < arrayOfArgs.Length; i++)
                {
                    // initiaize the offset for dev parameters
                    int iParmOffset = 0;

                    // Save typing. "sArg" is the upper-cased version of current
                    // arg but we'll preserve sCurArg in case we use it later:
                    string sCurArg = arrayOfArgs[i];
                    // Values following a switch are read from arrayOfArgs, not sArg, so their case
                    // is kept.
                    string sArg = sCurArg.ToUpper();

                    // if we see the end of the command line characters -- stop processing.
                    if (sArg == "#")
                    {
                        // "#" ends the options; anything after it is ignored.
                        break;
                    }

                    // we need to get rid of any "/DEFER" command lines provided to this
                    // utility -- fortunately, we've already processed any files we
                    // needed to process above.
                    else if (0 == sArg.CompareTo("/DEFER"))
                    {
                        // The defer switches were handled in Main and are skipped here so they do
                        // not count as unknown.
                        continue;
                    }
                    else if (0 == sArg.CompareTo("/EXEC"))
                    {
                        continue;
                    }
                    else if (0 == sArg.CompareTo("/RESET"))
                    {
                        continue;
                    }
                    else if (0 == sArg.CompareTo("/NOPROMPT"))
                    {
                        // Set flag that specifies that we should update the
                        // virtual directory if it already exists
                        eMainForm.OptionNeverPrompt = true;

                        // Older versions of this kit used "/NOPROMPT" but we no longer need it;
                        eMainForm.OptionQuiet = true;
                    }
                    else if (0 == sArg.CompareTo("/QUIET"))
                    {
                        // we do not need to set "OptionNeverPrompt" -- that is done automatically
                        // by setting "OptionQuiet".
                        eMainForm.OptionQuiet = true;
                    }
                    else if (0 == sArg.CompareTo("/TRACE"))
                    {
                        // this option will turn on tracing for the IIS interface calls
                        eMainForm.OptionTrace = true;
                    }
                    else if (0 == sArg.CompareTo("/NOREPLACE"))
                    {
                        // Set flag that specifies that we should not
                        // update the virtual directory if it already exists
                        eMainForm.OptionNoReplace = true;
                    }
                    else if (0 == sArg.CompareTo("/REPLACE"))
                    {
                        // Set flag that specifies that we should update the
                        // virtual directory if it already exists
                        eMainForm.OptionReplace = true;
                    }
                    else if (0 == sArg.CompareTo("/NOCW"))
                    {
                        // Set flag that specifies that we do not want to set
                        // Code Watch information in the virtual directory
                        eMainForm.OptionNoCodeWatch = true;
                        eMainForm.OptionCodeWatch = false;
                    }
                    else if (0 == sArg.CompareTo("/CW"))
                    {
                        // Set flag that specifies that we do want to set
                        // Code Watch information in the virtual directory
                        eMainForm.OptionNoCodeWatch = false;
                        eMainForm.OptionCodeWatch = true;
                    }
                    else if (0 == sArg.CompareTo("/CWA"))
                    {
                        // Set flag that specifies that we wnat to set
                        // Code Watch information in the virtual directory
                        eMainForm.OptionNoCodeWatch = false;
                        eMainForm.OptionCodeWatch = true;
                        eMainForm.OptionAnonymousCodewatch = true;
                    }
                    else if (0 == sArg.CompareTo("/DELETE"))
                    {
                        // If another argument is present, it is the name of the vdir to delete
                        // A vdir name is required if this option is present
                        if (i + 1 < arrayOfArgs.Length)
                        {
                            // The argument after /DELETE is consumed here, so the loop goes on
                            // with the argument after the name.
                            eMainForm.SetVDirName(arrayOfArgs[++i].Trim('"'));
                            eMainForm.OptionDelete = true;
                            eMainForm.OptionQuiet = true;
                        }
                        else
                        {
                            sError += "/DELETE must be followed by the name of the virtual directory to delete.";
                        }
                    }
                    else if (0 == sArg.CompareTo("/DIR") || 0 == sArg.CompareTo("/IDIR"))
                    {
                        // If another argument is present, it is the name of the directory containing the ZENTAVIOIsapi.dll
                        if (i + 1 < arrayOfArgs.Length)
                        {
                            eMainForm.StrCmdLineIsapiPath = arrayOfArgs[++i].Trim('"');
                            // Relative paths are resolved against the current directory now,
                            // before anything can change it.
                            eMainForm.StrCmdLineIsapiPath = System.IO.Path.GetFullPath(eMainForm.StrCmdLineIsapiPath);
                        }
                        else
                        {
                            sError += "/DIR must be followed by the name of the directory containing \"ZENTAVIOIsapi.dll\".";
                        }
                    }
                    else if (0 == sArg.CompareTo("/VDIR"))
                    {
                        // If another argument is present, it is the path to add to the virtual dir
                        if (i + 1 < arrayOfArgs.Length)
                        {
                            string strDefaultZENTAVIO12VirtualDirectory = eMainForm.GetVDirName();

                            // FIGURE OUT THE CALLING VIRTUAL DIRECTORY
                            string strVDir = arrayOfArgs[++i].Trim('"');
                            // An empty value, given as "" on the command line, picks the fixed
                            // default name.
                            if (strVDir == "")
                            {
                                strVDir = "XBIS12";
                            }
                            else if (strVDir[0] == '.')
                            {
                                // VALVIRIX ./hello+../hello\level0+../hello\level0\level1
                                // VALVIRIX .\hello+..\hello\level0+..\hello\level0\level1
                                string[] strDotSegments = strVDir.Split('+');
                                strVDir = "";
                                foreach (string strSegment in strDotSegments)
                                {
                                    string strSegmentPath = System.IO.Path.Combine(System.Environment.CurrentDirectory, strSegment);
                                    strSegmentPath = System.IO.Path.GetFullPath(strSegmentPath);
                                    string strSegmentName = System.IO.Path.GetFileName(strSegmentPath);
                                    strVDir += CamelCase(strSegmentName);
                                }
                            }
                            else if (strVDir[0] != '\\' && strVDir[0] != '/')
                            {
                                // A name without a leading slash is nested under the dialog's
                                // current default name; a name with a leading slash replaces it.
                                strVDir = strDefaultZENTAVIO12VirtualDirectory + '/' + strVDir;
                            }

                            eMainForm.SetVDirName(strVDir);
                        }
                        else
                        {
                            sError += @"/VDIR must be followed by the name of a virtual directory to create or "
                                + @"""""" + @" for the default Syrolin ZENTAVIO virtual directory name.";
                        }
                    }

                    // "/PDIR" allows the caller to specify a physical directory name, for example, ZENTAVIO. If the
                    // physical directory that we create using VALVIRIX is ZENTAVIO, we would specify...
                    //   /PDIR "ZENTAVIO"
                    // Most typically, instances of the ZENTAVIO v12 runtime will be created with
                    // physical directories that are 4-letter sequences, for example...
                    //   /PDIR "AIRS"
                    else if (0 == sArg.CompareTo("/PDIR"))
                    {
                        // If another argument is present, it is the name of the physical directory to create
                        if (i + 1 < arrayOfArgs.Length)
                        {
                            // An empty value leaves the physical folder to be derived from the site.
                            string strPDir = arrayOfArgs[++i].Trim('"');
                            if (strPDir != "")
                            {
                                eMainForm.SetRealFolder(System.IO.Path.GetFullPath(strPDir));
                            }
                        }
                        else
                        {
                            sError += @"/PDIR must be followed by the name of a physical directory to create or "
                                + @"""""" + @" for the default Syrolin ZENTAVIO physical directory.";
                        }
                    }

                    // "/DEV" and "/DEVB" allow the caller to specify an alternate location for the ZENTAVIO Isapi.dll
                    // and run time utilities. 
                    // VALVIRIX "/DEV" "<PHYSICAL PATH TO ZENTAVIO V12 RUNTIME UTILITIES>" <URL Path for HTTP Request/SetVDirPath.zentavio>
                    // VALVIRIX "/DEVB" "<PHYSICAL PATH TO ZENTAVIO V12 RUNTIME UTILITIES>" <URL Path for HTTP Request/SetVDirPath.zentavio> <dev-vdir-path-bat>
                    else if (0 == sArg.CompareTo("/DEV") && (iParmOffset = 2) != 0 || 0 == sArg.CompareTo("/DEVB") && (iParmOffset = 3) != 0)
                    {
                        // If another argument is present, it is the name of the directory containing the ZENTAVIOIsapi.dll
                        if (i + iParmOffset < arrayOfArgs.Length)
                        {
                            eMainForm.OptionDevMode = true;

                            string strDevRuntimeDirectory = arrayOfArgs[++i].Trim('"');
                            string strVDirPath = arrayOfArgs[++i].Trim('"');
                            string strPDirPathMaybe = "";
                            string strVDir = "";
                            string strVDirPathSetFilePath = "";

                            // "/DEVB" also supplies the batch file that resets %ZENTAVIO_VDIR_PATH%
                            if (iParmOffset == 3)
                            {
                                strVDirPathSetFilePath = arrayOfArgs[++i].Trim('"');
                            }

                            // get rid of the leading slash; an empty URL path keeps the computed name
                            if (strVDirPath != "" && (strVDirPath[0] == '\\' || strVDirPath[0] == '/'))
                            {
                                // Only a URL path with a leading slash sets strVDir; otherwise the
                                // name is computed from the runtime folder below.
                                strVDir = strVDirPath.Substring(1);
                            }

                            // strDevRuntimeDirectory is a physical path that looks like this...
                            // "C:\gittoauto-builds\Version.12\source\rmc85\zentavio\samples\"
                            string strSearchDirectory = System.IO.Path.GetFullPath(strDevRuntimeDirectory);
                            strComputedVDirName = null;

                            // Walks up from the runtime directory toward the drive root until a
                            // folder containing pam\zentavio or rmc85\zentavio with samples\default.srf is
                            // found; if none is found, strComputedVDirName stays null.
                            while (!string.IsNullOrEmpty(strSearchDirectory))
                            {
                                string strTestForDefaultSrf;

                                // RUNTIME TESTS - CHECK FOR RUNTIME IN BOTH THE PAM-ZENTAVIO AND RMC-85 sub-pam/p/gw-sdk/rmc/zentavio
                                strTestForDefaultSrf 
                                    = System.IO.Path.Combine(strSearchDirectory, @"pam\zentavio\samples\default.srf");
                                if (System.IO.File.Exists(strTestForDefaultSrf))
                                {
                                    strPDirPathMaybe = System.IO.Path.Combine(strSearchDirectory, @"pam\zentavio");
                                    // For example, a runtime found under C:\src\Trunk with URL
                                    // path "/Dev" gives "TrunkDev".
                                    strComputedVDirName = CamelCase(System.IO.Path.GetFileName(strSearchDirectory)) + strVDirPath;
                                    break;
                                }
                                strTestForDefaultSrf 
                                    = System.IO.Path.Combine(strSearchDirectory, @"rmc85\zentavio\samples\default.srf");
                                if (System.IO.File.Exists(strTestForDefaultSrf))
                                {
                                    strPDirPathMaybe = System.IO.Path.Combine(strSearchDirectory, @"rmc85\zentavio");
                                    // GW-SDK SHORTCUT MODE
                                    strComputedVDirName = @"/ZENTAVIO" + CamelCase(System.IO.Path.GetFileName(strSearchDirectory)) + strVDirPath;
                                    break;
                                }

                                // next iteration!
                                strSearchDirectory = System.IO.Path.GetDirectoryName(strSearchDirectory);
                            }

                            // if the URL path did not start with a slash, we use the camelized
                            // shortcut name computed from the runtime directory instead.
                            if (string.IsNullOrEmpty(strVDir))
                            {
                                // When nothing was found, this sets the name to null.
                                strVDir = strComputedVDirName;
                            }

                            eMainForm.SetVDirName(strVDir);

                            // we need to chop off the leading backslashes as
                            // "SetRealFolder()" will do a "Path.Combine".
                            eMainForm.StrCmdLineIsapiPath = System.IO.Path.GetFullPath(strDevRuntimeDirectory);
                            // When nothing was found, strPDirPathMaybe is "" and the physical
                            // folder is set from an empty string.
                            eMainForm.SetRealFolder(strPDirPathMaybe.TrimStart(new char[] { '\\' }));
                            eMainForm.StrLastSetRealFolderText = "<Custom>";

                            if ("" != strVDirPathSetFilePath)
                            {
                                // write the batch reset file to reset the %ZENTAVIO_VDIR_PATH% variable to the current virtual
                                // directory for the development version
                                string data = "SET ZENTAVIO_VDIR_PATH=" + strVDir + "\r\n";
                                try
                                {
                                    System.IO.File.WriteAllText(strVDirPathSetFilePath, data);
                                }
                                catch (Exception e)
                                {
                                    sError += @"/DEVB could not write file """ + strVDirPathSetFilePath + @""": " + e.Message;
                                }
                            }
                        }
                        else
                        {
                            sError += "/DEV must be followed by two quoted parameters: " 
                                + "the name of the directory containing \"ZENTAVIOIsapi.dll\" and the configuration name " 
                                + "(i.e. \"Debug\",\"NonDebug\",\"Release\").";
                        }
                    }

                    // "/POOL" allows the caller to specify a non-default application pool to use for
                    // this virtual directory. This allows us to support... 
                    else if (0 == sArg.CompareTo("/POOL32") || 0 == sArg.CompareTo("/POOL64"))
                    {
                        // If another argument is present, it is the name of the pool to which we will
                        // connect the new application.
                        if (i + 1 < arrayOfArgs.Length)
                        {
                            string strPoolParm = arrayOfArgs[++i].Trim('"');
                            // "-" keeps the current pool name and still picks the pool bitness.
                            if (strPoolParm.Trim() != "-")
                            {
                                AppInfo.DefaultPoolName = strPoolParm;
                            }

                            AppInfo.CreateDefault32BitPool = (0 == sArg.CompareTo("/POOL32"));
                            // The last /POOL switch wins, and exactly one of the two flags ends up
                            // true.
                            AppInfo.CreateDefault64BitPool = !AppInfo.CreateDefault32BitPool;

                            // see if we're running on a 64-bit platform -- if we are not, the
                            // "/POOL64" option should be rejected because self-referencing
                            // only works properly when all directories involved are under
                            // the same pool, which will be a 32-bit pool.
                            if (AppInfo.CreateDefault64BitPool == true)
                            {
                                // Adding to sError also stops the parse, so the run ends with the
                                // error box even though the message says the parameter is ignored.
                                if (Gardavo.VistaTools.VistaTools.GetProcessorPlatform() != Gardavo.VistaTools.VistaTools.Platform.X64)
                                {
                                    sError += @"/POOL64 can only be used on 64-bit operating systems (parameter ignored).";
                                }
                            }
                        }
                        else
                        {
                            sError += "/POOL32 and /POOL64 must be followed by the name of an application pool to create.";
                        }
                    }

                    // uncrecognized option
                    else
                    {
                        sError += "Unrecognized command line parameter: " + '"' + arrayOfArgs[i] + '"' + ".";
                    }

                    // Parsing stops at the first error; later arguments are not checked.
                    if (sError.Length != 0)
                    {
                        break;
                    }
                }
            }

            if (sError.Length != 0)
            {
                System.Windows.Forms.MessageBox.Show(sError,"Syrolin ZENTAVIO 12 Configuration",
                    MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1);
                // 255 tells a calling process the command line was rejected.
                return 255;
            }

            if (strComputedVDirName != null)
            {
                // was using the computed virtual directory name?...bump to the 64-bit vdir name
                if (eMainForm.GetVDirName() == strComputedVDirName)
                {
                    if (AppInfo.CreateDefault64BitPool)
                    {
                        eMainForm.SetVDirName(eMainForm.GetVDirName() + "64");
                    }
                }
            }

            // Show the dialog
            Application.Run(eMainForm);

            return 0;
        }

        // returns a string with the first letter uppercased, the remaining letters lower-cased
        private static string CamelCase(string s)
        {
            // guard against null, empty input
            if (string.IsNullOrEmpty(s))
            {
                // Returns null or "" unchanged.
                return s;
            }

            return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();
        }

        private enum DeferFileActions
        {
            Delete,
            Add,
            Read
        }

        /// <summary>
        /// The defer file sits in %TEMP%, so the queue belongs to the user, and an elevated run
        /// under another account reads a different file. Lines are UTF-8, one command line per
        /// line.
        /// </summary>
        private static void ProcessDeferFileActions(DeferFileActions action, ref List<string> cmdlines)
        {
            // valvirix /RESET >>>> processed here; deletes all the extraneous commands that
            // may have been queued up for later

            // valvirix /DEFER >>>> processed here; it saves the command line for later

            // valvirix /EXEC >>>> loads the deferred command lines as part of this function
            // call and returns them to the caller.

            string strTempFilePath = Environment.ExpandEnvironmentVariables(@"%TEMP%\ValviRix-Temp.txt");

            // RESET JUST CLEARS THE TEMP FILE -- NOTHING ELSE
            if ((DeferFileActions.Delete == action))
            {
                // Delete the file
                if (System.IO.File.Exists(strTempFilePath))
                {
                    System.IO.File.Delete(strTempFilePath);
                    Trace.WriteLine(String.Format("ValviRix: Defer file processed /RESET: removed the \"{0}\" defer file.",
                        strTempFilePath));
                }
                else
                {
                    Trace.WriteLine(String.Format("ValviRix: Defer file processed /RESET: file \"{0}\" not found.",
                        strTempFilePath));
                }
            }

            // HANDLE CASE WHERE /DEFER IS USED
            else if ((DeferFileActions.Add == action) || (DeferFileActions.Read == action))
            {
                // read in the file is it exists
                if (System.IO.File.Exists(strTempFilePath))
                {
                    // A line read here can contain whole command lines, which Main runs one by
                    // one.
                    string[] lines = System.IO.File.ReadAllLines(strTempFilePath, Encoding.UTF8);
                    cmdlines.AddRange(lines);
                }

                // /DEFER adds the existing cmd lines to the linked list. before it writes the
                // new cmd line out.
                if (DeferFileActions.Add == action)
                {
                    string strActualCommandLine = Environment.CommandLine;
                    // The whole raw command line is stored, program path included, which
                    // QuickParseCmdLine removes again when the line is read back.
                    cmdlines.Add(strActualCommandLine);

                    System.IO.File.WriteAllLines(strTempFilePath, cmdlines.ToArray(), Encoding.UTF8);
                    Trace.WriteLine(String.Format("ValviRix: Defer file added \"{0}\".", 
                        strActualCommandLine, strTempFilePath));
                }

                // /EXEC does nothing more here; "Main" executes the lines read from the
                // deferred action file.
                else if (DeferFileActions.Read == action)
                {
                }
            }

            // ANY OTHER ACTION VALUE SHOULD NEVER APPEAR;
            // THIS CODE WILL EXPOSE WHETHER OR NOT SOME SORT OF ERROR HAS OCCURRED.
            else
            {
                throw new ApplicationException(String.Format("Unrecognized /DEFER action: {0}", action.ToString()));
            }
        }

        // returns -1 if no re-invocation was needed, -2 if the elevated re-invocation failed,
        // otherwise the exit status of the re-invoked process
        private static int ReInvokeElevated(ref string strMsg)
        {
            // if we are running on an administrator-enabled instance of Vista, we
            // need to re-invoke ourselves with administrator privileges.

            if (Gardavo.VistaTools.VistaTools.IsReallyVista() == true
                && Gardavo.VistaTools.VistaTools.IsElevated() == false)
            {
                // build out the re-invocation command line
                Process curProcess = Process.GetCurrentProcess();

                // module file name is the actual executable's name; "MainModule.FileName" is safer
                // in case a project name is confusing or fails to rename a system-referenceable
                // executable file (for processes it's a startup function, e.g. "VALVIRIX.exe")
                string strProgram = curProcess.MainModule.FileName;

                // command line is retrieved exactly as passed in; parsing can break it, 
                // e.g. different spacing, double vs single vs no quotes -- so we take the entire thing
                string strCmdLine = System.Environment.CommandLine;

                // work out the "re-invocation" command line by removing the executable name,
                // which comes at the start of the command line string; either quoted or
                // unquoted; check for quote and then use correct place end-of-filename
                // character depending on whether it's quoted or not
                int eofn = -1;

                // modify the command line into arguments that we'll pass to "ProcessStartInfo"
                strCmdLine = strCmdLine.Trim();
                // Takes off the program name from the front of the raw command line. A quoted name
                // ends at the closing quote, an unquoted one at the first space, and with no space
                // there are no arguments.
                if (strCmdLine[0] == '\"')
                {
                    eofn = strCmdLine.IndexOf('\"', 1);
                }
                else
                {
                    eofn = strCmdLine.IndexOf(' ', 0);
                }
                if (eofn >= 0)
                {
                    strCmdLine = strCmdLine.Substring(eofn + 1);
                }
                else
                {
                    strCmdLine = "";
                }
                // trim
                strCmdLine = strCmdLine.Trim();

                // now try to re-create this "ProcessStartInfo" if we can, and pass it into a
                // new process to engage the UAC to allow our new process to run with elevated privileges
                Process p = new Process();
                p.StartInfo.FileName = strProgram;
                p.StartInfo.Arguments = strCmdLine;
                // The "RunAs" verb uses the shell to start the process, which brings up the UAC
                // prompt.
                p.StartInfo.Verb = @"RunAs";

                // FAILURES CAN OCCUR BUT THEY ARE TRAPPABLE; I ADDED IT TO THE PREVIOUS ERROR HANDLING;
                // ADDED A BIT OF GRANULARITY TO THE CATCH() TO TRAP NORMAL USER-ACTION ERRORS.
                try
                {
                    // both blocked invocations and execution (if successful) return a boolean.
                    bool bSuccess = p.Start();

                    // if process started successfully, then we have re-invoked the caller;
                    // sucessful or not. the re-invoked program will perform the operations
                    // requested by the use, and its "ExitCode" should reflect that.

                    // if process is started successfully, wait until it's exited and examine its
                    // exit status; pass that exit status back so we can pass it back to "Main",
                    // which will then exit and return the code
                    if (bSuccess == true)
                    {
                        // Waits for the elevated copy to finish, so the caller receives its real
                        // exit code.
                        p.WaitForExit();
                        return p.ExitCode;
                    }
                    else
                    {
                        strMsg += String.Format("The process \"{0}\" could not be started.\n", strProgram);
                    }
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    // This error code pair is skipped on purpose, so for it only the administrator
                    // message below is shown, with no system text.
                    if (e.ErrorCode != -2147467259
                        || e.NativeErrorCode != 0x000004c7)
                    {
                        strMsg += e.Message + '\n';
                    }
                }
                finally
                {
                    // The finally block also runs on a successful return, but strMsg is only shown
                    // when -2 is returned.
                    strMsg += "VALVIRIX must be run as an Administrator on Vista and later.\n";
                }

                // if we return "-2", we need to treat it as a fatal condition ("user cancelled",
                // things in this method blew up, "Vista not detected after re-test")
                return -2;
            }

            // we do not need to re-invoke; either we are not running on VISTA, not an
            // administrator-enabled version of VISTA, or we're already elevated
            return -1;
        }

        /// <summary>
        /// Splits on single spaces and treats a double- or single-quoted run as one argument, with
        /// the quotes removed; a missing closing quote is taken as if it were at the end. There are
        /// no escapes and no tabs. For example: C:\b.exe "/VDIR" 'a b' gives /VDIR and "a b".
        /// </summary>
        private static string[] QuickParseCmdLine(string cmdLine)
        {
            List<string> lsArgs = new List<string>();

            // first trim any leading spaces
            string strInArgsParsing = cmdLine.TrimStart();

            while (strInArgsParsing != "")
            {
                string strTemp = "";
                if (strInArgsParsing[0] == '"')
                {
                    int sPos = strInArgsParsing.IndexOf('"', 1);
                    if (sPos == -1)
                    {
                        // A closing quote is added at the end, so the rest of the line becomes one
                        // argument.
                        strInArgsParsing = strInArgsParsing + '"';
                        sPos = strInArgsParsing.Length - 1;
                    }
                    strTemp = strInArgsParsing.Substring(1, sPos - 1);

                    // advance past the terminating quote if it is present
                    strInArgsParsing = strInArgsParsing.Substring(sPos + 1).TrimStart();
                }
                else if (strInArgsParsing[0] == '\'')
                {
                    int sPos = strInArgsParsing.IndexOf('\'', 1);
                    if (sPos == -1)
                    {
                        strInArgsParsing = strInArgsParsing + '\'';
                        sPos = strInArgsParsing.Length - 1;
                    }
                    strTemp = strInArgsParsing.Substring(1, sPos - 1);
                    strInArgsParsing = strInArgsParsing.Substring(sPos + 1).TrimStart();
                }
                else
                {
                    // Only a space ends an unquoted token; a tab stays inside the token.
                    int sPos = strInArgsParsing.IndexOf(' ');
                    if (sPos == -1)
                    {
                        sPos = strInArgsParsing.Length;
                    }
                    strTemp = strInArgsParsing.Substring(0, sPos);
                    strInArgsParsing = strInArgsParsing.Substring(sPos).TrimStart();
                }
                lsArgs.Add(strTemp);
            }

            // we need to remove the first argument, which is the path to the VALVIRIX.exe
            // program. this will make this method's results comparable to whatever Windows
            // returns, although we do not care about the prefix.
            if (0 < lsArgs.Count)
            {
                // The first token is the program path that Environment.CommandLine stored, so what
                // is left matches the Main arguments.
                lsArgs.RemoveAt(0);
            }

            return lsArgs.ToArray();
        }
    }
}
