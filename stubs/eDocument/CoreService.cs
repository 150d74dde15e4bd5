// Stands in for the eDocument client library's core service and its data types, working on the stand-in server's store.
using System;
using System.Collections.Generic;
using System.Text;
using eDocument.Consumer.Service;
using eDocument.Core.Services.Service;
using eDocument.Server;

namespace eDocument.Core.Services.Service
{
	public class ServiceResponse
	{
		public bool IsSuccess { get; set; }
		public string Message { get; set; }
		public string ErrorCode { get; set; }
	}

	[Serializable]
	public class Consumer
	{
		public Guid ConsumerID { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public string Name { get; set; }
		/// <summary>Comma-separated module names.</summary>
		public string AdditionalModules { get; set; }
		/// <summary>Lines of name=value.</summary>
		public string PropertyBag { get; set; }
		/// <summary>Comma-separated culture names.</summary>
		public string AvailableCultures { get; set; }
	}

	public class ConsumerContext { public Consumer Consumer { get; set; } }
	public class GetConsumerContextResponse : ServiceResponse { public ConsumerContext ConsumerContext { get; set; } }
	public class UpdateConsumerResponse : ServiceResponse { }

	public class GetTemplatePdfResponse : ServiceResponse
	{
		public byte[] PdfBinary { get; set; }
		public string FormID { get; set; }
		public string TemplateName { get; set; }
	}

	public class TemplateInfo
	{
		public Guid eDocumentTemplateID { get; set; }
		public string Name { get; set; }
	}

	public class GetTemplatesResponse : ServiceResponse { public TemplateInfo[] Templates { get; set; } }

	public class Option
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}

	public class XslParam
	{
		public string Name { get; set; }
		public string Caption { get; set; }
		public string Description { get; set; }
		/// <summary>xs:string, xs:integer or xs:boolean.</summary>
		public string Type { get; set; }
		public string Value { get; set; }
		public string DefaultValue { get; set; }
		public string RegEx { get; set; }
		public bool Required { get; set; }
		public bool Hidden { get; set; }
		public Option[] Options { get; set; }
	}

	public class GetXslParamsResponse : ServiceResponse { public XslParam[] Params { get; set; } }
	public class SetXslParamsResponse : ServiceResponse { }
	public class ResetXslParamsResponse : ServiceResponse { }
}

namespace eDocument.Core.Services
{
	public class CoreService
	{
		public static readonly CoreService Default = new CoreService();

		public GetConsumerContextResponse GetConsumerContext(Guid consumerID)
		{
			return Store.Read(ds =>
			{
				GetConsumerContextResponse r = new GetConsumerContextResponse();
				eDocumentDataSet.ConsumerRow c = ds.Consumer.FindByConsumerID(consumerID);
				if (c == null) return Fail(r, "Fant ikke kunden " + consumerID);
				r.ConsumerContext = new ConsumerContext();
				r.ConsumerContext.Consumer = new Service.Consumer();
				r.ConsumerContext.Consumer.ConsumerID = c.ConsumerID;
				r.ConsumerContext.Consumer.Username = c.Username;
				r.ConsumerContext.Consumer.Password = c.Password;
				r.ConsumerContext.Consumer.Name = c.Name;
				r.ConsumerContext.Consumer.AdditionalModules = c.IsAdditionalModulesNull() ? null : c.AdditionalModules;
				r.ConsumerContext.Consumer.PropertyBag = c.IsPropertyBagNull() ? null : c.PropertyBag;
				r.ConsumerContext.Consumer.AvailableCultures = c.IsAvailableCulturesNull() ? null : c.AvailableCultures;
				r.IsSuccess = true;
				return r;
			});
		}

		/// <summary>Stores the consumer's property bag.</summary>
		public UpdateConsumerResponse UpdateConsumer(Service.Consumer consumer)
		{
			UpdateConsumerResponse r = new UpdateConsumerResponse();
			Store.Write(ds =>
			{
				eDocumentDataSet.ConsumerRow c = ds.Consumer.FindByConsumerID(consumer.ConsumerID);
				if (c == null) { Fail(r, "Fant ikke kunden " + consumer.ConsumerID); return; }
				if (consumer.PropertyBag == null) c.SetPropertyBagNull(); else c.PropertyBag = consumer.PropertyBag;
				r.IsSuccess = true;
			});
			return r;
		}

		/// <summary>The renderer is not rebuilt: a one-page PDF that names the template.</summary>
		public GetTemplatePdfResponse GetTemplatePdf(Guid eDocumentTemplateID, Guid subscriberConsumerID, string xmlData, string culture)
		{
			return Store.Read(ds =>
			{
				GetTemplatePdfResponse r = new GetTemplatePdfResponse();
				eDocumentDataSet.eDocumentTemplateRow t = ds.eDocumentTemplate.FindByeDocumentTemplateID(eDocumentTemplateID);
				if (t == null || Store.SubscriptionOf(ds, subscriberConsumerID, eDocumentTemplateID) == null)
				{
					r.ErrorCode = "404";
					return Fail(r, "Kunden abonnerer ikke på malen " + eDocumentTemplateID);
				}
				r.TemplateName = t.Name;
				r.FormID = t.IsFormIDNull() ? string.Empty : t.FormID;
				r.PdfBinary = Pdf(t.Name + (string.IsNullOrEmpty(culture) ? string.Empty : " (" + culture + ")"));
				r.IsSuccess = true;
				return r;
			});
		}

