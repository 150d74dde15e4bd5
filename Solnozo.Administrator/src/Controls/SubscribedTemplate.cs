/*
 * Renders one table row per subscribed document template. The row holds a link that opens the
 * template, its form ID, PDF links per supported culture, links to the pages for read-more text,
 * return URL, security level, parameters, field values and publishing dates, and a DifiSign
 * checkbox. CreateChildControls builds the cells from the template list item and category given to
 * the constructor, and takes the consumer, URL settings and module checks from SessionData and
 * ConfigurationSettings. Ticking the checkbox posts back and updates the subscription through the
 * consumer service and in the cached session data set. The culture helpers decide which cultures
 * are allowed, using the subscription's list ahead of the consumer's.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using Common.Logging;

using eDocument.Core.Services;
using eDocument.Core.Services.Service;
using eDocument.Consumer;
using eDocument.Consumer.Service;
using Solnozo.Administrator.Common;

namespace Solnozo.Administrator.Controls
{
	sealed class SubscribedTemplate : TableRow, INamingContainer 
	{
		private static readonly ILog log = LogManager.GetLogger(typeof( SubscribedTemplate ).FullName);
		private eDocumentDataSet.eDocumentTemplateCategoryRow _category;
		private eDocumentTemplateListItem _subscribedTemplate;
        /// <summary>
        /// Field initialisers run before the constructor body, so every new row makes this
        /// CoreService call. The value is split on commas by GetAvailableCulturesOnConsumer.
        /// </summary>
        private string subscribedCulturesOnConsumer = CoreService.Default.GetConsumerContext(SessionData.Consumer.ConsumerID).ConsumerContext.Consumer.AvailableCultures;

		public SubscribedTemplate(eDocumentTemplateListItem subscribedTemplate, eDocumentDataSet.eDocumentTemplateCategoryRow category)
		{
			_subscribedTemplate = subscribedTemplate;
			_category = category;
		}

        /// <summary>
        /// Returns null when the consumer has no cultures or only commas; for example, "," splits
        /// into nothing and gives null instead of an empty list.
        /// </summary>
        private List<string> GetAvailableCulturesOnConsumer()
        {
            List<string> availableCultures = null;
            if (!string.IsNullOrEmpty(subscribedCulturesOnConsumer))
            {
                string[] culturesOnConsumer = subscribedCulturesOnConsumer.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (culturesOnConsumer.Length > 0)
                {
                    availableCultures = new List<string>(culturesOnConsumer);
                }
            }

            return availableCultures;
        }

	    /// <summary>
	    /// Unlike the consumer version, a list of only commas gives an empty list here, which
	    /// IsAvailableCulture treats the same as null.
	    /// </summary>
	    private List<string> GetAvailableCulturesOnSubscription()
        {
            List<string> availableCultures = null;
            string cultures = _subscribedTemplate.AvailableCultures;
            if (!string.IsNullOrEmpty(cultures))
            {
                string[] culturesOnSubscription = cultures.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                availableCultures = new List<string>(culturesOnSubscription);
            }

            return availableCultures;
	    }

        /// <summary>
        /// The subscription's own list is used whenever it is set; only otherwise does the
        /// consumer's list apply. Null from both means no restriction.
        /// </summary>
        public List<string> GetAvailableCultures()
        {
            List<string> availableCultures = null;
            if (!string.IsNullOrEmpty(_subscribedTemplate.AvailableCultures))
            {
                availableCultures = GetAvailableCulturesOnSubscription();
            }
            else
            {
                availableCultures = GetAvailableCulturesOnConsumer();                
            }

            return availableCultures;
        }

        /// <summary>
        /// A null or empty list allows every culture. A neutral culture must be listed by name,
        /// while a specific culture also passes when its parent is listed. Example: with the list
        /// nb, a request for nb-NO passes through its parent nb, and a request for en fails.
        /// </summary>
        internal static bool IsAvailableCulture(List<string> available, CultureInfo requested)
        {
            if (available == null || available.Count == 0) return true;

            if (requested.IsNeutralCulture)
            {
                return available.Contains(requested.Name);
            }

            else return available.Contains(requested.Name) || available.Contains(requested.Parent.Name); 
        }

		protected override void CreateChildControls()
		{
			// A row built with a null template stays empty.
			if (_subscribedTemplate != null)
			{
                //Navn på mal.
                TableCell names = new TableCell();
                HtmlAnchor lnkSubscribedTemplate = new HtmlAnchor();
                lnkSubscribedTemplate.InnerText = _subscribedTemplate.Name;
                // Long format: SolnozoUrl, then Viewer.aspx only if IncludeViewerAspxPart is set,
                // then the consumer and template IDs as query values. Short format: SolnozoUrl
                // followed by the username and the template's short name as path segments.
                if (!ConfigurationSettings.ShortUrlFormat)
                    lnkSubscribedTemplate.HRef = ConfigurationSettings.SolnozoUrl
                        + (ConfigurationSettings.IncludeViewerAspxPart ? "Viewer.aspx" : string.Empty) 
                        + "?SubscriberConsumerID=" + SessionData.Consumer.ConsumerID + "&eDocumentTemplateID=" + _subscribedTemplate.eDocumentTemplateID;
                else
                    lnkSubscribedTemplate.HRef = ConfigurationSettings.SolnozoUrl + SessionData.Consumer.Username + "/" + _subscribedTemplate.ShortName;
                lnkSubscribedTemplate.Target = "_blank";
                lnkSubscribedTemplate.Style.Add("color", "#535252");
                names.Controls.Add(lnkSubscribedTemplate);
                names.Width = Unit.Percentage(35);
                Cells.Add(names);

                //Id i skjemagiver systemet.
                TableCell formIDs = new TableCell();
                if (!string.IsNullOrEmpty(_subscribedTemplate.FormID))
                {
                    Label lblFormID = new Label();
                    lblFormID.Text = _subscribedTemplate.FormID;
                    formIDs.Controls.Add(lblFormID);
                }
                formIDs.Width = Unit.Percentage(10);
                Cells.Add( formIDs );

                //PDF support
                TableCell pdfs = new TableCell();
                // PDF links appear only for templates marked FriendlyPdfPrint. The cell is still
                // added when empty, so the row keeps the same number of cells.
                if (_subscribedTemplate.FriendlyPdfPrint)
                {
                    if (_subscribedTemplate.SupportedCultures != null &&
                        _subscribedTemplate.SupportedCultures.Length > 0)
                    {
                        // One link per supported culture, labelled with the name as CultureInfo
                        // gives it. An unknown culture name makes the CultureInfo constructor
                        // throw.
                        foreach (string supportedCulture in _subscribedTemplate.SupportedCultures)
                        {
                            CultureInfo cultureinfo = new CultureInfo(supportedCulture);
                            HtmlAnchor anchorPDF = new HtmlAnchor();
                            anchorPDF.InnerText = cultureinfo.Name;
                            anchorPDF.HRef = GetPdfUrl(supportedCulture);
                            anchorPDF.Target = "_blank";
                            pdfs.Controls.Add(anchorPDF);
                            pdfs.Controls.Add(new LiteralControl("<br>"));
                        }

                    }
                    else
                    {
                        // When there is no culture list, a single PDF link without a culture
                        // parameter is shown.
                        HtmlAnchor anchorPDF = new HtmlAnchor();
                        anchorPDF.InnerText = "PDF";
                        anchorPDF.HRef = GetPdfUrl(null);
                        anchorPDF.Target = "_blank";
                        pdfs.Controls.Add(anchorPDF);
                    }
                }
                pdfs.Width = Unit.Percentage(8);
                Cells.Add(pdfs);
                
                //Les mer om mal.
                TableCell readMore = new TableCell();
                HtmlAnchor lnkReadMore = new HtmlAnchor();
                lnkReadMore.InnerText = "Les mer";
                // The names are URL-encoded so that spaces and ampersands do not break the query;
                // the IDs are inserted as they are.
                lnkReadMore.HRef = "~/ReadMore.aspx?eDocumentTemplateID=" +
                    _subscribedTemplate.eDocumentTemplateID + "&SubscriptionID=" + _subscribedTemplate.SubscriptionID +
                    "&Name=" + HttpUtility.UrlEncode(_subscribedTemplate.Name) + "&CategoryName=" + HttpUtility.UrlEncode(_category.Name);
                readMore.Controls.Add(lnkReadMore);
                readMore.Width = Unit.Percentage(8);
                Cells.Add(readMore);

                //Retur-Url
                TableCell returnUrls = new TableCell();
                HtmlAnchor lnkReturnUrl = new HtmlAnchor();
                lnkReturnUrl.InnerText = "Retur-Url";
                lnkReturnUrl.HRef = "~/ReturnUrlOnSubscription.aspx?eDocumentTemplateID=" +
                    _subscribedTemplate.eDocumentTemplateID + "&SubscriptionID=" + _subscribedTemplate.SubscriptionID +
                    "&Name=" + HttpUtility.UrlEncode(_subscribedTemplate.Name) + "&CategoryName=" + HttpUtility.UrlEncode(_category.Name);
                returnUrls.Controls.Add(lnkReturnUrl);
                returnUrls.Width = Unit.Percentage(8);
                Cells.Add(returnUrls);

                //SecurityLevel
                TableCell securityLevels = new TableCell();
                HtmlAnchor lnkSecurityLevel = new HtmlAnchor();
                lnkSecurityLevel.InnerText = "Sikkerhetsnivå";
                lnkSecurityLevel.HRef = "~/SecurityLevelOnSubscription.aspx?eDocumentTemplateID=" +
                    _subscribedTemplate.eDocumentTemplateID + "&SubscriptionID=" + _subscribedTemplate.SubscriptionID +
                    "&Name=" + HttpUtility.UrlEncode(_subscribedTemplate.Name) + "&CategoryName=" + HttpUtility.UrlEncode(_category.Name);
                securityLevels.Controls.Add(lnkSecurityLevel);
                securityLevels.Width = Unit.Percentage(8);
                Cells.Add(securityLevels);

                // Difi Signering agreement
                TableCell DifiSigns = new TableCell();
                // AutoPostBack makes a tick post back at once so that lnkDifiSign_Click runs. The
                // checkbox is shown only when the consumer has the DifiSign module; otherwise a
                // "not activated" label takes its place.
                CheckBox checkBoxDifiSign = new CheckBox();
                checkBoxDifiSign.AutoPostBack = true;
                checkBoxDifiSign.Checked = _subscribedTemplate.DifiSign;
                checkBoxDifiSign.CheckedChanged += new EventHandler(lnkDifiSign_Click);

                Label lblDifiSign = new Label();
                lblDifiSign.Text = "Ikke aktivert";

                if (ModulHjelper.HasDifiSignModule(SessionData.Consumer))
                    DifiSigns.Controls.Add(checkBoxDifiSign);
                else
                    DifiSigns.Controls.Add(lblDifiSign);

                DifiSigns.Width = Unit.Percentage(7);

                Cells.Add(DifiSigns);

                //Parametere
                TableCell lnkParams = new TableCell();
                HtmlAnchor lnkSelectXslParams = new HtmlAnchor();
                lnkSelectXslParams.InnerText = "Parametre";
                // Only the subscription ID and the name are passed to the parameters page.
                lnkSelectXslParams.HRef = "~/XslParamsOnSubscription.aspx?SubscriptionID=" +
                    _subscribedTemplate.SubscriptionID + "&Name=" + HttpUtility.UrlEncode(_subscribedTemplate.Name);
                lnkParams.Controls.Add(lnkSelectXslParams);
                lnkParams.Width = Unit.Percentage(8);
                Cells.Add(lnkParams);

                //FeltRelasjoner
                TableCell lnkUseFieldRelation = new TableCell();
                // The field-value link appears whenever IsHasFieldRelationNull is false, whatever
                // the stored value is.
                if (!_subscribedTemplate.IsHasFieldRelationNull)                    
                {
                    HtmlAnchor aUseFieldRelation = new HtmlAnchor();
                    aUseFieldRelation.InnerText = "Feltverdi";
                    aUseFieldRelation.HRef = "~/SelectFieldRelation.aspx?eDocumentTemplateID=" +
                        _subscribedTemplate.eDocumentTemplateID + "&SubscriptionID=" + _subscribedTemplate.SubscriptionID +
                        "&Name=" + HttpUtility.UrlEncode(_subscribedTemplate.Name) + "&CategoryName=" + HttpUtility.UrlEncode(_category.Name);
                    lnkUseFieldRelation.Controls.Add(aUseFieldRelation);
                }

                lnkUseFieldRelation.Width = Unit.Percentage(8);
                Cells.Add(lnkUseFieldRelation);

                //Publiseringsdato
                TableCell lnkStartStop = new TableCell();
                HtmlAnchor lnkStartStopSubscription = new HtmlAnchor();
                lnkStartStopSubscription.InnerText = "Dato";
                lnkStartStopSubscription.HRef = "~/StartStopSubscription.aspx?eDocumentTemplateID=" +
                    _subscribedTemplate.eDocumentTemplateID + "&SubscriptionID=" + _subscribedTemplate.SubscriptionID +
                    "&Name=" + HttpUtility.UrlEncode(_subscribedTemplate.Name) + "&CategoryName=" + HttpUtility.UrlEncode(_category.Name);
                lnkStartStop.Controls.Add(lnkStartStopSubscription);
                lnkStartStop.Width = Unit.Percentage(8);
                Cells.Add(lnkStartStop);
			}
		}

        /// <summary>
        /// Reloads the subscription from the service, sets DifiSign to the checkbox state and saves
        /// it with the consumer's credentials. It then copies the same value into the cached
        /// session data set, so rows rebuilt from that set match what was saved.
        /// </summary>
        private void lnkDifiSign_Click(object sender, EventArgs e)
        {
            var mycheckbox = sender as CheckBox;
            if (mycheckbox == null) return;
            ConsumerService proxy = new ConsumerService();
            eDocumentDataSet.SubscriptionRow sub = proxy.GetSubscription(_subscribedTemplate.SubscriptionID);
            sub.DifiSign = mycheckbox.Checked;
            proxy.UpdateSubscription(SessionData.Consumer.Username, SessionData.Consumer.Password, sub);
            SessionData.CategoriesTemplatesDataSet.SubscribedEDocumentTemplate.FindBySubscriptionID(_subscribedTemplate.SubscriptionID).DifiSign = mycheckbox.Checked;
        }

        /// <summary>
        /// Builds the PDF address for one culture, or with no culture when given null. The long
        /// format uses PdfUrl, or Pdf.aspx when PdfUrl is empty, with the consumer and template IDs
        /// and an optional &amp;culture= value. The short format appends /pdf to the template's
        /// short-name path and adds the culture as the first query value.
        /// </summary>
        private string GetPdfUrl(string supportedCulture)
        {
            if (!ConfigurationSettings.ShortUrlFormat)
                return (string.IsNullOrEmpty(ConfigurationSettings.PdfUrl) ? "Pdf.aspx" : ConfigurationSettings.PdfUrl)
                       + "?SubscriberConsumerID=" + SessionData.Consumer.ConsumerID +
                       "&eDocumentTemplateID=" + _subscribedTemplate.eDocumentTemplateID +
                       (supportedCulture != null ? "&culture=" + supportedCulture : string.Empty);
            else
                return ConfigurationSettings.SolnozoUrl + SessionData.Consumer.Username + "/" +
                        _subscribedTemplate.ShortName + "/pdf" +
                        (supportedCulture != null ? "?culture=" + supportedCulture : string.Empty);
        }
	}
}
