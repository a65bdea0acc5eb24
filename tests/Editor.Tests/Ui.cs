/*
 * Runs every test body on one background STA thread that takes actions from a queue, so all
 * WinForms objects live on a single thread across tests. Each caller blocks until its action
 * finishes and then rethrows the action's exception with its stack kept. The MainForm overload
 * wraps a body between Start and Close, which reset the engine and tear down every form and timer.
 * The assembly attribute turns off parallel runs, since the tests share this one thread and the
 * engine. Get, Set and Call reach private members by name.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Editor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Editor.Tests
{
	/// <summary>
	/// Runs test bodies on one UI thread, each with a fresh editor started as the program starts it,
	/// against a reset engine; reaches private members by reflection.
	/// </summary>
	public static class Ui
	{
		private static readonly BlockingCollection<Action> s_Queue = new BlockingCollection<Action>();
		private static Thread s_Thread;
		public static readonly string TempDir = Path.Combine(Path.GetTempPath(), "editor-tests");

		public static void Run(Action action)
		{
			lock(s_Queue)
			{
				// The lock lets only the first caller create and start the thread. The consuming
				// loop then runs for the life of the process.
				if(s_Thread == null)
				{
					Directory.CreateDirectory(TempDir);
					Directory.SetCurrentDirectory(TempDir);
					s_Thread = new Thread(() => { foreach(Action a in s_Queue.GetConsumingEnumerable()) a(); });
					s_Thread.IsBackground = true;
					// The thread uses STA, which WinForms and OLE-based types such as DataObject
					// need.
					s_Thread.SetApartmentState(ApartmentState.STA);
					s_Thread.Start();
				}
			}
			Exception error = null;
			using(ManualResetEventSlim done = new ManualResetEventSlim())
			{
				// The exception is kept so it can be rethrown on the calling thread. `done` is set
				// in finally, so Wait returns even when the action throws.
				s_Queue.Add(() => { try { action(); } catch(Exception e) { error = e; } finally { done.Set(); } });
				done.Wait();
			}
			if(error != null) ExceptionDispatchInfo.Capture(error).Throw();
		}

		public static void Run(Action<MainForm> body)
		{
			Run(() =>
			{
				MainForm main = Start();
				try { body(main); }
				finally { Close(main); }
			});
		}

		public static MainForm Start()
		{
			UIFramework.Reset();
			UIFramework.Update();
			UIFramework.SetWorkingPathForce("");
			MainForm main = new MainForm();
			main.Show();
			// Pumps messages for up to ten seconds, until the form reports Ready and its update
			// timer exists and is running.
			WaitFor(() => main.Ready && Get<Timer>(main, "updateTimer") != null && Get<Timer>(main, "updateTimer").Enabled);
			return main;
		}

		public static void Close(MainForm main)
		{
			// Turns off the save prompt so that closing the form opens no modal dialog. The timers
			// are stopped so they do not tick into the next test.
			Set(main, "m_AskForConfirmSaveAtEnd", false);
			foreach(string timer in new[] { "loadedTimer", "initTimer", "updateWaitTimer", "updateTimer" })
			{
				Timer t = Get<Timer>(main, timer);
				if(t != null) t.Stop();
			}
			if(!main.IsDisposed) main.Close();
			// Copies the open forms into an array first, because disposing a form changes
			// Application.OpenForms.
			foreach(Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
		}

		/// <summary>
		/// Runs the action, closing any modal form that it opens, and returns the closed form's
		/// caption.
		/// </summary>
		public static string Dismissing(Action action)
		{
			string caption = null;
			Timer timer = new Timer();
			timer.Interval = 100;
			// The modal loop keeps handling messages on this thread, so the timer ticks every 100
			// ms while `action` waits. The result is the caption of the last form closed, or null
			// if none was closed.
			timer.Tick += (s, e) =>
			{
				foreach(Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
				{
					caption = f.Text;
					f.Close();
				}
			};
			timer.Start();
			try { action(); }
			finally { timer.Dispose(); }
			return caption;
		}

		public static void Pump(int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			do
			{
				Application.DoEvents();
				Thread.Sleep(5);
			} while(DateTime.Now < end);
		}

		public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while(!condition())
			{
				// The condition is checked before each pump, so a condition that already holds
				// returns at once. Otherwise a TimeoutException is thrown after the deadline.
				if(DateTime.Now > end) throw new TimeoutException("condition not met");
				Application.DoEvents();
				Thread.Sleep(5);
			}
		}

		private static FieldInfo Field(Type type, string name)
		{
			// Walks up the base types, because GetField with NonPublic does not return private
			// fields declared on a base class.
			for(; type != null; type = type.BaseType)
			{
				FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if(f != null) return f;
			}
			throw new MissingFieldException(name);
		}

		public static T Get<T>(object target, string field)
		{
			return (T)Field(target.GetType(), field).GetValue(target);
		}

		public static void Set(object target, string field, object value)
		{
			Field(target.GetType(), field).SetValue(target, value);
		}

		public static object Call(object target, string method, params object[] args)
		{
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				return m.Invoke(target, args);
			}
			catch(TargetInvocationException e)
			{
				// Unwraps the TargetInvocationException so tests see the handler's own exception.
				// The `throw` after it is never reached and only satisfies the compiler.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
