// Stands in for the eDocument client library's consumer service, working on the stand-in server's store.
using System;
using System.Collections.Generic;
using eDocument.Consumer.Service;
using eDocument.Controls.FieldRelations;
using eDocument.Core;
using eDocument.Server;

namespace eDocument.Consumer
{
	public class ConsumerService
	{
		const string KeyValueIndex = "IX_KeyValue_FieldRelationName_SubscriptionID_FieldValue";

		/// <summary>The consumer's ID, or Guid.Empty when username and password do not match.</summary>
		public Guid AuthenticateConsumer(string username, string password)
		{
			return Store.Read(ds =>
			{
				eDocumentDataSet.ConsumerRow c = Store.Consumer(ds, username, password);
				return c == null ? Guid.Empty : c.ConsumerID;
			});
		}

		#region Categories, own links, return URLs, read-more links, subscriptions

		/// <summary>The categories of the consumer's subscriptions (with the consumer's own caption, description and image) and the subscribed templates.</summary>
		public eDocumentDataSet GetEDocumentTemplateCategoriesAndTemplates(Guid consumerID, bool onlyActive)
		{
			return Store.Read(ds =>
			{
				eDocumentDataSet r = new eDocumentDataSet();
				List<eDocumentDataSet.SubscriptionRow> subscriptions = Rows<eDocumentDataSet.SubscriptionRow>(ds.Subscription, s => s.ConsumerID == consumerID
					&& !(onlyActive && !s.IsConsumerIsActiveNull() && !s.ConsumerIsActive));
				subscriptions.Sort((a, b) => string.Compare(ds.eDocumentTemplate.FindByeDocumentTemplateID(a.eDocumentTemplateID).Name, ds.eDocumentTemplate.FindByeDocumentTemplateID(b.eDocumentTemplateID).Name));
				foreach (eDocumentDataSet.SubscriptionRow s in subscriptions)
				{
					if (r.eDocumentTemplateCategory.FindByeDocumentTemplateCategoryID(s.eDocumentTemplateCategoryID) == null)
					{
						eDocumentDataSet.eDocumentTemplateCategoryRow c = r.eDocumentTemplateCategory.NeweDocumentTemplateCategoryRow();
						Store.Copy(ds.eDocumentTemplateCategory.FindByeDocumentTemplateCategoryID(s.eDocumentTemplateCategoryID), c);
						foreach (eDocumentDataSet.ConsumerOnEDocumentTemplateCategoryRow own in OwnCategory(ds, consumerID, s.eDocumentTemplateCategoryID))
							Store.Copy(own, c);
						r.eDocumentTemplateCategory.AddeDocumentTemplateCategoryRow(c);
					}
					eDocumentDataSet.eDocumentTemplateRow t = ds.eDocumentTemplate.FindByeDocumentTemplateID(s.eDocumentTemplateID);
					eDocumentDataSet.SubscribedEDocumentTemplateRow st = r.SubscribedEDocumentTemplate.NewSubscribedEDocumentTemplateRow();
					Store.Copy(t, st);
					Store.Copy(s, st);
					if (Relations(t).Count > 0) st.HasFieldRelation = true;
					r.SubscribedEDocumentTemplate.AddSubscribedEDocumentTemplateRow(st);
				}
				r.AcceptChanges();
				return r;
			});
		}

		/// <summary>The category with its own caption, description and image.</summary>
		public eDocumentDataSet GetEDocumentTemplateCategoryByEDocumentTemplateCategory(Guid eDocumentTemplateCategoryID)
		{
			return Store.Read(ds =>
			{
				eDocumentDataSet r = new eDocumentDataSet();
				eDocumentDataSet.eDocumentTemplateCategoryRow c = ds.eDocumentTemplateCategory.FindByeDocumentTemplateCategoryID(eDocumentTemplateCategoryID);
				if (c != null) r.eDocumentTemplateCategory.ImportRow(c);
				return r;
			});
		}

		public void UpdateConsumerOnEDocumentTemplateCategory(Guid consumerID, Guid eDocumentTemplateCategoryID, string caption, string description, string imageUrl)
		{
			Store.Write(ds =>
			{
				foreach (eDocumentDataSet.ConsumerOnEDocumentTemplateCategoryRow own in OwnCategory(ds, consumerID, eDocumentTemplateCategoryID))
					own.Delete();
				ds.ConsumerOnEDocumentTemplateCategory.AddConsumerOnEDocumentTemplateCategoryRow(consumerID, eDocumentTemplateCategoryID, caption, description, imageUrl);
			});
		}

