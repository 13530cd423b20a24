/*
 * Identifies a log event by an integer id with an optional name; equality and hashing use only the
 * id, and ToString prefers the name.
 */
using System;


namespace Zenlelio.WELVIREL.UI.Logging
{
	public readonly struct EventId : IEquatable<EventId>
	{
		#region Construction and Destruction

		public EventId(int id, string name = null)
		{
			Id = id;
			Name = name;
		}
		#endregion



		#region Methods

		/// <summary>
		/// Name is ignored, so new EventId(5, "A") equals new EventId(5, "B").
		/// </summary>
		public bool Equals(EventId other)
		{
			return other.Id == Id;
		}

		public override bool Equals(object obj)
		{
			if (obj is EventId d)
				return Equals(d);
			return false;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public override string ToString()
		{
			return Name ?? Id.ToString();
		}

		#endregion

		#region Operators

		public static bool operator ==(EventId left, EventId right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(EventId left, EventId right)
		{
			return !left.Equals(right);
		}

		/// <summary>
		/// Lets callers pass a plain int where an EventId is expected, with no name.
		/// </summary>
		public static implicit operator EventId(int i)
		{
			return new EventId(i);
		}

		#endregion

		#region Properties

		public int Id { get; }

		public string Name { get; }
		#endregion
	}
}
