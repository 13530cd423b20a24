/*
 * Resolves enum values to resource objects of type TObject and caches them per enum value. Parse
 * reads text as a value of one of several enum types and passes it to Create. Create looks in the
 * cache, then in a given resource dictionary, then in application resources, and caches any hit
 * after setting its Reference to the enum. When nothing resolves, the caller's default object is
 * returned, and Parse stamps it with the original text as its Reference. Reset replaces the cache.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal class UIEnumReferenceHelper<TObject> where TObject : IUIObjectReferenceInt, IEquatable<TObject>
    {
        private Dictionary<Enum, TObject> _EnumDictionary;
        private readonly IUIApplicationWrapper _ApplicationWrapper;

        public UIEnumReferenceHelper()
        {
            _ApplicationWrapper = new UIApplicationWrapper();
        }


        internal UIEnumReferenceHelper(IUIApplicationWrapper applicationWrapper)
        {
            _ApplicationWrapper = applicationWrapper;
        }

        /// <summary>
        /// The old dictionary is cleared before it is replaced, and a given dictionary is copied,
        /// so later edits to it do not reach the cache.
        /// </summary>
        public void Reset(IDictionary<Enum, TObject> dictionary = null)
        {
            _EnumDictionary?.Clear();
            _EnumDictionary = dictionary != null
                ? new Dictionary<Enum, TObject>(dictionary)
                : new Dictionary<Enum, TObject>();
        }

        public TObject Parse<TEnum>(string text, TObject defaultObject, ResourceDictionary defaultResourceDictionary = null)
        {
            return Parse(new[] {typeof(TEnum)}, text, defaultObject, defaultResourceDictionary);
        }

        /// <summary>
        /// Enum types are tried in order, and the first that both parses the text and resolves to a
        /// resource wins. Parsing ignores case, and numeric text parses for any enum type. Parse
        /// errors are swallowed so the next type is tried.
        /// </summary>
        public TObject Parse(Type[] enums, string text, TObject defaultObject, ResourceDictionary defaultResourceDictionary = null)
        {
            TObject result = default;

            if (!string.IsNullOrWhiteSpace(text))
            {
                foreach (var enumType in enums)
                {
                    if (enumType != null)
                    {
                        try
                        {
                            var enm = Enum.Parse(enumType, text, true);
                            if (enm != null)
                                result = Create((Enum) enm, default(TObject), defaultResourceDictionary);
                        }
                        catch (ArgumentNullException)
                        {
                        }
                        catch (ArgumentException)
                        {
                        }
                        catch (OverflowException)
                        {
                        }

                        if (!Equals(result, default(TObject)))
                            break;
                    }
                }
            }

            // sets default value
            if (Equals(result, default(TObject)))
            {
                // defaultObject must be non-null here. The same instance gets its Reference
                // overwritten on each miss.
                result = defaultObject;
                result.Reference = text;
            }

            return result;
        }

        public TObject Create(Enum e, TObject defaultObject, ResourceDictionary defaultResourceDictionary = null)
        {
            if (e == null)
                return defaultObject;

            if (EnumDictionary.ContainsKey(e))
                return EnumDictionary[e];

            try
            {
                // A given dictionary is searched first with the enum value itself as key.
                // Otherwise TryFindResource searches application resources and yields null when
                // nothing is found.
                var temp = defaultResourceDictionary != null && defaultResourceDictionary.Contains(e)
                    ? defaultResourceDictionary[e]
                    : _ApplicationWrapper.Current.TryFindResource(e);

                // A resource of another type counts as not found.
                var result = temp is TObject t
                    ? t
                    : default;
                if (!Equals(result, default(TObject)))
                {
                    result.Reference = e;
                    // Only hits are cached, so misses are looked up again on every call.
                    EnumDictionary[e] = result;
                }
                else
                    result = defaultObject;

                return result;
            }
            catch (NullReferenceException)
            {
                // This covers, for example, a null Application.Current when no application is
                // running.
                return defaultObject;
            }
        }

        public void Remove(Enum e)
        {
            EnumDictionary.Remove(e);
        }

        /// <summary>
        /// Created lazily, so Create and Remove work before any Reset.
        /// </summary>
        private Dictionary<Enum, TObject> EnumDictionary => _EnumDictionary ?? (_EnumDictionary = new Dictionary<Enum, TObject>());
    }
}
