using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using eDocument.Consumer.Service;

namespace Solnozo.Administrator.Controls
{
	/// <summary>
	/// The main page's table: per category a heading row with its edit links, then one
	/// SubscribedTemplate row per template subscribed in that category. The rows are built at once,
	/// so the links and checkboxes are there when the page raises their postback events.
	/// </summary>
	internal sealed class CategoryList : Table
	{
		private eDocumentDataSet _dataSet;

		public CategoryList(eDocumentDataSet dataSet)
		{
			_dataSet = dataSet;
			foreach (eDocumentDataSet.eDocumentTemplateCategoryRow category in _dataSet.eDocumentTemplateCategory)
			{
				TableRow heading = new TableRow();
				TableCell cell = new TableCell();
				cell.ColumnSpan = 10;
				cell.Controls.Add(new LiteralControl("<h2>" + HttpUtility.HtmlEncode(category.Caption) + "</h2>"));
				cell.Controls.Add(CreateLink("Rediger kategori", "~/EditCategory.aspx", category));
				cell.Controls.Add(new LiteralControl(" | "));
				cell.Controls.Add(CreateLink("Rediger egne linker", "~/EditCategoryLinks.aspx", category));
				heading.Cells.Add(cell);
				Rows.Add(heading);

				foreach (eDocumentDataSet.SubscribedEDocumentTemplateRow template in _dataSet.SubscribedEDocumentTemplate)
				{
					if (template.eDocumentTemplateCategoryID == category.eDocumentTemplateCategoryID)
						Rows.Add(new SubscribedTemplate(new eDocumentTemplateListItem(template), category));
				}
			}
		}

		private LinkButton CreateLink(string text, string page, eDocumentDataSet.eDocumentTemplateCategoryRow category)
		{
			LinkButton link = new LinkButton();
			link.Text = text;
			link.CommandName = page;
			link.CommandArgument = category.eDocumentTemplateCategoryID.ToString();
			link.Command += new CommandEventHandler(Link_Command);
			return link;
		}

		/// <summary>
		/// The edit pages take the category name for their breadcrumb from the session.
		/// </summary>
		private void Link_Command(object sender, CommandEventArgs e)
		{
			Guid categoryID = new Guid((string)e.CommandArgument);
			SessionData.CategoryName = _dataSet.eDocumentTemplateCategory.FindByeDocumentTemplateCategoryID(categoryID).Name;
			Page.Response.Redirect(e.CommandName + "?CategoryID=" + categoryID, false);
		}
	}
}
