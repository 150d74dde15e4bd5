// Stand-in for the Brevity library's Velocity extensions: $name references replaced by set values.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Brevity.Velocity
{
	public static class VelocityExtensions
	{
		public static VelocityContext Set(this string template, string name, object value)
		{
			return new VelocityContext(template).Set(name, value);
		}

		public class VelocityContext
		{
			private readonly string template;
			private readonly Dictionary<string, object> values = new Dictionary<string, object>();

			public VelocityContext(string template)
			{
				this.template = template;
			}

			public VelocityContext Set(string name, object value)
			{
				values[name] = value;
				return this;
			}

			public static explicit operator string(VelocityContext context)
			{
				// Unset $!name stays as text; Velocity renders it empty.
				return Regex.Replace(context.template, @"\$!?\{?([A-Za-z][A-Za-z0-9_]*)\}?", m =>
					context.values.ContainsKey(m.Groups[1].Value) ? System.Convert.ToString(context.values[m.Groups[1].Value]) : m.Value);
			}
		}
	}
}
