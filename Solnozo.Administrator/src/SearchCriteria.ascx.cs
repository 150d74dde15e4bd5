/*
 * Collects search filters in a user control: a template list with an "[Alle]" entry at index 0,
 * two status check boxes, a from/to date range and an optional reference number. The list is
 * filled and the labels cleared when child controls are created. Validate checks the dates and the
 * reference number and writes messages to the labels, and btnRefresh_Click raises Updated only
 * after Validate passes. GetFilterCriteria turns the current inputs into a FilterCriteria,
 * recomputing the dates through the same CalculateFromDate and CalculateToDate helpers that
 * Validate uses.
 */
using System;
using Common.Logging;
using eDocument.Core.Services;
using Solnozo.Administrator.Common;
using Solnozo.Administrator.StatisticsService;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Solnozo.Administrator
{

	public class SearchCriteria : System.Web.UI.UserControl
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(SearchCriteria));

		protected ListBox listTemplates;
		protected CheckBoxList cblStatus;
		protected TextBox txtFromDate;
		protected Label lblInvalidFromDate;
		protected TextBox txtToDate;
		protected Label lblInvalidToDate;
		protected TextBox txtReferenceNumber;
		protected Label lblInvalidReferenceNumber;
		protected Button btnRefresh;
		protected Label lblMessage;

		public event EventHandler<EventArgs> Updated;
		private void OnUpdated(EventArgs e) {
			if (Updated != null) { Updated(this, e); }
		}

		/// <summary>
		/// Item 0 of cblStatus drives the Executed flag in GetFilterCriteria, and item 1 drives the
		/// AbortedOrMissing flag.
		/// </summary>
		public bool Status_Sendt {
			get {
				return cblStatus.Items[0].Selected;
			}
		}

		public bool Status_AbortedOrMissing {
			get { return cblStatus.Items[1].Selected; }
		}

		/// <summary>
		/// On the first request, the query value, if any, is copied into the text box, so callers
		/// see it before the user has typed anything. Empty text reads as null.
		/// </summary>
		public string ReferenceNumber {
			get {
				if (!IsPostBack) {
					if (!string.IsNullOrEmpty(Request.QueryString["referenceNumber"])) {
						txtReferenceNumber.Text = Request.QueryString["referenceNumber"];
					}
				}
				return string.IsNullOrEmpty(txtReferenceNumber.Text) ? null : txtReferenceNumber.Text;
			}
		}

		/// <summary>
		/// Index 0 is the "[Alle]" entry. The result is null, meaning no template filter, when
		/// nothing is selected or only index 0 is. Otherwise index 0 is skipped: a selection of 0,
		/// 2 and 3 gives the IDs of items 2 and 3. Each item value must parse as a Guid.
		/// </summary>
		public Guid[] SelectedTemplateIDs {
			get {
				int[] selectedIndices = listTemplates.GetSelectedIndices();

				if (selectedIndices == null || selectedIndices != null && selectedIndices.Length == 0) { return null; }
				if (selectedIndices.Length == 1 && selectedIndices[0] == 0) { return null; }

				List<Guid> templateIDs = new List<Guid>(selectedIndices.Length);
				foreach (int index in selectedIndices) {
					if (index != 0) {
						templateIDs.Add(new Guid(listTemplates.Items[index].Value));
					}
				}
				return templateIDs.ToArray();
			}
		}

		/// <summary>
		/// Same selection rules as SelectedTemplateIDs, but returns the display texts instead of
		/// IDs.
		/// </summary>
		public string[] SelectedTemplateNames {
			get {
				int[] selectedIndices = listTemplates.GetSelectedIndices();

				if (selectedIndices == null || selectedIndices != null && selectedIndices.Length == 0) { return null; }
				if (selectedIndices.Length == 1 && selectedIndices[0] == 0) { return null; }

				List<string> templateNames = new List<string>(selectedIndices.Length);
				foreach (int index in selectedIndices) {
					if (index != 0) {
						templateNames.Add(listTemplates.Items[index].Text);
					}
				}
				return templateNames.ToArray();
			}
		}

		/// <summary>
		/// True only when exactly one item is selected and it is not "[Alle]".
		/// </summary>
		public bool IsSingleSelectedTemplate() {
			return listTemplates.GetSelectedIndices().Length == 1 && listTemplates.GetSelectedIndices()[0] != 0;
		}

		/// <summary>
		/// Skipped entirely when a referenceNumber is in the query string; otherwise only empty
		/// boxes are filled. Since month is the first of the current month, the from date becomes
		/// the first day of the previous month. The to date, one day back from month, becomes the
		/// last day of the previous month. Both use the current culture's short date format.
		/// </summary>
		public void InitDates() {
			if (string.IsNullOrEmpty(Request.QueryString["referenceNumber"])) {
				if (string.IsNullOrEmpty(txtFromDate.Text)) {
					DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
					txtFromDate.Text = month.AddMonths(-1).ToString("d");
				}
				if (string.IsNullOrEmpty(txtToDate.Text)) {
					DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
					txtToDate.Text = month.AddDays(-month.Day).ToString("d");
				}
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Clears the three message labels. On the first request it loads the consumer's templates,
		/// binds them, inserts "[Alle]" with an empty Guid on top and selects it. Rows shows the
		/// templates plus that entry, capped at 10 when there are more than 10 templates: 4
		/// templates give 5 rows, and 12 give 10.
		/// </summary>
		override protected void CreateChildControls() {
			base.CreateChildControls();
			lblInvalidFromDate.Text = string.Empty;
			lblInvalidToDate.Text = string.Empty;
			lblMessage.Text = string.Empty;

			if (!IsPostBack) {
				eDocument.Core.Services.Service.GetTemplatesResponse templateResponse = CoreService.Default.GetTemplates(SessionData.Consumer.ConsumerID);
				if (templateResponse.IsSuccess) {
					if (templateResponse.Templates != null && templateResponse.Templates.Length > 0) {
						listTemplates.DataSource = templateResponse.Templates;
						listTemplates.DataBind();

						var listItem = new ListItem("[Alle]", Guid.Empty.ToString());
						listTemplates.Items.Insert(0, listItem);
						listItem.Selected = true;
						listTemplates.Rows = templateResponse.Templates.Length > 10 ? 10 : templateResponse.Templates.Length + 1;
					}
				} else {
					log.Error(string.Format("Failed to get templates from the edocument server: {0}", templateResponse.Message));
					lblMessage.Text = string.Format("Kunne ikke hente skjermdialoger: {0}", templateResponse.Message);
				}
			}
		}

		/// <summary>
		/// Both dates are computed before either is checked, so each invalid box gets its own
		/// message. Only lblInvalidReferenceNumber is cleared here on success; the date labels are
		/// cleared when child controls are created.
		/// </summary>
		public bool Validate() {
			bool validTo;
			DateTime toDate = CalculateToDate(out validTo);

			bool validFrom;
			DateTime fromDate = CalculateFromDate(out validFrom);

			if (!validTo || !validFrom) {
				return false;
			}
			if (fromDate > toDate) {
				lblInvalidToDate.Text = "Til dato kan ikke være større enn fra dato";
				return false;
			}
			if (toDate > DateTime.Today) {
				lblInvalidToDate.Text = "Til dato kan ikke være større enn dagens dato.";
				return false;
			}
			// When present, the reference number must be exactly six ASCII letters.
			if (!string.IsNullOrEmpty(ReferenceNumber) && !Regex.Match(ReferenceNumber, "^[A-Za-z]{6}$").Success) {
				lblInvalidReferenceNumber.Text = "Referansenummer må bestå av 6 bokstaver.";
				return false;
			}
			
			//Everything was OK
			lblInvalidReferenceNumber.Text = string.Empty;
			return true;
		}

		protected void btnRefresh_Click(object sender, EventArgs e) {
			if (!Validate()) {
				// The error message will be displayed above the criteria-section
				return;
			}

			// Our part of the job done, now make the controls get updated
			OnUpdated(new EventArgs());
		}

		#endregion

		/// <summary>
		/// An empty box gives the fixed minimum date, and a parse failure gives DateTime's default
		/// value with validFrom set to false. A parsed date earlier than the minimum is raised to
		/// it. Parsing follows the current culture.
		/// </summary>
		private DateTime CalculateFromDate(out bool validFrom) {
			validFrom = true;
			DateTime fromDate;
			DateTime min = new DateTime(2008, 1, 1);
			if (!string.IsNullOrEmpty(txtFromDate.Text)) {
				validFrom = DateTime.TryParse(txtFromDate.Text, out fromDate);
				if (!validFrom) {
					lblInvalidFromDate.Text = "Ugyldig format. Oppgis med DD.MM.YYYY";
				} else {
					if (fromDate < min) {
						fromDate = min;
					}
				}
			} else {
				fromDate = min;
			}
			return fromDate;
		}

		/// <summary>
		/// An empty box means today, and a parse failure returns DateTime's default value with
		/// validTo set to false. Unlike the from date, no minimum is applied here.
		/// </summary>
		private DateTime CalculateToDate(out bool validTo) {
			validTo = true;
			DateTime toDate;
			if (!string.IsNullOrEmpty(txtToDate.Text)) {
				validTo = DateTime.TryParse(txtToDate.Text, out toDate);
				if (!validTo) {
					lblInvalidToDate.Text = "Ugyldig format. Oppgis med DD.MM.YYYY";
				}
			} else {
				toDate = DateTime.Today;
			}
			
			return toDate;
		}

		public FilterCriteria GetFilterCriteria() {
			bool validFrom, validTo;
			FilterCriteria filter = new FilterCriteria();
			filter.StartDate = CalculateFromDate(out validFrom);
			// The end date is moved one day past the chosen to date. The validity flags are not
			// checked here; Validate is what rejects bad dates.
			filter.EndDate = CalculateToDate(out validTo).AddDays(1d);
			filter.TemplateID = SelectedTemplateIDs;
			filter.ReferenceNumber = ReferenceNumber;
			// The status flags are OR'ed into the filter. With neither box checked,
			// InstanceProcessStatus keeps its initial value.
			if (Status_Sendt)
				filter.InstanceProcessStatus |= InstanceProcessStatus.Executed;
			if (Status_AbortedOrMissing)
				filter.InstanceProcessStatus |= InstanceProcessStatus.AbortedOrMissing;
			return filter;
		}
	}
}
