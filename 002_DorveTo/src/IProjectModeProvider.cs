/*
 * Streams and current values for project item type and input mode; both current getters are
 * nullable.
 */
using System;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;

internal interface IProjectModeProvider
{
    IObservable<ProjectItemType?> ProjectItemTypeChanges();

    ProjectItemType? CurrentProjectItemType();

    IObservable<InputMode> InputModeChanges();

    InputMode? CurrentInputMode();
}
