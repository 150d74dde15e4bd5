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
    public class SearchInstanceResult : System.Web.UI.UserControl
    {
        /// <summary>
        /// One logger is shared by every instance of the control.
        /// </summary>
        private static global::Common.Logging.ILog log = LogManager.GetLogger(typeof(SearchInstanceResult));

        private SearchCriteria _searchCriteria;

        protected LinkButton lnkCsv;
        protected GridView gridInstances;
        protected Label lblMessage;

        public SearchCriteria SearchCriteria
        {
            get { return _searchCriteria; }
            set { _searchCriteria = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public void Update()
        {
            try
            {
                // Clears the message and hides the grid first, so either failure path leaves only
                // the error message visible.
                lblMessage.Text = string.Empty;
                gridInstances.Visible = false;

                StatisticsService.StatisticsService statsvc = StatServiceFactory.Create();
                StatisticsService.GetStatInstancesRequest request = new StatisticsService.GetStatInstancesRequest();
                request.Credentials = new Administrator.StatisticsService.Credentials();
                request.Credentials.Username = SessionData.Consumer.Username;
                request.Credentials.Password = SessionData.Consumer.Password;
                // Each service call gets a new random request ID.
                request.RequestID = Guid.NewGuid().ToString();
                request.FilterCriteria = this.SearchCriteria.GetFilterCriteria();

                // Columns are picked by position, so this depends on the column order in the
                // markup. Columns 1 and 2 show only when more than one template is selected.
                DataControlField refid_column = gridInstances.Columns[1];
                DataControlField template_column = gridInstances.Columns[2];

                bool multipleTemplates = !this.SearchCriteria.IsSingleSelectedTemplate();
                refid_column.Visible = multipleTemplates;
                template_column.Visible = multipleTemplates;

                StatisticsService.GetStatInstancesResponse response = statsvc.GetStatInstances(request);

                if (response.IsSuccess)
                {
                    gridInstances.DataSource = response.SubmittedInstance;
                    gridInstances.DataBind();
                    gridInstances.Visible = true;
                }
                else
                {
                    // The service answered but reported failure; its own message goes to the log,
                    // and the user sees a generic text.
                    log.Error("[ERR1=D100] [ERR2=22099] [ERR3=33000] " + response.Message);
                    lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
                }

            }
            catch (Exception ex)
            {
                log.Error("[ERR1=D100] [ERR2=22099] [ERR3=33000] " + ex.Message, ex);
                lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
            }
        }

        protected void gridInstances_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // DataItem is only set while binding. Header and footer rows, and rows rebuilt from
            // view state, have none and keep their default class.
            StatisticsService.StatSubmittedInstance si = e.Row.DataItem as StatisticsService.StatSubmittedInstance;
            if (si != null)
            {
                // Aborted runs take precedence. A row with an aborted count of zero is marked
                // missing only when IsNoProcess is set; otherwise it is marked OK.
                if (si.AbortedProcessCount > 0)
                {
                    e.Row.CssClass = "instance_aborted";
                }
                else if (si.IsNoProcess)
                {
                    e.Row.CssClass = "instance_missing";
                }
                else
                {
                    e.Row.CssClass = "instance_ok";
                }
            }
        }

        protected void lnkCsv_Click(object sender, EventArgs e)
        {
            StatisticsService.StatisticsService statsvc = StatServiceFactory.Create();
            StatisticsService.GetStatInstancesRequest request = new StatisticsService.GetStatInstancesRequest();
            request.Credentials = new Administrator.StatisticsService.Credentials();
            request.Credentials.Username = SessionData.Consumer.Username;
            request.Credentials.Password = SessionData.Consumer.Password;
            request.RequestID = Guid.NewGuid().ToString();
            request.FilterCriteria = this.SearchCriteria.GetFilterCriteria();
            StatisticsService.GetStatInstancesResponse response = statsvc.GetStatInstances(request);

            if (response.IsSuccess)
            {
                // Dollar-delimited template. The template name and form ID columns appear in both
                // the header and every row only when several templates are selected. Each instance
                // line ends with the template's newline escape.
                string csv = "Referansenummer;$if(multipleTemplates)$Skjermdialog;FormID;$endif$Innsendt dato;Prosess kjørt$\\n$$instance:{instance|$instance.ReferenceNumber$;$if(multipleTemplates)$$instance.TemplateName$;$instance.TemplateFormID$;$endif$$instance.SubmittedOn$;$instance.IsProcessExecuted$$\\n$}$"
                                    .Set("instance", response.SubmittedInstance)
                                    .Set("multipleTemplates", !this.SearchCriteria.IsSingleSelectedTemplate())
                                    .Render(Brevity.StringExtensions.Delimiter.Dollar);
                //http://stackoverflow.com/questions/10693117/difference-between-response-write-and-response-output-write
                this.Page.Response.Clear();
                // Clear drops any page output already produced. Buffering holds the CSV until the
                // response ends.
                this.Page.Response.Buffer = true;

                // Dokumentet åpnes inline, som en del av siden.
                this.Page.Response.ContentType = @"text/csv";
                // ISO-8859-1 writes Norwegian letters such as "ø" as single bytes in the file.
                this.Page.Response.ContentEncoding = Encoding.GetEncoding("iso-8859-1");
                this.Page.Response.AddHeader("content-disposition", string.Format("inline; filename={0}.csv", "instanser"));

                this.Page.Response.Write(csv);
                // Response.End stops the page lifecycle, so no page markup is added after the CSV.
                this.Page.Response.End();

            }
        }
    }
}
