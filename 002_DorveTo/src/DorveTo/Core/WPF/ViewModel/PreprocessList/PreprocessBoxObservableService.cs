/*
 * Relays user actions on preprocess boxes to listeners through one Rx subject per kind of action.
 * A caller raises an action through the emitter interface with an int id, and that id is pushed to
 * every current subscriber of the matching observable. Subjects keep no history, so a subscriber
 * sees only ids emitted after it subscribed.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace DorveTo.Core.WPF.ViewModel.PreprocessList
{
	class PreprocessBoxObservableService : IPreprocessBoxEmitterService, IPreprocessBoxObservables
	{
		/// <summary>
		/// Each subject is both the sink that an Emit method pushes into and the source behind the
		/// matching observable property set in the constructor.
		/// </summary>
		private readonly Subject<int> _userAcceptedErrorEmitter = new Subject<int>();
		private readonly Subject<int> _userInsertedPreprocessedFileEmitter = new Subject<int>();
		private readonly Subject<int> _userCanceledPreprocessEmitter = new Subject<int>();
		private readonly Subject<int> _userClickedRunPreprocessEmitter = new Subject<int>();
		private readonly Subject<int> _userClickedSettingsForPreprocessEmitter = new Subject<int>();

		public IObservable<int> UserAcceptedErrorObservable { get; }
		public IObservable<int> UserInsertedPreprocessedFileObservable { get; }
		public IObservable<int> UserCanceledPreprocessObservable { get; }
		private IObservable<int> UserClickedRunPreprocessObservable { get; }
		private IObservable<int> UserClickedSettingsForPreprocessObservable { get; }

		public PreprocessBoxObservableService()
		{
			UserAcceptedErrorObservable = _userAcceptedErrorEmitter;
			UserInsertedPreprocessedFileObservable = _userInsertedPreprocessedFileEmitter;
			UserCanceledPreprocessObservable = _userCanceledPreprocessEmitter;
			UserClickedRunPreprocessObservable = _userClickedRunPreprocessEmitter;
			UserClickedSettingsForPreprocessObservable = _userClickedSettingsForPreprocessEmitter;
		}

		/// <summary>
		/// The run and settings streams are private on the class, so they can be reached only
		/// through IPreprocessBoxObservables.
		/// </summary>
		IObservable<int> IPreprocessBoxObservables.UserClickedRunPreprocessObservable => UserClickedRunPreprocessObservable;
		IObservable<int> IPreprocessBoxObservables.UserClickedSettingsForPreprocessObservable => UserClickedSettingsForPreprocessObservable;


		/// <summary>
		/// Emit methods are explicit interface members, so they can be called only through an
		/// IPreprocessBoxEmitterService reference. OnNext runs the subscriber handlers on the
		/// caller's thread before it returns.
		/// </summary>
		void IPreprocessBoxEmitterService.EmitUserAcceptedError(int id)
		{
			_userAcceptedErrorEmitter.OnNext(id);
		}

		void IPreprocessBoxEmitterService.EmitUserInsertedPreprocessedFile(int id)
		{
			_userInsertedPreprocessedFileEmitter.OnNext(id);
		}

		void IPreprocessBoxEmitterService.EmitUserCanceledPreprocess(int id)
		{
			_userCanceledPreprocessEmitter.OnNext(id);
		}

		void IPreprocessBoxEmitterService.EmitUserClickedRunPreprocess(int id)
		{
			_userClickedRunPreprocessEmitter.OnNext(id);
		}

		void IPreprocessBoxEmitterService.EmitUserClickedSettingsForPreprocess(int id)
		{
			_userClickedSettingsForPreprocessEmitter.OnNext(id);
		}


	}
}
