// Stand-in for the eDocument server's StatisticsService web service (served by stubs/eDocumentServer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services;
using eDocument.Consumer.Service;

namespace eDocument.Server
{
	[WebService(Namespace = "http://edocument.example/")]
	public class StatisticsService : WebService
	{
		[WebMethod]
		public GetStatInstanceCountResponse GetStatInstanceCount(GetStatInstanceCountRequest request)
		{
			var response = new GetStatInstanceCountResponse();
			List<StatSubmittedInstance> instances = Find(request.Credentials, request.FilterCriteria, out response.Message);
			response.IsSuccess = instances != null;
			if (instances != null)
				response.SubmittedCountPerTemplate = instances.GroupBy(i => new { i.TemplateName, i.TemplateFormID }).OrderBy(g => g.Key.TemplateName).Select(g => new StatInstanceCount {
					TemplateName = g.Key.TemplateName, TemplateFormID = g.Key.TemplateFormID, SubmittedCount = g.Count(),
					AbortedCount = g.Count(i => i.AbortedProcessCount > 0 || i.IsNoProcess), ExecutedCount = g.Count(i => i.AbortedProcessCount == 0 && !i.IsNoProcess) }).ToArray();
			return response;
		}

		[WebMethod]
		public GetStatInstancesResponse GetStatInstances(GetStatInstancesRequest request)
		{
			var response = new GetStatInstancesResponse();
			List<StatSubmittedInstance> instances = Find(request.Credentials, request.FilterCriteria, out response.Message);
			response.IsSuccess = instances != null;
			if (instances != null) response.SubmittedInstance = instances.ToArray();
			return response;
		}

		private static List<StatSubmittedInstance> Find(Credentials credentials, FilterCriteria filter, out string message)
		{
			eDocumentDataSet.ConsumerRow consumer = credentials == null ? null : Store.FindConsumer(credentials.Username, credentials.Password);
			message = consumer == null ? "Ugyldig brukernavn eller passord" : null;
			if (consumer == null) return null;
			var result = new List<StatSubmittedInstance>();
			foreach (eDocumentDataSet.SubmittedInstanceRow row in Store.SubmittedInstances(consumer.ConsumerID))
			{
				InstanceProcessStatus status = row.AbortedProcessCount == 0 && !row.IsNoProcess ? InstanceProcessStatus.Executed : InstanceProcessStatus.AbortedOrMissing;
				if (filter.StartDate.HasValue && row.SubmittedOn < filter.StartDate.Value
					|| filter.EndDate.HasValue && row.SubmittedOn >= filter.EndDate.Value
					|| filter.TemplateID != null && filter.TemplateID.Length > 0 && !filter.TemplateID.Contains(row.eDocumentTemplateID)
					|| filter.ReferenceNumber != null && !string.Equals(filter.ReferenceNumber, row.ReferenceNumber, StringComparison.OrdinalIgnoreCase)
					|| (filter.InstanceProcessStatus & (status | InstanceProcessStatus.All)) == 0)
					continue;
				eDocumentDataSet.eDocumentTemplateRow template = Store.FindTemplate(row.eDocumentTemplateID);
				result.Add(new StatSubmittedInstance {
					InstanceID = row.InstanceID, SubmittedOn = row.SubmittedOn, IsSaved = row.IsSaved, SavedOn = row.IsSavedOnNull() ? (DateTime?)null : row.SavedOn,
					CreatedOn = row.CreatedOn, SubmittedByConsumerID = row.SubmittedByConsumerID, ReferenceNumber = row.ReferenceNumber,
					IsCoreModelDeleted = row.IsCoreModelDeleted, CoreModelDeletedOn = row.IsCoreModelDeletedOnNull() ? (DateTime?)null : row.CoreModelDeletedOn,
					AbortedProcessCount = row.AbortedProcessCount, IsNoProcess = row.IsNoProcess,
					TemplateName = template.Name, TemplateFormID = template.IsFormIDNull() ? null : template.FormID });
			}
			return result;
		}
	}

	public class Credentials { public string Username; public string Password; }

	[Flags]
	public enum InstanceProcessStatus { Executed = 1, AbortedOrMissing = 2, All = 4 }

	public class FilterCriteria
	{
		[System.Xml.Serialization.XmlElement(IsNullable = true)] public DateTime? StartDate;
		[System.Xml.Serialization.XmlElement(IsNullable = true)] public DateTime? EndDate;
		public Guid[] TemplateID;
		public string ReferenceNumber;
		public InstanceProcessStatus InstanceProcessStatus;
	}

	public class GetStatInstanceCountRequest { public Credentials Credentials; public string RequestID; public FilterCriteria FilterCriteria; }
	public class GetStatInstancesRequest { public Credentials Credentials; public string RequestID; public FilterCriteria FilterCriteria; }
	public class GetStatInstanceCountResponse { public bool IsSuccess; public string Message; public StatInstanceCount[] SubmittedCountPerTemplate; }
	public class GetStatInstancesResponse { public bool IsSuccess; public string Message; public StatSubmittedInstance[] SubmittedInstance; }

	public class StatInstanceCount
	{
		public string TemplateName, TemplateFormID;
		public int SubmittedCount, AbortedCount, ExecutedCount;
	}

	public class StatSubmittedInstance
	{
		public Guid InstanceID;
		public DateTime SubmittedOn;
		public bool IsSaved;
		[System.Xml.Serialization.XmlElement(IsNullable = true)] public DateTime? SavedOn;
		public DateTime CreatedOn;
		public Guid SubmittedByConsumerID;
		public string ReferenceNumber;
		public bool IsCoreModelDeleted;
		[System.Xml.Serialization.XmlElement(IsNullable = true)] public DateTime? CoreModelDeletedOn;
		public int AbortedProcessCount;
		public bool IsNoProcess;
		public string TemplateName, TemplateFormID;
	}
}
