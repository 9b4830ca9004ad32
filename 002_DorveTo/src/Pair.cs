/*
 * Immutable generic pair whose equality compares both fields with object.Equals. Its hash XORs the
 * two field hashes, and a null field counts as 0.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable CS1591
[ImmutableStruct]
internal partial struct Pair<T0, T1> : global::System.IEquatable<Pair<T0, T1>> {
   public readonly T0 First;
   public readonly T1 Second;
   public Pair(T0 first, T1 second) {
      this.First = first;
      this.Second = second;
   }
   public override int GetHashCode() {
      // Casting to object lets the null check compile for any T; a value-type field is never null
      // here.
      int firstHash = (object) this.First != null ? this.First.GetHashCode() : 0;
      int secondHash = (object) this.Second != null ? this.Second.GetHashCode() : 0;
      // With XOR, swapped pairs of one type such as (3, 5) and (5, 3) get the same hash, and two
      // fields with equal hashes, say both 7, give 0.
      return firstHash ^ secondHash;
   }
   public override bool Equals(object obj) {
      if (!(obj is Pair<T0, T1>)) {
         return false;
      }
      return this.Equals((Pair<T0, T1>) obj);
   }
   public bool Equals(Pair<T0, T1> other) {
      return object.Equals(this.First, other.First) && object.Equals(this.Second, other.Second);
   }
}
#pragma warning restore 108
#pragma warning restore CS1591
