/*
 * Runs ValviRix.exe with command-line switches through a Machine made for each test, then checks
 * the text the run printed and the keys it left in the metabase XML. The tests cover creating a
 * virtual directory with its default settings; keeping, replacing and deleting an existing one;
 * and the CodeWatch monitor map. They also cover creating a 32-bit pool, deriving the folder from
 * an empty /PDIR, a missing metabase, a metabase with no pool list, and queuing runs with /DEFER
 * to carry them out later with /exec.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ValviRix.Tests
{
    /// <summary>
    /// Unattended runs of ValviRix.exe, as an installer starts it, against the IIS stand-in.
    /// </summary>
    public class CommandLineTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own
        /// Machine.
        /// </summary>
        private readonly Machine machine = new Machine();

        [Fact]
        public void CreatesTheDirectoryWithEachSetting()
        {
            // the folder from /DIR with the DLL name added, as the dialog adds it
            string dll = machine.IsapiFolder + "\\ZENTAVIOIsapi.dll";
            string output = machine.Run("/NOPROMPT", "/VDIR", "Foo", "/PDIR", machine.Root, "/DIR", machine.IsapiFolder);

            Assert.Contains("Created virtual directory \"/Foo\"", output);
            XElement vdir = machine.Key("W3SVC/1/ROOT/Foo");
            Assert.Equal("IIsWebVirtualDir", (string)vdir.Attribute("Class"));
            Assert.Equal(new[] { machine.Root }, Machine.Values(vdir, "Path"));
            // The expected defaults with no access switches are read, script, anonymous and NTLM
            // on, and write and execute off. Values returns the stored text, hence "true" and
            // "false".
            Assert.Equal(new[] { "true", "false", "false", "true", "true", "true" }, new[] { "AccessRead", "AccessWrite",
                "AccessExecute", "AccessScript", "AuthAnonymous", "AuthNTLM" }.Select(n => Machine.Values(vdir, n).Single()));
            Assert.Equal(new[] { "/LM/W3SVC/1/ROOT/Foo" }, Machine.Values(vdir, "AppRoot"));
            // RunMode counts from InProc as 0, so 2 is RunMode.Pooled.
            Assert.Equal(new[] { "2" }, Machine.Values(vdir, "AppIsolated"));
            // the first 32-bit pool of the sample
            Assert.Equal(new[] { "Classic32" }, Machine.Values(vdir, "AppPoolId"));
            // Without /CWA only the .srf and .zentavio maps are added, in that order.
            Assert.Equal(new[] { ".srf," + dll + ",1,GET,HEAD,POST", ".zentavio," + dll + ",1,GET,HEAD,POST" }, Machine.Values(vdir, "ScriptMaps"));
            // Contains is used because the restriction list may hold other entries as well.
            Assert.Contains("1," + dll + ",1,ZENTAVIO,ZENTAVIO", Machine.Values(machine.Key("W3SVC"), "WebSvcExtRestrictionList"));
        }

        [Fact]
        public void AnExistingDirectoryIsKeptReplacedOrDeleted()
        {
            string folder = machine.IsapiFolder;
            machine.Run("/NOPROMPT", "/VDIR", "Foo", "/PDIR", machine.Root, "/DIR", machine.IsapiFolder);

            // Without /REPLACE, CreateVDir stops at E_EXISTS before writing anything, so Path
            // still names machine.Root rather than the new folder.
            Assert.Contains("Did not replace existing virtual directory \"/Foo\"",
                machine.Run("/NOPROMPT", "/VDIR", "Foo", "/PDIR", folder, "/DIR", machine.IsapiFolder));
            Assert.Equal(new[] { machine.Root }, Machine.Values(machine.Key("W3SVC/1/ROOT/Foo"), "Path"));

            // /REPLACE removes the key with DeleteTree and adds it again, now with the new Path.
            Assert.Contains("Replaced virtual directory \"/Foo\"",
                machine.Run("/NOPROMPT", "/REPLACE", "/VDIR", "Foo", "/PDIR", folder, "/DIR", machine.IsapiFolder));
            Assert.Equal(new[] { folder }, Machine.Values(machine.Key("W3SVC/1/ROOT/Foo"), "Path"));

            Assert.Contains("Deleted virtual directory \"/Foo\"", machine.Run("/NOPROMPT", "/DELETE", "Foo"));
            Assert.Null(machine.Key("W3SVC/1/ROOT/Foo"));
            // A second /DELETE finds no key and takes the branch that reports the directory as
            // missing.
            Assert.Contains("The virtual directory \"/Foo\" does not exist", machine.Run("/NOPROMPT", "/DELETE", "Foo"));
        }

        [Fact]
        public void CodeWatchAddsTheMonitorMap()
        {
            string monitor = Path.Combine(machine.IsapiFolder, "ZENTAVIOMonitor.dll");
            machine.Run("/NOPROMPT", "/CWA", "/VDIR", "Foo", "/PDIR", machine.Root, "/DIR", machine.IsapiFolder);

            // With /CWA the monitor DLL beside the ISAPI DLL is mapped for every extension through
            // "*,", and it also enters the restriction list.
            Assert.Contains("*," + monitor + ",0", Machine.Values(machine.Key("W3SVC/1/ROOT/Foo"), "ScriptMaps"));
            Assert.Contains("1," + monitor + ",1,ZENTAVIO,ZENTAVIO", Machine.Values(machine.Key("W3SVC"), "WebSvcExtRestrictionList"));
        }

        [Fact]
        public void Pool32CreatesThePoolThatTheDirectoryUses()
        {
            string output = machine.Run("/NOPROMPT", "/POOL32", "NewPool", "/VDIR", "Foo", "/PDIR", machine.Root, "/DIR", machine.IsapiFolder);

            // The identity "IIS AppPool\NewPool" and type 4 mean the sample metabase reports IIS
            // 7.5 or later, where CreateAppPool picks ApplicationPoolIdentity. Below that version
            // the type would be 2 and the identity NETWORK SERVICE.
            Assert.Contains("Created the 32-bit application pool \"NewPool\" using identity \"IIS AppPool\\NewPool\"", output);
            XElement pool = machine.Key("W3SVC/AppPools/NewPool");
            // /POOL32 sets Enable32BitAppOnWin64 to true.
            Assert.Equal(new[] { "true" }, Machine.Values(pool, "Enable32BitAppOnWin64"));
            Assert.Equal(new[] { "4" }, Machine.Values(pool, "AppPoolIdentityType"));
            // The directory is assigned the pool the same run created.
            Assert.Equal(new[] { "NewPool" }, Machine.Values(machine.Key("W3SVC/1/ROOT/Foo"), "AppPoolId"));
        }

        [Fact]
        public void AnEmptyPDirDerivesTheFolderFromTheSite()
        {
            // The folder is created first. With /PDIR "" the run is expected to pick
            // inetpub/wwwroot/Foo below machine.Root and store it as Path.
            string folder = Path.Combine(machine.Root, "inetpub/wwwroot/Foo");
            Directory.CreateDirectory(folder);

            machine.Run("/NOPROMPT", "/VDIR", "Foo", "/PDIR", "", "/DIR", machine.IsapiFolder);

            Assert.Equal(new[] { folder }, Machine.Values(machine.Key("W3SVC/1/ROOT/Foo"), "Path"));
        }

        [Fact]
        public void AMissingMetabaseShowsTheCompatibilityHint()
        {
            // Without the file, DirectoryEntry.Load throws COMException 0x80005000, and the output
            // has to show that code together with the hint about the compatibility feature.
            File.Delete(machine.MetaBase);

            string output = machine.Run("/NOPROMPT", "/VDIR", "Foo", "/PDIR", machine.Root, "/DIR", machine.IsapiFolder);

            Assert.Contains("0x80005000", output);
            Assert.Contains("\"IIS Metabase and IIS 6 configuration compatibility\" feature was not installed", output);
        }

        [Fact]
        public void WithNoPoolListTheDirectoryTakesTheIsolationMode()
        {
            XDocument metaBase = XDocument.Load(machine.MetaBase);
            // Removing the AppPools key makes binding /AppPools throw, so the pool list cannot be
            // read.
            metaBase.Descendants("Key").Single(k => (string)k.Attribute("Name") == "AppPools").Remove();
            metaBase.Save(machine.MetaBase);

            string output = machine.Run("/NOPROMPT", "/VDIR", "NoPools", "/PDIR", machine.Root, "/DIR", machine.IsapiFolder);

            Assert.Contains("WARNING: Could not list application pools on this server", output);
            XElement vdir = machine.Key("W3SVC/1/ROOT/NoPools");
            // AppIsolated 1 is RunMode.OutOfProc, and no AppPoolId is written, where the first
            // test got 2 and Classic32.
            Assert.Equal(new[] { "1" }, Machine.Values(vdir, "AppIsolated"));
            Assert.Empty(Machine.Values(vdir, "AppPoolId"));
        }

        [Fact]
        public void QueuedLinesRunOnceExecIsGivenInAnyCase()
        {
            string queue = Path.Combine(machine.Root, "ValviRix-Temp.txt");
            // /DEFER writes each run as a line of ValviRix-Temp.txt instead of changing the
            // metabase.
            machine.Run("/DEFER", "/NOPROMPT", "/VDIR", "One", "/PDIR", machine.Root, "/DIR", machine.IsapiFolder);
            machine.Run("/DEFER", "/NOPROMPT", "/VDIR", "Two", "/PDIR", machine.Root, "/DIR", machine.IsapiFolder);
            Assert.Equal(2, File.ReadAllLines(queue).Length);
            Assert.Null(machine.Key("W3SVC/1/ROOT/One"));

            // a lower-case /exec runs the queue and ends, with no dialog left open
            machine.Run("/exec");

            // Both queued lines ran, in one /exec.
            Assert.NotNull(machine.Key("W3SVC/1/ROOT/One"));
            Assert.NotNull(machine.Key("W3SVC/1/ROOT/Two"));
            // /RESET removes the queue file.
            machine.Run("/RESET");
            Assert.False(File.Exists(queue));
        }
    }
}
