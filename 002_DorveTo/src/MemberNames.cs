/*
 * Reads member metadata out of lambda expressions over T: GetMemberName returns the name of the
 * accessed member, and GetPropertyInfo returns the accessed property as a PropertyInfo.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

internal static class MemberNames<T>
{
    public static string GetMemberName<TValue>(Expression<Func<T, TValue>> propertyExpression)
    {
        MemberExpression? expression;

        var lambdaExpression = propertyExpression;
        // When the lambda's declared result type differs from the member's type, for example a
        // value-type property returned as object, the body is a Convert node, so the member access
        // is its operand.
        if (lambdaExpression.Body is UnaryExpression)
        {
            var body = ((UnaryExpression)lambdaExpression.Body).Operand as MemberExpression;
            expression = body;
        }
        else
        {
            var body = lambdaExpression.Body as MemberExpression;
            expression = body;
        }

        // If the body is not a member access, expression is null here and reading Member throws a
        // NullReferenceException.
        return expression!.Member.Name;
    }

    public static PropertyInfo GetPropertyInfo<TValue>(Expression<Func<T, TValue>> propertyExpression)
    {
        Expression lambdaExpression = propertyExpression;
        if (lambdaExpression is LambdaExpression)
        {
            lambdaExpression = ((LambdaExpression)lambdaExpression).Body;
        }

        // Convert nodes are not unwrapped here, so a boxed body reaches the throw, and a field
        // access passes this check but fails the cast to PropertyInfo.
        if (lambdaExpression.NodeType == ExpressionType.MemberAccess)
        {
            return (PropertyInfo)((MemberExpression)lambdaExpression).Member;
        }

        throw new System.InvalidOperationException();
    }
}
