/*
 * Shows how many submissions each template received for the search criteria, with a totals footer,
 * and can export the counts as CSV. The whole control hides itself when the criteria hold a
 * reference number. Page_Load resets three counters, and RowCreated adds to them as each data row
 * is created during DataBind in Update. The footer row comes after the data rows, so it can write
 * out the finished totals. A service failure or exception is logged and a generic message is
 * shown.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Solnozo.Administrator.Controls;
using Brevity.StringTemplate;
using Common.Logging;

namespace Solnozo.Administrator
{
    public class SearchTemplateResult : System.Web.UI.UserControl
    {
        /// <summary>
        /// This logger belongs to each instance, unlike the static logger in the instance list.
        /// </summary>
        private ILog log = LogManager.GetLogger(typeof(SearchTemplateResult));
        private SearchCriteria _searchCriteria;
        /// <summary>
        /// These running totals are filled row by row during binding and read back when the footer
        /// row is created.
        /// </summary>
        private int _submittedCount;
        private int _executedCount;
        private int _abortedOrMissingCount;

        protected LinkButton lnkCsv;
        protected GridView gridCountPerTemplate;
        protected Label lblMessage;

        public SearchCriteria SearchCriteria
        {
            get { return _searchCriteria; }
            set { _searchCriteria = value; }
        }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // Resetting here, before Update binds the grid, means the totals count only the rows
            // bound in this request.
            _submittedCount = 0;
            _executedCount = 0;
            _abortedOrMissingCount = 0;
        }

        public void Update()
        {
            try
            {
                // A reference-number search hides the control and makes no service call.
                if (!string.IsNullOrEmpty(this.SearchCriteria.ReferenceNumber))
                {
                    this.Visible = false;
                }
                else
                {

                    // The control is made visible again explicitly, in case an earlier reference
                    // search hid it.
                    this.Visible = true;

                    lblMessage.Text = string.Empty;
                    gridCountPerTemplate.Visible = false;

                    StatisticsService.StatisticsService statsvc = StatServiceFactory.Create();
                    StatisticsService.GetStatInstanceCountRequest request = new StatisticsService.GetStatInstanceCountRequest();
                    request.Credentials = new Administrator.StatisticsService.Credentials();
                    request.Credentials.Username = SessionData.Consumer.Username;
                    request.Credentials.Password = SessionData.Consumer.Password;
                    request.RequestID = Guid.NewGuid().ToString();
                    request.FilterCriteria = this.SearchCriteria.GetFilterCriteria();

                    StatisticsService.GetStatInstanceCountResponse response = statsvc.GetStatInstanceCount(request);

                    if (response.IsSuccess)
                    {
                        gridCountPerTemplate.DataSource = response.SubmittedCountPerTemplate;
                        gridCountPerTemplate.DataBind();
                        gridCountPerTemplate.Visible = true;
                    }
                    else
                    {
                        log.Error("[ERR1=D100] [ERR2=22099] [ERR3=33000] " + response.Message);
                        lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("[ERR1=D100] [ERR2=22099] [ERR3=33000] " + ex.Message, ex);
                lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
            }
        }

        protected void gridCountPerTemplate_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // Only data rows carry a count item; the footer branch below writes the totals
            // instead.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                StatisticsService.StatInstanceCount sic = e.Row.DataItem as StatisticsService.StatInstanceCount;
                if (sic != null)
                {
                    // Executed is submitted minus aborted. For example, 10 submitted and 3 aborted
                    // gives 7.
                    int execcount = sic.SubmittedCount - sic.AbortedCount;

                    _submittedCount += sic.SubmittedCount;
                    _abortedOrMissingCount += sic.AbortedCount;
                    _executedCount += execcount;

                    // Cell 2 is overwritten with the computed executed count.
                    e.Row.Cells[2].Text = execcount.ToString();

                    bool showAborted_Or_Missing = sic.AbortedCount > 0;

                    // Any aborted run in a row marks it as aborted; otherwise it is marked OK.
                    if (showAborted_Or_Missing)
                    {
                        e.Row.CssClass = "instance_aborted";
                    }
                    else
                    {
                        e.Row.CssClass = "instance_ok";
                    }
                }
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                // The footer cells are written in the order executed, aborted/missing, submitted
                // (cells 2, 3 and 4).
                e.Row.Cells[0].Text = "Totalt: ";

                // "n0" formats whole numbers with culture-dependent digit grouping and no
                // decimals, for example 12345 as "12 345" or "12,345".
                e.Row.Cells[2].Text = _executedCount.ToString("n0");
                e.Row.Cells[3].Text = _abortedOrMissingCount.ToString("n0");
                e.Row.Cells[4].Text = _submittedCount.ToString("n0");

            }
        }

        protected void lnkCsv_Click(object sender, EventArgs e)
        {
            StatisticsService.StatisticsService statsvc = StatServiceFactory.Create();
            StatisticsService.GetStatInstanceCountRequest request = new StatisticsService.GetStatInstanceCountRequest();
            request.Credentials = new Administrator.StatisticsService.Credentials();
            request.Credentials.Username = SessionData.Consumer.Username;
            request.Credentials.Password = SessionData.Consumer.Password;
            request.RequestID = Guid.NewGuid().ToString();
            request.FilterCriteria = this.SearchCriteria.GetFilterCriteria();
            StatisticsService.GetStatInstanceCountResponse response = statsvc.GetStatInstanceCount(request);

            if (response.IsSuccess)
            {
                // Angle-bracket template. ExecutedCount is read from the service result itself,
                // not the value the grid computes, and each template line ends with a newline
                // escape.
                string csv = "Skjermdialog;FormID;Mottatt;Overføring avbrutt;Totalt antall utfylt<\\n><template:{template|<template.TemplateName>;<template.TemplateFormID>;<template.ExecutedCount>;<template.AbortedCount>;<template.SubmittedCount><\\n>}>"
                                    .Set("template", response.SubmittedCountPerTemplate)
                                    .Render(Brevity.StringExtensions.Delimiter.AngleBracket);
                //http://stackoverflow.com/questions/10693117/difference-between-response-write-and-response-output-write
                this.Page.Response.Clear();
                // Clearing and buffering let only the CSV go out, and it is sent when the response
                // ends.
                this.Page.Response.Buffer = true;

                // Dokumentet åpnes inline, som en del av siden.
                this.Page.Response.ContentType = @"text/csv";
                // Single-byte Latin-1 encoding for Norwegian letters. Inline disposition names the
                // file "skjermdialoger.csv".
                this.Page.Response.ContentEncoding = Encoding.GetEncoding("iso-8859-1");
                this.Page.Response.AddHeader("content-disposition", string.Format("inline; filename={0}.csv", "skjermdialoger"));

                this.Page.Response.Write(csv);
                // Ends the response so the page's own markup does not follow the CSV.
                this.Page.Response.End();
            }
        }
    }
}
