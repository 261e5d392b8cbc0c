// Stand-in for the maker's board library (tools part): settings files, versions and the main
// thread hand-over, written from the application's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;

namespace PritaRel.Tools
{
	public enum DirectoryCategory { Config, DaqReadFile, DaqWriteFile, Script, Firmware }

	public interface ILibSettings
	{
		BoardLibSettings BoardLibSettings { get; }
		string GetLastDirectory(DirectoryCategory x_category);
		void SetLastDirectory(DirectoryCategory x_category, string x_directory);
	}

	public class BoardLibSettings
	{
		public class ConfigurationSettings
		{
			public bool DefaultConfigExtXML = false;
			public bool SkipSanityCheck = false;
		}

		public class BoardIdSettings
		{
			public bool AutoBoardId = true;
		}

		public class SocketSettings
		{
			public int Port = 5025;
		}

		public ConfigurationSettings Configuration = new ConfigurationSettings();
		public BoardIdSettings BoardId = new BoardIdSettings();
		public SocketSettings Socket = new SocketSettings();
	}

	/// <summary>
	/// The settings file is read over the defaults file; it is written back whenever a last
	/// directory changes.
	/// </summary>
	public class Settings<T> : ILibSettings where T : new()
	{
		public T AppSettings = new T();
		public BoardLibSettings BoardLibSettings { get; set; } = new BoardLibSettings();
		public Dictionary<DirectoryCategory, string> LastDirectories = new Dictionary<DirectoryCategory, string>();

		private readonly string m_filename;

		public Settings(string x_filename, string x_defaultsFilename)
		{
			m_filename = x_filename;
			foreach (var i_file in new[] { x_defaultsFilename, x_filename })
			{
				if (File.Exists(i_file)) JsonConvert.PopulateObject(File.ReadAllText(i_file), this);
			}
		}

		public string GetLastDirectory(DirectoryCategory x_category)
		{
			return LastDirectories.TryGetValue(x_category, out var l_dir) ? l_dir : null;
		}

		public void SetLastDirectory(DirectoryCategory x_category, string x_directory)
		{
			LastDirectories[x_category] = x_directory;
			File.WriteAllText(m_filename, JsonConvert.SerializeObject(this, Formatting.Indented));
		}
	}

	public static class Utils
	{
		public class AppAssemblyInfoId
		{
			public string Version;
		}

		public static AppAssemblyInfoId GetAppAssemblyInfo(string x_location)
		{
			return new AppAssemblyInfoId { Version = AssemblyName.GetAssemblyName(x_location).Version.ToString() };
		}

		/// <summary>The out value is the build number of the library's version.</summary>
		public static string GetLibAssemblyVersion(out int x_build)
		{
			var l_version = typeof(Utils).Assembly.GetName().Version;
			x_build = l_version.Build;
			return l_version.ToString();
		}
	}

	/// <summary>
	/// Remembers the thread that created it as the main thread; work from other threads goes
	/// through the invoke action.
	/// </summary>
	public class MainThread
	{
		private readonly Action<Action> m_invoke;
		private readonly Thread m_thread = Thread.CurrentThread;

		public MainThread(Action<Action> x_invoke)
		{
			m_invoke = x_invoke;
		}

		public void RunOnMainThread(Action x_action, bool x_wait = true)
		{
			if (Thread.CurrentThread == m_thread)
			{
				x_action();
				return;
			}
			if (!x_wait)
			{
				m_invoke(x_action);
				return;
			}
			Exception l_error = null;
			using (var l_done = new ManualResetEventSlim())
			{
				m_invoke(() =>
				{
					try { x_action(); }
					catch (Exception x_e) { l_error = x_e; }
					finally { l_done.Set(); }
				});
				l_done.Wait();
			}
			if (l_error != null) throw l_error;
		}
	}

	public class AmplHistoPlot
	{
		public class ChannelsSelection
		{
			public uint[] Channels;
		}
	}
}
