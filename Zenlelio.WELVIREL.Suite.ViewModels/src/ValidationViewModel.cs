/*
 * Provides per-property validation for view models: named rules are registered per property, and
 * each nested rule type turns one value into a pass or an error. Validate first removes the
 * property's earlier entries from Errors, then runs every registered rule and adds one error pair
 * per failure. The SetValidatedProperty overloads call Validate before SetProperty, so errors are
 * refreshed even when an invalid value is not stored. IsInitialized is worked out once by
 * reflection and cached, and the setter can change it later. A separate pair of helpers keeps
 * Boolean flags in Int64 storage so they can be read and written atomically.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;

using contracts = Zenlelio.WELVIREL.Suite.Contracts;
using resources = Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;


namespace Zenlelio.WELVIREL.Suite.ViewModels

{
  internal abstract partial class ValidationViewModel : UIViewModel
  {
    #region FIELDS

    /// <summary>
    /// Rule lists keyed by property name, created on the first AddValidationRules call; while it is
    /// null, Validate finds no rules and returns true.
    /// </summary>
    private Dictionary<String, List<IValidationRule>> _ValidationRules;
    /// <summary>
    /// Null means not yet worked out; the getter fills it on first read unless the setter has
    /// already set it.
    /// </summary>
    private Boolean? _IsInitialized;

    #endregion

    #region SUB-TYPES

    /// <summary>
    /// Joins a syntax check of the URL with a connection-check outcome that is assigned from
    /// outside; the outcome only takes effect once the text passes the syntax checks.
    /// </summary>
    internal class ConnectedQualityUrlConnectionRule : IValidationRule
    {
      #region PROPERTIES

      public Boolean IgnoreEmptyValues { get; set; }
      public contracts.Services.ConnectionCheckResult LastConnectionCheckResult { get; set; }

      #endregion

      // ---

      #region METHODS

      public ValidationResult Validate<T>(T value)
      {
        // Non-string values become null here and so fail the syntax check below, unless
        // IgnoreEmptyValues lets empty input pass.
        var urlString = value as String;

        if (this.IgnoreEmptyValues && String.IsNullOrEmpty(urlString))
        {
          return ValidationResult.SuccessResult;
        }

        if (String.IsNullOrEmpty(urlString) == true
            || Regex.IsMatch(urlString, @"^[^\s]+$") == false
            || (Regex.IsMatch(urlString, @"https?:\/\/(?:www\.)?[-a-zA-Z0-9:@%._\+~#=]{1,256}\.[a-zA-Z0-9()]{1,6}(?::(?<port>\d+))?\b(?:[-a-zA-Z0-9()@:%_\+.~#?&//=]*)") == false
            && Regex.IsMatch(urlString, @"https?:\/\/localhost(?::(?<port>\d+))?") == false)
            || Uri.TryCreate(urlString, UriKind.Absolute, out var url) == false)
        {
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.Texts.ConnectedQualityUrlConnectionRule_Error_Header, resources.Texts.ConnectedQualityUrlConnectionRule_InvalidUrlError_Message));
        }

        // With valid syntax, the result depends only on the last assigned check outcome, which
        // stays in place until it is set again.
        switch (this.LastConnectionCheckResult)
        {
          case contracts.Services.ConnectionCheckResult.InvalidUrl:
            return new ValidationResult(false,
              new UIPropertyErrorInfoViewModel(resources.Texts.ConnectedQualityUrlConnectionRule_Error_Header, resources.Texts.ConnectedQualityUrlConnectionRule_InvalidUrlError_Message));

          case contracts.Services.ConnectionCheckResult.CertificateError:
            return new ValidationResult(false,
              new UIPropertyErrorInfoViewModel(resources.Texts.ConnectedQualityUrlConnectionRule_Error_Header, resources.Texts.ConnectedQualityUrlConnectionRule_CertificateError_Message));

          case contracts.Services.ConnectionCheckResult.NotReachable:
            return new ValidationResult(false,
              new UIPropertyErrorInfoViewModel(resources.Texts.ConnectedQualityUrlConnectionRule_Error_Header, resources.Texts.ConnectedQualityUrlConnectionRule_NotReachableError_Message));

          case contracts.Services.ConnectionCheckResult.Offline:
            return new ValidationResult(false,
              new UIPropertyErrorInfoViewModel(resources.Texts.ConnectedQualityUrlConnectionRule_Error_Header, resources.Texts.ConnectedQualityUrlConnectionRule_OfflineError_Message));

          case contracts.Services.ConnectionCheckResult.Success:
            return ValidationResult.SuccessResult;

          // UnknownError and any value outside the listed members share the unknown-error message.
          case contracts.Services.ConnectionCheckResult.UnknownError:
          default:
            return new ValidationResult(false,
              new UIPropertyErrorInfoViewModel(resources.Texts.ConnectedQualityUrlConnectionRule_Error_Header, resources.Texts.ConnectedQualityUrlConnectionRule_UnknownError_Message));
        }
      }

      #endregion
    }

    /// <summary>
    /// Empty or non-string input passes; only names holding a character from
    /// Path.GetInvalidFileNameChars fail. For example, "report/1" fails because '/' is in that set.
    /// Validate is virtual so UniqueFileNameValidationRule can add its own checks after this one.
    /// </summary>
    internal class FileNameValidationRule : IValidationRule
    {
      #region METHODS

      public virtual ValidationResult Validate<T>(T value)
      {
        var fileName = value as String;
        if (String.IsNullOrEmpty(fileName))
        {
          return ValidationResult.SuccessResult;
        }

        // IndexOfAny returns -1 only when none of the invalid characters appear in the name.
        if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
        {
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.ResourcesLocalization.Localize(resources.LocalizationKey.Localization_0608_InvalidNameError_Header),
              resources.ResourcesLocalization.Localize(resources.LocalizationKey.Localization_0609_InvalidNameError_Message)));
        }

        return ValidationResult.SuccessResult;
      }

      #endregion
    }

    /// <summary>
    /// Checks that a folder exists through the injected directory service; empty or non-string
    /// input passes, so pair it with StringNotEmptyRule if a value is required.
    /// </summary>
    internal class FolderPathValidationRule : IValidationRule
    {
      #region FIELDS

      private readonly contracts.Services.IDirectoryServiceContract _DirectoryService;

      #endregion

      // ---

      #region CONSTRUCTORS

      public FolderPathValidationRule(contracts.Services.IDirectoryServiceContract directoryService)
      {
        this._DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
      }

      #endregion

      // ---

      #region METHODS

      public ValidationResult Validate<T>(T value)
      {
        var folder = value as String;
        if (String.IsNullOrEmpty(folder))
        {
          return ValidationResult.SuccessResult;
        }

        if (this._DirectoryService.Exists(folder) == false)
        {
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.ResourcesLocalization.Localize(resources.LocalizationKey.Localization_0194_FolderDoesNotExistError_Header),
              resources.ResourcesLocalization.Localize(resources.LocalizationKey.Localization_0195_FolderDoesNotExistError_Message)));
        }

        return ValidationResult.SuccessResult;
      }

      #endregion
    }

    /// <summary>
    /// Compares against default(T), so besides null it also rejects 0 for numbers and false for
    /// Boolean values.
    /// </summary>
    internal class NotNullRule : IValidationRule
    {
      #region METHODS

      public ValidationResult Validate<T>(T value)
      {
        if (Equals(value, default(T)))
        {
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.Texts.NotNullRule_Error_Header, resources.Texts.NotNullRule_Error_Message));
        }

        return ValidationResult.SuccessResult;
      }

      #endregion
    }

    /// <summary>
    /// Whitespace-only text fails, and so does any non-string value, because "as String" yields
    /// null. When IgnoreEmptyValues is true, this rule always passes.
    /// </summary>
    internal class StringNotEmptyRule : IValidationRule
    {
      #region PROPERTIES

      public Boolean IgnoreEmptyValues { get; set; }

      #endregion

      // ---

      #region METHODS

      public ValidationResult Validate<T>(T value)
      {
        if (this.IgnoreEmptyValues == false && String.IsNullOrWhiteSpace(value as String))
        {
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.Texts.StringNotEmptyRule_Error_Header, resources.Texts.StringNotEmptyRule_Error_Message));
        }

        return ValidationResult.SuccessResult;
      }

      #endregion
    }

    /// <summary>
    /// Runs the base file-name check first. Unlike the base, it rejects empty names, and it then
    /// rejects names found in the list that the delegate returns.
    /// </summary>
    internal class UniqueFileNameValidationRule : FileNameValidationRule
    {
      #region FIELDS

      private readonly Func<IEnumerable<String>> _ValidationFunc;

      #endregion

      // ---

      #region CONSTRUCTORS

      public UniqueFileNameValidationRule(Func<IEnumerable<String>> validationFunc)
      {
        this._ValidationFunc = validationFunc ?? throw new ArgumentNullException(nameof(validationFunc));
      }

      #endregion

      // ---

      #region METHODS

      public override ValidationResult Validate<T>(T value)
      {
        var fileNameString = value as String;

        ValidationResult validationResult = base.Validate(value);
        if (validationResult.IsValid == false)
        {
          return validationResult;
        }

        if (String.IsNullOrEmpty(fileNameString))
        {
          //  Empty string is false by default
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.ResourcesLocalization.Localize(resources.LocalizationKey.Localization_0990_EmptyFileNameError_Header, CultureInfo.CurrentUICulture),
              resources.ResourcesLocalization.Localize(resources.LocalizationKey.Localization_0991_EmptyFileNameError_Message, CultureInfo.CurrentUICulture)));
        }

        // The delegate is called on every validation, so the list reflects the current names at
        // that moment.
        List<String> ignoredFileNames = this._ValidationFunc().ToList();
        if (ignoredFileNames.Count == 0)
        {
          return ValidationResult.SuccessResult;
        }

        // String.Equals(Object) is ordinal and case-sensitive, so "Report" is not treated as a
        // duplicate of "report". The value cannot be null here, because empty input has already
        // returned.
        if (ignoredFileNames.Any(((Object)value).Equals))
        {
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.ResourcesLocalization.Localize(resources.LocalizationKey.Localization_0992_NonUniqueFileNameError_Header, CultureInfo.CurrentUICulture),
              resources.ResourcesLocalization.Localize(resources.LocalizationKey.Localization_0993_FileNameNotUniqueError_Message, CultureInfo.CurrentUICulture)));
        }

        return ValidationResult.SuccessResult;
      }

      #endregion
    }

    internal sealed partial class UnsignedShortIntegerValidationRule : IValidationRule
    {
      #region FIELDS

      /// <summary>
      /// Both bounds are inclusive and are fixed at construction.
      /// </summary>
      private readonly UInt16 _MinValue;
      private readonly UInt16 _MaxValue;

      #endregion

      // ---

      #region PROPERTIES

      public Boolean IgnoreEmptyValues { get; set; }

      #endregion

      // ---

      #region CONSTRUCTORS

      public UnsignedShortIntegerValidationRule(UInt16 minValue, UInt16 maxValue)
      {
        // Reversed bounds are swapped; for example, (100, 10) becomes the range 10 to 100.
        if (minValue <= maxValue)
        {
          this._MinValue = minValue;
          this._MaxValue = maxValue;
        }
        else
        {
          this._MinValue = maxValue;
          this._MaxValue = minValue;
        }
      }

      #endregion

      // ---

      #region METHODS

      public ValidationResult Validate<T>(T value)
      {
        // Converts numbers and strings alike to invariant text, so the same parse below handles
        // both kinds of input.
        var text = Convert.ToString(value, CultureInfo.InvariantCulture);

        // An unset port (0) counts as empty.
        if (this.IgnoreEmptyValues && (String.IsNullOrEmpty(text) || Equals(value, default(T))))
        {
          return ValidationResult.SuccessResult;
        }

        // NumberStyles.None allows digits only, so "+80", " 80" and "1,000" fail, and "65536"
        // fails because it overflows UInt16. With the range 1..65535, "0" fails unless it was
        // treated as empty above.
        if (UInt16.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var number) == false
            || number < this._MinValue || number > this._MaxValue)
        {
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.ResourcesLocalization.Localize(resources.LocalizationKey.UnsignedShortIntegerValidationRule_Header),
              resources.ResourcesLocalization.Localize(resources.LocalizationKey.UnsignedShortIntegerValidationRule_Message, this._MinValue, this._MaxValue)));
        }

        return ValidationResult.SuccessResult;
      }

      #endregion
    }

    /// <summary>
    /// The UriKind given at construction decides what passes: with UriKind.Relative, "docs/x" is
    /// accepted. A null or non-string value fails unless IgnoreEmptyValues is set.
    /// </summary>
    internal class UriValidationRule : IValidationRule
    {
      #region FIELDS

      private readonly UriKind _UriKind;

      #endregion

      // ---

      #region PROPERTIES

      public Boolean IgnoreEmptyValues { get; set; }

      #endregion

      // ---

      #region CONSTRUCTORS

      public UriValidationRule(UriKind uriKind = UriKind.Absolute)
      {
        this._UriKind = uriKind;
      }

      #endregion

      // ---

      #region METHODS

      public ValidationResult Validate<T>(T value)
      {
        if (this.IgnoreEmptyValues && String.IsNullOrEmpty(value as String))
        {
          return ValidationResult.SuccessResult;
        }

        if (Uri.TryCreate(value as String, this._UriKind, out Uri uri) == false)
        {
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.Texts.UriValidationRule_UriParseError_Header, resources.Texts.UriValidationRule_UriParseError_Message));
        }

        return ValidationResult.SuccessResult;
      }

      #endregion
    }

    /// <summary>
    /// Applies the same syntax checks as ConnectedQualityUrlConnectionRule and also rejects a
    /// trailing slash unless IgnoreTrailingSlash is set.
    /// </summary>
    internal class UrlValidationRule : IValidationRule
    {
      #region PROPERTIES

      public Boolean IgnoreEmptyValues { get; set; }
      public Boolean IgnoreTrailingSlash { get; set; }

      #endregion

      // ---

      #region METHODS

      public ValidationResult Validate<T>(T value)
      {
        var urlString = value as String;

        if (this.IgnoreEmptyValues && String.IsNullOrEmpty(urlString))
        {
          return ValidationResult.SuccessResult;
        }

        if (String.IsNullOrEmpty(urlString) == true
            || Regex.IsMatch(urlString, @"^[^\s]+$") == false
            || (Regex.IsMatch(urlString, @"https?:\/\/(?:www\.)?[-a-zA-Z0-9:@%._\+~#=]{1,256}\.[a-zA-Z0-9()]{1,6}(?::(?<port>\d+))?\b(?:[-a-zA-Z0-9()@:%_\+.~#?&//=]*)") == false
            && Regex.IsMatch(urlString, @"https?:\/\/localhost(?::(?<port>\d+))?") == false)
            || Uri.TryCreate(urlString, UriKind.Absolute, out var url) == false)
        {
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.Texts.UrlValidationRule_UrlParseError_Header, resources.Texts.UrlValidationRule_UrlParseError_Message));
        }

        if (urlString.EndsWith(@"/", StringComparison.InvariantCulture) && this.IgnoreTrailingSlash == false)
        {
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.Texts.UrlValidationRule_UrlParseError_Header, resources.Texts.UrlValidationRule_UrlTrailingSlashError_Message));
        }

        return ValidationResult.SuccessResult;
      }

      #endregion
    }

    /// <summary>
    /// Hands the validation decision to a delegate that receives the value as a string, or null for
    /// non-string values.
    /// </summary>
    internal class ValidationActionRule : IValidationRule
    {
      #region FIELDS

      private readonly Func<String, Boolean> _ValidationFunc;

      #endregion

      #region PROPERTIES

      public Boolean IgnoreEmptyValues { get; set; }

      #endregion

      // ---

      #region CONSTRUCTORS

      public ValidationActionRule(Func<String, Boolean> validationFunc)
      {
        this._ValidationFunc = validationFunc ?? throw new ArgumentNullException(nameof(validationFunc));
      }

      #endregion

      // ---

      #region METHODS

      public ValidationResult Validate<T>(T value)
      {
        // A false return from the delegate produces one generic error; the delegate cannot supply
        // its own message.
        if (this._ValidationFunc(value as String) == false)
        {
          return new ValidationResult(false,
            new UIPropertyErrorInfoViewModel(resources.Texts.ValidationActionRule_Error_Header, resources.Texts.ValidationActionRule_Error_Message));
        }

        return ValidationResult.SuccessResult;
      }

      #endregion
    }

    /// <summary>
    /// Immutable outcome of a single rule. ErrorContent is null when the value is valid.
    /// </summary>
    internal class ValidationResult
    {
      #region PROPERTIES

      public Boolean IsValid { get; }
      public IUIPropertyErrorInfo ErrorContent { get; }

      #endregion

      // ---

      #region FIELDS

      public static readonly ValidationResult SuccessResult = new ValidationResult(true, null);

      #endregion

      // ---

      #region CONSTRUCTORS

      public ValidationResult(Boolean isValid, IUIPropertyErrorInfo errorContent)
      {
        this.IsValid = isValid;
        this.ErrorContent = errorContent;
      }

      #endregion
    }

    /// <summary>
    /// Validate is generic, so one rule instance can check values of any property type.
    /// </summary>
    internal interface IValidationRule
    {
      #region METHODS

      ValidationResult Validate<T>(T value);

      #endregion
    }

    #endregion

    // ---

    #region METHODS

    protected static Boolean GetPropertyInterlocked(ref Int64 storage)
    {
      // The flag is stored as 0 or 1, and any nonzero value reads as true.
      return InterlockedHelpers.GetLongThreadSafe(ref storage) != 0;
    }

    protected Boolean SetPropertyInterlocked(ref Int64 storage, Boolean value, [CallerMemberName] String propertyName = null)
    {
      Int64 valueLong = value ? 1 : 0;
      // The exchange returns the previous value, so a notification is raised only on a real
      // change. For example, with storage at 0, setting true returns 0, which differs from 1, so
      // it notifies and returns true; setting true again returns 1 and does nothing.
      if (InterlockedHelpers.ExchangeLongThreadSafe(ref storage, valueLong) != valueLong)
      {
        this.OnPropertyChanged(propertyName);
        return true;
      }

      return false;
    }

    protected void AddValidationRules(String propertyName, params IValidationRule[] rules)
    {
      ArgumentNullException.ThrowIfNull(rules);

      // Calling this repeatedly with the same property name adds to that property's list, and
      // every rule in the list runs in the order it was added.
      this._ValidationRules ??= [];

      if (this._ValidationRules.TryGetValue(propertyName, out var outValidationRules))
      {
        outValidationRules.AddRange(rules);
      }
      else
      {
        this._ValidationRules[propertyName] = [.. rules];
      }
    }

    /// <summary>
    /// Returns true only when the value is valid and SetProperty reports a change, so a valid value
    /// equal to the current one returns false. When setInvalidValue is false, an invalid value
    /// leaves the field unchanged but its errors are still recorded.
    /// </summary>
    protected virtual Boolean SetValidatedProperty<T>(ref T propertyReference, T newValue, Boolean setInvalidValue = true, [CallerMemberName] String propertyName = null)
    {
      Boolean validationResult = this.Validate(newValue, propertyName);
      Boolean setResult = false;
      if (validationResult || setInvalidValue) // If the value is invalid setting it to the property too if not explicitly needed.
      {
        setResult = this.SetProperty(ref propertyReference, newValue, propertyName);
      }

      return validationResult && setResult;
    }

    /// <summary>
    /// Same validate-then-set flow as the generic overload, applied to Double fields.
    /// </summary>
    protected virtual Boolean SetValidatedProperty(ref Double propertyReference, Double newValue, Boolean setInvalidValue = true, [CallerMemberName] String propertyName = null)
    {
      Boolean validationResult = this.Validate(newValue, propertyName);
      Boolean setResult = false;
      if (validationResult || setInvalidValue)
      {
        setResult = this.SetProperty(ref propertyReference, newValue, propertyName);
      }

      return validationResult && setResult;
    }

    /// <summary>
    /// Same validate-then-set flow as the generic overload, applied to Single fields.
    /// </summary>
    protected virtual Boolean SetValidatedProperty(ref Single propertyReference, Single newValue, Boolean setInvalidValue = true, [CallerMemberName] String propertyName = null)
    {
      Boolean validationResult = this.Validate(newValue, propertyName);
      Boolean setResult = false;
      if (validationResult || setInvalidValue)
      {
        setResult = this.SetProperty(ref propertyReference, newValue, propertyName);
      }

      return validationResult && setResult;
    }

    protected Boolean Validate<T>(T value, [CallerMemberName] String propertyName = null)
    {
      ArgumentNullException.ThrowIfNull(propertyName);

      // Loops backward so that RemoveAt does not shift entries that have not been checked yet.
      // Earlier errors for this property are cleared even if it has no rules.
      for (Int32 i = this.Errors.Count - 1; i >= 0; i--)
      {
        if (this.Errors[i].First.Equals(propertyName, StringComparison.InvariantCulture))
        {
          this.Errors.RemoveAt(i);
        }
      }

      if (this._ValidationRules?.TryGetValue(propertyName, out var validationRules) ?? false)
      {
        // Every rule is evaluated without stopping at the first failure, so one property can hold
        // several errors at once.
        var resultsWithError = validationRules.Select(rule => rule.Validate(value))
          .Where(result => result.IsValid == false)
          .ToList();

        if (resultsWithError.Count > 0)
        {
          resultsWithError.ForEach(error => this.Errors.Add(Pair.Create(propertyName, error.ErrorContent)));

          return false;
        }
      }

      return true;
    }

    #endregion

    // ---

    #region PROPERTIES

    public Boolean IsInitialized
    {
      get
      {
        // On first read, the value is true unless the concrete type implements a closed form of
        // ILazyInitialization<>. For example, a view model that implements ILazyInitialization<X>
        // starts as not initialized until the setter changes it.
        Boolean returnValue = this._IsInitialized ?? this.GetType()
          .GetInterfaces()
          .All(i => i.IsGenericType == false || i.GetGenericTypeDefinition() != typeof(ILazyInitialization<>));

        this._IsInitialized ??= returnValue;

        return returnValue;
      }
      protected set
      {
        // Raises a notification on the first assignment or when the value changes, and does
        // nothing for a repeated equal value.
        if ((this._IsInitialized.HasValue == false) || (this._IsInitialized.Value != value))
        {
          this._IsInitialized = value;
          this.OnPropertyChanged(nameof(this.IsInitialized));
        }
      }
    }

    #endregion
  }
}
