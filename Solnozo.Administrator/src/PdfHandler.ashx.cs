/*
 * HTTP handler that returns a template as a PDF, using the template ID, subscriber consumer ID and
 * culture from the query string. If the core service reports failure, it writes the error code and
 * message as text.
 */
using System;
using System.Web;

using eDocument.Core;

using eDocument.Core.Services;
using eDocument.Core.Services.Service;

namespace Solnozo.Administrator {

	public class PdfHandler : IHttpHandler {

		public void ProcessRequest (HttpContext context) {

			// A missing or malformed ID throws here, before the service is called.
			Guid eDocumentTemplateID = new Guid(context.Request.QueryString["eDocumentTemplateID"]);
			Guid subscriberConsumerID = new Guid(context.Request.QueryString["SubscriberConsumerID"]);
			string culture = context.Request.QueryString["culture"];

			CoreService coreService = CoreService.Default;
			GetTemplatePdfResponse templatePdfResponse = coreService.GetTemplatePdf(eDocumentTemplateID, subscriberConsumerID, null, culture);
			if (!templatePdfResponse.IsSuccess)
			{
				context.Response.Write( string.Format( "En feil oppstod [ERR={0}] [MSG={1}]",
					templatePdfResponse.ErrorCode,
					templatePdfResponse.Message
					));
			}
			else
			{
				// Name fallback: FormID if it is not blank, otherwise TemplateName if that is not
				// blank, otherwise "skjema". For example, FormID "  " with TemplateName "Søknad"
				// gives "Søknad.pdf".
				string fileName = "skjema";
				if (templatePdfResponse.FormID.Trim().Length > 0)
					fileName = templatePdfResponse.FormID;
				else if (templatePdfResponse.TemplateName.Trim().Length > 0)
					fileName = templatePdfResponse.TemplateName;

				// Removes any output already buffered, so the response contains only the PDF
				// bytes.
				context.Response.Clear();

				context.Response.Buffer = true;
				context.Response.ContentType = "application/pdf";
				// "inline" asks the browser to display the PDF rather than save it.
				context.Response.AddHeader("content-disposition", string.Format("inline; filename={0}.pdf", fileName));
				context.Response.BinaryWrite(templatePdfResponse.PdfBinary);
				context.Response.End();
			}
		}
		public bool IsReusable {
			get {
				// Returning false makes ASP.NET use a new instance for each request.
				return false;
			}
		}
	}
}
