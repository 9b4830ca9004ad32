using System.Diagnostics;
using System.Reflection;

namespace DorveTo.Core.Common.Toolkit.Enum
{
    /// <summary>
    /// Base visitor class that verifies that visitor class contains visit methods for
    /// every enum value in debug builds.
    /// </summary>
    /// <typeparam name="TEnum">The type of the enumeration.</typeparam>
    internal abstract class EnumVisitorBase<TEnum> where TEnum : System.Enum
    {
        /// <summary>
        /// Calls to this method are removed from builds that lack the DEBUG symbol, so the check
        /// costs nothing in release builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void VerifyEnumVisitMethods()
        {
            foreach (TEnum enumValue in EnumFacade.GetValues<TEnum>())
            {
                var visitMethodName = string.Format(EnumVisitorMethodNaming.VisitMethodNameFormat, enumValue);
                // This uses the same lookup rules as InvokeMethodOnVisitor, so the check matches
                // what a call at run time would find.
                if (GetType().GetMethod(visitMethodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) == null)
                {
                    throw new System.InvalidOperationException("No Visit" + visitMethodName + "() method in visitor " + GetType().Name);
                }
            }
        }
    }
}
