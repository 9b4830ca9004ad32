/*
 * Routes each AccessPermission value, Owner, Edit or View, to its own abstract hook. Anything
 * else, such as an undefined integer cast, makes it throw ArgumentOutOfRangeException carrying the
 * value.
 */
using System;
using DorveTo.Core.Common.Toolkit.Enum;

namespace DorveTo.Core.Common.Domain.Storage
{
    internal abstract class AccessPermissionVisitor : EnumVisitorBase<AccessPermission>
    {
        /// <summary>
        /// The hooks take no argument and return nothing, so a subclass records its outcome in its
        /// own state.
        /// </summary>
        public void Visit(AccessPermission accessPermission)
        {
            switch (accessPermission)
            {
                case AccessPermission.Owner:
                    VisitOwner();
                    break;
                case AccessPermission.Edit:
                    VisitEdit();
                    break;
                case AccessPermission.View:
                    VisitView();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(
                        nameof(accessPermission),
                        accessPermission,
                        @"Unexpected access permission.");
            }
        }

        protected abstract void VisitOwner();

        protected abstract void VisitEdit();

        protected abstract void VisitView();
    }
}
