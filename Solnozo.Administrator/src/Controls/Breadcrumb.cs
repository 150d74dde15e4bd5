using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Solnozo.Administrator.Common;

namespace Solnozo.Administrator.Controls
{
	/// <summary>
	/// The trail from the main page to the current page, kept in the session under INDEXPAGE.
	/// </summary>
	public class Breadcrumb : Control
	{
		public class Crumb
		{
			public string Text;
			public string Url;

			public Crumb(string text, string url)
			{
				Text = text;
				Url = url;
			}
		}

		private static List<Crumb> Trail
		{
			get
			{
				List<Crumb> trail = (List<Crumb>)HttpContext.Current.Session[SessionKeys.INDEXPAGE];
				if (trail == null)
				{
					trail = new List<Crumb>();
					HttpContext.Current.Session[SessionKeys.INDEXPAGE] = trail;
				}
				return trail;
			}
		}

		public static void Reset()
		{
			Trail.Clear();
		}

		public static void Push(string text)
		{
			Push(text, null);
		}

		/// <summary>
		/// A crumb with the same text already in the trail cuts the trail back to it, so a page
		/// that pushes on every load, or is returned to, keeps one crumb.
		/// </summary>
		public static void Push(string text, string url)
		{
			List<Crumb> trail = Trail;
			int i = trail.FindIndex(delegate(Crumb c) { return c.Text == text; });
			if (i >= 0)
				trail.RemoveRange(i, trail.Count - i);
			trail.Add(new Crumb(text, url));
		}

		/// <summary>
		/// The crumb before the current one; the main page when there is none.
		/// </summary>
		public static Crumb BrowseBack()
		{
			List<Crumb> trail = Trail;
			return trail.Count > 1 ? trail[trail.Count - 2] : new Crumb("Hovedside", PageUrls.MAIN);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<a href=\"" + ResolveUrl(PageUrls.MAIN) + "\">Hovedside</a>");
			List<Crumb> trail = Trail;
			for (int i = 0; i < trail.Count; i++)
			{
				writer.Write(" &gt; ");
				string text = HttpUtility.HtmlEncode(trail[i].Text);
				if (trail[i].Url != null && i < trail.Count - 1)
					writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(ResolveUrl(trail[i].Url)) + "\">" + text + "</a>");
				else
					writer.Write(text);
			}
		}
	}
}
