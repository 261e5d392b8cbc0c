// Stand-in for the maker's board library (configuration part): the description of the board's
// arrays and variables, and the tree of values built from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PritaRel.Config
{
	public enum ConfigFileExtension { XML, JSON }

	public class DescTreeRoot
	{
		public string ApplicationTitle;
		public string FirmwareVersion;
		public List<DescTreeArray> Arrays = new List<DescTreeArray>();
	}

	public class DescTreeArray
	{
		public string Name;
		public int FirstChannel;
		/// <summary>A Direct array is sent by SetDirectParameters and gets no tab.</summary>
		public bool Direct;
		public List<DescTreeVar> Vars = new List<DescTreeVar>();
	}

	public class DescTreeVar
	{
		public string Name;
		public int Bits;
		public int Default;
		public int Channels = 1;
		/// <summary>A User var is written to the board as soon as it changes.</summary>
		public bool User;

		public int Max => (1 << Bits) - 1;
	}

	public static class JsonConverter
	{
		public static DescTreeRoot LoadConfigDescTree(string x_filename, bool x_skipSanityCheck)
		{
			var l_desc = JsonConvert.DeserializeObject<DescTreeRoot>(File.ReadAllText(x_filename));
			if (x_skipSanityCheck) return l_desc;
			foreach (var i_array in l_desc.Arrays)
			{
				var l_twice = i_array.Vars.GroupBy(x_var => x_var.Name).FirstOrDefault(x_group => x_group.Count() > 1);
				if (l_twice != null) throw new FormatException($"{i_array.Name}: variable name {l_twice.Key} is used twice");
				foreach (var i_var in i_array.Vars)
				{
					if (i_var.Bits < 1 || i_var.Bits > 16)
						throw new FormatException($"{i_array.Name}.{i_var.Name}: {i_var.Bits} bits is not within 1..16");
					if (i_var.Default < 0 || i_var.Default > i_var.Max)
						throw new FormatException($"{i_array.Name}.{i_var.Name}: default {i_var.Default} is not within 0..{i_var.Max}");
				}
			}
			return l_desc;
		}
	}

	public class DataTreeRoot
	{
		public DescTreeRoot Desc { get; }
		/// <summary>Every array, in the order of the description.</summary>
		public List<DataTreeArray> GuiRoots { get; }
		public event Action<DataTreeVar, object> ValueChanged;

		public DataTreeRoot(DescTreeRoot x_desc)
		{
			Desc = x_desc;
			GuiRoots = x_desc.Arrays.Select(x_array => new DataTreeArray(this, x_array)).ToList();
		}

		internal void RaiseValueChanged(DataTreeVar x_var, object x_previous)
		{
			ValueChanged?.Invoke(x_var, x_previous);
		}

		public void CopyFrom(DataTreeRoot x_other)
		{
			for (var i = 0; i < GuiRoots.Count; i++)
			{
				for (var j = 0; j < GuiRoots[i].Vars.Count; j++) GuiRoots[i].Vars[j].Value = x_other.GuiRoots[i].Vars[j].Value;
			}
		}

		/// <summary>The values of each array by var name, as XML when the file's extension is .xml, else as JSON.</summary>
		public void Save(string x_filename)
		{
			var l_values = new JObject(GuiRoots.Select(x_array => new JProperty(x_array.Name,
				new JObject(x_array.Vars.GroupBy(x_var => x_var.Desc.Name).Select(x_group => new JProperty(x_group.Key, new JArray(x_group.Select(x_var => x_var.Value))))))));
			if (IsXml(x_filename)) JsonConvert.DeserializeXmlNode(l_values.ToString(), "Config", true).Save(x_filename);
			else File.WriteAllText(x_filename, l_values.ToString());
		}

		/// <summary>Throws when the file does not fit the description; meant for a fresh tree.</summary>
		public void Load(string x_filename)
		{
			var l_text = File.ReadAllText(x_filename);
			if (IsXml(x_filename))
			{
				var l_xml = new XmlDocument();
				l_xml.LoadXml(l_text);
				l_text = JsonConvert.SerializeXmlNode(l_xml, Newtonsoft.Json.Formatting.None, true);
			}
			foreach (var i_array in JObject.Parse(l_text).Properties())
			{
				var l_array = GuiRoots.FirstOrDefault(x_array => x_array.Name == i_array.Name) ?? throw new FormatException($"Unknown array {i_array.Name}");
				foreach (var i_var in ((JObject)i_array.Value).Properties())
				{
					var l_vars = l_array.Vars.Where(x_var => x_var.Desc.Name == i_var.Name).ToList();
					var l_values = (i_var.Value as JArray ?? new JArray(i_var.Value)).Select(x_value => (int)x_value).ToList();
					if (l_vars.Count == 0 || l_vars.Count != l_values.Count) throw new FormatException($"{i_array.Name}.{i_var.Name} does not fit the description");
					for (var i = 0; i < l_vars.Count; i++)
					{
						if (l_values[i] < 0 || l_values[i] > l_vars[i].Desc.Max) throw new FormatException($"{i_array.Name}.{i_var.Name}: {l_values[i]} is out of range");
						l_vars[i].Value = l_values[i];
					}
				}
			}
		}

		private static bool IsXml(string x_filename)
		{
			return Path.GetExtension(x_filename).Equals(".xml", StringComparison.OrdinalIgnoreCase);
		}
	}

	public class DataTreeArray
	{
		public DataTreeRoot Root { get; }
		public DescTreeArray Desc { get; }
		public string Name => Desc.Name;
		/// <summary>One entry per value: a var with Channels n gives n of them.</summary>
		public List<DataTreeVar> Vars { get; }

		public DataTreeArray(DataTreeRoot x_root, DescTreeArray x_desc)
		{
			Root = x_root;
			Desc = x_desc;
			Vars = x_desc.Vars.SelectMany(x_var => Enumerable.Range(0, x_var.Channels).Select(x_channel => new DataTreeVar(this, x_var, x_channel))).ToList();
		}
	}

	public class DataTreeVar
	{
		public DataTreeArray Array { get; }
		public DescTreeVar Desc { get; }
		public int Channel { get; }
		private int m_value;

		public DataTreeVar(DataTreeArray x_array, DescTreeVar x_desc, int x_channel)
		{
			Array = x_array;
			Desc = x_desc;
			Channel = x_channel;
			m_value = x_desc.Default;
		}

		public int Value
		{
			get { return m_value; }
			set
			{
				if (value == m_value) return;
				var l_previous = m_value;
				m_value = value;
				Array.Root.RaiseValueChanged(this, l_previous);
			}
		}
	}
}
