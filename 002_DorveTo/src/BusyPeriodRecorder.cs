/*
 * Records the span of user interaction with the main view and, after a long enough idle gap, hands
 * that span to a date-range runner. Each interaction notification stamps the latest time, and the
 * first time if none is pending, all under one lock. A timer fires at once and then every 14.9
 * minutes. While the preprocessing service reports busy, each tick counts as an interaction, so
 * the idle clock cannot run out. Once more than 30 minutes pass without interaction, the pending
 * span is taken and cleared, and the runner is awaited outside the lock. GetDateRange takes and
 * clears the same span.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.WPF.View.Ribbon;
using DorveTo.Core.WPF.ViewModel.PreprocessList;

internal sealed class BusyPeriodRecorder : IDateRangeSource
{

	private readonly IPreprocessListViewModelService m_preprocessingViewModelService;
	private readonly IDateRangeRunner m_dateRangeRunner;

	private readonly object m_lastInteractionLock = new object();
	private DateTime? m_lastInteractionTime;
	/// <summary>
	/// Start of the pending span. It is set only while null, so it keeps the first interaction
	/// until the span is taken.
	/// </summary>
	private DateTime? m_firstLastInteractionTime;



	public BusyPeriodRecorder(IMainView mainView, IDateRangeRunner dateRangeRunner,
		IPreprocessListViewModelService preprocessingViewModelService)
	{
		this.m_dateRangeRunner = dateRangeRunner;
		this.m_preprocessingViewModelService = preprocessingViewModelService;

		mainView.InteractingWithAppObservable.Subscribe(
			_ =>
			{
				lock (this.m_lastInteractionLock)
				{
					_AppInteractingSubscription();
				}
			});


		// Initiate our periodical task.
		Observable.Timer(TimeSpan.Zero, TimeSpan.FromMinutes(14.9)).Subscribe(
			async _ => await this._PeriodicalTask());
	}



	/// <summary>
	/// Must run while holding m_lastInteractionLock. Both the subscription and _PeriodicalTask call
	/// it inside that lock.
	/// </summary>
	void _AppInteractingSubscription()
	{
		this.m_lastInteractionTime = DateTime.UtcNow;

		if (!this.m_firstLastInteractionTime.HasValue)
			this.m_firstLastInteractionTime = this.m_lastInteractionTime;
	}



	private async Task _PeriodicalTask()
	{
		Tuple<DateTime, DateTime> relevantTimeTuple = null;

		lock (this.m_lastInteractionLock)
		{
			if (this._IsBusyProcessing())
			{
				// Busy time is treated as interaction, so it extends the span and postpones the
				// 30-minute idle check.
				this._AppInteractingSubscription();
			}
			else if (this.m_lastInteractionTime.HasValue && this.m_firstLastInteractionTime.HasValue)
			{
				DateTime storedLastInteractionTime = this.m_lastInteractionTime.Value;
				// Only hand the period on once 30 minutes have passed without any UI interaction.

				DateTime utcNow = DateTime.UtcNow;
				if (utcNow - storedLastInteractionTime > TimeSpan.FromMinutes(30))
					relevantTimeTuple = _GetNextInteractingTimeTuple();
			}
		}

		// The runner is awaited after the lock is released, so new interactions can be recorded
		// while it runs.
		if (relevantTimeTuple != null)
			await this.m_dateRangeRunner.RunAsync(relevantTimeTuple.Item1,
				relevantTimeTuple.Item2);
	}



	private bool _IsBusyProcessing()
	{
		return this.m_preprocessingViewModelService.AppIsInBusyMode || 
			this.m_preprocessingViewModelService.IsBusyPreprocessing;
	}



	Tuple<DateTime, DateTime> IDateRangeSource.GetDateRange()
	{
		return this._GetNextInteractingTimeTuple();
	}



	private Tuple<DateTime, DateTime> _GetNextInteractingTimeTuple()
	{
		Tuple<DateTime, DateTime> timeTuple = null;

		// Monitor locks are reentrant, so this also works when _PeriodicalTask calls in while
		// already holding the lock.
		lock (this.m_lastInteractionLock)
		{
			if (this.m_lastInteractionTime.HasValue && this.m_firstLastInteractionTime.HasValue)
			{
				// A span of 30 seconds or less yields null, yet the times are still cleared below.
				// For example, first 10:00:00 and last 10:00:20 give 20 s, so nothing is returned
				// and the span is dropped.
				if ((this.m_lastInteractionTime.Value - this.m_firstLastInteractionTime.Value).TotalSeconds >
					30.0)
					timeTuple = new Tuple<DateTime, DateTime>(this.m_firstLastInteractionTime.Value,
						this.m_lastInteractionTime.Value);
			}

			// Reset the interaction time.
			this.m_firstLastInteractionTime = null;
			this.m_lastInteractionTime = null;
		}

		return timeTuple;
	}
}