		/// <summary>Drops the consumer's own caption, description and image, so the category's own apply again.</summary>
		public void DeleteConsumerOnEDocumentTemplateCategory(Guid consumerID, Guid eDocumentTemplateCategoryID)
		{
			Store.Write(ds =>
			{
				foreach (eDocumentDataSet.ConsumerOnEDocumentTemplateCategoryRow own in OwnCategory(ds, consumerID, eDocumentTemplateCategoryID))
					own.Delete();
			});
		}

		static List<eDocumentDataSet.ConsumerOnEDocumentTemplateCategoryRow> OwnCategory(eDocumentDataSet ds, Guid consumerID, Guid eDocumentTemplateCategoryID)
		{
			return Rows<eDocumentDataSet.ConsumerOnEDocumentTemplateCategoryRow>(ds.ConsumerOnEDocumentTemplateCategory,
				o => o.ConsumerID == consumerID && o.eDocumentTemplateCategoryID == eDocumentTemplateCategoryID);
		}

		public eDocumentDataSet GetKommuneSkjemaByConsumerIDAndCategoryID(Guid consumerID, Guid eDocumentTemplateCategoryID)
		{
			return Store.Read(ds =>
			{
				eDocumentDataSet r = new eDocumentDataSet();
				foreach (eDocumentDataSet.KommuneSkjemaRow k in Rows<eDocumentDataSet.KommuneSkjemaRow>(ds.KommuneSkjema,
					k => k.ConsumerID == consumerID && k.eDocumentTemplateCategoryID == eDocumentTemplateCategoryID))
					r.KommuneSkjema.ImportRow(k);
				return r;
			});
		}

		/// <summary>Adds the link, or changes name, URL, comment, file type and window of an existing one.</summary>
		public void UpdateKommuneSkjema(KommuneSkjema kommuneSkjema)
		{
			Store.Write(ds =>
			{
				eDocumentDataSet.KommuneSkjemaRow k = ds.KommuneSkjema.FindByKommuneSkjemaID(kommuneSkjema.KommuneSkjemaID);
				if (k == null)
				{
					k = ds.KommuneSkjema.NewKommuneSkjemaRow();
					k.KommuneSkjemaID = kommuneSkjema.KommuneSkjemaID;
					k.ConsumerID = kommuneSkjema.ConsumerID;
					k.eDocumentTemplateCategoryID = kommuneSkjema.eDocumentTemplateCategoryID;
					k.CreatedOn = kommuneSkjema.CreatedOn;
					if (kommuneSkjema.Binary != null) k.Binary = kommuneSkjema.Binary;
				}
				k.Name = kommuneSkjema.Name;
				k.URL = kommuneSkjema.URL;
				k.Comment = kommuneSkjema.Comment;
				k.FileType = kommuneSkjema.FileType;
				k.OpenInNewWindow = kommuneSkjema.OpenInNewWindow;
				if (k.RowState == System.Data.DataRowState.Detached) ds.KommuneSkjema.AddKommuneSkjemaRow(k);
			});
		}

		public void DeleteKommuneSkjema(Guid kommuneSkjemaID)
		{
			Store.Write(ds =>
			{
				eDocumentDataSet.KommuneSkjemaRow k = ds.KommuneSkjema.FindByKommuneSkjemaID(kommuneSkjemaID);
				if (k != null) k.Delete();
			});
		}

		public eDocumentDataSet GetReturnUrlOnConsumerByConsumerID(Guid consumerID)
		{
			return Store.Read(ds =>
			{
				eDocumentDataSet r = new eDocumentDataSet();
				eDocumentDataSet.ReturnUrlOnConsumerRow u = ds.ReturnUrlOnConsumer.FindByConsumerID(consumerID);
				if (u != null) r.ReturnUrlOnConsumer.ImportRow(u);
				return r;
			});
		}

