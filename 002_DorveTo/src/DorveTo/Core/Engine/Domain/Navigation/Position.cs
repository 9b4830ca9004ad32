using System;

namespace DorveTo.Core.Engine.Domain.Navigation
{
	/// <summary>
	///   <para>
	///     Represents an immutable position of an object by
	///     its location <see cref="Vector32" />
	///     and
	///     its direction <see cref="Quaternion" />.
	///   </para>
	/// </summary>
	[Serializable]
	internal class Position
	{
		/// <summary>
		/// The properties are get-only, so a new Position is needed to move or turn an object; the
		/// comment above calls it immutable, which holds only if both parts are immutable too.
		/// </summary>
		public Position(Vector32 location, Quaternion rotation)
		{
			Location = location;
			Rotation = rotation;
		}

		/// <summary>
		///   Location of this <see cref="Position" />.
		/// </summary>
		public Vector32 Location { get; }

		/// <summary>
		///   Direction of this <see cref="Position" />.
		/// </summary>
		public Quaternion Rotation { get; }
	}
}
