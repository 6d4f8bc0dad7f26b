using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

// The tests share IIS_METABASE, TEMP and the one Windows Forms thread of Mono.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValviRix.Tests
{
    /// <summary>
    /// A fresh copy of the IIS stand-in's sample metabase, with its web sites' folders and a
    /// ZENTAVIO installation folder in a new temporary folder; the program runs against it.
    /// </summary>
    class Machine
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string Root = Path.Combine(Path.GetTempPath(), "ValviRix.Tests." + Guid.NewGuid().ToString("N"));
        public readonly string IsapiFolder;

        public Machine(int major = 7)
        {
            IsapiFolder = Path.Combine(Root, "zentavio");
            Directory.CreateDirectory(IsapiFolder);
            File.WriteAllText(Path.Combine(IsapiFolder, "ZENTAVIOIsapi.dll"), "");
            File.WriteAllText(Path.Combine(IsapiFolder, "ZENTAVIOMonitor.dll"), "");
            File.WriteAllText(MetaBase, File.ReadAllText(Path.Combine(Folder, "MetaBase.xml"))
                .Replace("/tmp/inetpub", Path.Combine(Root, "inetpub"))
                .Replace("MajorIIsVersionNumber\">7", "MajorIIsVersionNumber\">" + major));
            Environment.SetEnvironmentVariable("IIS_METABASE", MetaBase);
            Environment.SetEnvironmentVariable("TEMP", Root);
        }

        public string MetaBase
        {
            get { return Path.Combine(Root, "MetaBase.xml"); }
        }

        // the key at a path such as "W3SVC/1/ROOT/Foo", or null
        public XElement Key(string path)
        {
            XElement key = XDocument.Load(MetaBase).Root;
            foreach (string name in path.Split('/'))
            {
                key = key == null ? null : key.Elements("Key").FirstOrDefault(k => (string)k.Attribute("Name") == name);
            }
            return key;
        }

        public static string[] Values(XElement key, string name)
        {
            return key.Elements().Where(e => (string)e.Attribute("Name") == name).Select(e => e.Value).ToArray();
        }

        // runs ValviRix.exe under mono; a run that waits for a person fails the test
        public string Run(out int exitCode, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "ValviRix.exe") + "\" "
                + string.Join(" ", args.Select(a => "\"" + a + "\"")));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["IIS_METABASE"] = MetaBase;
            start.EnvironmentVariables["TEMP"] = Root;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new Exception("ValviRix waited for input: " + output.Result);
                }
                exitCode = process.ExitCode;
                return output.Result;
            }
        }

        public string Run(params string[] args)
        {
            int exitCode;
            string output = Run(out exitCode, args);
            Assert.Equal(0, exitCode);
            return output;
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }
    }
}
