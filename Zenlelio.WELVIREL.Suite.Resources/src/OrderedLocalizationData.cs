using System;
using System.Globalization;

namespace Zenlelio.WELVIREL.Suite.Resources
{
  /// <summary>
  /// Represents a localization data object where the order is important.
  /// That means that the order property defines the order of the data and can be used for sorting.
  /// </summary>
  public sealed class OrderedLocalizationData : ResourcesLocalizationData, IComparable<OrderedLocalizationData>, IComparable, IEquatable<OrderedLocalizationData>
  {
    /// <summary>
    /// Set only in the constructors and never changed, so an instance keeps its sort position for
    /// its whole lifetime.
    /// </summary>
    private readonly int _Order;

    /// <summary>
    /// Create new instance.
    /// </summary>
    /// <param name="order">The order of the data object.</param>
    /// <param name="textKey">The text to localize.</param>
    public OrderedLocalizationData(int order, LocalizationKey textKey) : base(textKey)
    {
      _Order = order;
    }

    /// <summary>
    /// Create new instance.
    /// </summary>
    /// <param name="order">The order of the data object.</param>
    /// <param name="textFormatKey">The text format to localize.</param>
    /// <param name="textFormatArgsProviders">The text format argument providers to localize.</param>
    public OrderedLocalizationData(int order, LocalizationKey textFormatKey, params Func<CultureInfo, object>[] textFormatArgsProviders) : base(textFormatKey, textFormatArgsProviders)
    {
      _Order = order;
    }

    /// <inheritdoc/>
    public int CompareTo(OrderedLocalizationData obj) => _Order.CompareTo(obj._Order);

    /// <inheritdoc cref="CompareTo(OrderedLocalizationData)"/>
    public int CompareTo(object obj) => CompareTo(obj as OrderedLocalizationData);

    /// <inheritdoc cref="IEquatable{T}.Equals(T)"/>
    public bool Equals(OrderedLocalizationData other) => _Order.Equals(other?._Order) && base.Equals(other);

    /// <inheritdoc/>
    public override bool Equals(object obj) => Equals(obj as OrderedLocalizationData);

    /// <inheritdoc/>
    public override int GetHashCode()
    {
      #pragma warning disable S3249, S3400 // Classes directly extending "Object" should not call "base.GetHashCode()" or "base.ToString()"
      // A constant hash keeps equal objects on equal hashes, whatever the base equality compares.
      // As a result, every instance lands in the same hash bucket.
      return 0;
      #pragma warning restore S3249, S3400 // Classes directly extending "Object" should not call "base.GetHashCode()" or "base.ToString()"
    }

    /// <inheritdoc cref="object.Equals(object, object)"/>
    public static bool operator ==(OrderedLocalizationData left, OrderedLocalizationData right) => Equals(left, right);

    /// <inheritdoc cref="object.Equals(object, object)"/>
    public static bool operator !=(OrderedLocalizationData left, OrderedLocalizationData right) => !Equals(left, right);

    /// <summary>
    /// Determines whether the first <see cref="OrderedLocalizationData"/> specified is less than the second <see cref="OrderedLocalizationData"/> specified.
    /// </summary>
    /// <param name="left">The first object to use.</param>
    /// <param name="right">The second object to use.</param>
    /// <returns>true if the first object is less then the second object; otherwise false.</returns>
    public static bool operator <(OrderedLocalizationData left, OrderedLocalizationData right)
    {
      // A null on either side gives false and does not throw. So with null both < and >= are
      // false, unlike a total order.
      return !ReferenceEquals(left, right) && left is not null && right is not null && left.CompareTo(right) < 0;
    }

    /// <summary>
    /// Determines whether the first <see cref="OrderedLocalizationData"/> specified is greater than the second <see cref="OrderedLocalizationData"/> specified.
    /// </summary>
    /// <param name="left">The first object to use.</param>
    /// <param name="right">The second object to use.</param>
    /// <returns>true if the first object is greater then the second object; otherwise false.</returns>
    public static bool operator >(OrderedLocalizationData left, OrderedLocalizationData right)
    {
      return !ReferenceEquals(left, right) && left is not null && right is not null && left.CompareTo(right) > 0;
    }

    /// <summary>
    /// Determines whether the first <see cref="OrderedLocalizationData"/> specified is less than or equals the second <see cref="OrderedLocalizationData"/> specified.
    /// </summary>
    /// <param name="left">The first object to use.</param>
    /// <param name="right">The second object to use.</param>
    /// <returns>true if the first object is less then or equal the second <see cref="OrderedLocalizationData"/> specified; otherwise false.</returns>
    public static bool operator <=(OrderedLocalizationData left, OrderedLocalizationData right)
    {
      // Two nulls, or the same instance, count as less-or-equal. A single null gives false.
      return ReferenceEquals(left, right) || (left is not null && right is not null && left.CompareTo(right) <= 0);
    }

    /// <summary>
    /// Determines whether the first <see cref="OrderedLocalizationData"/> specified is greater than or equals the second <see cref="OrderedLocalizationData"/> specified.
    /// </summary>
    /// <param name="left">The first object to use.</param>
    /// <param name="right">The second object to use.</param>
    /// <returns>true if the first object is greater then or equal the second object; otherwise false.</returns>
    public static bool operator >=(OrderedLocalizationData left, OrderedLocalizationData right)
    {
      return ReferenceEquals(left, right) || (left is not null && right is not null && left.CompareTo(right) >= 0);
    }
  }
}
