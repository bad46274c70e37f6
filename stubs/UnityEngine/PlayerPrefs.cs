// Stand-in for the Unity engine (UnityEngine): key/value preferences kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		private static string _loadedFrom;

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static bool HasKey(string key)
		{
			return Values().ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values().Remove(key))
			{
				Write();
			}
		}

		public static void DeleteAll()
		{
			Values().Clear();
			Write();
		}

		public static void Save()
		{
			Values();
			Write();
		}

		/// <summary>
		/// Every set writes the whole file at once in this stub, whereas Unity keeps changes in
		/// memory and writes them on Save or when the application quits.
		/// </summary>
		private static void Set(string key, object value)
		{
			Values()[key] = value;
			Write();
		}

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		// Read again whenever the data folder changed (tests point it elsewhere).
		private static Dictionary<string, object> Values()
		{
			string path = FilePath;
			if (_loadedFrom == path)
			{
				return _values;
			}
			_loadedFrom = path;
			_values.Clear();
			if (!File.Exists(path))
			{
				return _values;
			}
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					JsonElement entry = p.Value;
					JsonElement v;
					if (entry.TryGetProperty("int", out v))
					{
						_values[p.Name] = v.GetInt32();
					}
					else if (entry.TryGetProperty("float", out v))
					{
						_values[p.Name] = v.GetSingle();
					}
					else if (entry.TryGetProperty("string", out v))
					{
						_values[p.Name] = v.GetString();
					}
				}
			}
			return _values;
		}

		// Each key is written with its kind: {"key": {"int": 1}}, {"float": 0.5} or {"string": "..."}.
		private static void Write()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
				{
					w.WriteStartObject();
					foreach (KeyValuePair<string, object> kv in _values)
					{
						w.WriteStartObject(kv.Key);
						if (kv.Value is int)
						{
							w.WriteNumber("int", (int)kv.Value);
						}
						else if (kv.Value is float)
						{
							w.WriteNumber("float", (float)kv.Value);
						}
						else
						{
							w.WriteString("string", (string)kv.Value);
						}
						w.WriteEndObject();
					}
					w.WriteEndObject();
				}
				File.WriteAllText(FilePath, Encoding.UTF8.GetString(stream.ToArray()));
			}
		}
	}
}