		public void UpdateReturnUrlOnConsumer(Guid consumerID, string sendUrl, string abortUrl, string saveUrl)
		{
			Store.Write(ds =>
			{
				eDocumentDataSet.ReturnUrlOnConsumerRow u = ds.ReturnUrlOnConsumer.FindByConsumerID(consumerID);
				if (u != null) u.Delete();
				ds.ReturnUrlOnConsumer.AddReturnUrlOnConsumerRow(consumerID, sendUrl, abortUrl, saveUrl);
			});
		}

		public eDocumentDataSet GetReturnUrlOnSubscriptionBySubscriptionID(Guid subscriptionID)
		{
			return Store.Read(ds =>
			{
				eDocumentDataSet r = new eDocumentDataSet();
				eDocumentDataSet.ReturnUrlOnSubscriptionRow u = ds.ReturnUrlOnSubscription.FindBySubscriptionID(subscriptionID);
				if (u != null) r.ReturnUrlOnSubscription.ImportRow(u);
				return r;
			});
		}

		public void UpdateReturnUrlOnSubscription(Guid subscriptionID, string sendUrl, string abortUrl, string saveUrl)
		{
			Store.Write(ds =>
			{
				eDocumentDataSet.ReturnUrlOnSubscriptionRow u = ds.ReturnUrlOnSubscription.FindBySubscriptionID(subscriptionID);
				if (u != null) u.Delete();
				ds.ReturnUrlOnSubscription.AddReturnUrlOnSubscriptionRow(subscriptionID, sendUrl, abortUrl, saveUrl);
			});
		}

		/// <summary>The subscription's read-more links by sequence (then name).</summary>
		public eDocumentDataSet GetReadMoreOnSubscriptionListItemBySubscriptionID(Guid subscriptionID)
		{
			return Store.Read(ds =>
			{
				eDocumentDataSet r = new eDocumentDataSet();
				List<eDocumentDataSet.ReadMoreOnSubscriptionListItemRow> list = Rows<eDocumentDataSet.ReadMoreOnSubscriptionListItemRow>(ds.ReadMoreOnSubscriptionListItem, m => m.SubscriptionID == subscriptionID);
				list.Sort((a, b) => a.Sequence != b.Sequence ? a.Sequence.CompareTo(b.Sequence) : string.Compare(a.Name, b.Name));
				foreach (eDocumentDataSet.ReadMoreOnSubscriptionListItemRow m in list) r.ReadMoreOnSubscriptionListItem.ImportRow(m);
				return r;
			});
		}

		public void AddReadMoreLink(Guid subscriptionID, Guid consumerID, string name, string url, int sequence)
		{
			Store.Write(ds => ds.ReadMoreOnSubscriptionListItem.AddReadMoreOnSubscriptionListItemRow(Guid.NewGuid(), subscriptionID, consumerID, name, url, sequence));
		}

		/// <summary>A null name or URL, or a sequence of -1, leaves that value as it is.</summary>
		public void UpdateReadMoreLink(Guid readMoreOnSubscriptionID, Guid subscriptionID, string name, string url, int sequence)
		{
			Store.Write(ds =>
			{
				eDocumentDataSet.ReadMoreOnSubscriptionListItemRow m = ReadMore(ds, readMoreOnSubscriptionID, subscriptionID);
				if (name != null) m.Name = name;
				if (url != null) m.Url = url;
				if (sequence != -1) m.Sequence = sequence;
			});
		}

		public void DeleteReadMoreLink(Guid readMoreOnSubscriptionID, Guid subscriptionID)
		{
			Store.Write(ds => ReadMore(ds, readMoreOnSubscriptionID, subscriptionID).Delete());
		}

		static eDocumentDataSet.ReadMoreOnSubscriptionListItemRow ReadMore(eDocumentDataSet ds, Guid readMoreOnSubscriptionID, Guid subscriptionID)
		{
			eDocumentDataSet.ReadMoreOnSubscriptionListItemRow m = ds.ReadMoreOnSubscriptionListItem.FindByReadMoreOnSubscriptionID(readMoreOnSubscriptionID);
			if (m == null || m.SubscriptionID != subscriptionID) throw new ArgumentException("Fant ikke lenken " + readMoreOnSubscriptionID);
			return m;
		}

