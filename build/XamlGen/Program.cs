// XamlGen: the XAML build step of the Silverlight stand-in (not Silverlight's code). For each page
//   <xaml path>|<component path>
// listed in the page file, it writes <out dir>/<component path>.g.cs holding, for the x:Class partial class, one
// field per x:Name'd element (typed by the element's CLR type) and InitializeComponent(), which calls
// Application.LoadComponent(this, "/<assembly>;component/<component path>") and then sets each field with FindName.
// Usage: XamlGen <assembly name> <page list file> <reference list file> <out dir>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Text;
using System.Xml.Linq;

static class Program
{
    const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
    const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
    static readonly string[] StandardNamespaces =
    {
        "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
        "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Media.Effects",
        "System.Windows.Documents", "System.Windows.Input", "System.Windows.Data", "System.Windows.Markup"
    };
    static readonly string[] SdkNamespaces = { "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Data", "Microsoft.Windows.Controls" };

    /// <summary>Public type full names of the referenced assemblies, by simple name.</summary>
    static readonly Dictionary<string, List<string>> Types = new Dictionary<string, List<string>>();

    static int Main(string[] args)
    {
        if (args.Length != 4) { Console.Error.WriteLine("usage: XamlGen <assembly> <pages file> <references file> <out dir>"); return 2; }
        string asm = args[0];
        foreach (string r in File.ReadAllLines(args[2]).Where(l => l.Trim().Length > 0)) Index(r.Trim());
        int errors = 0;
        foreach (string line in File.ReadAllLines(args[1]).Where(l => l.Trim().Length > 0))
        {
            string[] p = line.Split('|');
            try { Generate(asm, p[0], p[1], args[3]); }
            catch (Exception e) { Console.Error.WriteLine(p[0] + ": error XAML0001: " + e.Message); errors++; }
        }
        return errors == 0 ? 0 : 1;
    }

    static void Index(string path)
    {
        if (!File.Exists(path)) return;
        try
        {
            using (FileStream fs = File.OpenRead(path))
            using (PEReader pe = new PEReader(fs))
            {
                if (!pe.HasMetadata) return;
                MetadataReader md = pe.GetMetadataReader();
                foreach (TypeDefinitionHandle h in md.TypeDefinitions)
                {
                    TypeDefinition t = md.GetTypeDefinition(h);
                    if ((t.Attributes & System.Reflection.TypeAttributes.VisibilityMask) != System.Reflection.TypeAttributes.Public) continue;
                    string ns = md.GetString(t.Namespace), name = md.GetString(t.Name);
                    if (!StandardNamespaces.Contains(ns) && !SdkNamespaces.Contains(ns)) continue;
                    int tick = name.IndexOf('`');
                    if (tick >= 0) continue;
                    List<string> l;
                    if (!Types.TryGetValue(name, out l)) Types[name] = l = new List<string>();
                    if (!l.Contains(ns + "." + name)) l.Add(ns + "." + name);
                }
            }
        }
        catch (BadImageFormatException) { }
    }

    static string Resolve(XName name)
    {
        string ns = name.NamespaceName, local = name.LocalName;
        if (ns.StartsWith("clr-namespace:"))
        {
            string clr = ns.Substring("clr-namespace:".Length);
            int semi = clr.IndexOf(';');
            if (semi >= 0) clr = clr.Substring(0, semi);
            return "global::" + clr + "." + local;
        }
        string[] order = ns == PresentationNs ? StandardNamespaces : ns.StartsWith(PresentationNs + "/") ? SdkNamespaces : null;
        if (order == null) throw new Exception("Unknown XAML namespace " + ns + " of " + local);
        List<string> found;
        if (Types.TryGetValue(local, out found))
            foreach (string n in order)
                if (found.Contains(n + "." + local)) return "global::" + n + "." + local;
        throw new Exception("The type " + local + " (" + ns + ") is not in the referenced Silverlight stand-in.");
    }

    static void Generate(string asm, string xamlPath, string componentPath, string outDir)
    {
        XElement root = XElement.Load(xamlPath);
        XAttribute cls = root.Attribute(XName.Get("Class", XamlNs));
        if (cls == null) return; // a loose XAML file: embedded only
        string full = cls.Value;
        int dot = full.LastIndexOf('.');
        string ns = dot < 0 ? null : full.Substring(0, dot), name = full.Substring(dot + 1);
        bool isApp = root.Name.LocalName == "Application" && root.Name.NamespaceName == PresentationNs;

        List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        Collect(root, fields, true);

        StringBuilder sb = new StringBuilder();
        sb.AppendLine("// <auto-generated> by build/XamlGen (the Silverlight stand-in's XAML build step) from " + componentPath.Replace('\\', '/') + " </auto-generated>");
        sb.AppendLine("#pragma warning disable");
        if (ns != null) sb.AppendLine("namespace " + ns + "\n{");
        sb.AppendLine("    partial class " + name);
        sb.AppendLine("    {");
        foreach (KeyValuePair<string, string> f in fields) sb.AppendLine("        internal " + f.Value + " " + f.Key + ";");
        sb.AppendLine("        private bool _contentLoaded;");
        sb.AppendLine();
        sb.AppendLine("        [global::System.Diagnostics.DebuggerNonUserCode]");
        sb.AppendLine("        public void InitializeComponent()");
        sb.AppendLine("        {");
        sb.AppendLine("            if (_contentLoaded) return;");
        sb.AppendLine("            _contentLoaded = true;");
        sb.AppendLine("            global::System.Windows.Application.LoadComponent(this, new global::System.Uri(\"/" + asm + ";component/" + componentPath.Replace('\\', '/') + "\", global::System.UriKind.Relative));");
        foreach (KeyValuePair<string, string> f in fields)
        {
            string find = isApp ? "this.Resources[\"" + f.Key + "\"]" : "this.FindName(\"" + f.Key + "\")";
            sb.AppendLine("            this." + f.Key + " = ((" + f.Value + ")(" + find + "));");
        }
        sb.AppendLine("        }");
        sb.AppendLine("    }");
        if (ns != null) sb.AppendLine("}");

        string outFile = Path.Combine(outDir, componentPath.Replace('/', Path.DirectorySeparatorChar) + ".g.cs");
        Directory.CreateDirectory(Path.GetDirectoryName(outFile));
        string text = sb.ToString();
        if (!File.Exists(outFile) || File.ReadAllText(outFile) != text) File.WriteAllText(outFile, text);
    }

    static void Collect(XElement e, List<KeyValuePair<string, string>> fields, bool isRoot)
    {
        bool property = e.Name.LocalName.Contains(".");
        if (!property)
        {
            XAttribute n = e.Attribute(XName.Get("Name", XamlNs)) ?? e.Attribute("Name");
            if (n != null && e.Name.NamespaceName != XamlNs && !fields.Any(f => f.Key == n.Value))
                fields.Add(new KeyValuePair<string, string>(n.Value, Resolve(e.Name)));
            // names inside a template belong to the template's own namescope
            if (!isRoot && e.Name.LocalName.EndsWith("Template")) return;
        }
        foreach (XElement c in e.Elements()) Collect(c, fields, false);
    }
}
