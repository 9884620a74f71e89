// Stand-in for the Windows Phone SDK's markup compile. For each XAML with x:Class it writes the rest of
// the partial class: a field for each x:Name, and InitializeComponent, which loads the XAML through
// Application.LoadComponent and fills the fields by FindName.
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace XamlCompiler
{
    [Generator]
    public class XamlGenerator : IIncrementalGenerator
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            IncrementalValuesProvider<AdditionalText> xamls = context.AdditionalTextsProvider.Where(delegate(AdditionalText text)
            {
                return text.Path.EndsWith(".xaml");
            });
            context.RegisterSourceOutput(xamls.Combine(context.CompilationProvider), Generate);
        }

        private static void Generate(SourceProductionContext context, (AdditionalText Xaml, Compilation Compilation) input)
        {
            XElement root = XElement.Parse(input.Xaml.GetText(context.CancellationToken).ToString());
            XAttribute xClass = root.Attribute(X + "Class");
            if (xClass == null)
            {
                return;
            }
            int dot = xClass.Value.LastIndexOf('.');
            StringBuilder fields = new StringBuilder();
            StringBuilder finds = new StringBuilder();
            foreach (XElement element in root.Descendants())
            {
                XAttribute name = element.Attribute(X + "Name");
                // Names inside a DataTemplate belong to each built item, not to the page.
                if (name == null || element.Ancestors().Any(a => a.Name.LocalName == "DataTemplate"))
                {
                    continue;
                }
                string type = TypeOf(element.Name, input.Compilation);
                fields.AppendLine("        internal " + type + " " + name.Value + ";");
                finds.AppendLine("            this." + name.Value + " = (" + type + ")this.FindName(\"" + name.Value + "\");");
            }
            // Only the file name goes into the URI, so a XAML in a subfolder gets the same URI as
            // one at the root. The SDK's generated code keeps the project-relative folder path.
            string uri = "/" + input.Compilation.AssemblyName + ";component/" + Path.GetFileName(input.Xaml.Path);
            string source = "namespace " + xClass.Value.Substring(0, dot) + "\n{\n"
                + "    public partial class " + xClass.Value.Substring(dot + 1) + "\n    {\n"
                + fields
                + "        private bool _contentLoaded;\n\n"
                + "        public void InitializeComponent()\n        {\n"
                + "            if (_contentLoaded)\n            {\n                return;\n            }\n"
                + "            _contentLoaded = true;\n"
                + "            global::System.Windows.Application.LoadComponent(this, new global::System.Uri(\"" + uri + "\", global::System.UriKind.Relative));\n"
                + finds
                + "        }\n    }\n}\n";
            context.AddSource(xClass.Value + ".g.cs", source);
        }

        // The presentation namespace holds System.Windows and its controls; clr-namespace names its own.
        private static string TypeOf(XName element, Compilation compilation)
        {
            string[] spaces = element.NamespaceName.StartsWith("clr-namespace:")
                ? new string[] { element.NamespaceName.Substring(14).Split(';')[0] }
                : new string[] { "System.Windows.Controls", "System.Windows" };
            foreach (string space in spaces)
            {
                if (compilation.GetTypeByMetadataName(space + "." + element.LocalName) != null)
                {
                    return "global::" + space + "." + element.LocalName;
                }
            }
            // An element type that can't be found gives a field of type object here, where the
            // SDK's markup compile stops with an error.
            return "object";
        }
    }
}
