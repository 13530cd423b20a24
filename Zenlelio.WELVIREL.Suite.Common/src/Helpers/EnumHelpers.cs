/*
 * Builds enum types at run time in one shared collectible dynamic module, with int constants
 * numbered from 0 upward in the order their names are given. GenerateUniqueEnumConstantDynamically
 * uses a fresh GUID as the type name and returns that type's only constant. The result is a boxed
 * Enum value whose type matches no other enum.
 */
using System.Reflection;
using System.Reflection.Emit;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    internal static class EnumHelpers
    {
        public static Enum GenerateUniqueEnumConstantDynamically()
        {
            string uniqueIdentifier = Guid.NewGuid().ToString() ?? "";
            Type enumType = GenerateEnumTypeDynamically(uniqueIdentifier, "EnumConstant_");

            // The generated type holds the single constant EnumConstant_ with value 0, which is
            // what index 0 returns.
            return (Enum)Enum.GetValues(enumType).GetValue(0)!;
        }

        public static Type GenerateEnumTypeDynamically(string enumTypeName, params string[] enumerationConstantNames)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(enumTypeName);

            if (enumTypeName.Contains(' '))
            {
                throw new ArgumentException("Name of enum type can not be null or empty", nameof(enumTypeName));
            }

            ArgumentNullException.ThrowIfNull(enumerationConstantNames);
            ArgumentOutOfRangeException.ThrowIfZero(enumerationConstantNames.Length);
            if (enumerationConstantNames.Any(name => string.IsNullOrWhiteSpace(name) || name.Contains(' ')))
            {
                throw new ArgumentException("Name of enumeration constant can not be null or empty", nameof(enumerationConstantNames));
            }

            EnumBuilder enumBuilder = _DynamicEnumModuleBuilder.DefineEnum(enumTypeName, TypeAttributes.Public, typeof(int));

            // Each name takes its position as its value: ("A", "B") gives A = 0 and B = 1.
            for (int constantValue = 0; constantValue < enumerationConstantNames.Length; constantValue++)
            {
                enumBuilder.DefineLiteral(enumerationConstantNames[constantValue], constantValue);
            }

            return enumBuilder.CreateType();
        }

        /// <summary>
        /// RunAndCollect lets the runtime unload generated types once nothing references them.
        /// </summary>
        private static readonly ModuleBuilder _DynamicEnumModuleBuilder = AssemblyBuilder.DefineDynamicAssembly(new System.Reflection.AssemblyName("DynamicEnumAssembly"), AssemblyBuilderAccess.RunAndCollect).DefineDynamicModule("DynamicEnumAssembly");
    }
}
