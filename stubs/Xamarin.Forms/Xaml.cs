// Stand-in for Xamarin.Forms.Xaml (not served here): builds a page's element tree from its embedded .xaml.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly ConcurrentDictionary<Type, XElement> documents = new ConcurrentDictionary<Type, XElement>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var root = documents.GetOrAdd(callingType, FindDocument);
            var element = view as Element;
            if (element != null) element.NameScope = new Dictionary<string, object>();
            Fill(view, root, view, element?.NameScope);
            (view as BindableObject)?.ApplyBindingsDeep();
            return view;
        }

        static XElement FindDocument(Type type)
        {
            var assembly = type.Assembly;
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
            {
                using var stream = assembly.GetManifestResourceStream(name);
                var doc = XElement.Load(stream);
                if ((string)doc.Attribute(XName.Get("Class", XNs)) == type.FullName) return doc;
            }
            throw new InvalidOperationException("No XAML resource for " + type.FullName);
        }

        static object Create(XElement node, object root, Dictionary<string, object> names)
        {
            var type = ResolveType(node.Name);
            if (type == typeof(DataTemplate))
            {
                var content = node.Elements().Single();
                return new DataTemplate(() => Create(content, root, new Dictionary<string, object>()));
            }
            var instance = Activator.CreateInstance(type);
            Fill(instance, node, root, names);
            return instance;
        }

        static void Fill(object target, XElement node, object root, Dictionary<string, object> names)
        {
            var type = target.GetType();
            foreach (var attribute in node.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name.NamespaceName == XNs)
                {
                    if (attribute.Name.LocalName == "Name")
                    {
                        names[attribute.Value] = target;
                        if (target is Element e) e.StyleId = attribute.Value;
                    }
                    continue;
                }
                SetMember(target, attribute.Name.LocalName, attribute.Value, root);
            }
            foreach (var child in node.Elements())
            {
                var local = child.Name.LocalName;
                if (local.Contains('.'))
                {
                    var property = type.GetProperty(local.Substring(local.IndexOf('.') + 1));
                    foreach (var valueNode in child.Elements())
                    {
                        if (valueNode.Name.LocalName == "OnPlatform")
                        {
                            var pick = valueNode.Attribute(Device.RuntimePlatform) ?? valueNode.Attribute("Default");
                            if (pick != null) property.SetValue(target, XamlConvert.To(pick.Value, property.PropertyType));
                            continue;
                        }
                        AddOrSet(target, property, Create(valueNode, root, names));
                    }
                }
                else
                {
                    var contentName = type.GetCustomAttribute<ContentPropertyAttribute>(true).Name;
                    AddOrSet(target, type.GetProperty(contentName), Create(child, root, names));
                }
            }
        }

        static void AddOrSet(object target, PropertyInfo property, object value)
        {
            if (!property.CanWrite && property.GetValue(target) is IList list) list.Add(value);
            else property.SetValue(target, value);
        }

        static void SetMember(object target, string name, string value, object root)
        {
            var type = target.GetType();
            if (name.Contains('.'))
            {
                var parts = name.Split('.');
                var setter = ResolveType(XName.Get(parts[0], FormsNs)).GetMethod("Set" + parts[1]);
                setter.Invoke(null, new[] { target, XamlConvert.To(value, setter.GetParameters()[1].ParameterType) });
                return;
            }
            var ev = type.GetEvent(name);
            if (ev != null)
            {
                var method = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, root, method));
                return;
            }
            var property = type.GetProperty(name) ?? throw new InvalidOperationException($"{type.Name} has no {name}");
            var trimmed = value.Trim();
            if (trimmed.StartsWith("{Binding"))
            {
                // The path is everything between "{Binding" and the closing brace, with only a
                // leading "Path=" removed, so "{Binding Name, Mode=TwoWay}" gives the path "Name,
                // Mode=TwoWay" in this stub; the Xamarin.Forms Binding markup extension also reads
                // named settings such as Mode, Converter and StringFormat.
                var path = trimmed.Substring(8, trimmed.Length - 9).Trim();
                if (path.StartsWith("Path=")) path = path.Substring(5);
                var binding = new Binding(path);
                if (typeof(BindingBase).IsAssignableFrom(property.PropertyType)) property.SetValue(target, binding);
                else ((BindableObject)target).SetBinding(name, binding);
                return;
            }
            property.SetValue(target, XamlConvert.To(value, property.PropertyType));
        }

        static Type ResolveType(XName name)
        {
            if (name.NamespaceName == FormsNs)
                return typeof(Element).Assembly.GetType("Xamarin.Forms." + name.LocalName)
                    ?? throw new InvalidOperationException("No Xamarin.Forms type " + name.LocalName);
            var ns = name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0];
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + name.LocalName)).First(t => t != null);
        }
    }
}
