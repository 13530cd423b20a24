#region Using directives

using System;
using System.Runtime.Serialization;
using System.Windows;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions
{
  /// <summary>
  /// Contains helper methods, which allow to throw UI exceptions.
  /// </summary>
  internal static class UIExceptions
  {
    #region Public methods

    /// <summary>
    /// Exception to throw, if the TempatePart does not exists with the suitable type. In case no
    /// <see paramref="alternativeTemplatePartType"/> is provided the TemplatePart is only allowed with the
    /// <see paramref="templatePartType" />.
    /// </summary>
    public static NullReferenceException ThrowUITemplateKeyException(string templatePartName, Type templatePartType, Type alternativeTemplatePartType = null)
    {
      // These helpers build and return the exception. The caller has to throw it. The concrete
      // exception types are private, so callers can catch them only as NullReferenceException or
      // NotSupportedException. The Type arguments are formatted through their ToString.
      if (alternativeTemplatePartType != null)
      {
        // With an alternative type given, the message names both accepted types.
        return new UITemplateKeyException("The template part '{0}' is missing or is not of type '{1}', respectively '{2}'", templatePartName, templatePartType, alternativeTemplatePartType);
      }

      // The part name is passed as a format argument, not as the format itself, so braces in a
      // name do not break string.Format.
      return new UITemplateKeyException("The template part '{0}' is missing or is not of type '{1}'", templatePartName, templatePartType);
    } /* ThrowUITemplateKeyException */

    /// <summary>
    /// Exception to throw, if a <see paramref="property" />, while using the CoerceValueCallback, is readonly.
    /// </summary>
    public static NotSupportedException ThrowUIAccessReadonlyDependencyPropertyException(DependencyProperty property) =>
      new UIAccessReadonlyDependencyPropertyException("The dependency property '{0}' from the NEO ui framework is classified as read-only. Calling the Setter is not supported", property.Name);

    /// <summary>
    /// Exception to throw, if the container type is not supported.
    /// </summary>
    public static NotSupportedException ThrowUINotSupportedContainerTypeException(Type containerType) => 
      new UINotSupportedContainerTypeException($@"Unsupported item container type: {containerType}");

    /// <summary>
    /// Exception to throw, if the NEO ui framework preset a read-only dependency property on initialization.
    /// </summary>
    public static NotSupportedException ThrowUINotSupportedDependencyPropertySetterException(string propertyName) =>
      new UINotSupportedDependencyPropertySetterException($"An attempt to modify read-only property '{propertyName}'.");

    /// <summary>
    /// Exception to throw, if a dependency property or its content type does not support animations.
    /// </summary>
    public static NotSupportedException ThrowUINotSupportedTypeForAnimationException(DependencyProperty property) =>
      new UINotSupportedTypeForAnimationException($"The property '{property.Name}' or its content type is not supported for animation.");

    #endregion

    #region Private classes

    /// <summary>
    /// Exception that is thrown when a template part is not defined or defined with the wrong type.
    /// </summary>
    [Serializable]
    private class UITemplateKeyException: NullReferenceException
    {
      #region Constructor

      /// <summary>
      /// Default constructor
      /// </summary>
      public UITemplateKeyException()
        : base()
      {
      } /* UITemplateKeyException */

      /// <summary>
      /// Overloaded constructor with custom error message
      /// </summary>
      public UITemplateKeyException(string message)
        : base(message)
      {
      } /* UITemplateKeyException */

      /// <summary>
      /// Overloaded constructor with custom error message format
      /// </summary>
      public UITemplateKeyException(string format, params object[] args)
        : base(string.Format(format, args))
      {
      } /* UITemplateKeyException */

      /// <summary>
      /// Overloaded constructor with custom error message and inner exception
      /// </summary>
      public UITemplateKeyException(string message, Exception innerException)
        : base(message, innerException)
      {
      } /* UITemplateKeyException */

      /// <summary>
      /// Overloaded constructor with custom error message format and inner exception
      /// </summary>
      public UITemplateKeyException(string format, Exception innerException, params object[] args)
        : base(string.Format(format, args), innerException)
      {
      } /* UITemplateKeyException */

      /// <summary>
      /// Constructor for serialization purposes
      /// </summary>
      protected UITemplateKeyException(SerializationInfo info, StreamingContext context)
        : base(info, context)
      {
      } /* UITemplateKeyException */

      #endregion
    } /* UITemplateKeyException */

    /// <summary>
    /// Exception that is thrown when a dependency property is read-only and adjusting its value is intended.
    /// </summary>
    [Serializable]
    private class UIAccessReadonlyDependencyPropertyException: NotSupportedException
    {
      #region Constructor

      /// <summary>
      /// Default constructor
      /// </summary>
      public UIAccessReadonlyDependencyPropertyException()
        : base()
      {
      } /* UIAccessReadonlyDependencyPropertyException */

      /// <summary>
      /// Overloaded constructor with custom error message
      /// </summary>
      public UIAccessReadonlyDependencyPropertyException(string message)
        : base(message)
      {
      } /* UIAccessReadonlyDependencyPropertyException */

      /// <summary>
      /// Overloaded constructor with custom error message format
      /// </summary>
      public UIAccessReadonlyDependencyPropertyException(string format, params object[] args)
        : base(string.Format(format, args))
      {
      } /* UIAccessReadonlyDependencyPropertyException */

      /// <summary>
      /// Overloaded constructor with custom error message and inner exception
      /// </summary>
      public UIAccessReadonlyDependencyPropertyException(string message, Exception innerException)
        : base(message, innerException)
      {
      } /* UIAccessReadonlyDependencyPropertyException */

      /// <summary>
      /// Overloaded constructor with custom error message format and inner exception
      /// </summary>
      public UIAccessReadonlyDependencyPropertyException(string format, Exception innerException, params object[] args)
        : base(string.Format(format, args), innerException)
      {
      } /* UIAccessReadonlyDependencyPropertyException */

      /// <summary>
      /// Constructor for serialization purposes
      /// </summary>
      protected UIAccessReadonlyDependencyPropertyException(SerializationInfo info, StreamingContext context)
        : base(info, context)
      {
      } /* UIAccessReadonlyDependencyPropertyException */

      #endregion
    } /* UIAccessReadonlyDependencyPropertyException */

    /// <summary>
    /// Exception that is thrown, when trying to wrap a <see cref="UIElement"/> with an unsupported container.
    /// </summary>
    [Serializable]
    private class UINotSupportedContainerTypeException: NotSupportedException
    {
      #region Constructor

      /// <summary>
      /// Default constructor
      /// </summary>
      public UINotSupportedContainerTypeException()
        : base()
      {
      } /* UINotSupportedContainerTypeException */

      /// <summary>
      /// Overloaded constructor with custom error message
      /// </summary>
      public UINotSupportedContainerTypeException(string message)
        : base(message)
      {
      } /* UINotSupportedContainerTypeException */

      /// <summary>
      /// Overloaded constructor with custom error message format
      /// </summary>
      public UINotSupportedContainerTypeException(string format, params object[] args)
        : base(string.Format(format, args))
      {
      } /* UINotSupportedContainerTypeException */

      /// <summary>
      /// Overloaded constructor with custom error message and inner exception
      /// </summary>
      public UINotSupportedContainerTypeException(string message, Exception innerException)
        : base(message, innerException)
      {
      } /* UINotSupportedContainerTypeException */

      /// <summary>
      /// Overloaded constructor with custom error message format and inner exception
      /// </summary>
      public UINotSupportedContainerTypeException(string format, Exception innerException, params object[] args)
        : base(string.Format(format, args), innerException)
      {
      } /* UINotSupportedContainerTypeException */

      /// <summary>
      /// Constructor for serialization purposes
      /// </summary>
      protected UINotSupportedContainerTypeException(SerializationInfo info, StreamingContext context)
        : base(info, context)
      {
      } /* UINotSupportedContainerTypeException */

      #endregion
    } /* UINotSupportedContainerTypeException */

    /// <summary>
    /// Exception that is thrown, when trying to initialize, change or restore a <see cref="DependencyProperty" />, which has no public
    /// Setter. This is used by the NEO ui framework, all custom dependency properties should have its public setter.
    /// </summary>
    [Serializable]
    private class UINotSupportedDependencyPropertySetterException: NotSupportedException
    {
      #region Constructor

      /// <summary>
      /// Default constructor
      /// </summary>
      public UINotSupportedDependencyPropertySetterException()
        : base()
      {
      } /* UINotSupportedDependencyPropertySetterException */

      /// <summary>
      /// Overloaded constructor with custom error message
      /// </summary>
      public UINotSupportedDependencyPropertySetterException(string message)
        : base(message)
      {
      } /* UINotSupportedDependencyPropertySetterException */

      /// <summary>
      /// Overloaded constructor with custom error message format
      /// </summary>
      public UINotSupportedDependencyPropertySetterException(string format, params object[] args)
        : base(string.Format(format, args))
      {
      } /* UINotSupportedDependencyPropertySetterException */

      /// <summary>
      /// Overloaded constructor with custom error message and inner exception
      /// </summary>
      public UINotSupportedDependencyPropertySetterException(string message, Exception innerException)
        : base(message, innerException)
      {
      } /* UINotSupportedDependencyPropertySetterException */

      /// <summary>
      /// Overloaded constructor with custom error message format and inner exception
      /// </summary>
      public UINotSupportedDependencyPropertySetterException(string format, Exception innerException, params object[] args)
        : base(string.Format(format, args), innerException)
      {
      } /* UINotSupportedDependencyPropertySetterException */

      /// <summary>
      /// Constructor for serialization purposes
      /// </summary>
      protected UINotSupportedDependencyPropertySetterException(SerializationInfo info, StreamingContext context)
        : base(info, context)
      {
      } /* UINotSupportedDependencyPropertySetterException */

      #endregion
    } /* UINotSupportedDependencyPropertySetterException */

    /// <summary>
    /// Exception that is thrown, when trying to animate a <see cref="DependencyProperty" /> or its content type, which does not implement
    /// IAnimatable.
    /// </summary>
    [Serializable]
    private class UINotSupportedTypeForAnimationException: NotSupportedException
    {
      #region Constructor

      /// <summary>
      /// Default constructor
      /// </summary>
      public UINotSupportedTypeForAnimationException()
        : base()
      {
      } /* UINotSupportedTypeForAnimationException */

      /// <summary>
      /// Overloaded constructor with custom error message
      /// </summary>
      public UINotSupportedTypeForAnimationException(string message)
        : base(message)
      {
      } /* UINotSupportedTypeForAnimationException */

      /// <summary>
      /// Overloaded constructor with custom error message format
      /// </summary>
      public UINotSupportedTypeForAnimationException(string format, params object[] args)
        : base(string.Format(format, args))
      {
      } /* UINotSupportedTypeForAnimationException */

      /// <summary>
      /// Overloaded constructor with custom error message and inner exception
      /// </summary>
      public UINotSupportedTypeForAnimationException(string message, Exception innerException)
        : base(message, innerException)
      {
      } /* UINotSupportedTypeForAnimationException */

      /// <summary>
      /// Overloaded constructor with custom error message format and inner exception
      /// </summary>
      public UINotSupportedTypeForAnimationException(string format, Exception innerException, params object[] args)
        : base(string.Format(format, args), innerException)
      {
      } /* UINotSupportedTypeForAnimationException */

      /// <summary>
      /// Constructor for serialization purposes
      /// </summary>
      protected UINotSupportedTypeForAnimationException(SerializationInfo info, StreamingContext context)
        : base(info, context)
      {
      } /* UINotSupportedTypeForAnimationException */

      #endregion
    } /* UINotSupportedTypeForAnimationException */

    #endregion
  } /* UIExceptions */
} /* Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions */
