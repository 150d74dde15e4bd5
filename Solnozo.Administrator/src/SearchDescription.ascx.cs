/*
 * Builds a Norwegian sentence that describes the current search criteria and puts it,
 * HTML-encoded, into a label. Set SearchCriteria before calling Update; if it is null, Update
 * leaves the label as it was.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using Antlr4.StringTemplate;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Solnozo.Administrator
{
    public class SearchDescription : System.Web.UI.UserControl
    {
        private SearchCriteria _searchCriteria;

        protected Label lblText;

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
            if (this.SearchCriteria != null)
            {
                // The template uses angle-bracket delimiters. A reference ID replaces the whole
                // status part of the sentence, so the status flags only show when no reference is
                // given.
                Template t = new Template("Viser <if(refid)>søknad med referanseID '<refid>'<else><if(process_ok)>mottatte<if(process_aborted)> og<endif><endif> <if(process_aborted)>avbrutte<endif> søknader<endif> i perioden fra og med <fromdate> til og med <todate> for <if(alltemplates)>alle skjermdialoger<else><templates;separator=\", \"><endif>.", '<', '>');
                string[] templateNames = this.SearchCriteria.SelectedTemplateNames;

                t.Add("refid", this.SearchCriteria.ReferenceNumber);
                t.Add("process_aborted", this.SearchCriteria.Status_AbortedOrMissing);
                t.Add("process_ok", this.SearchCriteria.Status_Sendt);
                // Both dates are read through Nullable.Value, so the filter must have a start and
                // an end date; a missing one throws InvalidOperationException.
                t.Add("fromdate", this.SearchCriteria.GetFilterCriteria().StartDate.Value.ToString("d"));
                // The printed end date is one day before the filter's EndDate, to fit the "til og
                // med" wording. For example, an EndDate on the 11th prints as the 10th.
                t.Add("todate", this.SearchCriteria.GetFilterCriteria().EndDate.Value.AddDays(-1).ToString("d"));
                // A null name array means every screen dialog is included, which renders the "alle
                // skjermdialoger" branch instead of the joined names.
                t.Add("alltemplates", (templateNames == null));
                t.Add("templates", templateNames);

                lblText.Text = HttpUtility.HtmlEncode(t.Render());
            }
        }
    }
}