		/// <summary>The subscription, or null.</summary>
		public eDocumentDataSet.SubscriptionRow GetSubscription(Guid subscriptionID)
		{
			return Store.Read(ds =>
			{
				eDocumentDataSet r = new eDocumentDataSet();
				eDocumentDataSet.SubscriptionRow s = ds.Subscription.FindBySubscriptionID(subscriptionID);
				if (s == null) return null;
				r.Subscription.ImportRow(s);
				return r.Subscription[0];
			});
		}

		/// <summary>Stores what the consumer may change (security level, own dates, active and signing flags) if username and password are the owner's.</summary>
		public void UpdateSubscription(string username, string password, eDocumentDataSet.SubscriptionRow subscription)
		{
			Store.Write(ds =>
			{
				eDocumentDataSet.ConsumerRow c = Store.Consumer(ds, username, password);
				if (c == null) throw new UnauthorizedAccessException("Ugyldig brukernavn eller passord.");
				eDocumentDataSet.SubscriptionRow s = ds.Subscription.FindBySubscriptionID(subscription.SubscriptionID);
				if (s == null || s.ConsumerID != c.ConsumerID) throw new ArgumentException("Fant ikke abonnementet " + subscription.SubscriptionID);
				foreach (string column in new string[] { "SecurityLevel", "ConsumerFromDate", "ConsumerToDate", "ConsumerIsActive", "DifiSign" })
					s[column] = subscription[column];
			});
		}

		#endregion

		#region Field relations and integration items

		static List<FieldRelation> Relations(eDocumentDataSet.eDocumentTemplateRow t)
		{
			List<FieldRelation> list = new List<FieldRelation>();
			if (t != null && !t.IsDefinitionNull())
				foreach (FieldRelation fr in BinaryDeserializer.Deserialize(t.Definition).GetFieldsOfType(typeof(FieldRelation), null, false))
					list.Add(fr);
			return list;
		}

		/// <summary>The field relations of the template's definition.</summary>
		public eDocumentDataSet GetFieldRelations(Guid eDocumentTemplateID)
		{
			return Store.Read(ds =>
			{
				eDocumentDataSet r = new eDocumentDataSet();
				foreach (FieldRelation fr in Relations(ds.eDocumentTemplate.FindByeDocumentTemplateID(eDocumentTemplateID)))
					r.FieldRelation.AddFieldRelationRow(new Guid(fr.OuterGuid), eDocumentTemplateID, fr.Name, fr.Caption,
						fr.ParentFieldRelation == null ? null : fr.ParentFieldRelation.Name);
				return r;
			});
		}

		/// <summary>The template's stored definition, for BinaryDeserializer.Deserialize.</summary>
		public byte[] GetEDocumentByEDocumentTemplateID(Guid eDocumentTemplateID)
		{
			return Store.Read(ds =>
			{
				eDocumentDataSet.eDocumentTemplateRow t = ds.eDocumentTemplate.FindByeDocumentTemplateID(eDocumentTemplateID);
				return t == null || t.IsDefinitionNull() ? null : t.Definition;
			});
		}

		/// <summary>The items of the field relation in the subscription under the parent key value (Guid.Empty: the top level).</summary>
		public IntegrationItem[] GetIntegrationItemsBySubscriptionIDAndFieldRelationName(Guid subscriptionID, string fieldRelationName, Guid parentKeyValueID)
		{
			return Store.Read(ds => Rows<eDocumentDataSet.KeyValueRow>(ds.KeyValue, k => k.SubscriptionID == subscriptionID && k.FieldRelationName == fieldRelationName
				&& (k.IsParentKeyValueIDNull() ? Guid.Empty : k.ParentKeyValueID) == parentKeyValueID).ConvertAll(k => Item(ds, k)).ToArray());
		}

		/// <summary>Adds the items (source DokPortal) with their dependent values.</summary>
		public void CreateIntegrationItem(CreateIntegrationItemRequest request)
		{
			Store.Write(ds =>
			{
				foreach (IntegrationItem item in request.IntegrationItem) Insert(ds, item);
			});
		}

		/// <summary>Stores the items' key values and replaces their dependent values.</summary>
		public void UpdateIntegrationItem(UpdateIntegrationItemRequest request)
		{
			Store.Write(ds =>
			{
				foreach (IntegrationItem item in request.IntegrationItem)
				{
					eDocumentDataSet.KeyValueRow k = ds.KeyValue.FindByKeyValueID(item.KeyValue.KeyValueID);
					if (k == null) throw new ArgumentException("Fant ikke verdien " + item.KeyValue.KeyValueID);
					Set(ds, k, item);
				}
			});
		}

