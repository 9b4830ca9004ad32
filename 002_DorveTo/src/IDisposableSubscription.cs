/*
 * Disposable object that can be attached to a SurveyGrid.
 */
using System;

internal interface IDisposableSubscription : IDisposable
{
	void Attach(SurveyGrid grid);
}
