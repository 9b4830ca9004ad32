/*
 * Lets a type raise a property-changed notification from a lambda such as x => x.Name instead of a
 * string.
 */
namespace DorveTo.Core.Common.Toolkit.Dependency
{
    using System;
    using System.Linq.Expressions;

    internal static class NotifyPropertyChangedBaseExtensions
    {
        public static void OnPropertyChanged<T, TProperty>(this T observableBase, Expression<Func<T, TProperty>> expression)
            where T : INotifyPropertyChangedWithRaise
        {
            // MemberNames<T>.GetMemberName turns the lambda into the string that the object's own
            // OnPropertyChanged takes.
            observableBase.OnPropertyChanged(MemberNames<T>.GetMemberName(expression));
        }
    }
}
