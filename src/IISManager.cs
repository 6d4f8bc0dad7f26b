using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace ValviRix
{
    /// <summary>
    /// Talks to IIS through its ADSI provider, at paths "IIS://server/W3SVC/...". On IIS 7 and
    /// later the provider needs the "IIS Metabase and IIS 6 configuration compatibility" feature.
    /// </summary>
    public class IISManager
    {
        // binds a path below W3SVC, for example "/1/ROOT"; the trace flag writes the call as a
        // trace line
        private static DirectoryEntry Bind(string server, string path, bool trace)
        {
            string strPath = "IIS://" + server + "/W3SVC" + path;
            if (trace)
            {
                Trace.WriteLine("IISManager: binding \"" + strPath + "\".");
            }
            return new DirectoryEntry(strPath);
        }

        /// <summary>
        /// Returns the line that shows the IIS version, or the reason it could not be read, with
        /// major and minor 0.
        /// </summary>
        public static string GetIISVersionNumber(string server, out int major, out int minor)
        {
            major = minor = 0;
            try
            {
                PropertyCollection info = Bind(server, "/Info", false).Properties;
                major = Convert.ToInt32(info["MajorIIsVersionNumber"].Value);
                minor = Convert.ToInt32(info["MinorIIsVersionNumber"].Value);
                return String.Format("IIS on \"{0}\" is version {1}.{2}.", server, major, minor);
            }
            catch (Exception ex)
            {
                major = minor = 0;
                return String.Format("Could not read the IIS version on \"{0}\": {1}", server, ex.Message);
            }
        }

        /// <summary>
        /// The web sites keyed by their number right-aligned in three characters ("  1"), each with
        /// { ServerComment, the physical path of its ROOT }.
        /// </summary>
        public static SortedList<string, string[]> EnumerateWebsites(string server, bool trace)
        {
            SortedList<string, string[]> websites = new SortedList<string, string[]>();
            foreach (DirectoryEntry site in Bind(server, "", trace).Children)
            {
                if (site.SchemaClassName == "IIsWebServer")
                {
                    websites.Add(site.Name.PadLeft(3), new string[2] {
                        MySafeString(site.Properties["ServerComment"].Value),
                        MySafeString(Bind(server, "/" + site.Name + "/ROOT", trace).Properties["Path"].Value) });
                }
            }
            return websites;
        }

        /// <summary>
        /// The application pools, name to properties.
        /// </summary>
        public static SortedList<string, PropertyCollection> EnumerateAppPools(string server, bool trace)
        {
            SortedList<string, PropertyCollection> pools = new SortedList<string, PropertyCollection>();
            foreach (DirectoryEntry pool in Bind(server, "/AppPools", trace).Children)
            {
                if (pool.SchemaClassName == "IIsApplicationPool")
                {
                    pools.Add(pool.Name, pool.Properties);
                }
            }
            return pools;
        }

        /// <summary>
        /// Adds a pool that runs as the identity IIS uses by default; identity is that account's
        /// name, as AppPoolList names it.
        /// </summary>
        public static void CreateAppPool(string server, string name, bool b32Bit, out string identity)
        {
            DirectoryEntry pools = Bind(server, "/AppPools", false);
            foreach (DirectoryEntry pool in pools.Children)
            {
                // IIS pool names ignore case
                if (String.Compare(pool.Name, name, true) == 0)
                {
                    throw new Exception(String.Format("An application pool named \"{0}\" already exists", pool.Name));
                }
            }

            // ApplicationPoolIdentity (4) is the default from IIS 7.5 on, NetworkService (2) before
            int major, minor;
            GetIISVersionNumber(server, out major, out minor);
            bool bPoolIdentity = major > 7 || (major == 7 && minor >= 5);

            DirectoryEntry newPool = pools.Children.Add(name, "IIsApplicationPool");
            newPool.Properties["Enable32BitAppOnWin64"].Value = b32Bit;
            newPool.Properties["AppPoolIdentityType"].Value = bPoolIdentity ? 4 : 2;
            newPool.CommitChanges();

            identity = bPoolIdentity ? @"IIS AppPool\" + name : @"NT AUTHORITY\NETWORK SERVICE";
        }

        // the text of a combo item or a split part; "" for null
        public static string MySafeString(object o)
        {
            return (o == null) ? "" : o.ToString();
        }

        // the same, with the fallback for an empty or blank text
        public static string MySafeString(object o, string fallback)
        {
            string s = MySafeString(o);
            return (s.Trim() == "") ? fallback : s;
        }

        /// <summary>
        /// Creates, replaces or deletes a virtual directory of the site. Returns "" once done (what
        /// was done, or what failed, is written into errors), "E_INVALIDARG" when the arguments
        /// cannot work, "E_IS_NT" for IIS before version 5 and "E_EXISTS", changing nothing, when
        /// the directory exists and bReplace is false.
        /// </summary>
        public string CreateVDir(string server, int siteId, string vdirName, bool bDelete, string realFolder, string isapiDll,
            bool bReplace, bool bRoot, bool bAnonymous, bool bRead, bool bWrite, bool bExecute, bool bScript, bool bNtlm,
            RunMode runMode, AppPool explicitPool, bool bCodeWatch, bool bAnonymousCodeWatch, string monitorDll,
            ref StringBuilder errors)
        {
            if (Convert.ToInt32(Bind(server, "/Info", false).Properties["MajorIIsVersionNumber"].Value) < 5)
            {
                return "E_IS_NT";
            }

            string strRoot = "/" + siteId + "/ROOT";
            DirectoryEntry vdir = Bind(server, strRoot, false);
            if (!DirectoryEntry.Exists(vdir.Path))
            {
                errors.Append(String.Format("Web site {0} does not exist on \"{1}\".\n", siteId, server));
                return "E_INVALIDARG";
            }

            // "/Name" names the directory "Name"; "Base/Name" is nested below "Base"
            string strName = vdirName.Trim(new char[] { '/', '\\' });
            if (strName == "")
            {
                errors.Append("The virtual directory name is empty.\n");
                return "E_INVALIDARG";
            }

            string strDone = "Created";
            // "At Root" gives the site's ROOT the settings instead of a new directory
            if (!bRoot)
            {
                if (DirectoryEntry.Exists(vdir.Path + "/" + strName))
                {
                    if (!bDelete && !bReplace)
                    {
                        return "E_EXISTS";
                    }

                    // the directory goes with everything under it; a replaced one is created anew
                    new DirectoryEntry(vdir.Path + "/" + strName).DeleteTree();
                    if (bDelete)
                    {
                        errors.Append(String.Format("Deleted virtual directory \"/{0}\" of web site {1}.\n", strName, siteId));
                        return "";
                    }
                    strDone = "Replaced";
                }
                else if (bDelete)
                {
                    errors.Append(String.Format("The virtual directory \"/{0}\" does not exist on web site {1}.\n", strName, siteId));
                    return "E_INVALIDARG";
                }

                // a missing parent key of a nested directory is created
                string[] strNames = strName.Split('/');
                for (int i = 0; i < strNames.Length - 1; i++)
                {
                    DirectoryEntry parent = new DirectoryEntry(vdir.Path + "/" + strNames[i]);
                    if (!DirectoryEntry.Exists(parent.Path))
                    {
                        parent = vdir.Children.Add(strNames[i], "IIsWebDirectory");
                        parent.CommitChanges();
                    }
                    vdir = parent;
                }
                vdir = vdir.Children.Add(strNames[strNames.Length - 1], "IIsWebVirtualDir");
            }

            vdir.Properties["Path"].Value = realFolder;
            vdir.Properties["AccessRead"].Value = bRead;
            vdir.Properties["AccessWrite"].Value = bWrite;
            vdir.Properties["AccessExecute"].Value = bExecute;
            vdir.Properties["AccessScript"].Value = bScript;
            // anonymous CodeWatch (/CWA) admits anonymous requests as well
            vdir.Properties["AuthAnonymous"].Value = bAnonymous || (bCodeWatch && bAnonymousCodeWatch);
            vdir.Properties["AuthNTLM"].Value = bNtlm;

            // an application rooted at the directory and named after it; AppIsolated takes the
            // RunMode values
            vdir.Properties["AppRoot"].Value = "/LM/W3SVC" + strRoot + (bRoot ? "" : "/" + strName);
            vdir.Properties["AppFriendlyName"].Value = vdir.Name;
            vdir.Properties["AppIsolated"].Value = (int)runMode;
            if (explicitPool != null)
            {
                vdir.Properties["AppPoolId"].Value = explicitPool.RealName;
            }

            // ZENTAVIO's pages (the runtime's samples are default.srf, its tools such as
            // SetVDirPath.zentavio) go to the ISAPI DLL; CodeWatch's monitor sees every request
            // through a wildcard application map
            string[] strDlls = bCodeWatch ? new string[] { isapiDll, monitorDll } : new string[] { isapiDll };
            PropertyValueCollection scriptMaps = vdir.Properties["ScriptMaps"];
            scriptMaps.Add(".srf," + isapiDll + ",1,GET,HEAD,POST");
            scriptMaps.Add(".zentavio," + isapiDll + ",1,GET,HEAD,POST");
            if (bCodeWatch)
            {
                scriptMaps.Add("*," + monitorDll + ",0");
            }
            vdir.CommitChanges();
            errors.Append(String.Format("{0} virtual directory \"/{1}\" of web site {2} on \"{3}\".\n", strDone, strName, siteId, realFolder));

            // IIS 6 and later run only the DLLs that the web service's ISAPI restriction list allows
            DirectoryEntry w3svc = Bind(server, "", false);
            if (w3svc.Properties.Contains("WebSvcExtRestrictionList"))
            {
                PropertyValueCollection restrictions = w3svc.Properties["WebSvcExtRestrictionList"];
                foreach (string strDll in strDlls)
                {
                    string strAllowed = "1," + strDll + ",1,ZENTAVIO,ZENTAVIO";
                    if (!restrictions.Contains(strAllowed))
                    {
                        restrictions.Add(strAllowed);
                    }
                }
                w3svc.CommitChanges();
            }
            return "";
        }

        /// <summary>
        /// found tells whether the account name resolves; when it does, the account may read and
        /// execute in the folder (and, when recursive, in its subfolders and files).
        /// </summary>
        public void GrantUserReadPermissionOnDirectory(string user, string path, bool recursive, out bool found)
        {
            SecurityIdentifier sid;
            try
            {
                sid = (SecurityIdentifier)new NTAccount(user).Translate(typeof(SecurityIdentifier));
            }
            catch (IdentityNotMappedException)
            {
                found = false;
                return;
            }
            found = true;

            DirectoryInfo dir = new DirectoryInfo(path);
            DirectorySecurity security = dir.GetAccessControl();
            security.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.ReadAndExecute,
                recursive ? InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit : InheritanceFlags.None,
                PropagationFlags.None, AccessControlType.Allow));
            dir.SetAccessControl(security);
        }
    }
}
