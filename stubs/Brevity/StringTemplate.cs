// Stand-in for the Brevity library's StringTemplate extensions, rendered with Antlr4.StringTemplate.
using System.Collections.Generic;

namespace Brevity.StringTemplate
{
	public static class StringTemplateExtensions
	{
		public static StringTemplateContext Set(this string template, string name, object value)
		{
			return new StringTemplateContext(template).Set(name, value);
		}

		public class StringTemplateContext
		{
			private readonly string template;
			private readonly Dictionary<string, object> values = new Dictionary<string, object>();

			public StringTemplateContext(string template)
			{
				this.template = template;
			}

			public StringTemplateContext Set(string name, object value)
			{
				values[name] = value;
				return this;
			}

			public string Render(StringExtensions.Delimiter delimiter)
			{
				var t = delimiter == StringExtensions.Delimiter.Dollar
					? new Antlr4.StringTemplate.Template(template, '$', '$')
					: new Antlr4.StringTemplate.Template(template, '<', '>');
				foreach (KeyValuePair<string, object> pair in values) t.Add(pair.Key, pair.Value);
				return t.Render();
			}
		}
	}
}
