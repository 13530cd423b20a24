/*
 * Lets XAML show each item of chosen data types as a localized string. Setting DataType or
 * DataTypes on an element makes a per-element LocalizationManager add an implicit DataTemplate for
 * each type to that element's Resources. Each template renders a UITextBlock whose text comes from
 * a MultiBinding over the item and three string ids. LocalizationConverter resolves those ids
 * through static registries into a ResourceManager, a prefix and a suffix, then looks up prefix +
 * item.ToString() + suffix. On an element that has a manager, changing the ResourceManager, Prefix
 * or Suffix properties (or their inherited Default variants) re-registers templates whose ids no
 * longer match; the registries are shared by all managers and reference-counted, so equal values
 * reuse one id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public static class LocalizationBehaviours
    {
        /// <summary>
        /// The three Default properties inherit down the element tree, so one value set on a window
        /// or container reaches every descendant that declares DataType or DataTypes, and
        /// OnPropertiesChanged then refreshes that descendant's manager.
        /// </summary>
        public static readonly DependencyProperty DefaultResourceManagerProperty = DependencyProperty.RegisterAttached("DefaultResourceManager", typeof(ResourceManager), typeof(LocalizationBehaviours), new FrameworkPropertyMetadata(default(ResourceManager), FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.NotDataBindable, OnPropertiesChanged));
        public static readonly DependencyProperty DefaultPrefixProperty = DependencyProperty.RegisterAttached("DefaultPrefix", typeof(string), typeof(LocalizationBehaviours), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.NotDataBindable, OnPropertiesChanged));
        public static readonly DependencyProperty DefaultSuffixProperty = DependencyProperty.RegisterAttached("DefaultSuffix", typeof(string), typeof(LocalizationBehaviours), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.NotDataBindable, OnPropertiesChanged));

        /// <summary>
        /// Setting a type creates the element's manager on first use. Setting null disposes it,
        /// which removes every template it registered, including ones added through DataTypes,
        /// since both properties share the one manager.
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty = DependencyProperty.RegisterAttached("DataType", typeof(Type), typeof(LocalizationBehaviours), new FrameworkPropertyMetadata(default(Type), FrameworkPropertyMetadataOptions.NotDataBindable, delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            // Resources and the weakly held target need a FrameworkElement, so any other
            // DependencyObject is rejected.
            if (!(o is FrameworkElement fe))
                throw new ArgumentException("o");

            LocalizationManager m = LocalizationBehaviours.GetLocalizationManager(fe);
            if (args.NewValue is null)
            {
                m?.Dispose();
                LocalizationBehaviours.SetLocalizationManager(fe, m = null);
            }
            else
                if (m is null)
                    LocalizationBehaviours.SetLocalizationManager(fe, m = new LocalizationManager(fe));

            if (m != null)
            {
                // The old type is unregistered before the new one is registered, so switching
                // types removes the previous template from Resources instead of leaving it behind.
                if (args.OldValue is Type oldType)
                    m.UnregisterDataType(oldType);
                if (args.NewValue is Type newType)
                    m.RegisterDataType(newType);
            }
        }));

        /// <summary>
        /// Accepts any IEnumerable, and items that are not a Type are skipped by OfType. A null or
        /// empty sequence disposes the manager just like a null DataType does.
        /// </summary>
        public static readonly DependencyProperty DataTypesProperty = DependencyProperty.RegisterAttached("DataTypes", typeof(IEnumerable), typeof(LocalizationBehaviours), new FrameworkPropertyMetadata(default(IEnumerable), FrameworkPropertyMetadataOptions.NotDataBindable, delegate (DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            if (!(o is FrameworkElement fe))
                throw new ArgumentException("o");

            LocalizationManager m = LocalizationBehaviours.GetLocalizationManager(fe);
            List<Type> newTypes = (args.NewValue as IEnumerable)?.OfType<Type>().ToList();
            if (newTypes is null || newTypes.Count == 0)
            {
                m?.Dispose();
                LocalizationBehaviours.SetLocalizationManager(fe, m = null);
            }
            else
                if (m is null)
                LocalizationBehaviours.SetLocalizationManager(fe, m = new LocalizationManager(fe));

            // Here newTypes is never null, because the null and empty cases cleared m above.
            if (m != null)
            {
                // Every type of the old sequence is unregistered, even one also present in the new
                // sequence; the loop below then registers it again.
                if (args.OldValue is IEnumerable oldTypes)
                    oldTypes.OfType<Type>().ToList().ForEach(delegate (Type type)
                    {
                        m.UnregisterDataType(type);
                    });
                newTypes.ForEach(delegate (Type type)
                {
                    m.RegisterDataType(type);
                });
            }
        }));

        /// <summary>
        /// Unlike the Default variants these do not inherit. Prefix and Suffix default to null so
        /// that GetActivePrefix and GetActiveSuffix can tell "not set" from an empty string and
        /// fall back to the defaults.
        /// </summary>
        public static readonly DependencyProperty ResourceManagerProperty = DependencyProperty.RegisterAttached("ResourceManager", typeof(ResourceManager), typeof(LocalizationBehaviours), new FrameworkPropertyMetadata(default(ResourceManager), FrameworkPropertyMetadataOptions.NotDataBindable, OnPropertiesChanged));
        public static readonly DependencyProperty PrefixProperty = DependencyProperty.RegisterAttached("Prefix", typeof(string), typeof(LocalizationBehaviours), new FrameworkPropertyMetadata(default(string), FrameworkPropertyMetadataOptions.NotDataBindable, OnPropertiesChanged));
        public static readonly DependencyProperty SuffixProperty = DependencyProperty.RegisterAttached("Suffix", typeof(string), typeof(LocalizationBehaviours), new FrameworkPropertyMetadata(default(string), FrameworkPropertyMetadataOptions.NotDataBindable, OnPropertiesChanged));

        /// <summary>
        /// Private and not inherited: each element that declares DataType or DataTypes holds its
        /// own manager, and descendants never see it.
        /// </summary>
        private static readonly DependencyProperty LocalizationManagerProperty = DependencyProperty.RegisterAttached("LocalizationManager", typeof(LocalizationManager), typeof(LocalizationBehaviours), new PropertyMetadata(null));

        /// <summary>
        /// The getters and setters below are the accessors XAML uses for these attached properties;
        /// each one rejects a null element with ArgumentNullException.
        /// </summary>
        public static ResourceManager GetDefaultResourceManager(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            return (ResourceManager)element.GetValue(DefaultResourceManagerProperty);
        }
        public static void SetDefaultResourceManager(FrameworkElement element, ResourceManager value)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            element.SetValue(DefaultResourceManagerProperty, value);
        }

        public static string GetDefaultPrefix(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            return (string)element.GetValue(DefaultPrefixProperty);
        }
        public static void SetDefaultPrefix(FrameworkElement element, string value)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            element.SetValue(DefaultPrefixProperty, value);
        }

        public static string GetDefaultSuffix(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            return (string)element.GetValue(DefaultSuffixProperty);
        }
        public static void SetDefaultSuffix(FrameworkElement element, string value)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            element.SetValue(DefaultSuffixProperty, value);
        }


        public static Type GetDataType(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            return (Type)element.GetValue(DataTypeProperty);
        }
        public static void SetDataType(FrameworkElement element, Type value)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            element.SetValue(DataTypeProperty, value);
        }

        public static IEnumerable<Type> GetDataTypes(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            return (IEnumerable<Type>)element.GetValue(DataTypesProperty);
        }
        public static void SetDataTypes(FrameworkElement element, IEnumerable<Type> value)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            element.SetValue(DataTypesProperty, value);
        }


        public static ResourceManager GetResourceManager(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            return (ResourceManager)element.GetValue(ResourceManagerProperty);
        }
        public static void SetResourceManager(FrameworkElement element, ResourceManager value)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            element.SetValue(ResourceManagerProperty, value);
        }

        public static string GetPrefix(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            return (string)element.GetValue(PrefixProperty);
        }
        public static void SetPrefix(FrameworkElement element, string value)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            element.SetValue(PrefixProperty, value);
        }

        public static string GetSuffix(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            return (string)element.GetValue(SuffixProperty);
        }
        public static void SetSuffix(FrameworkElement element, string value)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            element.SetValue(SuffixProperty, value);
        }


        private static LocalizationManager GetLocalizationManager(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            return (LocalizationManager)element.GetValue(LocalizationManagerProperty);
        }
        private static void SetLocalizationManager(FrameworkElement element, LocalizationManager value)
        {
            if (element is null)
                throw new ArgumentNullException("element");
            element.SetValue(LocalizationManagerProperty, value);
        }

        /// <summary>
        /// Shared callback for the resource manager, prefix and suffix properties. It does nothing
        /// on elements without a manager, so setting these properties alone never creates
        /// templates.
        /// </summary>
        private static void OnPropertiesChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            if (o is FrameworkElement fe)
                LocalizationBehaviours.GetLocalizationManager(fe)?.Update();
        }

        /// <summary>
        /// One shared converter instance. Generated templates reach it through x:Static, and it
        /// reads only the static registries, so it serves templates from any element.
        /// </summary>
        public static IMultiValueConverter LocalizationConverter { get; } = new LocalizationManager.LocalizationConverterInt();



        /// <summary>
        /// Owns the templates one element registered. For each type it keeps the ids of the
        /// resource manager, prefix and suffix the template was built with, so Update can tell
        /// which templates are stale.
        /// </summary>
        private class LocalizationManager : IDisposable
        {
            public LocalizationManager(FrameworkElement element)
            {
                if (element is null)
                    throw new ArgumentNullException("element");
                // The element is held weakly; RegisterDataType treats a collected target as an
                // error outside design mode, and the other methods skip their element work.
                _Element = new WeakReference<FrameworkElement>(element);
            }


            public void Dispose()
            {
                // The keys are copied with ToList because UnregisterDataType removes entries from
                // the dictionary being enumerated.
                _DataTemplatesDictionary.Select(pair => pair.Key).ToList().ForEach(UnregisterDataType);
            }


            /// <summary>
            /// Resolves the element's active resource manager, prefix and suffix and interns each
            /// one into the static registries to get an id. It then builds a template embedding
            /// those ids and adds it to the element's Resources, keyed by type.
            /// </summary>
            public void RegisterDataType(Type type)
            {
                if (type == null)
                    throw new Exception("LocalizationBehaviours : wrong DataType is defined");

                // In design mode a collected element or a missing resource manager makes
                // registration a silent no-op instead of throwing, so the designer can still
                // render.
                if (!_Element.TryGetTarget(out var e))
                {
                    if (ApplicationResources.IsInDesignMode)
                        return;
                    throw new Exception("LocalizationBehaviours : target FrameworkElement is not accessible any more");
                }

                var rm = LocalizationManager.GetActiveResourceManager(e);
                if (rm is null)
                {
                    if (ApplicationResources.IsInDesignMode)
                        return;
                    throw new Exception("LocalizationBehaviours : no (Default)ResourceManager is defined for : " + e);
                }

                // Clearing any earlier registration of this type first keeps the counters from
                // double-counting. It also avoids an ArgumentException from Resources.Add on the
                // same DataTemplateKey, which is what lets Update call this method to replace a
                // template.
                this.UnregisterDataType(type);

                // Matches by reference against still-alive ResourceManagers. With no match a new
                // GUID id starts at count 1; otherwise the existing id's count goes up, so two
                // elements sharing one ResourceManager share an id with count 2.
                var rmId = _ResourceManagersDictionary.Where(pair => pair.Value.TryGetTarget(out var _rm) && _rm == rm).Select(pair => pair.Key).FirstOrDefault();
                if (rmId is null)
                {
                    _ResourceManagersDictionary[rmId = Guid.NewGuid().ToString()] = new WeakReference<ResourceManager>(rm);
                    _ResourceManagersCountersDictionary[rmId] = 1;
                }
                else
                    ++_ResourceManagersCountersDictionary[rmId];

                var prefix = LocalizationManager.GetActivePrefix(e);
                // Prefixes match by string value, so equal prefixes set on different elements
                // share one id; suffixes below work the same way.
                var prefixId = _PrefixesDictionary.Where(pair => pair.Value == prefix).Select(pair => pair.Key).FirstOrDefault();
                if (prefixId is null)
                {
                    _PrefixesDictionary[prefixId = Guid.NewGuid().ToString()] = prefix;
                    _PrefixesCountersDictionary[prefixId] = 1;
                }
                else
                    ++_PrefixesCountersDictionary[prefixId];

                var suffix = LocalizationManager.GetActiveSuffix(e);
                var suffixId = _SuffixesDictionary.Where(pair => pair.Value == suffix).Select(pair => pair.Key).FirstOrDefault();
                if (suffixId is null)
                {
                    _SuffixesDictionary[suffixId = Guid.NewGuid().ToString()] = suffix;
                    _SuffixesCountersDictionary[suffixId] = 1;
                }
                else
                    ++_SuffixesCountersDictionary[suffixId];


                var dt = LocalizationManager.CreateDataTemplate(type, rmId, prefixId, suffixId);
                // The template is held weakly; once it is collected, the next UnregisterDataType
                // call sweeps its entry and decrements its three ids.
                _DataTemplatesDictionary[type] = new Tuple<string, string, string, WeakReference<DataTemplate>>(rmId, prefixId, suffixId, new WeakReference<DataTemplate>(dt));
                e.Resources.Add(dt.DataTemplateKey ?? throw new InvalidOperationException(), dt);
            }

            /// <summary>
            /// Runs in three passes: it sweeps entries whose template was collected and ids whose
            /// ResourceManager was collected, then removes the requested type's template and
            /// counts, then drops every id whose count reached zero. The counts are shared across
            /// all managers, so one element's cleanup also releases ids left at zero by others.
            /// </summary>
            public void UnregisterDataType(Type type)
            {
                // The filter is materialized with ToList before the removal loop, because removing
                // entries while enumerating the same dictionary would throw.
                _DataTemplatesDictionary.Where(pair => !pair.Value.Item4.TryGetTarget(out var _dt)).ToList().ForEach(delegate (KeyValuePair<Type, Tuple<string, string, string, WeakReference<DataTemplate>>> pair)
                {
                    _DataTemplatesDictionary.Remove(pair.Key);
                    if (_ResourceManagersCountersDictionary.ContainsKey(pair.Value.Item1))
                        _ResourceManagersCountersDictionary[pair.Value.Item1] -= 1;
                    if (_PrefixesCountersDictionary.ContainsKey(pair.Value.Item2))
                        _PrefixesCountersDictionary[pair.Value.Item2] -= 1;
                    if (_SuffixesCountersDictionary.ContainsKey(pair.Value.Item3))
                        _SuffixesCountersDictionary[pair.Value.Item3] -= 1;
                });

                // Ids of collected ResourceManagers lose their value entry here; their counter
                // entries stay until their count falls to zero.
                _ResourceManagersDictionary.Where(pair => !pair.Value.TryGetTarget(out var _rm)).ToList().ForEach(delegate (KeyValuePair<string, WeakReference<ResourceManager>> pair)
                {
                    _ResourceManagersDictionary.Remove(pair.Key);
                });


                // A null type skips this step, so only the sweeps run.
                if (type != null)
                {
                    if (_DataTemplatesDictionary.ContainsKey(type))
                    {
                        var info = _DataTemplatesDictionary[type];

                        _DataTemplatesDictionary.Remove(type);
                        if (_ResourceManagersCountersDictionary.ContainsKey(info.Item1))
                            _ResourceManagersCountersDictionary[info.Item1] -= 1;
                        if (_PrefixesCountersDictionary.ContainsKey(info.Item2))
                            _PrefixesCountersDictionary[info.Item2] -= 1;
                        if (_SuffixesCountersDictionary.ContainsKey(info.Item3))
                            _SuffixesCountersDictionary[info.Item3] -= 1;


                        // The template is removed from Resources only if both the element and the
                        // template are still alive; otherwise there is nothing reachable to
                        // remove.
                        if (_Element.TryGetTarget(out var e) && info.Item4.TryGetTarget(out var dt))
                            e.Resources.Remove(dt.DataTemplateKey?? throw new InvalidOperationException());
                    }
                }


                // An id at zero or below is dropped from both its counter and its value
                // dictionary, so a later registration of the same value gets a fresh GUID.
                _ResourceManagersCountersDictionary.Where(pair => pair.Value <= 0).Select(pair => pair.Key).ToList().ForEach(delegate (string id)
                {
                    _ResourceManagersCountersDictionary.Remove(id);
                    _ResourceManagersDictionary.Remove(id);
                });

                _PrefixesCountersDictionary.Where(pair => pair.Value <= 0).Select(pair => pair.Key).ToList().ForEach(delegate (string id)
                {
                    _PrefixesCountersDictionary.Remove(id);
                    _PrefixesDictionary.Remove(id);
                });

                _SuffixesCountersDictionary.Where(pair => pair.Value <= 0).Select(pair => pair.Key).ToList().ForEach(delegate (string id)
                {
                    _SuffixesCountersDictionary.Remove(id);
                    _SuffixesDictionary.Remove(id);
                });
            }


            /// <summary>
            /// Recomputes the ids for the current active values and re-registers each type whose
            /// stored ids differ. For example, if Prefix changes from "Menu_" to "Title_" and no
            /// template uses "Title_" yet, prefixId is null and every type mismatches. Each type is
            /// then rebuilt with a new id, and the count of the old "Menu_" id drops.
            /// </summary>
            public void Update()
            {
                if (_Element.TryGetTarget(out var e))
                {
                    var rm = LocalizationManager.GetActiveResourceManager(e);
                    var rmId = _ResourceManagersDictionary.Where(pair => pair.Value.TryGetTarget(out var _rm) && _rm == rm).Select(pair => pair.Key).FirstOrDefault();

                    var prefix = LocalizationManager.GetActivePrefix(e);
                    var prefixId = _PrefixesDictionary.Where(pair => pair.Value == prefix).Select(pair => pair.Key).FirstOrDefault();

                    var suffix = LocalizationManager.GetActiveSuffix(e);
                    var suffixId = _SuffixesDictionary.Where(pair => pair.Value == suffix).Select(pair => pair.Key).FirstOrDefault();

                    // ToList snapshots the keys because RegisterDataType replaces entries in the
                    // dictionary being filtered.
                    _DataTemplatesDictionary.Where(pair => pair.Value.Item1 != rmId || pair.Value.Item2 != prefixId || pair.Value.Item3 != suffixId).Select(pair => pair.Key).ToList().ForEach(this.RegisterDataType);
                }
            }


            /// <summary>
            /// Parses a template at runtime because the ids must be built into it as binding
            /// sources. Each id is a GUID string of hex digits and hyphens, so it goes into the
            /// attribute unescaped.
            /// </summary>
            private static DataTemplate CreateDataTemplate(Type type, string rmId, string prefixId, string suffixId)
            {
                // The first Binding has no path, so it passes the item itself; the other three
                // pass constant id strings in the order the converter reads them.
                string xaml =
@"<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:uiWindowsControls='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Controls;assembly=Zenlelio.WELVIREL.UI.Windows'>
    <uiWindowsControls:UITextBlock Margin='0' VerticalAlignment='Center' HorizontalAlignment='Stretch'>
        <uiWindowsControls:UITextBlock.Text>
            <MultiBinding Converter='{x:Static uiWindowsControls:LocalizationBehaviours.LocalizationConverter}'>
                <Binding />
                <Binding Source='" + rmId + @"' />
                <Binding Source='" + prefixId + @"' />
                <Binding Source='" + suffixId + @"' />
            </MultiBinding>
        </uiWindowsControls:UITextBlock.Text>
    </uiWindowsControls:UITextBlock>
 </DataTemplate>";

                var dt = XamlReader.Parse(xaml) as DataTemplate;
                if (dt is null)
                    throw new Exception("Cannot create localization DataTemplate.");

                // Setting DataType gives the template a DataTemplateKey for the type, which makes
                // it an implicit template applied to content of that type under the element.
                dt.DataType = type;

                return dt;
            }


            /// <summary>
            /// A locally set ResourceManager wins over the inherited default; the result is null
            /// when neither is set.
            /// </summary>
            private static ResourceManager GetActiveResourceManager(FrameworkElement element)
            {
                return LocalizationBehaviours.GetResourceManager(element) ?? LocalizationBehaviours.GetDefaultResourceManager(element);
            }
            private static string GetActivePrefix(FrameworkElement element)
            {
                // A local Prefix (null by default) overrides the inherited DefaultPrefix; the
                // final empty string covers a DefaultPrefix explicitly set to null.
                // GetActiveSuffix follows the same order.
                return LocalizationBehaviours.GetPrefix(element) ?? LocalizationBehaviours.GetDefaultPrefix(element) ?? string.Empty;
            }
            private static string GetActiveSuffix(FrameworkElement element)
            {
                return LocalizationBehaviours.GetSuffix(element) ?? LocalizationBehaviours.GetDefaultSuffix(element) ?? string.Empty;
            }


            private readonly WeakReference<FrameworkElement> _Element;
            /// <summary>
            /// Per-type record: Item1 to Item3 are the resource manager, prefix and suffix ids, and
            /// Item4 is the weakly held template.
            /// </summary>
            private readonly Dictionary<Type, Tuple<string, string, string, WeakReference<DataTemplate>>> _DataTemplatesDictionary = new Dictionary<Type, Tuple<string, string, string, WeakReference<DataTemplate>>>();


            /// <summary>
            /// Static and shared by every manager and by the converter: maps an id to a weakly held
            /// ResourceManager, with a separate count of the templates that use each id.
            /// </summary>
            private static readonly Dictionary<string, WeakReference<ResourceManager>> _ResourceManagersDictionary = new Dictionary<string, WeakReference<ResourceManager>>();
            private static readonly Dictionary<string, int> _ResourceManagersCountersDictionary = new Dictionary<string, int>();


            /// <summary>
            /// The same id-and-count scheme for prefix strings; the suffix dictionaries below
            /// mirror it.
            /// </summary>
            private static readonly Dictionary<string, string> _PrefixesDictionary = new Dictionary<string, string>();
            private static readonly Dictionary<string, int> _PrefixesCountersDictionary = new Dictionary<string, int>();


            private static readonly Dictionary<string, string> _SuffixesDictionary = new Dictionary<string, string>();
            private static readonly Dictionary<string, int> _SuffixesCountersDictionary = new Dictionary<string, int>();


            /// <summary>
            /// Turns the four bound values (item, resource manager id, prefix id, suffix id) into
            /// the localized resource object.
            /// </summary>
            public class LocalizationConverterInt : IMultiValueConverter
            {
                public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
                {
                    // Fewer than four values leaves the target untouched.
                    if (values == null || values.Length < 4)
                        return Binding.DoNothing;

                    // The item's ToString becomes the base of the resource key; a null item
                    // contributes nothing, because null concatenates as an empty string.
                    string key = values[0]?.ToString();

                    // An unknown id or a collected manager leaves rm null, so the result is null
                    // rather than an exception.
                    if (!_ResourceManagersDictionary.TryGetValue((string)values[1], out var rmWeak) || !rmWeak.TryGetTarget(out var rm))
                        rm = null;

                    string prefix = _PrefixesDictionary.TryGetValue((string)values[2], out var _prefix) ? (_prefix ?? string.Empty) : string.Empty;
                    string suffix = _SuffixesDictionary.TryGetValue((string)values[3], out var _suffix) ? (_suffix ?? string.Empty) : string.Empty;

                    // Example: prefix "Status_", an item whose ToString is "Active" and an empty
                    // suffix give the key "Status_Active".
                    key = prefix + key + suffix;

                    // The lookup uses the culture passed in by the binding.
                    return rm?.GetObject(key, culture);

                }

                /// <summary>
                /// One-way only: text shown through the template cannot be turned back into an
                /// item.
                /// </summary>
                public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
                {
                    throw new NotSupportedException();
                }
            }
        }
    }
}
