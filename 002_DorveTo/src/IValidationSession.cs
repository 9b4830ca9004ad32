/*
 * Validation session with an observable message and validity, async validation with or without a
 * value, and a commit step.
 */
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Validation;

internal interface IValidationSession
{
    IObservable<string> ObserveMessage();
    IObservable<bool> ObserveIsValid();
    Task<ValidatedResponse> ValidateAsync();
    Task<ValidatedResponse> ValidateAsync(string value);
    Task CommitAsync();
}
