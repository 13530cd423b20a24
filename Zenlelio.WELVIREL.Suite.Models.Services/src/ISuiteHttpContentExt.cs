/*
 * Disposable HTTP content abstraction that also exposes the HttpContent it wraps.
 */
using System;
using System.Net.Http;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal interface ISuiteHttpContentExt : ISuiteHttpContent, IDisposable
{
    HttpContent InnerObject { get; }
}