		/// <summary>Deletes the items with their dependent values and the items under them.</summary>
		public void DeleteIntegrationItem(DeleteIntegrationItemRequest request)
		{
			Store.Write(ds =>
			{
				foreach (IntegrationItem item in request.IntegrationItem) Delete(ds, item.KeyValue.KeyValueID);
			});
		}

		/// <summary>Copies the top-level items of one field relation and subscription to another (under ParentKeyValueID).</summary>
		public DuplicateFieldValuesResponse DuplicateFieldValues(DuplicateFieldValuesRequest request)
		{
			DuplicateFieldValuesResponse r = new DuplicateFieldValuesResponse();
			Store.Write(ds =>
			{
				foreach (eDocumentDataSet.KeyValueRow k in Rows<eDocumentDataSet.KeyValueRow>(ds.KeyValue,
					k => k.SubscriptionID == request.OldSubscriptionID && k.FieldRelationName == request.OldFieldRelationName && k.IsParentKeyValueIDNull()))
				{
					IntegrationItem item = Item(ds, k);
					item.KeyValue.KeyValueID = Guid.NewGuid();
					item.KeyValue.SubscriptionID = request.NewSubscriptionID;
					item.KeyValue.eDocumentTemplateID = request.NewEDocumentTemplateID;
					item.KeyValue.FieldRelationName = request.NewFieldRelationName;
					item.KeyValue.ParentKeyValueID = request.ParentKeyValueID;
					foreach (DependentValue dv in item.DependentValue) dv.DependentValueID = Guid.NewGuid();
					Insert(ds, item);
				}
			});
			r.IsSuccess = true;
			return r;
		}

		static IntegrationItem Item(eDocumentDataSet ds, eDocumentDataSet.KeyValueRow k)
		{
			IntegrationItem item = new IntegrationItem();
			item.KeyValue = new KeyValue();
			item.KeyValue.KeyValueID = k.KeyValueID;
			item.KeyValue.FieldRelationID = k.FieldRelationID;
			item.KeyValue.FieldRelationName = k.FieldRelationName;
			item.KeyValue.SubscriptionID = k.SubscriptionID;
			item.KeyValue.eDocumentTemplateID = k.eDocumentTemplateID;
			item.KeyValue.CreatedByConsumerID = k.CreatedByConsumerID;
			item.KeyValue.FieldCaption = k.FieldCaption;
			item.KeyValue.FieldValue = k.FieldValue;
			item.KeyValue.ParentKeyValueID = k.IsParentKeyValueIDNull() ? Guid.Empty : k.ParentKeyValueID;
			item.KeyValue.Sequence = k.Sequence;
			item.KeyValue.StartDate = k.IsStartDateNull() ? null : k.StartDate;
			item.KeyValue.EndDate = k.IsEndDateNull() ? null : k.EndDate;
			item.Source = (IntegrationItemSource)Enum.Parse(typeof(IntegrationItemSource), k.Source);
			item.SourceComment = k.IsSourceCommentNull() ? null : k.SourceComment;
			item.DependentValue = Rows<eDocumentDataSet.DependentValueRow>(ds.DependentValue, d => d.KeyValueID == k.KeyValueID).ConvertAll(d =>
			{
				DependentValue dv = new DependentValue();
				dv.DependentValueID = d.DependentValueID;
				dv.KeyValueID = d.KeyValueID;
				dv.FieldName = d.FieldName;
				dv.FieldValue = d.IsFieldValueNull() ? null : d.FieldValue;
				return dv;
			}).ToArray();
			return item;
		}

		static void Insert(eDocumentDataSet ds, IntegrationItem item)
		{
			eDocumentDataSet.KeyValueRow k = ds.KeyValue.NewKeyValueRow();
			k.KeyValueID = item.KeyValue.KeyValueID;
			k.Source = IntegrationItemSource.DokPortal.ToString();
			Set(ds, k, item);
		}

