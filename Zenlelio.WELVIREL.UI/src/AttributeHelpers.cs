/*
 * Defines three attributes for enum fields: a cursor category, a set of icon categories, and a
 * single theme. Each has a static Get that reads its tag back from an enum value. Get turns the
 * value into its member name with ToString, finds the field of that name by reflection, and
 * returns the first attribute of its own type. It returns null when the field or the tag is
 * missing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(AttributeTargets.Field)]
    public class CursorCategoryAttribute : Attribute
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum EUICursorCategory
        {
            Application,
            CAD,
        }

        public CursorCategoryAttribute(EUICursorCategory cursorCategory)
        {
            CursorCategory = cursorCategory;
        }

        public EUICursorCategory CursorCategory { get; }

        public static CursorCategoryAttribute Get<T>(T key)
        {
            // Uses the compile-time type T, not the value's runtime type, so T has to be the enum
            // itself. A value with no named member, such as an undefined number, finds no field
            // and gives null.
            var member = typeof(T).GetMember(key.ToString() ?? string.Empty).FirstOrDefault();
            if (member == null)
                return default;
            return member.GetCustomAttributes(typeof(CursorCategoryAttribute), false).FirstOrDefault() as CursorCategoryAttribute;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(AttributeTargets.Field)]
    public class IconCategoryAttribute : Attribute
    {
        public IconCategoryAttribute(params EUIIconCategory[] categories)
        {
            Categories = categories;
        }

        public EUIIconCategory[] Categories { get; }

        public static IconCategoryAttribute Get(Enum key)
        {
            // A null key gives null through the ?. chain. The enum's runtime type is used, so a
            // value passed as plain Enum still finds its field.
            var members = key?.GetType().GetMember(key.ToString());
            var member = members?.FirstOrDefault();
            return member?.GetCustomAttributes(typeof(IconCategoryAttribute), false).FirstOrDefault() as IconCategoryAttribute;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(AttributeTargets.Field)]
    public class OnlyAvailableInThemeAttribute : Attribute
    {

        public OnlyAvailableInThemeAttribute(EUITheme theme)
        {
            Theme = theme;
        }

        public EUITheme Theme { get; }

        public static OnlyAvailableInThemeAttribute Get(Enum key)
        {
            var members = key?.GetType().GetMember(key.ToString());
            var member = members?.FirstOrDefault();
            return member?.GetCustomAttributes(typeof(OnlyAvailableInThemeAttribute), false).FirstOrDefault() as OnlyAvailableInThemeAttribute;
        }
    }
}
