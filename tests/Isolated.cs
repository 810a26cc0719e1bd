using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

/// <summary>
/// Runs a test body as a fresh start of the app: the game, the engine stand-in, the host and
/// this test assembly are loaded anew into their own load context, so no static state of an
/// earlier test is left (as after a process restart). Usage:
/// [Fact] public void X() { Isolated.Run(typeof(ThisClass), nameof(XBody)); }
/// static void XBody() { ... }
/// </summary>
public static class Isolated
{
	class Context : AssemblyLoadContext
	{
		public Context() : base(true) { }

		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
		}
	}

	public static void Run(Type testClass, string staticMethod)
	{
		Context context = new Context();
		try
		{
			Assembly tests = context.LoadFromAssemblyPath(testClass.Assembly.Location);
			MethodInfo body = tests.GetType(testClass.FullName).GetMethod(staticMethod, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			body.Invoke(null, null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		finally
		{
			context.Unload();
		}
	}
}
