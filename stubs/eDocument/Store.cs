// Stands in for the eDocument server's database: all its tables in one data set, kept in the file that appSettings eDocument.Server.DataFile names.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using eDocument.Consumer.Service;

namespace eDocument.Server
{
	/// <summary>
	/// The file is read again when its last write time changes (another application may share it) and written back
	/// after each change. A change that throws is rolled back.
	/// </summary>
	public static class Store
	{
		static readonly object sync = new object();
		static eDocumentDataSet data;
		static DateTime stamp;

		public static string DataFile
		{
			get
			{
				string file = ConfigurationManager.AppSettings["eDocument.Server.DataFile"];
				return Path.IsPathRooted(file) ? file : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
			}
		}

		static eDocumentDataSet Current()
		{
			string file = DataFile;
			DateTime time = File.GetLastWriteTimeUtc(file);
			if (data == null || time != stamp)
			{
				eDocumentDataSet ds = new eDocumentDataSet();
				ds.ReadXml(file);
				ds.AcceptChanges();
				data = ds;
				stamp = time;
			}
			return data;
		}

		/// <summary>Runs read on the current data under the store's lock.</summary>
		public static T Read<T>(Func<eDocumentDataSet, T> read)
		{
			lock (sync) return read(Current());
		}

		public static void Write(Action<eDocumentDataSet> write)
		{
			lock (sync)
			{
				eDocumentDataSet ds = Current();
				try
				{
					write(ds);
				}
				catch
				{
					ds.RejectChanges();
					throw;
				}
				ds.AcceptChanges();
				ds.WriteXml(DataFile);
				stamp = File.GetLastWriteTimeUtc(DataFile);
			}
		}

		/// <summary>The consumer with this username and password, or null.</summary>
		public static eDocumentDataSet.ConsumerRow FindConsumer(string username, string password)
		{
			return Read(ds => Consumer(ds, username, password));
		}

		/// <summary>The template (name, form ID, definition), or null.</summary>
		public static eDocumentDataSet.eDocumentTemplateRow FindTemplate(Guid eDocumentTemplateID)
		{
			return Read(ds => ds.eDocumentTemplate.FindByeDocumentTemplateID(eDocumentTemplateID));
		}

		/// <summary>The instances the consumer has submitted, oldest first.</summary>
		public static eDocumentDataSet.SubmittedInstanceRow[] SubmittedInstances(Guid consumerID)
		{
			List<eDocumentDataSet.SubmittedInstanceRow> list = Read(ds => Rows<eDocumentDataSet.SubmittedInstanceRow>(ds.SubmittedInstance, i => i.SubmittedByConsumerID == consumerID));
			list.Sort((a, b) => a.SubmittedOn.CompareTo(b.SubmittedOn));
			return list.ToArray();
		}

		internal static eDocumentDataSet.ConsumerRow Consumer(eDocumentDataSet ds, string username, string password)
		{
			foreach (eDocumentDataSet.ConsumerRow c in ds.Consumer)
				if (c.Username == username && c.Password == password) return c;
			return null;
		}

		internal static eDocumentDataSet.SubscriptionRow SubscriptionOf(eDocumentDataSet ds, Guid consumerID, Guid eDocumentTemplateID)
		{
			foreach (eDocumentDataSet.SubscriptionRow s in ds.Subscription)
				if (s.ConsumerID == consumerID && s.eDocumentTemplateID == eDocumentTemplateID) return s;
			return null;
		}

		internal static eDocumentDataSet.XslParamValueRow XslValue(eDocumentDataSet ds, Guid subscriptionID, string name)
		{
			foreach (eDocumentDataSet.XslParamValueRow v in ds.XslParamValue)
				if (v.SubscriptionID == subscriptionID && v.Name == name) return v;
			return null;
		}

		/// <summary>The table's rows (not deleted ones) that match.</summary>
		public static List<T> Rows<T>(DataTable table, Predicate<T> match) where T : DataRow
		{
			List<T> list = new List<T>();
			foreach (T row in table.Rows)
				if (row.RowState != DataRowState.Deleted && match(row)) list.Add(row);
			return list;
		}

		/// <summary>Copies the values of the columns that both rows have.</summary>
		internal static void Copy(DataRow from, DataRow to)
		{
			foreach (DataColumn c in to.Table.Columns)
				if (from.Table.Columns.Contains(c.ColumnName)) to[c] = from[c.ColumnName];
		}

		/// <summary>A broken unique index, reported as the database reports it.</summary>
		internal static void Unique(bool broken, string table, string index)
		{
			if (broken)
				throw new ConstraintException("Cannot insert duplicate key row in object 'dbo." + table + "' with unique index '" + index + "'.");
		}
	}
}
