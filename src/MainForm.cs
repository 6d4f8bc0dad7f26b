/*
 * Sets up a Windows Forms dialog that creates or deletes an IIS virtual directory served by an
 * ISAPI DLL, then grants web identities read access to the DLL's folder and to the physical
 * folder. OnLoad reads the IIS version, fills the website and pool combos through IISManager and
 * AppPoolList, and picks a default DLL path. In quiet mode it also clicks Create and Close itself.
 * ButtonCreateVDir_Click parses both combos, checks the text fields and calls
 * IISManager.CreateVDir in a loop that settles an existing directory. It gathers each outcome in
 * one StringBuilder that ends in TextBoxMessages, trace and console. The Option fields and setters
 * must be set before the form loads, since OnLoad and the click handler read them, and OptionQuiet
 * is cleared whenever a prompt or error needs the user.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Win32;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.IO;
using System.DirectoryServices;
using Gardavo.VistaTools;

namespace ValviRix
{
     /// <summary>
     /// Main window; its public Option fields mirror command-line switches and are read by OnLoad
     /// and by the Create handler.
     /// </summary>
     public class MainForm : Form
	{
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox txtZENTAVIOProgramPath;
        private System.Windows.Forms.ComboBox comboWebsite;
        private System.Windows.Forms.TextBox TextBoxMessages;
        private System.Windows.Forms.Button ButtonClose;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtRealFolder;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox ComboAppPool;
        private System.Windows.Forms.CheckBox chkRootDir;
        private System.Windows.Forms.CheckBox chkRead;
        private System.Windows.Forms.CheckBox chkWrite;
        private System.Windows.Forms.CheckBox chkExecute;
        private System.Windows.Forms.CheckBox chkScript;
        private System.Windows.Forms.CheckBox chkAuth;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button ButtonHelp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.Button ButtonCreateVDir;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.CheckBox chkAnonymousAccess;
        private System.Windows.Forms.CheckBox chkCodewatch;
        private System.Windows.Forms.TextBox txtVDirName;
        private System.Windows.Forms.Button ButtonSelectPhysicalFolderPic;
        private System.Windows.Forms.Button ButtonSelectZENTAVIOProgramPathPic;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label labelAppPool;
        private System.Windows.Forms.Button buttonCreateAppPool;

        /// <summary>
        /// OptionQuiet makes OnLoad run Create and Close unattended, and it is switched off
        /// whenever user input is needed. OptionNeverPrompt turns each prompt into an exception or
        /// a logged message, so nothing modal is shown.
        /// </summary>
        public bool OptionQuiet = false;
        public bool OptionNeverPrompt = false;
        /// <summary>
        /// OptionNoReplace and OptionReplace decide what happens when CreateVDir reports E_EXISTS.
        /// Replace retries with replacement, and NoReplace logs and stops. With neither set the
        /// user is asked, unless OptionNeverPrompt is set.
        /// </summary>
        public bool OptionNoReplace = false;
        public bool OptionReplace = false;
        /// <summary>
        /// Asks CreateVDir to delete instead of create, and skips the physical-folder checks, the
        /// DLL lookup and the permission grants.
        /// </summary>
        public bool OptionDelete = false;
        public bool OptionTrace = false;
        /// <summary>
        /// Together with OptionQuiet, lets a missing DLL pass without a prompt; it also makes the
        /// monitor DLL be looked for under a monitor folder first.
        /// </summary>
        public bool OptionDevMode = false;
        /// <summary>
        /// OptionCodeWatch and OptionNoCodeWatch force chkCodewatch on or off in OnLoad; when both
        /// are false the designer default stays.
        /// </summary>
        public bool OptionCodeWatch = false;
        public bool OptionNoCodeWatch = false;
        /// <summary>
        /// Keyed by site-number text. Value[0] is the site name shown in the combo and value[1] the
        /// root folder used to derive the physical folder. Combo indexes follow this list's sorted
        /// order, which the selection handler relies on.
        /// </summary>
        public SortedList<string, string[]> ListOfWebsites = null;

        /// <summary>
        /// The folder text last derived from a site. The selection handler only overwrites
        /// txtRealFolder while it is empty or still holds this value, so a folder the user typed
        /// survives site changes.
        /// </summary>
        public string StrLastSetRealFolderText = String.Empty;
        /// <summary>
        /// When non-empty, OnLoad uses this folder ahead of the environment variable and the
        /// Program Files defaults.
        /// </summary>
        public string StrCmdLineIsapiPath = String.Empty;

        /// <summary>
        /// Null until ComboAppPool_Init succeeds. While null, the pool combo holds the three
        /// isolation-mode strings and Create parses a run mode from them instead of looking up a
        /// pool.
        /// </summary>
        public AppPoolList ListOfAppPools;
        /// <summary>
        /// Passed through unchanged to CreateVDir.
        /// </summary>
        public bool OptionAnonymousCodewatch = false;
        /// <summary>
        /// Static count of Create presses. The first press keeps the load-time text in
        /// TextBoxMessages, and later presses clear it first.
        /// </summary>
        private static int CreateButtonPressCounter;


        public MainForm()
        {
            InitializeComponent();
        }


		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

            // Fills AppInfo.IISMajorVersion and IISMinorVersion; the major version later decides
            // whether pools replace isolation modes (7 and up).
            string strIISVersion = IISManager.GetIISVersionNumber(txtServer.Text, out AppInfo.IISMajorVersion, out AppInfo.IISMinorVersion);
            strIISVersion = "Copyright ©2004-2013 Contoso Ltd.\n" + strIISVersion + "\n";

            // Normalises line breaks: each \n becomes \r\n, and the \r\r this makes from an
            // existing \r\n collapses back. For example "a\r\nb" gives "a\r\r\nb", then "a\r\nb".
            TextBoxMessages.Text = strIISVersion.Replace("\n", "\r\n").Replace("\r\r", "\r");

            // set default ZENTAVIO isapi path
            string strDefaultIsapiPath = "";
            // Set only when the x86 default is chosen, as the fallback folder if the DLL is not
            // found there.
            string strDefaultIsapiPath64 = "";

            // Source order for the ISAPI folder: the command-line path, then ZENTAVIO_PROGRAM_DIR, then
            // the x86 Program Files default, then the plain Program Files default.
            if (StrCmdLineIsapiPath != "")
            {
                strDefaultIsapiPath = StrCmdLineIsapiPath;
            }
            else
            {
                strDefaultIsapiPath = Environment.GetEnvironmentVariable("ZENTAVIO_PROGRAM_DIR");

                if (strDefaultIsapiPath == null || strDefaultIsapiPath == "")
                {
                    if (StrCmdLineIsapiPath == "")
                    {
                        strDefaultIsapiPath = "C:\\Program Files (x86)\\Gardavo\\BISv12\\";
                        strDefaultIsapiPath64 = "C:\\Program Files\\Gardavo\\BISv12\\";

                        // If the x86 folder does not exist, the plain Program Files folder is used
                        // and no fallback is kept.
                        if (!System.IO.Directory.Exists(strDefaultIsapiPath))
                        {
                            strDefaultIsapiPath = "C:\\Program Files\\Gardavo\\BISv12\\";
                            strDefaultIsapiPath64 = "";
                        }
                    }
                }
            }
            
            // Makes sure a separator precedes the file name; for example "D:\bin" becomes
            // "D:\bin\" before the DLL name is added.
            if(!strDefaultIsapiPath.EndsWith("\\"))
            {
                strDefaultIsapiPath += "\\";
            }

            strDefaultIsapiPath += "ZENTAVIOIsapi.dll";

            // When the x86 candidate lacks the DLL, the plain Program Files candidate is used;
            // that fallback already ends with a backslash.
            if(!System.IO.File.Exists(strDefaultIsapiPath) && strDefaultIsapiPath64 != "")
            {
                strDefaultIsapiPath = strDefaultIsapiPath64;
                strDefaultIsapiPath += "ZENTAVIOIsapi.dll";
            }

            // The DLL may still not exist; Create checks it again and asks or fails then.
            txtZENTAVIOProgramPath.Text = strDefaultIsapiPath;
            AppInfo.ServerName = txtServer.Text;

            try
            {
                // If listing fails, a warning is logged and a placeholder list is built, so the
                // form still opens.
                this.ListOfWebsites = IISManager.EnumerateWebsites(AppInfo.ServerName, OptionTrace);
            }
            catch (Exception ex)
            {
                this.TextBoxMessages.Text += "\r\nWARNING: Could not list websites on this server: " + ex.Message + "\r\n";
                // When the exception text contains this code, a hint about the IIS 6 metabase
                // compatibility feature is added.
                if (ex.Message.IndexOf("0x80005000") >= 0)
                {
                    this.TextBoxMessages.Text += "\r\nOn Windows Vista/7/2008R2+, this error indicates that the \"IIS Metabase and IIS 6 configuration compatibility\" feature was not installed with IIS.  Please check the IIS configuration and then restart this program.\r\n";
                }


                // The single placeholder keyed "  1" keeps the combo usable: its text parses back
                // to site 1, and its empty folder part leaves nothing useful to derive.
                this.ListOfWebsites = new SortedList<string, string[]>();
                this.ListOfWebsites.Add("  1", new string[2] { "<" + ex.Message + ">", "" });
            }

            foreach (KeyValuePair<string, string[]> kv in this.ListOfWebsites)
            {
                String[] strings = kv.Value;
                // Combo text is "key - name", and Create splits on the first '-' to read the site
                // number back, so the key must be numeric text. For example, key "  1" and name
                // "Default Web Site" give "  1 - Default Web Site".
                String strTmpKey = string.Format("{0} - {1}", kv.Key, strings[0]);
                comboWebsite.Items.Add(strTmpKey);
            }

             // Reached only when EnumerateWebsites returns an empty list. The combo then has an
             // item that ListOfWebsites lacks, and the selection handler's range check skips it.
             if (comboWebsite.Items.Count == 0)
            {
                comboWebsite.Items.Add("  1 - ");
            }

            comboWebsite.SelectedIndex = 0;
            // Index 1 is "1 - Out of Process" from the designer list, the default until pools are
            // loaded.
            ComboAppPool.SelectedIndex = 1;

            if (OptionCodeWatch)
            {
                this.chkCodewatch.Checked = true;
            }
            else
            {
                if (OptionNoCodeWatch)
                {
                    this.chkCodewatch.Checked = false;
                }
            }

            // From IIS 7 on, pools replace isolation modes: the New Pool button appears and the
            // combo is refilled with pools, preferring AppInfo.DefaultPoolName.
            if (AppInfo.IISMajorVersion >= 7)
            {
                buttonCreateAppPool.Enabled = buttonCreateAppPool.Visible = true;
                ComboAppPool_Init(AppInfo.DefaultPoolName, (AppInfo.CreateDefault32BitPool || AppInfo.CreateDefault64BitPool));
            }
            if (this.OptionQuiet)
            {
                // Setting SelectedIndex above already derived the physical folder; the direct call
                // makes sure it is in place before Create runs.
                this.comboWebsite_SelectedIndexChanged(null, null);

                //Create default AppPools
                if (AppInfo.IISMajorVersion >= 7)
                {
                    // The default pool is created only in quiet runs. The message reports 32-bit
                    // whenever CreateDefault32BitPool is set. A failure ends quiet mode, so the
                    // form stays open for the user to read the error.
                    if (AppInfo.CreateDefault32BitPool || AppInfo.CreateDefault64BitPool)
                    {
                        try
                        {
                            String strIdentity = "";
                            IISManager.CreateAppPool(AppInfo.ServerName, AppInfo.DefaultPoolName,
                                AppInfo.CreateDefault32BitPool, out strIdentity);
                            this.TextBoxMessages.Text += String.Format("Created the {0}-bit application pool \"{1}\" using identity \"{2}\".\r\n",
                                AppInfo.CreateDefault32BitPool ? "32" : "64", AppInfo.DefaultPoolName, strIdentity);
                            // Reloads the pools so the new pool can be selected before Create
                            // runs.
                            ComboAppPool_Init(AppInfo.DefaultPoolName, (AppInfo.CreateDefault32BitPool || AppInfo.CreateDefault64BitPool));
                        }
                        catch(Exception ex2)
                        {
                            this.TextBoxMessages.Text += String.Format("An error occurred creating the {0}-bit application pool \"{1}\": {2}.\r\n",
                            AppInfo.CreateDefault32BitPool ? "32" : "64", AppInfo.DefaultPoolName, ex2.Message);
                            this.OptionQuiet = false;
                        }
                    }
                }

                // Runs the Create handler synchronously. That handler clears OptionQuiet when it
                // hits an error or needs input, which the check below reads.
                this.ButtonCreateVDir.PerformClick();

                // Closes only if the run stayed quiet or prompts are disabled; otherwise the form
                // is shown so the messages can be read.
                if (this.OptionQuiet || this.OptionNeverPrompt)
                {
                    this.ButtonClose.PerformClick();
                    return;
                }

                if (!this.OptionNeverPrompt) this.CenterToScreen();
            }
            else
            {
                if (!this.OptionNeverPrompt) this.CenterToScreen();
            }
		}

        /// <summary>
        /// Validates the inputs, then creates or deletes the virtual directory and grants folder
        /// access. Every problem is appended to strErrors, which is written to TextBoxMessages,
        /// trace and console at the end. With OptionNeverPrompt a problem throws into the outer
        /// catch; otherwise a message box is shown and OptionQuiet is cleared, so OnLoad will not
        /// close the form.
        /// </summary>
        private void ButtonCreateVDir_Click(object sender, EventArgs e)
        {
            StringBuilder strErrors = new StringBuilder();

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            CreateButtonPressCounter++;

            // The first press may come from OnLoad's quiet PerformClick, so the version and pool
            // messages from loading are kept for it.
            if (CreateButtonPressCounter != 1)
                this.TextBoxMessages.Clear();

            int idSiteId = 1;
            RunMode runMode = RunMode.OutOfProc;
            AppPool explicitPool = null;

            try
            {
                // check values 

                try
                {
                    // Reads the site number before the first '-'. For example "  3 - Intranet"
                    // splits into "  3 " and " Intranet", giving 3. A non-numeric or negative part
                    // makes Convert throw, which the catch turns into a message.
                    string strWebSiteComboItem = IISManager.MySafeString(this.comboWebsite.SelectedItem);
                    string[] strItems = strWebSiteComboItem.Split(new char[] { '-' }, 2);

                    uint uiId = Convert.ToUInt32(IISManager.MySafeString(strItems[0], "0"));

                    // Site 0 is rejected, and so is any value above Int32.MaxValue, so the cast
                    // below cannot overflow.
                    if (uiId < 1 || uiId > Int32.MaxValue)
                    {
                        throw new Exception("The site number must be in the range of 1 to 2,147,483,647");
                    }
                    
                    idSiteId = (int)uiId;
                }
                catch (Exception e1)
                {
                    if (!OptionNeverPrompt) this.OptionQuiet = false;

                    strErrors.Append("The site number is invalid: " + e1.Message + ". The virtual directory was not created.\n");
                }

                try
                {
                    string strComboAppPoolItem = IISManager.MySafeString(this.ComboAppPool.SelectedItem);
                                    
                    // Without a pool list, the item is one of the designer's isolation strings,
                    // and its leading digit indexes the mode array. For example "2 - Pooled
                    // (medium isolation)" selects RunMode.Pooled.
                    if (ListOfAppPools == null)
                    {
                        string[] strItems = strComboAppPoolItem.Split(new char[] { '-' }, 2);
                        Int32 run = Convert.ToInt32(IISManager.MySafeString(strItems[0], "1"));

                        if (run < 0 || run > 2)
                        {
                            throw new Exception("The run mode must range from 0 to 2");
                        }

                        RunMode[] mode = new RunMode[] { RunMode.InProc, RunMode.OutOfProc, RunMode.Pooled };

                        runMode = mode[run];
                    }
                    else
                    {
                        // With a pool list, the selected item's text is the key into
                        // ListOfAppPools; the null check below turns a failed lookup into an
                        // error.
                        AppPool selectedPool = ListOfAppPools[strComboAppPoolItem];

                        if (selectedPool == null)
                            throw new Exception(String.Format("Cannot locate application pool \"{0}\"", strComboAppPoolItem));

                        // A 64-bit pool is refused unless AppInfo.CreateDefault64BitPool is set.
                        if (selectedPool.TypeOfPool == AppPool.PoolType.Bit64 && !AppInfo.CreateDefault64BitPool)
                        {
                            throw new Exception("Please choose or create an application pool");
                        }

                        // A chosen pool means pooled mode; explicitPool is also the first identity
                        // granted folder access later.
                        explicitPool = selectedPool;
                        runMode = RunMode.Pooled;
                    }
                }
                catch (Exception e2)
                {
                    if (!OptionNeverPrompt) this.OptionQuiet = false;
                    strErrors.Append("The selected run mode/application pool is invalid: " + e2.Message + ". The virtual directory was not created.\n");
                }


                // Checks run in order and only the first failing one is acted on: parse errors,
                // then an empty physical folder (allowed when deleting), then the virtual
                // directory name, then the DLL path.
                if (strErrors.Length != 0)
                {
                    if (!OptionNeverPrompt)
                    {
                        this.OptionQuiet = false;
                        MessageBox.Show(this, strErrors.ToString(), "Xcentrisity ZENTAVIO 12 Configuration");
                    }
                    else
                    {
                        throw new Exception(strErrors.ToString());
                    }
                }
                else if (txtRealFolder.Text.Trim() == "" && !OptionDelete)
                {
                    if (!OptionNeverPrompt)
                    {
                        this.OptionQuiet = false;
                        MessageBox.Show(this, "Please select a physical folder.", "Xcentrisity ZENTAVIO 12 Configuration");
                        txtRealFolder.Focus();
                    }
                    else
                    {
                        throw new Exception("A physical folder name must be specified.");
                    }
                }
                else if (txtVDirName.Text.Trim() == "")
                {
                    if (!OptionNeverPrompt)
                    {
                        this.OptionQuiet = false;
                        MessageBox.Show(this, "Please enter the name of a virtual root directory.", "Xcentrisity ZENTAVIO 12 Configuration");
                        txtVDirName.Focus();
                    }
                    else
                    {
                        throw new Exception("A virtual directory root name was not specified.");
                    }
                }
                else if (txtZENTAVIOProgramPath.Text.Trim() == "")
                {
                    if (!OptionNeverPrompt)
                    {
                        this.OptionQuiet = false;
                        MessageBox.Show(this, "Please enter the name of the ZENTAVIO installation directory (the directory that contains ZENTAVIOIsapi.dll).", "Xcentrisity ZENTAVIO 12 Configuration");
                        txtZENTAVIOProgramPath.Focus();
                    }
                    else
                    {
                        throw new Exception("The ZENTAVIO installation directory (the directory that contains ZENTAVIOIsapi.dll) was not specified.");
                    }
                }
                else
                {
                    string strFullPathToIsapiDll = "";
                    string strFullPathToZENTAVIOMonDllFilename = "";

                    if (!OptionDelete)
                    {
                        // For a missing folder, Yes tries to create it, No carries on without it,
                        // and Cancel stops.
                        if (!Directory.Exists(txtRealFolder.Text.Trim()))
                        {
                            if (!OptionNeverPrompt)
                            {
                                this.OptionQuiet = false;
                                string strMsg = "The directory named \"" + txtRealFolder.Text.Trim() + "\" does not exist. Create it?";
                                DialogResult dr = MessageBox.Show(this, strMsg, "Xcentrisity ZENTAVIO 12 Configuration", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                if (dr == DialogResult.Yes)
                                {
                                    try
                                    {
                                        Directory.CreateDirectory(txtRealFolder.Text.Trim());
                                    }
                                    catch (Exception ex)
                                    {
                                        this.OptionQuiet = false;
                                        // These early returns skip the final logging and cursor
                                        // reset, so the text set here is all the user sees.
                                        this.TextBoxMessages.Text = String.Format("Cannot create directory \"{0}\": {1}", txtRealFolder.Text.Trim(), ex.Message);
                                        MessageBox.Show(this, this.TextBoxMessages.Text, "Xcentrisity ZENTAVIO 12 Configuration");
                                        return;
                                    }
                                }
                                if (dr == DialogResult.Cancel)
                                {
                                    this.TextBoxMessages.Text = String.Format("Operation cancelled due to missing directory named \"{0}\".", txtRealFolder.Text.Trim());
                                    return; // bail out
                                }
                            }
                            else
                            {
                                throw new Exception(String.Format("Operation cancelled due to missing directory named \"{0}\".", txtRealFolder.Text.Trim()));
                            }
                        }

                        // A trailing backslash or an existing folder gets the DLL name added; any
                        // other text is taken as the file path itself. For example "C:\bin\"
                        // becomes "C:\bin\" plus the DLL name.
                        strFullPathToIsapiDll = txtZENTAVIOProgramPath.Text.Trim();
                        
                        if(strFullPathToIsapiDll.EndsWith("\\"))
                        {
                            strFullPathToIsapiDll = Path.Combine(strFullPathToIsapiDll, "ZENTAVIOIsapi.dll");
                        }
                        else
                        {
                            if (Directory.Exists(strFullPathToIsapiDll))
                            {
                                strFullPathToIsapiDll = Path.Combine(strFullPathToIsapiDll, "ZENTAVIOIsapi.dll");
                            }
                        }

                        // A missing DLL is accepted without a prompt only in a quiet developer
                        // run. Otherwise the user may confirm it, or under OptionNeverPrompt it
                        // fails.
                        if (!File.Exists(strFullPathToIsapiDll))
                        {
                            if ((OptionDevMode && OptionQuiet) == false)
                            {
                                if (!OptionNeverPrompt)
                                {
                                    OptionQuiet = false;
                                    string strMsg = "The file named \"" + strFullPathToIsapiDll + "\" cannot be accessed.  Use it anyway?";
                                    DialogResult dr = MessageBox.Show(this, strMsg, "Xcentrisity ZENTAVIO 12 Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                                    if (dr == DialogResult.No)
                                    {
                                        this.TextBoxMessages.Text = "Operation cancelled.";
                                        return;
                                    }
                                }
                                else
                                {
                                    throw new Exception(String.Format("The file named \"" + strFullPathToIsapiDll + "\" cannot be accessed."));
                                }
                            }
                        }

                        // The monitor DLL is looked for beside the ISAPI DLL. In dev mode a
                        // \isapi\ segment is first swapped for \monitor\, case-sensitively: for a
                        // DLL in "D:\src\isapi\bin" the folder becomes "D:\src\monitor\bin". If no
                        // file is there, the folder beside the ISAPI DLL is used again.
                        if (chkCodewatch.Checked == true)
                        {
                            // bismon.dll
                            strFullPathToZENTAVIOMonDllFilename = Path.GetDirectoryName(strFullPathToIsapiDll);
                            strFullPathToZENTAVIOMonDllFilename = Path.Combine(strFullPathToZENTAVIOMonDllFilename, "ZENTAVIOMonitor.dll");

                            if (OptionDevMode)
                            {
                                strFullPathToZENTAVIOMonDllFilename = strFullPathToZENTAVIOMonDllFilename.Replace("\\isapi\\", "\\monitor\\");
                                System.Diagnostics.Trace.WriteLine("Monitor filename: " + strFullPathToZENTAVIOMonDllFilename);

                                if (!File.Exists(strFullPathToZENTAVIOMonDllFilename))
                                {
                                    strFullPathToZENTAVIOMonDllFilename = Path.GetDirectoryName(strFullPathToIsapiDll);
                                    strFullPathToZENTAVIOMonDllFilename = Path.Combine(strFullPathToZENTAVIOMonDllFilename, "ZENTAVIOMonitor.dll");
                                }
                            }

                            // Same acceptance rule as for the ISAPI DLL: silent in a quiet
                            // developer run, confirmed by the user, or a failure under
                            // OptionNeverPrompt.
                            if (!File.Exists(strFullPathToZENTAVIOMonDllFilename))
                            {
                                if ((OptionDevMode && OptionQuiet) == false)
                                {
                                    if (!OptionNeverPrompt)
                                    {
                                        OptionQuiet = false;
                                        string strMsg = "The file named \"" + strFullPathToZENTAVIOMonDllFilename + "\" that is required for CodeWatch support cannot be accessed.  Use it anyway?";
                                        DialogResult dr2 = MessageBox.Show(this, strMsg, "Xcentrisity ZENTAVIO 12 Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                                        if (dr2 == DialogResult.No)
                                        {
                                            this.TextBoxMessages.Text = "Operation cancelled.";
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception("The file named \"" + strFullPathToZENTAVIOMonDllFilename + "\" that is required for CodeWatch support cannot be accessed.");
                                    }
                                }
                            }
                        }
                    }

                    // Starts false and becomes true only after E_EXISTS has been answered with
                    // replacement, so the loop's next CreateVDir call replaces.
                    bool bReplaceExistingVirtualDirectory = false;

                    IISManager iisMgr = new IISManager();

                    if (!OptionDelete)
                    {
                        System.Diagnostics.Trace.WriteLine("ValviRix: Creating virtual directory \"" + txtVDirName.Text.Trim() + "\" on directory \"" + txtRealFolder.Text.Trim() + "\".");
                        System.Console.WriteLine("ValviRix: Creating virtual directory \"" + txtVDirName.Text.Trim() + "\" on directory \"" + txtRealFolder.Text.Trim() + "\".");
                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine("ValviRix: Deleting virtual directory \"" + txtVDirName.Text.Trim() + "\".");
                        System.Console.WriteLine("ValviRix: Deleting virtual directory \"" + txtVDirName.Text.Trim() + "\".");
                    }

                    // Each case that does not continue falls through to the break after the switch
                    // and ends the loop; only an approved replacement runs CreateVDir again.
                    while (true)
                    {
                        string ret = "";

                        //
                        // Still need this try/catch
                        //
                        try
                        {
                            // ret is "" on success or an error code. CreateVDir's own messages
                            // arrive in strErrors through the ref parameter.
                            ret = iisMgr.CreateVDir(txtServer.Text.Trim(), idSiteId, txtVDirName.Text.Trim(),
                                                    OptionDelete, txtRealFolder.Text.Trim(), strFullPathToIsapiDll,
                                                    bReplaceExistingVirtualDirectory,
                                                    chkRootDir.Checked, chkAnonymousAccess.Checked,
                                                    chkRead.Checked, chkWrite.Checked, chkExecute.Checked,
                                                    chkScript.Checked, chkAuth.Checked, runMode, explicitPool,
                                                    chkCodewatch.Checked, OptionAnonymousCodewatch, strFullPathToZENTAVIOMonDllFilename,
                                                    ref strErrors);
                        }
                        catch (Exception e3)
                        {
                            // A thrown exception leaves ret as "", so the switch takes the success
                            // case and the text appended here is what reports the failure.
                            if (!OptionNeverPrompt) this.OptionQuiet = false;

                            strErrors.Append("An exception occurred: " + e3.Message + ". \nThe virtual directory was not created.\n");
                        }

                        switch (ret)
                        {
                            case "": // created the virtual directory - no errors
                                {
                                    break;
                                }
                            // Keeps the form open; no text is added here, so strErrors holds only
                            // what CreateVDir appended.
                            case "E_INVALIDARG":
                                {
                                    if (!OptionNeverPrompt) this.OptionQuiet = false;
                                    break;
                                }
                            case "E_IS_NT":
                                {
                                    strErrors.Append("WindowsNT is not supported by Xcentrisity Business Information Server 12.\n");
                                    if (!OptionNeverPrompt)
                                    {
                                        this.OptionQuiet = false;
                                        MessageBox.Show(this, strErrors.ToString(), "Xcentrisity ZENTAVIO 12 Configuration");
                                    }
                                    break;
                                }
                            case "E_EXISTS":
                                {
                                    if (OptionReplace)
                                    {
                                        bReplaceExistingVirtualDirectory = true;
                                        // Cleared before retrying, so a second E_EXISTS falls to
                                        // the NoReplace, NeverPrompt or prompt path instead of
                                        // replacing again automatically.
                                        this.OptionReplace = false;
                                        continue;
                                    }
                                    if (OptionNoReplace)
                                    {
                                        strErrors.Append("Did not replace existing virtual directory \"" + txtVDirName.Text + "\" (/NOREPLACE set).\n");
                                        break;
                                    }
                                    if (OptionNeverPrompt)
                                    {
                                        strErrors.Append("Did not replace existing virtual directory \"" + txtVDirName.Text + "\".\n");
                                        break;
                                    }

                                    // Asking the user ends quiet mode; Yes retries with
                                    // replacement, and No logs the refusal.
                                    this.OptionQuiet = false;
                                    {
                                        string strMsg = "A virtual directory named \"" + txtVDirName.Text + "\" already exists.  Replace it?";
                                        DialogResult dr = MessageBox.Show(this, strMsg, "Xcentrisity ZENTAVIO 12 Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                                        if (dr == DialogResult.Yes)
                                        {
                                            bReplaceExistingVirtualDirectory = true;
                                            continue;
                                        }
                                    }
                                    strErrors.Append("Did not replace existing virtual directory \"" + txtVDirName.Text + "\".\n");
                                    break;
                                }
                        }
                        break;
                    } // end of while

                    //
                    // Set ZENTAVIO folder permissions
                    //
                    if (!OptionDelete)
                    {
                        // Gives the folder that holds ZENTAVIOIsapi.dll. For example,
                        // "C:\ZENTAVIO\ZENTAVIOIsapi.dll" becomes "C:\ZENTAVIO".
                        string strPath = Path.GetDirectoryName(strFullPathToIsapiDll);
                        bool recursive = true;

                        String strGrantingSucceeded = "", strGrantingFailed = "", identitystr = null;
                        // Two passes over the same identity list. Pass 0 grants read access on the
                        // folder holding ZENTAVIOIsapi.dll. Pass 1 grants it on the physical folder of
                        // the virtual directory, which is set at the end of pass 0.
                        for (int i = 0; i < 2; i++)
                        {
                            bool found;
                            // When a pool was chosen, its identity is tried first. Only names
                            // whose found flag comes back set are listed as added.
                            if (explicitPool != null)
                            {
                                iisMgr.GrantUserReadPermissionOnDirectory(identitystr = explicitPool.Identity, strPath, recursive, out found);
                                if (found) strGrantingSucceeded += '"' + identitystr + '"' + ',';
                                else
                                    strGrantingFailed += identitystr + ',';
                            }

                            iisMgr.GrantUserReadPermissionOnDirectory(identitystr = "IIS_IUSRS", strPath, recursive, out found);
                            if (found) strGrantingSucceeded += '"' + identitystr + '"' + ',';
                            else
                                strGrantingFailed += identitystr + ',';

                            iisMgr.GrantUserReadPermissionOnDirectory(identitystr = "IUSR", strPath, recursive, out found);
                            if (found) strGrantingSucceeded += '"' + identitystr + '"' + ',';
                            else
                                strGrantingFailed += identitystr + ',';

                            // Machine-specific accounts are built from the computer name; for
                            // example on host WEB1 they are IUSR_WEB1 and IWAM_WEB1.
                            iisMgr.GrantUserReadPermissionOnDirectory(identitystr = "IUSR_" + Environment.MachineName, strPath, recursive, out found);
                            if (found) strGrantingSucceeded += '"' + identitystr + '"' + ',';
                            else
                                strGrantingFailed += identitystr + ',';

                            iisMgr.GrantUserReadPermissionOnDirectory(identitystr = "IWAM_" + Environment.MachineName, strPath, recursive, out found);
                            if (found) strGrantingSucceeded += '"' + identitystr + '"' + ',';
                            else
                                strGrantingFailed += identitystr + ',';

                            // Trims the trailing comma, so "\"IIS_IUSRS\",\"IUSR\"," becomes
                            // "\"IIS_IUSRS\",\"IUSR\"". A pass in which nothing was granted adds
                            // no line.
                            if ((strGrantingSucceeded = strGrantingSucceeded.Trim(new char[] { ',' }).Trim()) != "")
                                strErrors.Append(string.Format("Added the following identities to \"{0}\": {1}\n", strPath, strGrantingSucceeded));

                            strGrantingSucceeded = strGrantingFailed = "";
                            // Points the next pass at the physical folder of the virtual
                            // directory.
                            strPath = txtRealFolder.Text.Trim();
                            recursive = true;
                        }
                    }
                }
            }
            catch (Exception e4)
            {
                // Exceptions thrown under OptionNeverPrompt land here, so their text is logged
                // instead of shown in a box.
                strErrors.Append(e4.Message);
            }

            // Appends all collected text, then applies the same line-break normalisation as
            // OnLoad.
            this.TextBoxMessages.Text += strErrors;
            this.TextBoxMessages.Text = this.TextBoxMessages.Text.Replace("\n", "\r\n").Replace("\r\r", "\r");
            // Moves the caret to the end, so ScrollToCaret brings the newest messages into view.
            this.TextBoxMessages.AppendText("");

            this.TextBoxMessages.ScrollToCaret();

            // Each non-blank line in the box, load-time text included, goes to trace and console
            // with a program prefix, which is how unattended runs report.
            for (int i = 0; i < this.TextBoxMessages.Lines.Length; i++)
            {
                if (this.TextBoxMessages.Lines[i].Trim() != "")
                {
                    System.Diagnostics.Trace.WriteLine("ValviRix: " + this.TextBoxMessages.Lines[i]);
                    System.Console.WriteLine("ValviRix: " + this.TextBoxMessages.Lines[i]);
                }
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

        /// <summary>
        /// These accessors let startup code set the form's fields; they must be called before the
        /// form loads, because OnLoad reads the options and the text boxes.
        /// </summary>
        public void SetVDirName(string strVDirName)
        {
            this.txtVDirName.Text = strVDirName;
        }

        public string GetVDirName()
        {
            return this.txtVDirName.Text;
        }

        public void SetZENTAVIOProgramPath(string strIsapiDirName)
        {
            this.txtZENTAVIOProgramPath.Text = strIsapiDirName;
        }

        public void SetRealFolder(string strRealDirName)
        {
            // Leading backslashes are removed so the value is not taken as a root-relative or UNC
            // path. For example, "\\web\\zentavio" becomes "web\\zentavio".
            this.txtRealFolder.Text = strRealDirName.TrimStart(new char[] { '\\' });
        }

        public void SetOptionQuiet(bool bQuiet)
        {
            this.OptionQuiet = bQuiet;
        }

        public void SetOptionNeverPrompt(bool bNeverPrompt)
        {
            this.OptionNeverPrompt = bNeverPrompt;
        }

        public void SetOptionReplace(bool bReplace)
        {
            this.OptionReplace = bReplace;
        }

        public void SetOptionDelete(bool bDelete)
        {
            this.OptionDelete = bDelete;
        }

        //function to enumerate application pools and updating combobox items with it
        private void ComboAppPool_Init(string defaultPoolName, bool bNoWarnAbout32BitPool)
        {
            try
            {
                // Loads the pools into ListOfAppPools and the combo, then picks a selection. It
                // takes the pool named defaultPoolName if there is one. Otherwise it takes the
                // first 32-bit pool. If there is none, it takes the first 64-bit pool on x64, or
                // else the default pool.
                this.ListOfAppPools = new AppPoolList(AppInfo.ServerName, OptionTrace);

                // Cleared only once the pools are read, so a failure keeps the isolation modes.
                this.ComboAppPool.Items.Clear();

                AppPool selectedPool = null;

                foreach (KeyValuePair<string, AppPool> kv in this.ListOfAppPools)
                {
                    // Items are AppPool objects; Create later looks the selected item up again by
                    // its text.
                    this.ComboAppPool.Items.Add(kv.Value);

                    if (kv.Value.RealName.Equals(defaultPoolName))
                        selectedPool = kv.Value;
                }

                labelAppPool.Text = "Application Pool:";

                // For example, with a 64-bit pool A, a default pool B, no 32-bit pool and no name
                // match on an x86 processor, the second branch finds A, but the platform test
                // fails, so B is chosen.
                if (ListOfAppPools.GetFirst32BitPool() != null)
                {
                    if (selectedPool == null) selectedPool = ListOfAppPools.GetFirst32BitPool();
                }
                else if (ListOfAppPools.GetFirst64BitPool() != null)
                {
                    if (VistaTools.GetProcessorPlatform() == VistaTools.Platform.X64)
                    {
                        if (selectedPool == null) selectedPool = ListOfAppPools.GetFirst64BitPool();
                    }
                    else
                    {
                        if (selectedPool == null)
                        {
                            if (ListOfAppPools.GetDefaultPool() != null) selectedPool = ListOfAppPools.GetDefaultPool();
                            else selectedPool = ListOfAppPools.GetFirst32BitPool();
                        }

                    }
                }
                else if (ListOfAppPools.GetDefaultPool() != null && selectedPool == null)
                {
                    selectedPool = ListOfAppPools.GetDefaultPool();
                }

                // When nothing was picked, the refilled combo is left without a selection.
                if (selectedPool != null)
                    ComboAppPool.SelectedIndex = ComboAppPool.Items.IndexOf(selectedPool);
            }
            catch (Exception exc)
            {
                // If the AppPoolList constructor throws, ListOfAppPools and the combo items keep
                // their earlier values; on the first load that means the isolation modes, and
                // index 1 reselects out-of-process.
                if (AppInfo.IISMajorVersion >= 7)
                    this.TextBoxMessages.Text += exc.Message + "\r\n";

                if (exc.Message.IndexOf("0x80005000") >= 0)
                {
                    this.TextBoxMessages.Text += "\r\n" + exc.Message + "\r\n";
                }

                this.ComboAppPool.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Starts the browser at the current folder text. A cancelled or empty choice leaves
        /// txtRealFolder untouched. A chosen folder no longer matches StrLastSetRealFolderText, so
        /// later site changes stop overwriting it.
        /// </summary>
        private void ButtonSelectPhysicalFolder_Click(object sender, EventArgs e)
        {
            // folder selector event handler
            this.folderBrowserDialog.SelectedPath = this.txtRealFolder.Text;
            this.folderBrowserDialog.Description = "Select the physical directory for the new virtual directory:";
            this.folderBrowserDialog.ShowNewFolderButton = true;
            if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                if (this.folderBrowserDialog.SelectedPath != "")
                {
                    this.txtRealFolder.Text = folderBrowserDialog.SelectedPath;
                }
            }
        }

        private void ButtonSelectZENTAVIOProgramPath_Click(object sender, EventArgs e)
        {
            // folder selector event handler for ZENTAVIO directory
            string strPath = this.txtZENTAVIOProgramPath.Text;

            // An empty box starts the browser at the x86 default, or at the plain Program Files
            // folder when that does not exist.
            if (strPath == "")
            {
                strPath = "C:\\Program Files (x86)\\Gardavo\\BISv12\\";

                if (!Directory.Exists(strPath))
                {
                    strPath = "C:\\Program Files\\Gardavo\\BISv12\\";
                }
            }

            // Strips the file name, or the trailing backslash, to get the folder to start browsing
            // in. For example, "C:\ZENTAVIO\ZENTAVIOIsapi.dll" gives "C:\ZENTAVIO", and "C:\ZENTAVIO\" also gives
            // "C:\ZENTAVIO".
            strPath = Path.GetDirectoryName(strPath);

            this.folderBrowserDialog.SelectedPath = strPath;
            this.folderBrowserDialog.Description = "Select the ZENTAVIO 12 installation directory.  This is normally\r\n" +
                             "\"" + "C:\\Program Files\\Gardavo\\BISv12\\\"." + "\r\n" ;
            // Only existing folders may be picked here, since the folder should already contain
            // the DLL.
            this.folderBrowserDialog.ShowNewFolderButton = false;
            if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                if (this.folderBrowserDialog.SelectedPath != "")
                {
                    strPath = folderBrowserDialog.SelectedPath;
                    string strIsapiDllFile = Path.Combine(strPath, "ZENTAVIOIsapi.dll");

                    // Yes keeps the folder anyway, No reopens the browser, and Cancel gives up.
                    // After a reopened browser returns, this call returns without storing its own
                    // choice.
                    if (!File.Exists(strIsapiDllFile))
                    {
                        string strMsg = "File \"ZENTAVIOIsapi.dll\" does not exist.  Are you sure this is the correct directory?";
                        DialogResult dr = MessageBox.Show(this, strMsg, "Xcentrisity ZENTAVIO 12 Configuration", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                        if (dr == DialogResult.No)
                        {
                            ButtonSelectZENTAVIOProgramPath_Click(sender, e);
                        }

                        if (dr == DialogResult.Cancel || dr == DialogResult.No)
                        {
                            return;
                        }
                    }

                    // Stores the folder, not the DLL path; Create adds the DLL name because the
                    // text names an existing folder.
                    this.txtZENTAVIOProgramPath.Text = strPath;
                }
            }
        }

        /// <summary>
        /// The picture buttons share the text buttons' handlers.
        /// </summary>
        private void ButtonSelectPhysicalFolderPic_Click(object sender, EventArgs e)
        {
            ButtonSelectPhysicalFolder_Click(sender, e);
        }

        private void ButtonSelectZENTAVIOProgramPathPic_Click(object sender, EventArgs e)
        {
            ButtonSelectZENTAVIOProgramPath_Click(sender, e);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this, "Please refer to the ValviRix section in the ZENTAVIO User's Guide that was installed with this version of Xcentrisity Business Information Server for RM/COBOL.", "Xcentrisity ZENTAVIO 12 Configuration", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

		/// <summary>
		/// Also used by OnLoad's quiet path through PerformClick; the button's DialogResult is
		/// Cancel.
		/// </summary>
		private void ButtonClose_Click(object sender, EventArgs e)
        {
			this.Close();
        }

        /// <summary>
        /// Rebuilds the physical folder from the selected site's root and txtVDirName, unless the
        /// user has typed a different folder. The index check skips the placeholder added when no
        /// sites were listed. Path.Combine errors are ignored and leave the text unchanged. OnLoad
        /// calls this with null arguments, which it does not read.
        /// </summary>
        private void comboWebsite_SelectedIndexChanged(object sender, EventArgs e)
        {
            int idx = this.comboWebsite.SelectedIndex;

            if(idx >= 0 && idx < this.ListOfWebsites.Count)
            {
                if(this.txtRealFolder.TextLength == 0 || this.txtRealFolder.Text == StrLastSetRealFolderText)
                {
                    try
                    {
                        String[] strings = this.ListOfWebsites.Values[idx];
                        // Site root joined with the virtual directory name, less its leading
                        // slash. For example, "C:\inetpub\wwwroot" and "/zentavio" give
                        // "C:\inetpub\wwwroot\zentavio".
                        this.StrLastSetRealFolderText = Path.Combine(strings[1], this.txtVDirName.Text.TrimStart(new char[] { '/', '\\' }));
                        this.txtRealFolder.Text = this.StrLastSetRealFolderText;
                    }
                    catch(Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Validated fires when focus leaves the name box, so an automatically derived folder
        /// follows the edited name.
        /// </summary>
        private void txtVDirName_Validated(object sender, EventArgs e)
        {
            this.comboWebsite_SelectedIndexChanged(sender, e);
        }

        //event handling of New Application Pool button
        private void buttonCreateAppPool_Click(object sender, EventArgs e)
        {
            // Shows the pool dialog over the current list. On OK with a selection, the first
            // selected name becomes the preferred pool when the combo is refilled.
            NewAppPoolForm newAppPoolForm = new NewAppPoolForm(this.ListOfAppPools);

            if (newAppPoolForm != null)
            {
                newAppPoolForm.StartPosition = FormStartPosition.CenterParent;
                DialogResult res = newAppPoolForm.ShowDialog(this);
                if (res == DialogResult.OK && newAppPoolForm.ListOfSelectedAppPoolNames.Count > 0)
                {
                    this.ComboAppPool_Init(newAppPoolForm.ListOfSelectedAppPoolNames.Count > 0 ?
                        newAppPoolForm.ListOfSelectedAppPoolNames[0] : "", false);
                }
                // A dialog shown with ShowDialog is not disposed when it closes.
                newAppPoolForm.Dispose();
            }
        }

        /// <summary>
        /// Disposes the designer components when present, then the base form, which disposes its
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The pool combo starts with the three isolation-mode strings that Create
        /// parses by their leading digit. The Create and Close buttons carry DialogResult OK and
        /// Cancel, and txtServer is a read-only "localhost". chkRootDir is disabled, and
        /// buttonCreateAppPool stays disabled until OnLoad sees IIS 7 or later.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtZENTAVIOProgramPath = new System.Windows.Forms.TextBox();
            this.comboWebsite = new System.Windows.Forms.ComboBox();
            this.TextBoxMessages = new System.Windows.Forms.TextBox();
            this.ButtonClose = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ButtonSelectPhysicalFolderPic = new System.Windows.Forms.Button();
            this.txtVDirName = new System.Windows.Forms.TextBox();
            this.chkRootDir = new System.Windows.Forms.CheckBox();
            this.txtRealFolder = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonCreateAppPool = new System.Windows.Forms.Button();
            this.chkCodewatch = new System.Windows.Forms.CheckBox();
            this.chkAnonymousAccess = new System.Windows.Forms.CheckBox();
            this.ComboAppPool = new System.Windows.Forms.ComboBox();
            this.chkRead = new System.Windows.Forms.CheckBox();
            this.chkWrite = new System.Windows.Forms.CheckBox();
            this.chkExecute = new System.Windows.Forms.CheckBox();
            this.labelAppPool = new System.Windows.Forms.Label();
            this.chkScript = new System.Windows.Forms.CheckBox();
            this.chkAuth = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.ButtonSelectZENTAVIOProgramPathPic = new System.Windows.Forms.Button();
            this.ButtonCreateVDir = new System.Windows.Forms.Button();
            this.ButtonHelp = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtZENTAVIOProgramPath
            // 
            this.txtZENTAVIOProgramPath.Location = new System.Drawing.Point(13, 314);
            this.txtZENTAVIOProgramPath.Name = "txtZENTAVIOProgramPath";
            this.txtZENTAVIOProgramPath.Size = new System.Drawing.Size(382, 20);
            this.txtZENTAVIOProgramPath.TabIndex = 6;
            // 
            // comboWebsite
            // 
            this.comboWebsite.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboWebsite.Location = new System.Drawing.Point(188, 44);
            this.comboWebsite.MaxDropDownItems = 24;
            this.comboWebsite.Name = "comboWebsite";
            this.comboWebsite.Size = new System.Drawing.Size(200, 21);
            this.comboWebsite.TabIndex = 1;
            this.comboWebsite.SelectedIndexChanged += new System.EventHandler(this.comboWebsite_SelectedIndexChanged);
            // 
            // TextBoxMessages
            // 
            this.TextBoxMessages.Location = new System.Drawing.Point(7, 380);
            this.TextBoxMessages.Multiline = true;
            this.TextBoxMessages.Name = "TextBoxMessages";
            this.TextBoxMessages.ReadOnly = true;
            this.TextBoxMessages.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TextBoxMessages.Size = new System.Drawing.Size(394, 211);
            this.TextBoxMessages.TabIndex = 7;
            this.TextBoxMessages.Text = "Messages";
            // 
            // ButtonClose
            // 
            this.ButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonClose.Location = new System.Drawing.Point(321, 71);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(67, 24);
            this.ButtonClose.TabIndex = 3;
            this.ButtonClose.Text = "Close";
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(13, 290);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(299, 20);
            this.label3.TabIndex = 5;
            this.label3.Text = "ZENTAVIO Installation Path (directory containing ZENTAVIOIsapi.dll):";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ButtonSelectPhysicalFolderPic);
            this.groupBox1.Controls.Add(this.txtVDirName);
            this.groupBox1.Controls.Add(this.chkRootDir);
            this.groupBox1.Controls.Add(this.txtRealFolder);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.comboWebsite);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Location = new System.Drawing.Point(7, 9);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(394, 151);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Step 1: Name and Location";
            // 
            // ButtonSelectPhysicalFolderPic
            // 
            this.ButtonSelectPhysicalFolderPic.AccessibleDescription = "Browse for Virtual Directory Target Folder";
            this.ButtonSelectPhysicalFolderPic.AccessibleName = "Browse for Virtual Directory";
            this.ButtonSelectPhysicalFolderPic.BackColor = System.Drawing.Color.Transparent;
            this.ButtonSelectPhysicalFolderPic.FlatAppearance.BorderSize = 0;
            this.ButtonSelectPhysicalFolderPic.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ActiveBorder;
            this.ButtonSelectPhysicalFolderPic.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonSelectPhysicalFolderPic.Image = global::ValviRix.Properties.Resources.folder_explore;
            this.ButtonSelectPhysicalFolderPic.Location = new System.Drawing.Point(368, 97);
            this.ButtonSelectPhysicalFolderPic.Name = "ButtonSelectPhysicalFolderPic";
            this.ButtonSelectPhysicalFolderPic.Size = new System.Drawing.Size(20, 20);
            this.ButtonSelectPhysicalFolderPic.TabIndex = 6;
            this.ButtonSelectPhysicalFolderPic.UseVisualStyleBackColor = true;
            this.ButtonSelectPhysicalFolderPic.Click += new System.EventHandler(this.ButtonSelectPhysicalFolderPic_Click);
            // 
            // txtVDirName
            // 
            this.txtVDirName.Location = new System.Drawing.Point(188, 71);
            this.txtVDirName.Name = "txtVDirName";
            this.txtVDirName.Size = new System.Drawing.Size(127, 20);
            this.txtVDirName.TabIndex = 3;
            this.txtVDirName.Validated += new System.EventHandler(this.txtVDirName_Validated);
            // 
            // chkRootDir
            // 
            this.chkRootDir.Enabled = false;
            this.chkRootDir.Location = new System.Drawing.Point(321, 72);
            this.chkRootDir.Name = "chkRootDir";
            this.chkRootDir.Size = new System.Drawing.Size(69, 21);
            this.chkRootDir.TabIndex = 4;
            this.chkRootDir.Text = "At Root";
            // 
            // txtRealFolder
            // 
            this.txtRealFolder.Location = new System.Drawing.Point(6, 118);
            this.txtRealFolder.Name = "txtRealFolder";
            this.txtRealFolder.Size = new System.Drawing.Size(382, 20);
            this.txtRealFolder.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 94);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(309, 20);
            this.label5.TabIndex = 5;
            this.label5.Text = "Physical Directory for Virtual Directory:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 70);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(176, 20);
            this.label4.TabIndex = 2;
            this.label4.Text = "Name of New Virtual Directory:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 44);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(176, 20);
            this.label6.TabIndex = 0;
            this.label6.Text = "Target Website on Server:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.buttonCreateAppPool);
            this.groupBox2.Controls.Add(this.chkCodewatch);
            this.groupBox2.Controls.Add(this.chkAnonymousAccess);
            this.groupBox2.Controls.Add(this.ComboAppPool);
            this.groupBox2.Controls.Add(this.chkRead);
            this.groupBox2.Controls.Add(this.chkWrite);
            this.groupBox2.Controls.Add(this.chkExecute);
            this.groupBox2.Controls.Add(this.labelAppPool);
            this.groupBox2.Controls.Add(this.chkScript);
            this.groupBox2.Controls.Add(this.chkAuth);
            this.groupBox2.Location = new System.Drawing.Point(7, 166);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(394, 97);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Step 2: Virtual Directory Properties";
            // 
            // buttonCreateAppPool
            // 
            this.buttonCreateAppPool.AccessibleDescription = "Add New Application Pool";
            this.buttonCreateAppPool.AccessibleName = "Add";
            this.buttonCreateAppPool.BackColor = System.Drawing.Color.Transparent;
            this.buttonCreateAppPool.Enabled = false;
            this.buttonCreateAppPool.FlatAppearance.BorderSize = 0;
            this.buttonCreateAppPool.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ActiveBorder;
            this.buttonCreateAppPool.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCreateAppPool.Image = global::ValviRix.Properties.Resources.add;
            this.buttonCreateAppPool.Location = new System.Drawing.Point(162, 19);
            this.buttonCreateAppPool.Name = "buttonCreateAppPool";
            this.buttonCreateAppPool.Size = new System.Drawing.Size(20, 20);
            this.buttonCreateAppPool.TabIndex = 1;
            this.buttonCreateAppPool.UseVisualStyleBackColor = true;
            this.buttonCreateAppPool.Click += new System.EventHandler(this.buttonCreateAppPool_Click);
            // 
            // chkCodewatch
            // 
            this.chkCodewatch.AutoSize = true;
            this.chkCodewatch.Location = new System.Drawing.Point(6, 68);
            this.chkCodewatch.Name = "chkCodewatch";
            this.chkCodewatch.Size = new System.Drawing.Size(174, 17);
            this.chkCodewatch.TabIndex = 3;
            this.chkCodewatch.Text = "Enable CodeWatch Debugging";
            this.chkCodewatch.UseVisualStyleBackColor = true;
            // 
            // chkAnonymousAccess
            // 
            this.chkAnonymousAccess.AutoSize = true;
            this.chkAnonymousAccess.Checked = true;
            this.chkAnonymousAccess.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAnonymousAccess.Location = new System.Drawing.Point(192, 68);
            this.chkAnonymousAccess.Name = "chkAnonymousAccess";
            this.chkAnonymousAccess.Size = new System.Drawing.Size(155, 17);
            this.chkAnonymousAccess.TabIndex = 9;
            this.chkAnonymousAccess.Text = "Enable Anonymous Access";
            this.chkAnonymousAccess.UseVisualStyleBackColor = true;
            // 
            // ComboAppPool
            // 
            this.ComboAppPool.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboAppPool.Items.AddRange(new object[] {
            "0 - In Process (low isolation)",
            "1 - Out of Process (high isolation)",
            "2 - Pooled (medium isolation)"});
            this.ComboAppPool.Location = new System.Drawing.Point(6, 41);
            this.ComboAppPool.MaxDropDownItems = 24;
            this.ComboAppPool.Name = "ComboAppPool";
            this.ComboAppPool.Size = new System.Drawing.Size(176, 21);
            this.ComboAppPool.TabIndex = 2;
            // 
            // chkRead
            // 
            this.chkRead.Checked = true;
            this.chkRead.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkRead.Location = new System.Drawing.Point(192, 21);
            this.chkRead.Name = "chkRead";
            this.chkRead.Size = new System.Drawing.Size(63, 21);
            this.chkRead.TabIndex = 4;
            this.chkRead.Text = "Read";
            // 
            // chkWrite
            // 
            this.chkWrite.Location = new System.Drawing.Point(257, 21);
            this.chkWrite.Name = "chkWrite";
            this.chkWrite.Size = new System.Drawing.Size(58, 21);
            this.chkWrite.TabIndex = 5;
            this.chkWrite.Text = "Write";
            // 
            // chkExecute
            // 
            this.chkExecute.Location = new System.Drawing.Point(321, 21);
            this.chkExecute.Name = "chkExecute";
            this.chkExecute.Size = new System.Drawing.Size(67, 21);
            this.chkExecute.TabIndex = 6;
            this.chkExecute.Text = "Execute";
            // 
            // labelAppPool
            // 
            this.labelAppPool.Location = new System.Drawing.Point(6, 20);
            this.labelAppPool.Name = "labelAppPool";
            this.labelAppPool.Size = new System.Drawing.Size(150, 20);
            this.labelAppPool.TabIndex = 0;
            this.labelAppPool.Text = "Application Isolation Mode:";
            this.labelAppPool.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkScript
            // 
            this.chkScript.Checked = true;
            this.chkScript.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkScript.Location = new System.Drawing.Point(192, 43);
            this.chkScript.Name = "chkScript";
            this.chkScript.Size = new System.Drawing.Size(63, 21);
            this.chkScript.TabIndex = 7;
            this.chkScript.Text = "Script";
            // 
            // chkAuth
            // 
            this.chkAuth.Checked = true;
            this.chkAuth.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAuth.Location = new System.Drawing.Point(257, 43);
            this.chkAuth.Name = "chkAuth";
            this.chkAuth.Size = new System.Drawing.Size(131, 21);
            this.chkAuth.TabIndex = 8;
            this.chkAuth.Text = "NTLM Authentication";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.ButtonSelectZENTAVIOProgramPathPic);
            this.groupBox3.Controls.Add(this.ButtonCreateVDir);
            this.groupBox3.Controls.Add(this.ButtonClose);
            this.groupBox3.Controls.Add(this.ButtonHelp);
            this.groupBox3.Location = new System.Drawing.Point(7, 269);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(394, 105);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Step 3: Finish";
            // 
            // ButtonSelectZENTAVIOProgramPathPic
            // 
            this.ButtonSelectZENTAVIOProgramPathPic.AccessibleDescription = "Browse for ZENTAVIO Installation folder containing BISISAPI.DLL";
            this.ButtonSelectZENTAVIOProgramPathPic.AccessibleName = "Browse for ZENTAVIO Installation Folder";
            this.ButtonSelectZENTAVIOProgramPathPic.BackColor = System.Drawing.Color.Transparent;
            this.ButtonSelectZENTAVIOProgramPathPic.FlatAppearance.BorderSize = 0;
            this.ButtonSelectZENTAVIOProgramPathPic.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ActiveBorder;
            this.ButtonSelectZENTAVIOProgramPathPic.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonSelectZENTAVIOProgramPathPic.Image = global::ValviRix.Properties.Resources.folder_explore;
            this.ButtonSelectZENTAVIOProgramPathPic.Location = new System.Drawing.Point(368, 21);
            this.ButtonSelectZENTAVIOProgramPathPic.Name = "ButtonSelectZENTAVIOProgramPathPic";
            this.ButtonSelectZENTAVIOProgramPathPic.Size = new System.Drawing.Size(20, 20);
            this.ButtonSelectZENTAVIOProgramPathPic.TabIndex = 0;
            this.ButtonSelectZENTAVIOProgramPathPic.UseVisualStyleBackColor = true;
            this.ButtonSelectZENTAVIOProgramPathPic.Click += new System.EventHandler(this.ButtonSelectZENTAVIOProgramPathPic_Click);
            // 
            // ButtonCreateVDir
            // 
            this.ButtonCreateVDir.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonCreateVDir.Location = new System.Drawing.Point(6, 71);
            this.ButtonCreateVDir.Name = "ButtonCreateVDir";
            this.ButtonCreateVDir.Size = new System.Drawing.Size(233, 24);
            this.ButtonCreateVDir.TabIndex = 1;
            this.ButtonCreateVDir.Text = "Create ZENTAVIO Virtual Directory";
            this.ButtonCreateVDir.Click += new System.EventHandler(this.ButtonCreateVDir_Click);
            // 
            // ButtonHelp
            // 
            this.ButtonHelp.CausesValidation = false;
            this.ButtonHelp.Location = new System.Drawing.Point(245, 71);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new System.Drawing.Size(70, 24);
            this.ButtonHelp.TabIndex = 2;
            this.ButtonHelp.Text = "Help";
            this.ButtonHelp.Click += new System.EventHandler(this.ButtonHelp_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(13, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(176, 20);
            this.label1.TabIndex = 1;
            this.label1.Text = "Server Name:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(195, 27);
            this.txtServer.MaxLength = 128;
            this.txtServer.Name = "txtServer";
            this.txtServer.ReadOnly = true;
            this.txtServer.Size = new System.Drawing.Size(200, 20);
            this.txtServer.TabIndex = 2;
            this.txtServer.Text = "localhost";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(409, 601);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtZENTAVIOProgramPath);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.TextBoxMessages);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "Create ZENTAVIO Virtual Directory";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
	}
}