		/// <summary>Writes the item into the row (adding it if new) and replaces its dependent values.</summary>
		static void Set(eDocumentDataSet ds, eDocumentDataSet.KeyValueRow k, IntegrationItem item)
		{
			KeyValue v = item.KeyValue;
			Store.Unique(Rows<eDocumentDataSet.KeyValueRow>(ds.KeyValue, x => x.KeyValueID != v.KeyValueID && x.FieldRelationName == v.FieldRelationName
				&& x.SubscriptionID == v.SubscriptionID && x.FieldValue == v.FieldValue).Count > 0, "KeyValue", KeyValueIndex);
			k.FieldRelationID = v.FieldRelationID;
			k.FieldRelationName = v.FieldRelationName;
			k.SubscriptionID = v.SubscriptionID;
			k.eDocumentTemplateID = v.eDocumentTemplateID;
			k.CreatedByConsumerID = v.CreatedByConsumerID;
			k.FieldCaption = v.FieldCaption;
			k.FieldValue = v.FieldValue;
			if (v.ParentKeyValueID == Guid.Empty) k.SetParentKeyValueIDNull(); else k.ParentKeyValueID = v.ParentKeyValueID;
			k.Sequence = v.Sequence;
			if (v.StartDate == null) k.SetStartDateNull(); else k.StartDate = v.StartDate;
			if (v.EndDate == null) k.SetEndDateNull(); else k.EndDate = v.EndDate;
			if (k.RowState == System.Data.DataRowState.Detached) ds.KeyValue.AddKeyValueRow(k);
			foreach (eDocumentDataSet.DependentValueRow d in Rows<eDocumentDataSet.DependentValueRow>(ds.DependentValue, d => d.KeyValueID == v.KeyValueID))
				d.Delete();
			if (item.DependentValue != null)
				foreach (DependentValue dv in item.DependentValue)
					if (dv != null)
						ds.DependentValue.AddDependentValueRow(dv.DependentValueID == Guid.Empty ? Guid.NewGuid() : dv.DependentValueID, v.KeyValueID, dv.FieldName, dv.FieldValue);
		}

		static void Delete(eDocumentDataSet ds, Guid keyValueID)
		{
			foreach (eDocumentDataSet.KeyValueRow child in Rows<eDocumentDataSet.KeyValueRow>(ds.KeyValue, x => !x.IsParentKeyValueIDNull() && x.ParentKeyValueID == keyValueID))
				Delete(ds, child.KeyValueID);
			foreach (eDocumentDataSet.DependentValueRow d in Rows<eDocumentDataSet.DependentValueRow>(ds.DependentValue, d => d.KeyValueID == keyValueID))
				d.Delete();
			eDocumentDataSet.KeyValueRow k = ds.KeyValue.FindByKeyValueID(keyValueID);
			if (k != null) k.Delete();
		}

		#endregion

		#region XML adapters

		public XmlAdapter[] GetXmlAdaptersBySubscriptionIDAndFieldRelationName(Guid subscriptionID, string fieldRelationName)
		{
			return Store.Read(ds => Rows<eDocumentDataSet.XmlIntegrationDataApdaterRow>(ds.XmlIntegrationDataApdater,
				a => a.SubscriptionID == subscriptionID && a.FieldRelationName == fieldRelationName).ConvertAll(a =>
			{
				XmlAdapter x = new XmlAdapter();
				x.XmlIntegrationDataAdapterID = a.XmlIntegrationDataApdaterID;
				x.Name = a.Name;
				x.ItemXPath = a.XPathItem;
				x.XPathParent = a.IsXPathParentNull() ? null : a.XPathParent;
				x.KeyXPath = new KeyXPath();
				x.KeyXPath.XPathValue = a.XPathKeyFieldValue;
				x.KeyXPath.XPathCaption = a.XPathKeyFieldCaption;
				x.DependentXPath = DependentXPaths(ds, a.XmlIntegrationDataApdaterID).ConvertAll(d =>
				{
					DependentXPath p = new DependentXPath();
					p.Name = d.FieldName;
					p.XPath = d.IsFieldValueNull() ? null : d.FieldValue;
					return p;
				}).ToArray();
				x.XmlSource = a.XmlSource;
				x.XmlNamespaces = a.IsXmlNamespacesNull() ? null : a.XmlNamespaces;
				return x;
			}).ToArray());
		}

