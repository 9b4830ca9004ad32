/*
 * Implements connection control by handing each operation to ResourceLoader. Every method packs
 * this instance into an object array (Initialize adds the six constructor dependencies) and passes
 * it, with a resource stream and a key string, to a reader's InvokeFunction or InvokeAction. The
 * asynchronous operations return whatever Task that call yields. Nested binding classes route a
 * PostSharp interception back to one of the four private step methods. Nested state machines await
 * OnInvokeAsync on an aspect from GridAspectCache and complete their builder with its outcome or
 * exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PostSharp.Aspects;
using PostSharp.Aspects.Internals;

internal sealed class InterceptedService3 : IConnectionControl
{
	/// <summary>
	/// The six dependencies are declared here; the constructor forwards them to Initialize, which
	/// passes them on through ResourceLoader.
	/// </summary>
	private readonly IGuiModeSource guiModeSource;

	private readonly ISessionService sessionService;

	private readonly IDocumentSession documentSession;

	private readonly IFileDialogService fileDialogService;

	private readonly Cache2 cache;

	private readonly IAsyncCommands2 asyncCommands;

	public InterceptedService3(IGuiModeSource guiModeSource, ISessionService sessionService, IDocumentSession documentSession, IFileDialogService fileDialogService, Cache2 cache, IAsyncCommands2 asyncCommands)
	{
		// Construction is delegated entirely to Initialize, so any exception thrown there
		// propagates out of the constructor.
		this.Initialize(guiModeSource, sessionService, documentSession, fileDialogService, cache, asyncCommands);
	}

	System.Threading.Tasks.Task IConnectionControl.DisconnectAsync()
	{
		// The array's single element is this instance, handed over together with the resource
		// stream and the key.
		object[] args = new object[1];
		args[0] = this;
		// The returned object is cast to Task, so a value of another type raises
		// InvalidCastException here, while a null result is returned as null.
		System.Threading.Tasks.Task result = (System.Threading.Tasks.Task)ResourceLoader.CreateReader().InvokeFunction(ResourceLoader.GetResourceStream(), ",9e:L-RR(b", args);
		return result;
	}

	System.Threading.Tasks.Task IConnectionControl.ConnectAsync()
	{
		object[] args = new object[1];
		args[0] = this;
		// Same pattern as DisconnectAsync, with a different key.
		System.Threading.Tasks.Task result = (System.Threading.Tasks.Task)ResourceLoader.CreateReader().InvokeFunction(ResourceLoader.GetResourceStream(), ",9e9h-RQn]", args);
		return result;
	}

	System.Threading.Tasks.Task IConnectionControl.ResetAsync()
	{
		object[] args = new object[1];
		args[0] = this;
		// Same pattern again; only the key string differs between these operations.
		System.Threading.Tasks.Task result = (System.Threading.Tasks.Task)ResourceLoader.CreateReader().InvokeFunction(ResourceLoader.GetResourceStream(), ",9e<0-RR=i", args);
		return result;
	}

	System.Threading.Tasks.Task IConnectionControl.ReconnectAsync()
	{
		object[] args = new object[1];
		args[0] = this;
		System.Threading.Tasks.Task result = (System.Threading.Tasks.Task)ResourceLoader.CreateReader().InvokeFunction(ResourceLoader.GetResourceStream(), ",9e:i-RR:h", args);
		return result;
	}

	/// <summary>
	/// The four private step methods share this pattern and are reached through the binding classes
	/// below.
	/// </summary>
	private System.Threading.Tasks.Task RunFirstStepAsync()
	{
		object[] args = new object[1];
		args[0] = this;
		System.Threading.Tasks.Task result = (System.Threading.Tasks.Task)ResourceLoader.CreateReader().InvokeFunction(ResourceLoader.GetResourceStream(), ",9e:W-RRXr", args);
		return result;
	}

	private System.Threading.Tasks.Task RunSecondStepAsync()
	{
		object[] args = new object[1];
		args[0] = this;
		System.Threading.Tasks.Task result = (System.Threading.Tasks.Task)ResourceLoader.CreateReader().InvokeFunction(ResourceLoader.GetResourceStream(), ",9e9=-RR^t", args);
		return result;
	}

	private System.Threading.Tasks.Task RunThirdStepAsync()
	{
		object[] args = new object[1];
		args[0] = this;
		System.Threading.Tasks.Task result = (System.Threading.Tasks.Task)ResourceLoader.CreateReader().InvokeFunction(ResourceLoader.GetResourceStream(), ",9e;\\-RR^t", args);
		return result;
	}

	private System.Threading.Tasks.Task RunFourthStepAsync()
	{
		object[] args = new object[1];
		args[0] = this;
		System.Threading.Tasks.Task result = (System.Threading.Tasks.Task)ResourceLoader.CreateReader().InvokeFunction(ResourceLoader.GetResourceStream(), ",9e;9-RR[s", args);
		return result;
	}

	/// <summary>
	/// Builds a seven-slot array: this instance at index 0, then the dependencies at indices 1 to 6
	/// in constructor order.
	/// </summary>
	private void Initialize(IGuiModeSource guiModeSource, ISessionService sessionService, IDocumentSession documentSession, IFileDialogService fileDialogService, Cache2 cache, IAsyncCommands2 asyncCommands)
	{
		object[] args = new object[7];
		args[0] = this;
		args[1] = guiModeSource;
		args[2] = sessionService;
		args[3] = documentSession;
		args[4] = fileDialogService;
		args[5] = cache;
		args[6] = asyncCommands;
		// InvokeAction is used here because initialization produces no value.
		ResourceLoader.CreateReader().InvokeAction(ResourceLoader.GetResourceStream(), ",9e;`-RS[:", args);
	}

	/// <summary>
	/// Lets an interception invoke RunFirstStepAsync on the intercepted object; arguments and
	/// userData are ignored.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class FirstStepBinding : AsyncMethodBinding
	{
		/// <summary>
		/// Single shared instance; the class holds no state, so one object serves every call.
		/// </summary>
		public static FirstStepBinding Instance = new FirstStepBinding();

		public override System.Threading.Tasks.Task InvokeAsync(ref object instance, Arguments arguments, object userData)
		{
			// The cast throws InvalidCastException if instance is not an InterceptedService3.
			Task task = ((InterceptedService3)instance).RunFirstStepAsync();
			return task;
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class ThirdStepBinding : AsyncMethodBinding
	{
		/// <summary>
		/// Same shape as FirstStepBinding, routed to RunThirdStepAsync.
		/// </summary>
		public static ThirdStepBinding Instance = new ThirdStepBinding();

		public override System.Threading.Tasks.Task InvokeAsync(ref object instance, Arguments arguments, object userData)
		{
			Task task = ((InterceptedService3)instance).RunThirdStepAsync();
			return task;
		}
	}

	/// <summary>
	/// Drives one awaited call to GridAspectCache.ThirdMetadata.OnInvokeAsync and completes Builder
	/// with its result or exception.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class FirstInterceptStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// 0 means suspended on pendingAwaiter; any other value on entry starts the call; -2 marks
		/// completion.
		/// </summary>
		public int State;

		/// <summary>
		/// Owns the Task handed to the caller; SetResult or SetException completes it.
		/// </summary>
		public AsyncTaskMethodBuilder Builder;

		/// <summary>
		/// Result and Binding are not read by MoveNext.
		/// </summary>
		public object Result;

		/// <summary>
		/// Passed to OnInvokeAsync when the call starts.
		/// </summary>
		public AsyncMethodInterceptionArgsImpl Args;

		public AsyncMethodBinding Binding;

		/// <summary>
		/// Holds the awaiter across a suspension so the resumed MoveNext can finish it.
		/// </summary>
		private TaskAwaiter pendingAwaiter;

		void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
		{
			TaskAwaiter awaiter;
			// Read once, so the branch depends on the state at entry and not on changes made
			// during this call.
			int num = this.State;
			try
			{
				if (num != 0)
				{
					awaiter = GridAspectCache.ThirdMetadata.OnInvokeAsync(this.Args).GetAwaiter();
					// If the task already finished, execution falls through to GetResult without
					// suspending.
					if (!awaiter.IsCompleted)
					{
						// State and awaiter are stored before scheduling, so the continuation sees
						// them even if it runs at once on another thread.
						this.State = 0;
						this.pendingAwaiter = awaiter;
						FirstInterceptStateMachine stateMachine = this;
						// Registers this machine to be resumed when the task completes; MoveNext
						// returns now and runs again later.
						this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					// Resumed: take the stored awaiter and clear the field so it no longer
					// references the finished task.
					awaiter = this.pendingAwaiter;
					this.pendingAwaiter = default(TaskAwaiter);
					this.State = -1;
				}
				// Rethrows any exception from the awaited task, so the catch below passes it to
				// the builder.
				awaiter.GetResult();

				this.State = -2;
			}
			catch (Exception ex)
			{
				// Marks the machine finished before faulting the caller's task.
				this.State = -2;
				this.Builder.SetException(ex);
				return;
			}
			this.State = -2;
			// Completes the caller's task successfully.
			this.Builder.SetResult();
		}

		/// <summary>
		/// Empty because the machine is a class: the builder resumes this same instance, so there
		/// is nothing to record.
		/// </summary>
		void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
		{
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class FourthStepBinding : AsyncMethodBinding
	{
		public static FourthStepBinding Instance = new FourthStepBinding();

		public override System.Threading.Tasks.Task InvokeAsync(ref object instance, Arguments arguments, object userData)
		{
			Task task = ((InterceptedService3)instance).RunFourthStepAsync();
			return task;
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class SecondStepBinding : AsyncMethodBinding
	{
		public static SecondStepBinding Instance = new SecondStepBinding();

		public override System.Threading.Tasks.Task InvokeAsync(ref object instance, Arguments arguments, object userData)
		{
			Task task = ((InterceptedService3)instance).RunSecondStepAsync();
			return task;
		}
	}

	/// <summary>
	/// Same shape as FirstInterceptStateMachine, but awaits GridAspectCache.SecondMetadata.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class SecondInterceptStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Result;

		public AsyncMethodInterceptionArgsImpl Args;

		public AsyncMethodBinding Binding;

		private TaskAwaiter pendingAwaiter;

		void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
		{
			TaskAwaiter awaiter;
			int num = this.State;
			try
			{
				if (num != 0)
				{
					// The aspect call is the only line that differs between the four machines.
					awaiter = GridAspectCache.SecondMetadata.OnInvokeAsync(this.Args).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						this.State = 0;
						this.pendingAwaiter = awaiter;
						SecondInterceptStateMachine stateMachine = this;
						this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = this.pendingAwaiter;
					this.pendingAwaiter = default(TaskAwaiter);
					this.State = -1;
				}
				awaiter.GetResult();

				this.State = -2;
			}
			catch (Exception ex)
			{
				this.State = -2;
				this.Builder.SetException(ex);
				return;
			}
			this.State = -2;
			this.Builder.SetResult();
		}

		void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
		{
		}
	}

	/// <summary>
	/// Same shape, awaiting GridAspectCache.FirstMetadata.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class ThirdInterceptStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Result;

		public AsyncMethodInterceptionArgsImpl Args;

		public AsyncMethodBinding Binding;

		private TaskAwaiter pendingAwaiter;

		void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
		{
			TaskAwaiter awaiter;
			int num = this.State;
			try
			{
				if (num != 0)
				{
					awaiter = GridAspectCache.FirstMetadata.OnInvokeAsync(this.Args).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						this.State = 0;
						this.pendingAwaiter = awaiter;
						ThirdInterceptStateMachine stateMachine = this;
						this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = this.pendingAwaiter;
					this.pendingAwaiter = default(TaskAwaiter);
					this.State = -1;
				}
				awaiter.GetResult();

				this.State = -2;
			}
			catch (Exception ex)
			{
				this.State = -2;
				this.Builder.SetException(ex);
				return;
			}
			this.State = -2;
			this.Builder.SetResult();
		}

		void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
		{
		}
	}

	/// <summary>
	/// Same shape, awaiting GridAspectCache.FourthMetadata.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class FourthInterceptStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Result;

		public AsyncMethodInterceptionArgsImpl Args;

		public AsyncMethodBinding Binding;

		private TaskAwaiter pendingAwaiter;

		void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
		{
			TaskAwaiter awaiter;
			int num = this.State;
			try
			{
				if (num != 0)
				{
					awaiter = GridAspectCache.FourthMetadata.OnInvokeAsync(this.Args).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						this.State = 0;
						this.pendingAwaiter = awaiter;
						FourthInterceptStateMachine stateMachine = this;
						this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = this.pendingAwaiter;
					this.pendingAwaiter = default(TaskAwaiter);
					this.State = -1;
				}
				awaiter.GetResult();

				this.State = -2;
			}
			catch (Exception ex)
			{
				this.State = -2;
				this.Builder.SetException(ex);
				return;
			}
			this.State = -2;
			this.Builder.SetResult();
		}

		void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
		{
		}
	}
}
