// Stand-in for Xamarin.Forms.Xaml (part of the Xamarin.Forms package, which NuGet here does not serve): the loader
// that builds a page, view, application or resource dictionary from its embedded XAML when InitializeComponent runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Builds a page, view, application or resource dictionary from the embedded XAML whose x:Class
    /// matches the calling type. XamlLoader walks each element by reflection, setting attributes,
    /// property elements and content, and resolves markup and resources against the objects still
    /// being built.
    /// </summary>
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions compilationOptions) { XamlCompilationOptions = compilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            new XamlLoader(callingType.Assembly, view).Load(XamlLoader.ResourceOf(callingType));
            return view;
        }
    }

    class XamlLoader
    {
        const string Forms = "http://xamarin.com/schemas/2014/forms";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly Dictionary<Assembly, Dictionary<string, string>> ResourcesByClass = new Dictionary<Assembly, Dictionary<string, string>>();

        readonly Assembly _assembly;
        readonly object _root;
        readonly List<object> _ancestors = new List<object>();
        string _resource;
        XElement _document;

        public XamlLoader(Assembly assembly, object root)
        {
            _assembly = assembly;
            _root = root;
        }

        // The embedded .xaml whose x:Class is the type.
        public static string ResourceOf(Type type)
        {
            lock (ResourcesByClass)
            {
                if (!ResourcesByClass.TryGetValue(type.Assembly, out var byClass))
                {
                    byClass = new Dictionary<string, string>();
                    foreach (var name in type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
                    {
                        var cls = (string)Read(type.Assembly, name).Attribute(X + "Class");
                        if (cls != null)
                            byClass[cls] = name;
                    }
                    ResourcesByClass[type.Assembly] = byClass;
                }
                return byClass.TryGetValue(type.FullName, out var resource) ? resource : throw new InvalidOperationException("No XAML for " + type.FullName);
            }
        }

        static XElement Read(Assembly assembly, string resource)
        {
            using (var stream = assembly.GetManifestResourceStream(resource) ?? throw new FileNotFoundException(resource))
                return XDocument.Load(stream).Root;
        }

        public void Load(string resource)
        {
            _resource = resource;
            _document = Read(_assembly, resource);
            Apply(_root, _document);
        }

        void Apply(object target, XElement element)
        {
            _ancestors.Add(target);
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name == X + "Name")
                {
                    _root.GetType().GetField(attribute.Value, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.SetValue(_root, target);
                    if (target is Element named)
                        named.StyleId = named.StyleId ?? attribute.Value;
                }
                else if (attribute.Name.Namespace == XNamespace.None)
                    SetAttribute(target, attribute.Name.LocalName, attribute.Value);
            }
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0)
                    SetPropertyElement(target, child, child.Name.LocalName.Substring(0, dot), child.Name.LocalName.Substring(dot + 1));
                else
                    AddContent(target, child);
            }
            _ancestors.RemoveAt(_ancestors.Count - 1);
        }

        void SetAttribute(object target, string name, string text)
        {
            var type = target.GetType();
            if (name.Contains('.'))
            {
                // Attached properties such as Grid.Row are kept by name as raw text unless given
                // as markup; Xamarin.Forms converts the text and sets the attached bindable
                // property.
                if (target is Element element)
                    element.AttachedProperties[name] = text.StartsWith("{") ? ProvideMarkup(target, null, text) : text;
                return;
            }
            var @event = type.GetEvent(name);
            if (@event != null)
            {
                var handler = _root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                @event.AddEventHandler(target, Delegate.CreateDelegate(@event.EventHandlerType, _root, handler));
                return;
            }
            var property = type.GetProperty(name) ?? throw new InvalidOperationException($"{type.Name} has no property {name}");
            var value = text.StartsWith("{") ? ProvideMarkup(target, property, text) : Convert(text, property.PropertyType);
            if (value != Unset)
                property.SetValue(target, value);
        }

        void SetPropertyElement(object target, XElement element, string owner, string name)
        {
            var property = target.GetType().GetProperty(name);
            var values = element.Elements().Select(Create).ToList();
            if (property == null || !IsA(target.GetType(), owner))
            {
                if (target is Element attached)
                    attached.AttachedProperties[owner + "." + name] = values.SingleOrDefault();
                return;
            }
            var current = property.GetValue(target);
            if (current is IList list && !(values.Count == 1 && property.PropertyType.IsInstanceOfType(values[0])))
                values.ForEach(v => list.Add(v));
            else
                property.SetValue(target, values.Single());
        }

        static bool IsA(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
                if (type.Name == name)
                    return true;
            return false;
        }

        void AddContent(object target, XElement element)
        {
            if (target is ResourceDictionary dictionary)
            {
                var value = Create(element);
                var key = (string)element.Attribute(X + "Key");
                if (key != null)
                    dictionary.Add(key, value);
                else
                    dictionary.Add((Style)value);
                return;
            }
            var contentName = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
            var property = target.GetType().GetProperty(contentName ?? throw new InvalidOperationException(target.GetType().Name + " takes no content"));
            var content = Create(element);
            if (property.GetValue(target) is IList list && !property.PropertyType.IsInstanceOfType(content))
                list.Add(content);
            else
                property.SetValue(target, content);
        }

        object Create(XElement element)
        {
            var name = element.Name.LocalName;
            // Only x:String is built here and any other x: element throws; Xamarin.Forms also
            // builds x:Int32, x:Double, x:Boolean and the other XAML 2009 types.
            if (element.Name.Namespace == X)
                return name == "String" ? element.Value : throw new NotSupportedException("x:" + name);
            if (name == "OnPlatform" || name == "OnIdiom")
            {
                // OnPlatform and OnIdiom always take the Android or Phone value, else Default, as
                // the OnPlatform markup below does too; Xamarin.Forms picks the value for the
                // platform and idiom it runs on.
                var value = (string)element.Attribute(name == "OnPlatform" ? "Android" : "Phone") ?? (string)element.Attribute("Default");
                return Convert(value, FindType(Forms, (string)element.Attribute(X + "TypeArguments")));
            }
            var type = FindType(element.Name.NamespaceName, name);
            if (type == typeof(Color))
                return Convert(element.Value.Trim(), type);
            var source = (string)element.Attribute("Source");
            if (type == typeof(ResourceDictionary) && source != null)
                return Merge(source);
            var created = Activator.CreateInstance(type);
            Apply(created, element);
            return created;
        }

        // ResourceDictionary Source="X.xaml": the dictionary of that file, beside the XAML that names it.
        object Merge(string source)
        {
            var directory = Path.GetDirectoryName(_resource);
            var resource = string.IsNullOrEmpty(directory) ? source : directory + "/" + source;
            var cls = (string)Read(_assembly, resource).Attribute(X + "Class");
            if (cls != null)
                return Activator.CreateInstance(_assembly.GetType(cls, true));
            var dictionary = new ResourceDictionary();
            new XamlLoader(_assembly, dictionary).Load(resource);
            return dictionary;
        }

        Type FindType(string xmlns, string name)
        {
            if (xmlns.StartsWith("clr-namespace:"))
            {
                var ns = xmlns.Substring(14).Split(';')[0];
                return _assembly.GetType(ns + "." + name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + name)).FirstOrDefault(t => t != null);
            }
            return typeof(Element).Assembly.GetType("Xamarin.Forms." + name) ?? throw new NotSupportedException("Xamarin.Forms." + name);
        }

        static readonly object Unset = new object();

        object ProvideMarkup(object target, PropertyInfo property, string text)
        {
            var body = text.Trim('{', '}').Trim();
            var space = body.IndexOf(' ');
            var name = space < 0 ? body : body.Substring(0, space);
            var args = new Dictionary<string, string>();
            string positional = null;
            foreach (var arg in (space < 0 ? "" : body.Substring(space + 1)).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = arg.Split('=');
                if (pair.Length == 1)
                    positional = pair[0].Trim();
                else
                    args[pair[0].Trim()] = pair[1].Trim();
            }
            switch (name)
            {
                case "StaticResource":
                // DynamicResource is looked up once, like StaticResource, so later changes to the
                // resource don't reach the property, unlike Xamarin.Forms.
                case "DynamicResource":
                    return Convert(FindResource(positional), property?.PropertyType);
                // The value is read by reflection at load, and only if BindingContext is already
                // set, else the property is left as is; Xamarin.Forms applies a Binding to the
                // bindable property instead.
                case "Binding":
                    var path = positional ?? args["Path"];
                    var element = (Element)target;
                    element.Bindings.Add(new KeyValuePair<PropertyInfo, string>(property, path));
                    var source = element.BindingContext?.GetType().GetProperty(path);
                    return source == null ? Unset : source.GetValue(element.BindingContext);
                case "OnPlatform":
                    return Convert(args.TryGetValue("Android", out var android) ? android : args["Default"], property.PropertyType);
                // The markup text comes back unchanged, where Xamarin.Forms gives a Constraint.
                case "ConstraintExpression":
                    return text;
            }
            var prefix = name.Split(':');
            var xmlns = prefix.Length == 2 ? _document.GetNamespaceOfPrefix(prefix[0]).NamespaceName : Forms;
            var typeName = prefix[prefix.Length - 1];
            var type = FindType(xmlns, typeName + "Extension") ?? FindType(xmlns, typeName);
            var extension = Activator.CreateInstance(type);
            foreach (var arg in args)
                type.GetProperty(arg.Key).SetValue(extension, Convert(arg.Value, type.GetProperty(arg.Key).PropertyType));
            // Extensions get a null service provider, unlike Xamarin.Forms, which passes one.
            return ((IMarkupExtension)extension).ProvideValue(null);
        }

        object FindResource(string key)
        {
            for (int i = _ancestors.Count - 1; i >= 0; i--)
            {
                var dictionary = _ancestors[i] as ResourceDictionary ?? (_ancestors[i] as VisualElement)?.Resources ?? (_ancestors[i] as Application)?.Resources;
                if (dictionary != null && dictionary.TryGetValue(key, out var found))
                    return found;
            }
            return Application.Current.Resources[key];
        }

        object Convert(object value, Type type)
        {
            if (!(value is string text) || type == null || type == typeof(string) || type == typeof(object))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type.IsPrimitive)
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            if (type == typeof(Color))
                return text.StartsWith("#") ? Color.FromHex(text) : typeof(Color).GetField(text).GetValue(null);
            if (type == typeof(LayoutOptions))
                return typeof(LayoutOptions).GetField(text).GetValue(null);
            if (type == typeof(Type))
                return FindType(Forms, text);
            if (type == typeof(Thickness))
            {
                var parts = text.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return parts.Length == 1 ? new Thickness(parts[0]) : parts.Length == 2 ? new Thickness(parts[0], parts[1]) : new Thickness(parts[0], parts[1], parts[2], parts[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text == "Auto")
                    return GridLength.Auto;
                if (text.EndsWith("*"))
                    return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            }
            var implicitFromString = type.GetMethods().FirstOrDefault(m => m.Name == "op_Implicit" && m.GetParameters()[0].ParameterType == typeof(string));
            return implicitFromString != null ? implicitFromString.Invoke(null, new object[] { text }) : throw new NotSupportedException($"'{text}' as {type.Name}");
        }
    }
}
