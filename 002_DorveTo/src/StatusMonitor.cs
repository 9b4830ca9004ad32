/*
 * Polls an ICameraState each time Refresh is called and pushes true into one Rx subject per
 * matching condition; several subjects can emit in the same call. It also records when an idle
 * state began. TimedTriggers created through DelayedStream fire once that idle time reaches their
 * delay. No emission happens outside Refresh.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Observable;

#pragma warning disable 0067

internal sealed class StatusMonitor : ITimedEventSource, IRefreshable6
{
	private readonly ICameraState cameraState;
	private readonly IMapController mapController;

	private readonly Subject<ObservableBoolean> startedSubject = new Subject<ObservableBoolean>();
	private readonly Subject<ObservableBoolean> stoppedSubject = new Subject<ObservableBoolean>();
	private readonly Subject<ObservableBoolean> pausedSubject = new Subject<ObservableBoolean>();
	private readonly Subject<ObservableBoolean> resumedSubject = new Subject<ObservableBoolean>();
	private readonly Subject<ObservableBoolean> completedSubject = new Subject<ObservableBoolean>();
	private readonly Subject<ObservableBoolean> failedSubject = new Subject<ObservableBoolean>();
	/// <summary>
	/// Time the current idle state began, or null while the camera is not idle or not enabled.
	/// </summary>
	private DateTime? lastUpdated;
	/// <summary>
	/// Filled only by DelayedStream and never cleared, so every trigger created there is checked on
	/// each Refresh.
	/// </summary>
	private List<TimedTrigger> triggers = new List<TimedTrigger>();

	public StatusMonitor(ICameraState touchState, IMapController keyboardState)
	{
		cameraState = touchState;
		mapController = keyboardState;

	}


	public IObservable<ObservableBoolean> StartedStream() => startedSubject;

	public IObservable<ObservableBoolean> StoppedStream() => stoppedSubject;

	public IObservable<ObservableBoolean> PausedStream() => pausedSubject;

	public IObservable<ObservableBoolean> ResumedStream() => resumedSubject;

	public IObservable<ObservableBoolean> CompletedStream() => completedSubject;

	public IObservable<ObservableBoolean> FailedStream() => failedSubject;

	void IRefreshable6.Refresh()
	{
		// 开始指标
		if (cameraState.Contains(InputAction.RotateCamera))
		{
			startedSubject.OnNext(true);
		}

		if (cameraState.Overlaps(InputAction.RotateCamera))
		{
			stoppedSubject.OnNext(true);
		}

		if (cameraState.IsLocked())
		{
			failedSubject.OnNext(true);
		}

		if (cameraState.IsReady())
		{
			completedSubject.OnNext(true);
		}

		if (cameraState.Contains(InputAction.PanCamera))
		{
			pausedSubject.OnNext(true);
		}

		if (cameraState.Overlaps(InputAction.PanCamera))
		{
			resumedSubject.OnNext(true);
		}

		// 其他条件计算
		bool noOtherConditions = cameraState.Intersects(InputAction.RotateCamera) || cameraState.Intersects(InputAction.PanCamera) || cameraState.Intersects(InputAction.ZoomCamera) || cameraState.GetLevel() != 0;
		// 抬起条件
		if (cameraState.GetDirection().GetLength() == 0d && !noOtherConditions)
		{
			// The stamp is taken only on the first idle Refresh, so later calls keep the original
			// start. It stays null while IsEnabled() is false.
			if (!lastUpdated.HasValue)
			{
				if (cameraState.IsEnabled())
					lastUpdated = DateTime.Now;
				else
					lastUpdated = null;
			}
		}
		else
		{
			// Any direction movement, active action or non-zero level resets the idle start.
			lastUpdated = null;
		}

		if (lastUpdated.HasValue)
		{
			TimeSpan timeSpan = DateTime.Now - lastUpdated.Value;
			foreach (TimedTrigger trigger in triggers)
			{
				// The first condition waits out the delay: with a 2 s delay and idle starting at
				// t0, a Refresh at t0+1.5 s skips the trigger and one at t0+2.1 s fires it. The
				// second condition skips a trigger whose last firing is not earlier than the
				// current idle start.
				if (timeSpan >= trigger.GetDelay() && trigger.GetLastTriggered() < lastUpdated.Value)
					trigger.Fire();
			}
		}
	}


	DateTime? ITimedEventSource.GetLastUpdated()
	{
		return lastUpdated;
	}

	/// <summary>
	/// 用于生成抬起条件延迟执行是使用的Observable对象
	/// </summary>
	/// <param name="delay"></param>
	/// <returns></returns>
	IObservable<ObservableBoolean> ITimedEventSource.DelayedStream(TimeSpan delay)
	{
		// Each call creates a separate subject and trigger pair, which emits only when Refresh
		// fires its trigger.
		var source = new Subject<ObservableBoolean>();
		var delayee = new TimedTrigger(source, delay);

		triggers.Add(delayee);
		return source;
	}


}
