/*
 * Pairs a required horizontal coordinate system with an optional vertical one; a missing vertical
 * part means heights are ellipsoidal. Equality is by value over both parts. The object override
 * filters out null, identity and other runtime types before calling the typed Equals. The == and
 * != operators go through object.Equals, so null operands compare without throwing.
 */
using System;

namespace DorveTo.Core.Common.Domain.CoordinateSystem
{
    internal class CompoundCoordinateSystem
    {
        private readonly HorizontalCoordinateSystem _horizontalCs;
        private readonly VerticalCoordinateSystem _verticalCs;

        public CompoundCoordinateSystem(HorizontalCoordinateSystem horizontalCs, VerticalCoordinateSystem verticalCs)
        {
            // A null horizontal system throws ArgumentException, not ArgumentNullException; a null
            // vertical system is accepted.
            _horizontalCs = horizontalCs ?? throw new ArgumentException("Horizontal coordinate system must not be null.");
            _verticalCs = verticalCs;
        }

        public HorizontalCoordinateSystem HorizontalCs => _horizontalCs;

        public VerticalCoordinateSystem VerticalCs => _verticalCs;

        /// <summary>
        /// True exactly when no vertical system was supplied.
        /// </summary>
        public bool HasEllipsoidalHeight => VerticalCs == null;

        public bool Equals(CompoundCoordinateSystem other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Each part is compared with its own type's == operator, so two null verticals count
            // as equal.
            return HorizontalCs == other.HorizontalCs && ((VerticalCs == null && other.VerticalCs == null) || VerticalCs == other.VerticalCs);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((CompoundCoordinateSystem)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the two hashes with multiplier 397, and unchecked lets overflow wrap
                // instead of throwing. A null vertical contributes 0, which stays consistent with
                // Equals.
                return ((HorizontalCs != null ? HorizontalCs.GetHashCode() : 0) * 397) ^ (VerticalCs != null ? VerticalCs.GetHashCode() : 0);
            }
        }

        public static bool operator ==(CompoundCoordinateSystem left, CompoundCoordinateSystem right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(CompoundCoordinateSystem left, CompoundCoordinateSystem right)
        {
            return !Equals(left, right);
        }
    }
}
