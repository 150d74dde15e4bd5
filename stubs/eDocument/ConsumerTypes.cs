// Stands in for the eDocument client library's consumer service data types (integration items, XML adapters, requests, list items).
using System;
using eDocument.Core.Services.Service;

namespace eDocument.Consumer.Service
{
	public enum IntegrationItemSource { eDocument, DokPortal }

	[Serializable]
	public class KeyValue
	{
		public Guid KeyValueID { get; set; }
		public Guid FieldRelationID { get; set; }
		public string FieldRelationName { get; set; }
		public Guid SubscriptionID { get; set; }
		public Guid eDocumentTemplateID { get; set; }
		public Guid CreatedByConsumerID { get; set; }
		public string FieldCaption { get; set; }
		public string FieldValue { get; set; }
		public Guid ParentKeyValueID { get; set; }
		public int Sequence { get; set; }
		public string StartDate { get; set; }
		public string EndDate { get; set; }
	}

	[Serializable]
	public class DependentValue
	{
		public Guid DependentValueID { get; set; }
		public Guid KeyValueID { get; set; }
		public string FieldName { get; set; }
		public string FieldValue { get; set; }
	}

	[Serializable]
	public class IntegrationItem
	{
		public KeyValue KeyValue { get; set; }
		public DependentValue[] DependentValue { get; set; }
		public IntegrationItemSource Source { get; set; }
		public string SourceComment { get; set; }
	}

	public class CreateIntegrationItemRequest { public IntegrationItem[] IntegrationItem { get; set; } }
	public class UpdateIntegrationItemRequest { public IntegrationItem[] IntegrationItem { get; set; } }
	public class DeleteIntegrationItemRequest { public IntegrationItem[] IntegrationItem { get; set; } }

	public class DuplicateFieldValuesRequest
	{
		public string OldFieldRelationName { get; set; }
		public Guid OldSubscriptionID { get; set; }
		public Guid NewEDocumentTemplateID { get; set; }
		public Guid NewSubscriptionID { get; set; }
		public string NewFieldRelationName { get; set; }
		public Guid ParentKeyValueID { get; set; }
	}

	public class DuplicateFieldValuesResponse : ServiceResponse { }

	[Serializable]
	public class KeyXPath
	{
		public string XPathValue { get; set; }
		public string XPathCaption { get; set; }
	}

	[Serializable]
	public class DependentXPath
	{
		public string Name { get; set; }
		public string XPath { get; set; }
	}

	[Serializable]
	public class XmlAdapter
	{
		public Guid XmlIntegrationDataAdapterID { get; set; }
		public string Name { get; set; }
		public string ItemXPath { get; set; }
		public string XPathParent { get; set; }
		public KeyXPath KeyXPath { get; set; }
		public DependentXPath[] DependentXPath { get; set; }
		public string XmlSource { get; set; }
		public string XmlNamespaces { get; set; }
	}

	public class UpdateXmlAdapterRequest { public XmlAdapter XmlAdapter { get; set; } }
	public class DeleteXmlAdapterRequest { public Guid XmlIntegrationDataAdapterID { get; set; } }

	/// <summary>One own link of a consumer in a template category.</summary>
	public class KommuneSkjema
	{
		public Guid KommuneSkjemaID { get; set; }
		public Guid ConsumerID { get; set; }
		public Guid eDocumentTemplateCategoryID { get; set; }
		public string Name { get; set; }
		public string URL { get; set; }
		public string Comment { get; set; }
		public string FileType { get; set; }
		public bool OpenInNewWindow { get; set; }
		public DateTime CreatedOn { get; set; }
		public byte[] Binary { get; set; }
	}

	/// <summary>A subscribed template as the category list shows it.</summary>
	[Serializable]
	public class eDocumentTemplateListItem
	{
		public eDocumentTemplateListItem(eDocumentDataSet.SubscribedEDocumentTemplateRow row)
		{
			eDocumentTemplateID = row.eDocumentTemplateID;
			SubscriptionID = row.SubscriptionID;
			Name = row.Name;
			ShortName = row.IsShortNameNull() ? null : row.ShortName;
			FormID = row.IsFormIDNull() ? null : row.FormID;
			FriendlyPdfPrint = row.FriendlyPdfPrint;
			SupportedCultures = row.IsSupportedCulturesNull() ? null : row.SupportedCultures.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			AvailableCultures = row.IsAvailableCulturesNull() ? null : row.AvailableCultures;
			DifiSign = row.DifiSign;
			IsHasFieldRelationNull = row.IsHasFieldRelationNull();
		}

		public Guid eDocumentTemplateID { get; set; }
		public Guid SubscriptionID { get; set; }
		public string Name { get; set; }
		public string ShortName { get; set; }
		public string FormID { get; set; }
		public bool FriendlyPdfPrint { get; set; }
		public string[] SupportedCultures { get; set; }
		public string AvailableCultures { get; set; }
		public bool DifiSign { get; set; }
		public bool IsHasFieldRelationNull { get; set; }
	}
}
