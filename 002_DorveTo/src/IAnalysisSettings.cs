/*
 * Asynchronous setters for threshold, mode (given as an Angle), analysis profile and Z-offset
 * method, each paired with an observable stream of that setting's changes.
 */
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;

internal interface IAnalysisSettings
{
	Task SetThreshold(double threshold);

	Task SetMode(Angle angle);

	Task SetProfile(AnalysisProfile profile);

	Task SetOffsetZMethod(OffsetZMethod method);

	IObservable<double> ThresholdChanges();

	IObservable<Angle> ModeChanges();

	IObservable<AnalysisProfile> ProfileChanges();

	IObservable<OffsetZMethod> OffsetZMethodChanges();
}
