// Stand-in for the Brevity library's string extensions (property bag, JSON, delimiters).
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;

namespace Brevity
{
	public static class StringExtensions
	{
		public enum Delimiter { AngleBracket, Dollar }

		public static IDictionary<string, string> ToDictionary(this string text, string keyValueSeparator, string lineSeparator, string commentPrefix)
		{
			var dict = new Dictionary<string, string>();
			foreach (string raw in (text ?? string.Empty).Split(new[] { lineSeparator }, System.StringSplitOptions.None))
			{
				string line = raw.Trim('\r');
				int i = line.IndexOf(keyValueSeparator);
				if (i < 0 || (commentPrefix != null && line.StartsWith(commentPrefix))) continue;
				dict[line.Substring(0, i)] = line.Substring(i + keyValueSeparator.Length);
			}
			return dict;
		}

		public static string ToString(this IDictionary<string, string> dict, string keyValueSeparator, string keyQuote, string valueQuote, string lineSeparator)
		{
			var text = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in dict)
			{
				if (text.Length > 0) text.Append(lineSeparator);
				text.Append(keyQuote).Append(pair.Key).Append(keyQuote).Append(keyValueSeparator).Append(valueQuote).Append(pair.Value).Append(valueQuote);
			}
			return text.ToString();
		}

		public static T FromJson<T>(this string json)
		{
			return new JavaScriptSerializer().Deserialize<T>(json);
		}
	}
}
