// Namespaces the service files use without importing them (a WPF project has no System.IO or
// System.Net.Http among its implicit usings).
global using System.IO;
global using System.Net.Http;
global using System.Net.Http.Headers;
global using System.ComponentModel.Composition;
global using System.Diagnostics.CodeAnalysis;
global using Microsoft.Extensions.Logging;
global using Zenlelio.WELVIREL.Suite.Contracts.Services;
global using Zenlelio.WELVIREL.Suite.Common.Services;