		/// <summary>The templates the consumer subscribes to, by name.</summary>
		public GetTemplatesResponse GetTemplates(Guid consumerID)
		{
			return Store.Read(ds =>
			{
				SortedDictionary<string, TemplateInfo> list = new SortedDictionary<string, TemplateInfo>();
				foreach (eDocumentDataSet.SubscriptionRow s in ds.Subscription)
				{
					if (s.ConsumerID != consumerID) continue;
					eDocumentDataSet.eDocumentTemplateRow t = ds.eDocumentTemplate.FindByeDocumentTemplateID(s.eDocumentTemplateID);
					TemplateInfo i = new TemplateInfo();
					i.eDocumentTemplateID = t.eDocumentTemplateID;
					i.Name = t.Name;
					list[t.Name + t.eDocumentTemplateID] = i;
				}
				GetTemplatesResponse r = new GetTemplatesResponse();
				r.Templates = new TemplateInfo[list.Count];
				list.Values.CopyTo(r.Templates, 0);
				r.IsSuccess = true;
				return r;
			});
		}

		/// <summary>The template's parameters with the subscription's values (null where none is set).</summary>
		public GetXslParamsResponse GetXslParams(Guid subscriptionID, Guid consumerID)
		{
			return Store.Read(ds =>
			{
				GetXslParamsResponse r = new GetXslParamsResponse();
				eDocumentDataSet.SubscriptionRow s = ds.Subscription.FindBySubscriptionID(subscriptionID);
				if (s == null || s.ConsumerID != consumerID) return Fail(r, "Fant ikke abonnementet " + subscriptionID);
				List<XslParam> list = new List<XslParam>();
				foreach (eDocumentDataSet.XslParamRow p in ds.XslParam)
				{
					if (p.eDocumentTemplateID != s.eDocumentTemplateID) continue;
					XslParam x = new XslParam();
					x.Name = p.Name;
					x.Caption = p.Caption;
					x.Description = p.IsDescriptionNull() ? null : p.Description;
					x.Type = p.IsTypeNull() ? "xs:string" : p.Type;
					x.DefaultValue = p.IsDefaultValueNull() ? null : p.DefaultValue;
					x.RegEx = p.IsRegExNull() ? null : p.RegEx;
					x.Required = p.Required;
					x.Hidden = p.Hidden;
					if (!p.IsOptionsNull())
					{
						List<Option> options = new List<Option>();
						foreach (string o in p.Options.Split(';'))
						{
							Option option = new Option();
							option.Name = o.Substring(0, o.IndexOf('='));
							option.Value = o.Substring(o.IndexOf('=') + 1);
							options.Add(option);
						}
						x.Options = options.ToArray();
					}
					eDocumentDataSet.XslParamValueRow v = Store.XslValue(ds, subscriptionID, p.Name);
					x.Value = v == null || v.IsValueNull() ? null : v.Value;
					list.Add(x);
				}
				r.Params = list.ToArray();
				r.IsSuccess = true;
				return r;
			});
		}

		public SetXslParamsResponse SetXslParams(Guid subscriptionID, XslParam[] parameters, Guid consumerID)
		{
			SetXslParamsResponse r = new SetXslParamsResponse();
			Store.Write(ds =>
			{
				eDocumentDataSet.SubscriptionRow s = ds.Subscription.FindBySubscriptionID(subscriptionID);
				if (s == null || s.ConsumerID != consumerID) { Fail(r, "Fant ikke abonnementet " + subscriptionID); return; }
				foreach (XslParam p in parameters)
					if (Store.Rows<eDocumentDataSet.XslParamRow>(ds.XslParam, x => x.eDocumentTemplateID == s.eDocumentTemplateID && x.Name == p.Name).Count == 0)
					{
						Fail(r, "Malen har ingen parameter " + p.Name);
						return;
					}
				foreach (XslParam p in parameters)
				{
					eDocumentDataSet.XslParamValueRow v = Store.XslValue(ds, subscriptionID, p.Name);
					if (v == null) v = ds.XslParamValue.AddXslParamValueRow(subscriptionID, p.Name, null);
					if (p.Value == null) v.SetValueNull(); else v.Value = p.Value;
				}
				r.IsSuccess = true;
			});
			return r;
		}

		/// <summary>Drops the subscription's values, so the template's defaults apply again.</summary>
		public ResetXslParamsResponse ResetXslParams(Guid subscriptionID, Guid consumerID)
		{
			ResetXslParamsResponse r = new ResetXslParamsResponse();
			Store.Write(ds =>
			{
				eDocumentDataSet.SubscriptionRow s = ds.Subscription.FindBySubscriptionID(subscriptionID);
				if (s == null || s.ConsumerID != consumerID) { Fail(r, "Fant ikke abonnementet " + subscriptionID); return; }
				foreach (eDocumentDataSet.XslParamValueRow v in Store.Rows<eDocumentDataSet.XslParamValueRow>(ds.XslParamValue, x => x.SubscriptionID == subscriptionID))
					v.Delete();
				r.IsSuccess = true;
			});
			return r;
		}

		static T Fail<T>(T response, string message) where T : ServiceResponse
		{
			response.IsSuccess = false;
			response.Message = message;
			return response;
		}

		static byte[] Pdf(string text)
		{
			string content = "BT /F1 18 Tf 72 770 Td (" + text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj ET";
			string[] objects = {
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
				"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
				"<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream" };
			StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
			List<int> offsets = new List<int>();
			for (int i = 0; i < objects.Length; i++)
			{
				offsets.Add(pdf.Length);
				pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
			}
			int xref = pdf.Length;
			pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
			foreach (int offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
			pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
			return Encoding.GetEncoding("ISO-8859-1").GetBytes(pdf.ToString());
		}
	}
}
