// Stand-in for the Nini configuration library (Nini.Config), which no package registry serves here:
// only the members Solnozo.ReceiveData calls. A real reader of INI files: [Section], "key = value",
// comments starting with ';' or '#'.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Nini.Config
{
	public interface IConfig
	{
		string Name { get; }
		bool Contains(string key);
		string Get(string key);
		string Get(string key, string defaultValue);
		string GetString(string key);
		bool GetBoolean(string key, bool defaultValue);
		string[] GetKeys();
	}

	public class AliasText
	{
		private readonly Dictionary<string, bool> booleans = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

		public void AddAlias(string alias, bool value)
		{
			booleans[alias] = value;
		}

		internal bool GetBoolean(string text)
		{
			bool value;
			if (!booleans.TryGetValue(text.Trim(), out value))
				throw new ArgumentException("Alias value not found: " + text + ". Add it to the Alias property.");
			return value;
		}
	}

	public class IniConfig : IConfig
	{
		private readonly IniConfigSource source;
		private readonly List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();

		internal IniConfig(string name, IniConfigSource source)
		{
			Name = name;
			this.source = source;
		}

		public string Name { get; private set; }

		internal void Set(string key, string value)
		{
			values.RemoveAll(pair => pair.Key == key);
			values.Add(new KeyValuePair<string, string>(key, value));
		}

		public bool Contains(string key)
		{
			return Get(key) != null;
		}

		public string Get(string key)
		{
			foreach (KeyValuePair<string, string> pair in values)
				if (string.Equals(pair.Key, key, source.Comparison))
					return pair.Value;
			return null;
		}

		public string Get(string key, string defaultValue)
		{
			return Get(key) ?? defaultValue;
		}

		public string GetString(string key)
		{
			return Get(key);
		}

		public bool GetBoolean(string key, bool defaultValue)
		{
			string text = Get(key);
			return text == null ? defaultValue : source.Alias.GetBoolean(text);
		}

		public string[] GetKeys()
		{
			return values.ConvertAll(pair => pair.Key).ToArray();
		}
	}

	public class ConfigCollection : IEnumerable
	{
		private readonly IniConfigSource source;
		private readonly List<IConfig> configs = new List<IConfig>();

		internal ConfigCollection(IniConfigSource source)
		{
			this.source = source;
		}

		internal void Add(IConfig config)
		{
			configs.Add(config);
		}

		public int Count
		{
			get { return configs.Count; }
		}

		public IConfig this[int index]
		{
			get { return configs[index]; }
		}

		public IConfig this[string name]
		{
			get { return configs.Find(config => string.Equals(config.Name, name, source.Comparison)); }
		}

		public IEnumerator GetEnumerator()
		{
			return configs.GetEnumerator();
		}
	}

	public class IniConfigSource
	{
		public IniConfigSource(string path)
		{
			CaseSensitive = true;
			// This stub's alias table starts empty, so GetBoolean throws for any value, "true"
			// included, until AddAlias is called. Nini's own AliasText starts with true and false
			// already added.
			Alias = new AliasText();
			Configs = new ConfigCollection(this);
			IniConfig section = null;
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line[0] == ';' || line[0] == '#')
					continue;
				if (line[0] == '[')
				{
					if (!line.EndsWith("]"))
						throw new FormatException("Expected ']' at the end of section line: " + line);
					section = new IniConfig(line.Substring(1, line.Length - 2).Trim(), this);
					Configs.Add(section);
					continue;
				}
				int equals = line.IndexOf('=');
				if (section == null || equals < 1)
					throw new FormatException("Expected 'key = value' inside a section: " + line);
				string value = line.Substring(equals + 1).Trim();
				if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"')
					value = value.Substring(1, value.Length - 2);
				section.Set(line.Substring(0, equals).Trim(), value);
			}
		}

		public ConfigCollection Configs { get; private set; }

		public AliasText Alias { get; private set; }

		public bool CaseSensitive { get; set; }

		internal StringComparison Comparison
		{
			get { return CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase; }
		}
	}
}
