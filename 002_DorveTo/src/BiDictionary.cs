/*
 * Keeps a two-way mapping between T0 and T1 values in a pair of dictionaries, so a pair can be
 * looked up from either side. Add is the only writer and updates both maps. It rejects a value
 * that is already paired with a different partner, using the matching error text as a format
 * string with the offending value as its argument.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

sealed class BiDictionary<T0, T1> {
    private readonly IDictionary<T0, T1> _forward;
    private readonly IDictionary<T1, T0> _reverse;
    private readonly string _t0NotUniqueError;
    private readonly string _t1NotUniqueError;
    public BiDictionary(IEqualityComparer<T0> x, IEqualityComparer<T1> y, string t0NotUniqueError, string t1NotUniqueError) {
        _forward = new Dictionary<T0, T1>(x);
        _reverse = new Dictionary<T1, T0>(y);
        _t0NotUniqueError = t0NotUniqueError;
        _t1NotUniqueError = t1NotUniqueError;
    }
    public void Add(T0 t0, T1 t1) {
        // Both checks run before either map is written, so a rejected pair leaves both maps
        // unchanged.
        if(_forward.TryGetValue(t0, out T1 value) && !value.Equals(t1)) {
            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, _t0NotUniqueError, t0));
        }
        if(_reverse.TryGetValue(t1, out T0 value1) && !value1.Equals(t0)) {
            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, _t1NotUniqueError, t1));
        }
        // Adding the exact same pair twice passes both checks, but Dictionary.Add then throws on
        // the existing key.
        _forward.Add(t0, t1);
        _reverse.Add(t1, t0);
    }
    public bool TryGetByFirst(T0 t0, out T1 t1) {
        return _forward.TryGetValue(t0, out t1);
    }
    public bool TryGetBySecond(T1 t1, out T0 t0) {
        return _reverse.TryGetValue(t1, out t0);
    }
}