		/// <summary>Adds the data set's adapters with their dependent XPaths.</summary>
		public void CreateXmlIntegrationAdapter(eDocumentDataSet adapters)
		{
			Store.Write(ds =>
			{
				foreach (eDocumentDataSet.XmlIntegrationDataApdaterRow a in adapters.XmlIntegrationDataApdater)
				{
					CheckAdapter(ds, a);
					ds.XmlIntegrationDataApdater.ImportRow(a);
				}
				foreach (eDocumentDataSet.XmlIntegrationDependentFieldValueRow d in adapters.XmlIntegrationDependentFieldValue)
					ds.XmlIntegrationDependentFieldValue.ImportRow(d);
			});
		}

		public void UpdateXmlAdapter(UpdateXmlAdapterRequest request)
		{
			Store.Write(ds =>
			{
				XmlAdapter x = request.XmlAdapter;
				eDocumentDataSet.XmlIntegrationDataApdaterRow a = ds.XmlIntegrationDataApdater.FindByXmlIntegrationDataApdaterID(x.XmlIntegrationDataAdapterID);
				if (a == null) throw new ArgumentException("Fant ikke XML-kilden " + x.XmlIntegrationDataAdapterID);
				a.Name = x.Name;
				a.XPathItem = x.ItemXPath;
				if (x.XPathParent == null) a.SetXPathParentNull(); else a.XPathParent = x.XPathParent;
				a.XPathKeyFieldValue = x.KeyXPath.XPathValue;
				a.XPathKeyFieldCaption = x.KeyXPath.XPathCaption;
				a.XmlSource = x.XmlSource;
				if (x.XmlNamespaces == null) a.SetXmlNamespacesNull(); else a.XmlNamespaces = x.XmlNamespaces;
				CheckAdapter(ds, a);
				if (x.DependentXPath != null)
					foreach (DependentXPath p in x.DependentXPath)
						foreach (eDocumentDataSet.XmlIntegrationDependentFieldValueRow d in DependentXPaths(ds, a.XmlIntegrationDataApdaterID))
							if (d.FieldName == p.Name) d.FieldValue = p.XPath;
			});
		}

		public void DeleteXmlAdapter(DeleteXmlAdapterRequest request)
		{
			Store.Write(ds =>
			{
				foreach (eDocumentDataSet.XmlIntegrationDependentFieldValueRow d in DependentXPaths(ds, request.XmlIntegrationDataAdapterID))
					d.Delete();
				eDocumentDataSet.XmlIntegrationDataApdaterRow a = ds.XmlIntegrationDataApdater.FindByXmlIntegrationDataApdaterID(request.XmlIntegrationDataAdapterID);
				if (a != null) a.Delete();
			});
		}

		static List<eDocumentDataSet.XmlIntegrationDependentFieldValueRow> DependentXPaths(eDocumentDataSet ds, Guid adapterID)
		{
			return Rows<eDocumentDataSet.XmlIntegrationDependentFieldValueRow>(ds.XmlIntegrationDependentFieldValue, d => d.XmlIntegrationDataApdaterID == adapterID);
		}

		static void CheckAdapter(eDocumentDataSet ds, eDocumentDataSet.XmlIntegrationDataApdaterRow a)
		{
			List<eDocumentDataSet.XmlIntegrationDataApdaterRow> others = Rows<eDocumentDataSet.XmlIntegrationDataApdaterRow>(ds.XmlIntegrationDataApdater,
				x => x.XmlIntegrationDataApdaterID != a.XmlIntegrationDataApdaterID && x.CreatedByConsumerID == a.CreatedByConsumerID && x.SubscriptionID == a.SubscriptionID);
			Store.Unique(others.Exists(x => x.Name == a.Name), "XmlIntegrationDataApdater", "IX_XmlIntegrationDataApdater_CreatedByConsumerID_Name_SubscriptionID");
			Store.Unique(others.Exists(x => x.XmlSource == a.XmlSource && x.FieldRelationName == a.FieldRelationName), "XmlIntegrationDataApdater",
				"IX_XmlIntegrationDataApdater_CreatedByConsumerID_SubscriptionID_XmlSource_FieldRelationName");
		}

		#endregion

		static List<T> Rows<T>(System.Data.DataTable table, Predicate<T> match) where T : System.Data.DataRow
		{
			return Store.Rows(table, match);
		}
	}
}
