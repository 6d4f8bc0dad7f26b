// Stands in for IIS: the part of System.DirectoryServices that ValviRix's IISManager calls, for
// IIS://<server>/W3SVC/... paths, over a metabase kept in an XML file: the file that IIS_METABASE
// names, else MetaBase.xml beside this assembly. Every server name reaches that one file.
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace System.DirectoryServices
{
    /// <summary>
    /// One metabase key. Properties are read when first asked for and written by CommitChanges; an
    /// entry made by DirectoryEntries.Add exists only once it is committed.
    /// </summary>
    public class DirectoryEntry
    {
        private readonly string path;
        private readonly string newClassName;
        private bool isNew;
        private PropertyCollection properties;

        public DirectoryEntry(string path) : this(path, null)
        {
        }

        internal DirectoryEntry(string path, string newClassName)
        {
            this.path = path;
            this.newClassName = newClassName;
            this.isNew = newClassName != null;
        }

        public string Path
        {
            get { return path; }
        }

        public string Name
        {
            get { return path.Substring(path.LastIndexOf('/') + 1); }
        }

        public string SchemaClassName
        {
            get { return isNew ? newClassName : (string)Bind(Load(), path).Attribute("Class"); }
        }

        public DirectoryEntries Children
        {
            get { return new DirectoryEntries(this); }
        }

        public PropertyCollection Properties
        {
            get
            {
                if (properties == null)
                {
                    properties = new PropertyCollection();
                    if (!isNew)
                    {
                        foreach (XElement value in Bind(Load(), path).Elements().Where(e => e.Name != "Key"))
                        {
                            properties[(string)value.Attribute("Name")].Add(ReadValue(value));
                        }
                    }
                }
                return properties;
            }
        }

        public void CommitChanges()
        {
            XDocument doc = Load();
            XElement key;
            if (isNew)
            {
                key = new XElement("Key", new XAttribute("Name", Name), new XAttribute("Class", newClassName));
                // A new key is appended even when the parent already holds a key of that name, so
                // committing that name twice leaves two keys, of which Find sees only the first;
                // IIS instead fails such a commit with 0x800700B7.
                Bind(doc, path.Substring(0, path.LastIndexOf('/'))).Add(key);
                isNew = false;
            }
            else
            {
                key = Bind(doc, path);
            }

            if (properties != null)
            {
                key.Elements().Where(e => e.Name != "Key").Remove();
                key.AddFirst(properties.Names.SelectMany(name => properties[name].Cast<object>().Select(v =>
                    new XElement(v is bool ? "bool" : v is int ? "int" : "string", new XAttribute("Name", name), v))));
            }
            doc.Save(FileName());
        }

        public void DeleteTree()
        {
            XDocument doc = Load();
            Bind(doc, path).Remove();
            doc.Save(FileName());
        }

        public static bool Exists(string path)
        {
            return Find(Load(), path) != null;
        }

        internal static XElement Bind(XDocument doc, string path)
        {
            XElement key = Find(doc, path);
            if (key == null)
            {
                throw new COMException("The system cannot find the path specified. (Exception from HRESULT: 0x80070003)", unchecked((int)0x80070003));
            }
            return key;
        }

        internal static XDocument Load()
        {
            if (!File.Exists(FileName()))
            {
                // what ADSI answers when the IIS provider (the metabase) is not there
                throw new COMException("Unknown error (0x80005000)", unchecked((int)0x80005000));
            }
            return XDocument.Load(FileName());
        }

        // "IIS://localhost/W3SVC/1/ROOT" is the key W3SVC/1/ROOT; key names ignore case
        private static XElement Find(XDocument doc, string path)
        {
            XElement key = doc.Root;
            foreach (string name in path.Substring(path.IndexOf("//") + 2).Split('/').Skip(1).Where(n => n != ""))
            {
                key = key.Elements("Key").FirstOrDefault(k => string.Equals((string)k.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase));
                if (key == null)
                {
                    return null;
                }
            }
            return key;
        }

        private static string FileName()
        {
            string file = Environment.GetEnvironmentVariable("IIS_METABASE");
            return string.IsNullOrEmpty(file)
                ? System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(DirectoryEntry).Assembly.Location), "MetaBase.xml")
                : file;
        }

        private static object ReadValue(XElement value)
        {
            switch (value.Name.LocalName)
            {
                case "bool":
                    return bool.Parse(value.Value);
                case "int":
                    return int.Parse(value.Value);
                default:
                    return value.Value;
            }
        }
    }

    /// <summary>
    /// The keys below one entry.
    /// </summary>
    public class DirectoryEntries : IEnumerable
    {
        private readonly DirectoryEntry parent;

        internal DirectoryEntries(DirectoryEntry parent)
        {
            this.parent = parent;
        }

        public DirectoryEntry Add(string name, string schemaClassName)
        {
            return new DirectoryEntry(parent.Path + "/" + name, schemaClassName);
        }

        public IEnumerator GetEnumerator()
        {
            return DirectoryEntry.Bind(DirectoryEntry.Load(), parent.Path).Elements("Key")
                .Select(k => new DirectoryEntry(parent.Path + "/" + (string)k.Attribute("Name"))).ToList().GetEnumerator();
        }
    }
}
