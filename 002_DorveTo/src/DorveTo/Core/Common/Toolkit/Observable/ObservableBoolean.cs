using System;

namespace DorveTo.Core.Common.Toolkit.Observable
{
    /// <summary>
    /// The value an observable signal carries. Most streams only say that something happened
    /// (Default, Changed); some carry a yes/no answer, and a bool converts to and from it.
    /// </summary>
    internal readonly struct ObservableBoolean : IEquatable<ObservableBoolean>
    {
        private readonly bool _value;

        public ObservableBoolean(bool value)
        {
            _value = value;
        }

        public bool Value => _value;

        /// <summary>
        /// The plain signal, carrying no answer.
        /// </summary>
        public static ObservableBoolean Default => default(ObservableBoolean);

        /// <summary>
        /// The signal that something changed.
        /// </summary>
        public static ObservableBoolean Changed => new ObservableBoolean(true);

        /// <summary>
        /// A stream that gives False once and completes.
        /// </summary>
        public static IObservable<ObservableBoolean> FalseObservable => System.Reactive.Linq.Observable.Return(new ObservableBoolean(false));

        /// <summary>
        /// Maps any value to True, for use as a selector: source.Select(ObservableBoolean.True).
        /// </summary>
        public static ObservableBoolean True<T>(T ignored) => new ObservableBoolean(true);

        public static implicit operator ObservableBoolean(bool value) => new ObservableBoolean(value);

        public static implicit operator bool(ObservableBoolean value) => value._value;

        public bool Equals(ObservableBoolean other) => _value == other._value;

        public override bool Equals(object obj) => obj is ObservableBoolean other && Equals(other);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString();
    }
}
