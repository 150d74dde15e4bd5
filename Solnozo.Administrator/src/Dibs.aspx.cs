/*
 * Edits the consumer's payment settings, which are kept as one JSON entry under the key "dibs"
 * inside the consumer's text property bag. Page_Load sends users without a session consumer to the
 * login page. On first load only, it parses the bag and fills the merchant id, key and test box
 * from that entry. btnSave_OnClick rebuilds the entry from the form, writes the whole bag back
 * onto the session consumer and saves the consumer through the core service. It then shows either
 * the success label or the failure label with the service's message.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Brevity;
using eDocument.Consumer;
using eDocument.Core.Services;
using Solnozo.Administrator.Controls;
using Brevity.Velocity;
using Service = eDocument.Core.Services.Service;

namespace Solnozo.Administrator
{
    public class Dibs : Page
    {
        protected TextBox txtMerchantId;
        protected RequiredFieldValidator requiredMerchantId;
        protected TextBox txtHmacNøkkel;
        protected RequiredFieldValidator requiredHmac;
        protected CheckBox chkTest;

        protected Button btnSave;
        protected Label lblSuccess;
        protected Label lblFail;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (SessionData.Consumer == null)
            {
                Response.Redirect("~/LogIn.aspx");
                return;
            }

            // On postback the boxes keep what the user typed; reloading here would overwrite the
            // edits before btnSave_OnClick reads them.
            if (IsPostBack)
            {
                return;
            }

            IDictionary<string, string> propertyBag = SessionData.Consumer.PropertyBag.ToDictionary("=", "\n", "#");
            if (propertyBag.ContainsKey("dibs"))
            {
                Dictionary<string, string> dict = propertyBag["dibs"].FromJson<Dictionary<string, string>>();
                if (dict.ContainsKey("MerchantId")) txtMerchantId.Text = dict["MerchantId"];
                if (dict.ContainsKey("HmacKey")) txtHmacNøkkel.Text = dict["HmacKey"];
                // Each field is optional in the stored JSON; a missing key leaves the control at
                // its markup default.
                if (dict.ContainsKey("IsTest")) chkTest.Checked = System.Convert.ToBoolean(dict["IsTest"]);
            }
        }

        protected void btnSave_OnClick(object sender, System.EventArgs e)
        {
            IDictionary<string, string> propertyBag = SessionData.Consumer.PropertyBag.ToDictionary("=", "\n", "#");
            VelocityExtensions.VelocityContext context = "{\"MerchantId\": \"$id\", \"IsTest\": \"$test\", \"HmacKey\": \"$key\"}".Set("id", txtMerchantId.Text.Trim()).Set("test", chkTest.Checked).Set("key", txtHmacNøkkel.Text.Trim());
            // Only the "dibs" entry is replaced; every other key parsed from the bag is written
            // back unchanged below.
            propertyBag["dibs"] = (string)context;

            SessionData.Consumer.PropertyBag = propertyBag.ToString("=", null, null, "\n");

            Service.UpdateConsumerResponse response = CoreService.Default.UpdateConsumer(SessionData.Consumer);
            if (response.IsSuccess)
            {
                lblSuccess.Visible = true;
                lblFail.Visible = false;
            }
            else
            {
                lblSuccess.Visible = false;
                lblFail.Visible = true;
                lblFail.Text = response.Message;
            }
        }
    }
}
