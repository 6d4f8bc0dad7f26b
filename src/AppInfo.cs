using System.Collections.Generic;

namespace ValviRix
{
    /// <summary>
    /// Process-wide settings shared by the command-line parser and the dialog; values set while
    /// parsing one command line stay in place for any later command line run in the same process.
    /// </summary>
    public static class AppInfo
    {
        // will be populated by "GetIISVersion()"
        static public int           IISMajorVersion = 0; 
        static public int           IISMinorVersion = 0;

        // determined by the IIS admin network calls
        static public string        ServerName = null; // initiaize this before "MainForm Load" calls GetWebsiteIdentifiers

        static public int           WebsiteIndex = -1;

        // we need an application pool name default in case the calling process doesn't
        // provide one in the /POOL[32|64] command line switch
        static public string        DefaultPoolName = "BISv12-Application-Pool";
        /// <summary>
        /// At most one of these two flags is set, by the last /POOL32 or /POOL64 switch.
        /// </summary>
        static public bool          CreateDefault32BitPool = false;
        static public bool          CreateDefault64BitPool = false;


        // we need this "UserName" collection for the dialog's combobox
        // we will populate this from "GetAppPoolCollection"
        static public List<string>  UserNames = new List<string>();
    }
}
