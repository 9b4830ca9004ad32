/*
 * Asynchronous checks that each return a ValidationMessage: one for a name alone, and two for a
 * name with an AccessPermission, one of them against a target. A further call lists permission
 * values with their descriptions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.Common.Toolkit.Validation;

internal interface IAccessPermissionValidator
{
    Task<ValidationMessage> ValidateAccess(string name, AccessPermission permission, string target);

    Task<ValidationMessage> ValidateAccess(string name, AccessPermission permission);

    Task<ValidationMessage> ValidateName(string name);

    Task<IReadOnlyCollection<EnumValueDescription<AccessPermission>>> GetAccessPermissions();
}
