// Stand-in for the maker's board library (scripting): commands from scripts and the socket run
// on the methods that carry the matching attribute.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using PritaRel.Scripting;
using PritaRel.Tools;

namespace PritaRel.Scripting
{
	[AttributeUsage(AttributeTargets.Method)]
	public class VisibleFromScriptAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class VisibleFromSocketAttribute : Attribute
	{
	}
}

namespace UFE_PritaRel.Scripting
{
	public class UFE_BaseSynchronization
	{
		/// <summary>
		/// Runs "Name arg..." on the public method of that name that carries x_attribute, the
		/// arguments converted to its parameter types; the method's result.
		/// </summary>
		public object Run(string x_command, Type x_attribute)
		{
			var l_words = x_command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			var l_method = GetType().GetMethod(l_words.FirstOrDefault() ?? "");
			if (l_method == null || !l_method.IsDefined(x_attribute, true)) throw new ArgumentException($"Unknown command {l_words.FirstOrDefault()}");
			var l_parameters = l_method.GetParameters();
			if (l_parameters.Length != l_words.Length - 1) throw new ArgumentException($"{l_method.Name} takes {l_parameters.Length} arguments");
			try
			{
				return l_method.Invoke(this, l_parameters.Select((x_parameter, i) => Convert.ChangeType(l_words[i + 1], x_parameter.ParameterType, CultureInfo.InvariantCulture)).ToArray());
			}
			catch (TargetInvocationException x_e)
			{
				throw x_e.InnerException;
			}
		}
	}

	/// <summary>
	/// Answers each line from a TCP client on 127.0.0.1 with OK, the result or ERROR and the
	/// message; the call runs on the main thread.
	/// </summary>
	public class SocketInterface
	{
		private readonly TcpListener m_listener;

		public SocketInterface(UFE_BaseSynchronization x_target, int x_port, MainThread x_mainThread)
		{
			m_listener = new TcpListener(IPAddress.Loopback, x_port);
			m_listener.Start();
			InBackground(() =>
			{
				while (true)
				{
					var l_client = m_listener.AcceptTcpClient();
					InBackground(() =>
					{
						using (l_client)
						using (var l_reader = new StreamReader(l_client.GetStream()))
						using (var l_writer = new StreamWriter(l_client.GetStream()) { AutoFlush = true })
						{
							for (string l_line; (l_line = l_reader.ReadLine()) != null;)
							{
								string l_answer = null;
								x_mainThread.RunOnMainThread(() =>
								{
									try { l_answer = x_target.Run(l_line, typeof(VisibleFromSocketAttribute))?.ToString() ?? "OK"; }
									catch (Exception x_e) { l_answer = "ERROR " + x_e.Message; }
								});
								l_writer.WriteLine(l_answer);
							}
						}
					});
				}
			});
		}

		/// <summary>A stopped listener or a client gone away ends the thread quietly.</summary>
		private static void InBackground(Action x_work)
		{
			new Thread(() =>
			{
				try { x_work(); }
				catch (Exception x_e) when (x_e is IOException || x_e is SocketException || x_e is ObjectDisposedException) { }
			}) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			m_listener.Stop();
		}
	}
}
