// Stands in for the eDocument client library's form object model (fields, field relations, the document and its deserializer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using eDocument.Controls;
using eDocument.Controls.FieldRelations;
using eDocument.DOM;

namespace eDocument.Core
{
	public interface INameable
	{
		string Name { get; }
	}

	public enum SortDirection { Ascending, Descending, Custom }

	public static class BinaryDeserializer
	{
		/// <summary>The stored template definition is the XML-serialized document.</summary>
		public static eDoc Deserialize(byte[] data)
		{
			eDoc doc = (eDoc)new XmlSerializer(typeof(eDoc)).Deserialize(new MemoryStream(data));
			doc.Link();
			return doc;
		}
	}
}

namespace eDocument.Core.Util
{
	public sealed class NamingUtil
	{
		public static readonly NamingUtil Instance = new NamingUtil();

		/// <summary>Maps a caption to an XML element name: blanks become '_', a leading digit gets '_' in front.</summary>
		public string GetName(string text)
		{
			string name = Regex.Replace(text.Trim(), @"\s+", "_");
			return name.Length > 0 && char.IsDigit(name[0]) ? "_" + name : name;
		}
	}
}

namespace eDocument.Controls
{
	[Serializable]
	[XmlInclude(typeof(MultipleChoiceControl)), XmlInclude(typeof(FieldRelation))]
	public class Field : eDocument.Core.INameable
	{
		[XmlAttribute] public string Name { get; set; }
		[XmlAttribute] public string Caption { get; set; }
		[XmlAttribute] public string InnerGuid { get; set; }
		[XmlAttribute] public string OuterGuid { get; set; }
	}

	[Serializable]
	public class MultipleChoiceControl : Field
	{
		[XmlAttribute] public eDocument.Core.SortDirection SortDirection { get; set; }
	}
}

namespace eDocument.Controls.FieldRelations
{
	/// <summary>Refers to another field of the document by its name.</summary>
	[Serializable]
	public class FieldWrapper
	{
		[XmlAttribute] public string FieldName { get; set; }
		[XmlAttribute] public string Caption { get; set; }
		[XmlIgnore] public Field Field { get; set; }
	}

	[Serializable]
	public class KeyField : FieldWrapper { }

	[Serializable]
	public class DependentField : FieldWrapper { }

	[Serializable]
	public class FieldRelation : Field
	{
		public KeyField KeyField { get; set; }
		[XmlAttribute] public string KeyValueFieldName { get; set; }
		[XmlIgnore] public Field KeyValueField { get; set; }
		public List<DependentField> DependentFields { get; set; }
		[XmlIgnore] public FieldRelation ParentFieldRelation { get; set; }
	}
}

namespace eDocument.DOM
{
	[Serializable]
	public class eDoc
	{
		[XmlAttribute] public string Name { get; set; }
		public List<Field> Fields { get; set; }

		/// <summary>Fields of the type (or a subtype unless exactType), with the given name unless name is null.</summary>
		public ArrayList GetFieldsOfType(Type type, string name, bool exactType)
		{
			ArrayList list = new ArrayList();
			foreach (Field f in Fields)
				if ((exactType ? f.GetType() == type : type.IsInstanceOfType(f)) && (name == null || f.Name == name))
					list.Add(f);
			return list;
		}

		Field Find(string name)
		{
			return name == null ? null : Fields.Find(f => f.Name == name);
		}

		/// <summary>Resolves the wrappers' field names to the document's fields and sets each nested relation's parent.</summary>
		internal void Link()
		{
			if (Fields == null) Fields = new List<Field>();
			foreach (FieldRelation fr in GetFieldsOfType(typeof(FieldRelation), null, false))
			{
				if (fr.KeyField != null) fr.KeyField.Field = Find(fr.KeyField.FieldName);
				fr.KeyValueField = Find(fr.KeyValueFieldName);
				if (fr.DependentFields == null) fr.DependentFields = new List<DependentField>();
				foreach (DependentField df in fr.DependentFields)
				{
					df.Field = Find(df.FieldName);
					if (df.Field is FieldRelation) ((FieldRelation)df.Field).ParentFieldRelation = fr;
				}
			}
		}
	}
}
