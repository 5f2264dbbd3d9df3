// Stand-in for the XAML reader of the phone's Silverlight runtime (System.Windows.dll): builds an
// element tree from a view's XAML, as Application.LoadComponent and DataTemplate need it.
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static readonly Regex BindingMarkup = new Regex(@"^\{Binding\s*([\w.]*)\s*(,\s*Mode=(\w+))?\s*\}$");

        internal static XElement Read(Stream xaml) => XDocument.Load(xaml).Root;

        // Builds the element; a view's root element fills the existing component instead.
        // Events go to the root's methods of the names given.
        internal static object Build(XElement xaml, object root, object component = null)
        {
            object element = component ?? Activator.CreateInstance(Resolve(xaml.Name));
            Type type = element.GetType();
            if (element is DataTemplate template)
            {
                template.Xaml = xaml.Elements().Single();
                template.Root = root;
                return template;
            }
            foreach (XAttribute attribute in xaml.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "Class"))
            {
                string name = attribute.Name == X + "Name" ? "Name" : attribute.Name.LocalName;
                EventInfo handler = type.GetEvent(name);
                Match binding = BindingMarkup.Match(attribute.Value);
                if (handler != null)
                    handler.AddEventHandler(element, Delegate.CreateDelegate(handler.EventHandlerType, root, attribute.Value));
                else if (binding.Success)
                    ((DependencyObject)element).Bindings[name] = new PathBinding(binding.Groups[1].Value, binding.Groups[3].Value == "TwoWay");
                else
                    type.GetProperty(name).SetValue(element, attribute.Value);
            }
            foreach (XElement child in xaml.Elements())
            {
                string[] ownerAndProperty = child.Name.LocalName.Split('.');
                if (ownerAndProperty.Length == 1)
                {
                    ((DependencyObject)element).Add(Build(child, root));
                    continue;
                }
                // A property element: sets the property, adds to it when it is a list, and else
                // (an attached property such as a gesture listener or a context menu) adds its
                // children to this element.
                PropertyInfo property = type.GetProperty(ownerAndProperty[1]);
                foreach (object value in child.Elements().Select(e => Build(e, root)).ToList())
                {
                    if (property == null) ((DependencyObject)element).Add(value);
                    else if (property.GetValue(element) is IList list) list.Add(value);
                    else property.SetValue(element, value);
                }
            }
            return element;
        }

        // The default namespace holds the controls; clr-namespace:NS;assembly=A names NS.
        private static Type Resolve(XName name)
        {
            string space = name.NamespaceName;
            string[] spaces = space.StartsWith("clr-namespace:") ? new[] { space.Substring(14).Split(';')[0] } : new[] { "System.Windows.Controls", "System.Windows" };
            return spaces.Select(s => typeof(XamlLoader).Assembly.GetType(s + "." + name.LocalName)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("The type " + name + " was not found.");
        }
    }
}
