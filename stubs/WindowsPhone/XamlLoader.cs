// Stand-in for the phone's XAML parser: builds the app's XAML at run time. Attributes set members (those
// the stand-in lacks, layout and look, are passed over), events bind to the x:Class object's methods,
// x:Name goes to FindName, x:Key to Resources, {StaticResource} and {Binding} are resolved, property
// elements and content are filled, and a DataTemplate keeps its content to build for each item.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Windows
{
    internal class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private object root;
        private List<ResourceDictionary> scopes;
        private Dictionary<string, object> names = new Dictionary<string, object>();

        private XamlLoader(object root, List<ResourceDictionary> scopes)
        {
            this.root = root;
            this.scopes = scopes;
        }

        // "/Assembly;component/Name.xaml" or "/Name.xaml": a resource of the app's assembly.
        internal static XElement Read(Assembly assembly, string uri)
        {
            int component = uri.IndexOf(";component/");
            string name = uri.Substring(component < 0 ? 0 : component + 11).TrimStart('/');
            Stream stream = assembly.GetManifestResourceStream(name);
            if (stream == null)
            {
                throw new IOException("No resource " + uri + " in " + assembly.GetName().Name);
            }
            using (stream)
            {
                return XElement.Load(stream);
            }
        }

        internal static void Load(object component, string uri)
        {
            XamlLoader loader = new XamlLoader(component, new List<ResourceDictionary>());
            loader.Fill(component, Read(component.GetType().Assembly, uri));
            FrameworkElement element = component as FrameworkElement;
            if (element != null)
            {
                element.Names = loader.names;
            }
        }

        internal object Build(XElement element)
        {
            object built = Activator.CreateInstance(Resolve(element.Name));
            DataTemplate template = built as DataTemplate;
            if (template != null)
            {
                template.Loader = new XamlLoader(root, new List<ResourceDictionary>(scopes));
                template.Content = element.Elements().First();
                return template;
            }
            Fill(built, element);
            return built;
        }

        private void Fill(object target, XElement element)
        {
            ResourceDictionary resources = target is FrameworkElement ? ((FrameworkElement)target).Resources
                : target is Application ? ((Application)target).Resources : null;
            if (resources != null)
            {
                scopes.Add(resources);
            }
            foreach (XAttribute attribute in element.Attributes())
            {
                Set(target, attribute);
            }
            foreach (XElement child in element.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    ContentPropertyAttribute content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                    Put(target, target.GetType().GetProperty(content.Name), child);
                    continue;
                }
                // A property element whose member the stand-in lacks (Grid.RowDefinitions) is passed over.
                PropertyInfo property = target.GetType().GetProperty(child.Name.LocalName.Substring(dot + 1));
                if (property != null)
                {
                    foreach (XElement value in child.Elements())
                    {
                        Put(target, property, value);
                    }
                }
            }
            if (resources != null)
            {
                scopes.RemoveAt(scopes.Count - 1);
            }
        }

        // Into a dictionary by x:Key, into a list, or as the member's value.
        private void Put(object target, PropertyInfo property, XElement element)
        {
            object value = Build(element);
            object current = property.GetValue(target);
            if (current is IDictionary)
            {
                ((IDictionary)current)[element.Attribute(X + "Key").Value] = value;
            }
            else if (current is IList)
            {
                ((IList)current).Add(value);
            }
            else
            {
                property.SetValue(target, value);
            }
        }

        private void Set(object target, XAttribute attribute)
        {
            if (attribute.Name == X + "Name")
            {
                names[attribute.Value] = target;
                return;
            }
            // Namespace declarations, x:Class, x:Key and attached members (Grid.Row) have no member here.
            string member = attribute.Name.LocalName;
            if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace == X || member.Contains("."))
            {
                return;
            }
            EventInfo handled = target.GetType().GetEvent(member);
            if (handled != null)
            {
                MethodInfo handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                handled.AddEventHandler(target, Delegate.CreateDelegate(handled.EventHandlerType, root, handler));
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(member);
            string value = attribute.Value;
            if (property == null)
            {
                return;
            }
            // In this stub, other markup extensions that the phone's parser understands, such as
            // {x:Null}, are not resolved. They fall through to plain string or converter
            // assignment.
            if (value.StartsWith("{StaticResource "))
            {
                property.SetValue(target, Find(value.Substring(16, value.Length - 17).Trim()));
            }
            else if (value.StartsWith("{Binding"))
            {
                string path = "";
                // Only the path is kept, given as Path= or as any part without '='. Mode,
                // Converter, ElementName and the other Binding settings that Silverlight honours
                // are dropped here.
                foreach (string part in value.Substring(8, value.Length - 9).Split(','))
                {
                    if (part.Trim().StartsWith("Path="))
                    {
                        path = part.Trim().Substring(5);
                    }
                    else if (!part.Contains("="))
                    {
                        path = part.Trim();
                    }
                }
                ((FrameworkElement)target).Bindings.Add(new KeyValuePair<PropertyInfo, string>(property, path));
            }
            else if (property.PropertyType.IsAssignableFrom(typeof(string)))
            {
                property.SetValue(target, value);
            }
            else
            {
                property.SetValue(target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
            }
        }

        // Through the enclosing resources, innermost first, then the application's.
        private object Find(string key)
        {
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                if (scopes[i].ContainsKey(key))
                {
                    return scopes[i][key];
                }
            }
            if (Application.Current != null && Application.Current.Resources.ContainsKey(key))
            {
                return Application.Current.Resources[key];
            }
            throw new InvalidOperationException("Cannot find a resource with the key " + key);
        }

        // The presentation namespace holds System.Windows and its controls; clr-namespace names its own.
        private Type Resolve(XName name)
        {
            string[] spaces = name.NamespaceName.StartsWith("clr-namespace:")
                ? new string[] { name.NamespaceName.Substring(14).Split(';')[0] }
                : new string[] { "System.Windows.Controls", "System.Windows" };
            foreach (string space in spaces)
            {
                foreach (Assembly assembly in new Assembly[] { typeof(XamlLoader).Assembly, root.GetType().Assembly })
                {
                    Type type = assembly.GetType(space + "." + name.LocalName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            throw new InvalidOperationException("Unknown element " + name);
        }
    }
}
