// Stand-in for BootstrapperApplicationData of WixToolset.BootstrapperApplicationApi: the bundle
// description that the installer engine writes as BootstrapperApplicationData.xml next to the
// bootstrapper application. Reads the bundle name, the packages and the overridable variables
// from that file; without the file the bundle is empty. Only the members callers use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WixToolset.BootstrapperApplicationApi
{
    public interface IBootstrapperApplicationData
    {
        IBundleInfo Bundle { get; }
    }

    public interface IBundleInfo
    {
        string Name { get; }

        IDictionary<string, IPackageInfo> Packages { get; }

        IOverridableVariables OverridableVariables { get; }

        /// <summary>
        /// Adds a related bundle to <see cref="Packages"/> under its product code.
        /// </summary>
        IPackageInfo AddRelatedBundleAsPackage(string productCode, RelationType relationType, bool perMachine, string version);
    }

    public interface IPackageInfo
    {
        string DisplayName { get; }
    }

    public interface IOverridableVariables
    {
        IDictionary<string, IOverridableVariableInfo> Variables { get; }
    }

    public interface IOverridableVariableInfo
    {
        string Name { get; }
    }

    public class BootstrapperApplicationData : IBootstrapperApplicationData
    {
        private const string DefaultFileName = "BootstrapperApplicationData.xml";

        /// <summary>
        /// Without the file, this stub yields an empty bundle with a null name. The WiX constructor
        /// fails instead when the data file cannot be opened.
        /// </summary>
        public BootstrapperApplicationData()
        {
            var path = Path.Combine(AppContext.BaseDirectory, DefaultFileName);
            Bundle = new BundleInfo(File.Exists(path) ? XDocument.Load(path).Root : null);
        }

        public IBundleInfo Bundle { get; }

        private sealed class BundleInfo : IBundleInfo
        {
            public BundleInfo(XElement root)
            {
                var elements = root?.Elements().ToList() ?? new List<XElement>();

                Name = (string)elements.FirstOrDefault(e => e.Name.LocalName == "WixBundleProperties")?.Attribute("DisplayName");

                foreach (var package in elements.Where(e => e.Name.LocalName == "WixPackageProperties"))
                {
                    var id = (string)package.Attribute("Package");
                    Packages[id] = new PackageInfo(id, (string)package.Attribute("DisplayName"));
                }

                // The command line type tells whether variable names on the command line ignore case.
                var commandLine = elements.FirstOrDefault(e => e.Name.LocalName == "WixStdbaCommandLine");
                var comparer = string.Equals((string)commandLine?.Attribute("VariableType"), "caseInsensitive", StringComparison.OrdinalIgnoreCase)
                    ? StringComparer.OrdinalIgnoreCase
                    : StringComparer.Ordinal;

                var variables = new OverridableVariables(comparer);
                foreach (var variable in elements.Where(e => e.Name.LocalName == "WixStdbaOverridableVariable"))
                {
                    var name = (string)variable.Attribute("Name");
                    variables.Variables[name] = new OverridableVariableInfo(name);
                }

                OverridableVariables = variables;
            }

            public string Name { get; }

            public IDictionary<string, IPackageInfo> Packages { get; } = new Dictionary<string, IPackageInfo>();

            public IOverridableVariables OverridableVariables { get; }

            /// <summary>
            /// This stub ignores relationType, perMachine and version, and the new package has no
            /// display name. The WiX method records these values on the package it adds.
            /// </summary>
            public IPackageInfo AddRelatedBundleAsPackage(string productCode, RelationType relationType, bool perMachine, string version)
            {
                var package = new PackageInfo(productCode, null);
                Packages.Add(productCode, package);
                return package;
            }
        }

        private sealed record PackageInfo(string Id, string DisplayName) : IPackageInfo;

        private sealed record OverridableVariableInfo(string Name) : IOverridableVariableInfo;

        private sealed class OverridableVariables : IOverridableVariables
        {
            public OverridableVariables(StringComparer comparer)
            {
                Variables = new Dictionary<string, IOverridableVariableInfo>(comparer);
            }

            public IDictionary<string, IOverridableVariableInfo> Variables { get; }
        }
    }
}
