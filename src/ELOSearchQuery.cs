/*
 * Defines saved search queries as XML-serializable objects: an ELOSearchQueryCollection of
 * ELOSearchQuery items, each carrying mask, SQL, sort, date, workflow and user settings and an
 * ELOMetaFilterCollection of ELOMetaFilter entries. Both collections are BindingLists, so changes
 * raise list-change notifications, and each offers a case-insensitive lookup that returns the
 * first match or null. ELOSearchQuery deep-copies itself by an XML round trip, which ties Clone to
 * exactly the members the serializer writes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ECMCommander.Configuration
{
	#region ELOSearchQueryCollection Class
	[Serializable]
	public class ELOSearchQueryCollection : BindingList<ELOSearchQuery>
	{
		#region Public Methods
		/// <summary>
		/// String.Compare ignores case under the current culture; a null name matches a query whose
		/// Name is null, since two nulls compare as equal.
		/// </summary>
		public ELOSearchQuery GetByName(string name)
		{
			ELOSearchQuery match = null;
			foreach (ELOSearchQuery query in this.Items)
			{
				if (String.Compare(query.Name, name, true) == 0)
				{
					match = query;
					break;
				}
			}
			return match;
		}
		#endregion Public Methods
	}
	#endregion ELOSearchQueryCollection Class

	#region ELOSearchQuery Class
	/// <summary>
	/// Every field is exposed through a public read-write property with an XmlElement or XmlArray
	/// name, which is what lets Clone copy all of them.
	/// </summary>
	[Serializable]
	[XmlRoot("query")]
	public class ELOSearchQuery : ICloneable
	{
		#region Private Class Variables
		protected string m_caption        = string.Empty;
		protected string m_category       = string.Empty;
		protected string m_culture        = string.Empty;
		protected ELOMetaFilterCollection m_metaFilters = new ELOMetaFilterCollection();
		protected string m_maskName       = string.Empty;
		protected string m_name           = string.Empty;
		protected string m_orderBy        = string.Empty;
		protected SearchQueryType m_queryType  = SearchQueryType.Standard;
		protected string m_sqlWhere       = string.Empty;
		protected string m_sortColumns    = string.Empty;
		protected string m_webLinkTemplate = string.Empty;
		protected string m_updateActionTitle = string.Empty;
		protected string m_updateActionFields = string.Empty;
		/// <summary>
		/// Nullable so that an unset date stays distinct from any real DateTime, including
		/// DateTime.MinValue.
		/// </summary>
		protected DateTime? m_insertDate1;
		protected DateTime? m_insertDate2;
		protected DateTime? m_externalDate1;
		protected DateTime? m_externalDate2;
		protected bool m_includeDeleted;
		protected int? m_workflowTemplateId;
		protected bool? m_workflowIncludeGroups;
		protected int[] m_userIds;
		#endregion Private Class Variables

		#region Constructors
		/// <summary>
		/// XmlSerializer needs this parameterless constructor, both when loading and when Clone
		/// reads its copy back.
		/// </summary>
		public ELOSearchQuery()
			: base()
		{
		}

		/// <summary>
		/// Sets only the mask name; every other field keeps its initializer default.
		/// </summary>
		public ELOSearchQuery(string maskName)
		{
			m_maskName = maskName;
		}
		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Explicit interface member, so code holding an ICloneable gets the same deep copy as the
		/// typed Clone.
		/// </summary>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		public ELOSearchQuery Clone()
		{
			// Serializes into memory and reads back, giving a new query with a new MetaFilters
			// collection and new filter objects, so edits to the copy do not reach the original;
			// anything not written as XML would be missing from the copy.
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
			{
				XmlSerializer serializer = new XmlSerializer(typeof(ELOSearchQuery));
				serializer.Serialize(stream, this);
				// Rewinds to the start; otherwise Deserialize would begin at the end of what was
				// just written and fail.
				stream.Position = 0;
				return (ELOSearchQuery)serializer.Deserialize(stream);
			}
		}

		#region Properties
		[XmlElement("caption")]
		public string Caption
		{
			get { return m_caption; }
			set { m_caption = value; }
		}

		[XmlElement("category")]
		public string Category
		{
			get { return m_category; }
			set { m_category = value; }
		}

		[XmlElement("culture")]
		public string Culture
		{
			get { return m_culture; }
			set { m_culture = value; }
		}

		/// <summary>
		/// Written as a metafilters element holding one metafilter element per entry.
		/// </summary>
		[XmlArray("metafilters")]
		[XmlArrayItem("metafilter")]
		public ELOMetaFilterCollection MetaFilters
		{
			get { return m_metaFilters; }
			set { m_metaFilters = value; }
		}

		[XmlElement("maskname")]
		public string MaskName
		{
			get { return m_maskName; }
			set { m_maskName = value; }
		}

		[XmlElement("externaldate1")]
		public DateTime? ExternalDate1
		{
			get { return m_externalDate1; }
			set { m_externalDate1 = value; }
		}

		[XmlElement("externaldate2")]
		public DateTime? ExternalDate2
		{
			get { return m_externalDate2; }
			set { m_externalDate2 = value; }
		}

		[XmlElement("insertdate1")]
		public DateTime? InsertDate1
		{
			get { return m_insertDate1; }
			set { m_insertDate1 = value; }
		}

		[XmlElement("insertdate2")]
		public DateTime? InsertDate2
		{
			get { return m_insertDate2; }
			set { m_insertDate2 = value; }
		}

		[XmlElement("includedeleted")]
		public bool IncludeDeleted
		{
			get { return m_includeDeleted; }
			set { m_includeDeleted = value; }
		}

		[XmlElement("name")]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		[XmlElement("orderby")]
		public string OrderBy
		{
			get { return m_orderBy; }
			set { m_orderBy = value; }
		}

		[XmlElement("querytype")]
		public SearchQueryType QueryType
		{
			get { return m_queryType; }
			set { m_queryType = value; }
		}

		[XmlElement("sortcolumns")]
		public string SortColumns
		{
			get { return m_sortColumns; }
			set { m_sortColumns = value; }
		}

		[XmlElement("sqlwhere")]
		public string SqlWhere
		{
			get { return m_sqlWhere; }
			set { m_sqlWhere = value; }
		}

		[XmlElement("updateactionfields")]
		public string UpdateActionFields
		{
			get { return m_updateActionFields; }
			set { m_updateActionFields = value; }
		}

		[XmlElement("updateactiontitle")]
		public string UpdateActionTitle
		{
			get { return m_updateActionTitle; }
			set { m_updateActionTitle = value; }
		}

		[XmlElement("weblinktemplate")]
		public string WebLinkTemplate
		{
			get { return m_webLinkTemplate; }
			set { m_webLinkTemplate = value; }
		}

		[XmlElement("workflowincludegroups")]
		public bool? WorkflowIncludeGroups
		{
			get { return m_workflowIncludeGroups; }
			set { m_workflowIncludeGroups = value; }
		}

		[XmlElement("workflowtemplateid")]
		public int? WorkflowTemplateId
		{
			get { return m_workflowTemplateId; }
			set { m_workflowTemplateId = value; }
		}

		/// <summary>
		/// XmlElement on an array writes each id as its own userids element with no wrapper; a null
		/// array writes none.
		/// </summary>
		[XmlElement("userids")]
		public int[] UserIDList
		{
			get { return m_userIds; }
			set { m_userIds = value; }
		}
		#endregion
		#endregion Public Methods
	}
	#endregion ELOSearchQuery Class

	#region ELOMetaFilterCollection Class
	/// <summary>
	/// Same BindingList pattern as ELOSearchQueryCollection, looked up by GroupName.
	/// </summary>
	[Serializable]
	public class ELOMetaFilterCollection : BindingList<ELOMetaFilter>
	{
		#region Public Methods
		public ELOMetaFilter GetByGroupName(string groupName)
		{
			ELOMetaFilter match = null;
			foreach (ELOMetaFilter filter in this.Items)
			{
				// Equality does not depend on argument order; matching ignores case and returns
				// the first filter with that group name, or null.
				if (String.Compare(groupName, filter.GroupName, true) == 0)
				{
					match = filter;
					break;
				}
			}
			return match;
		}
		#endregion Public Methods
	}
	#endregion ELOMetaFilterCollection Class

	#region ELOMetaFilter Class
	/// <summary>
	/// Has no XmlRoot; inside a query it is written as a metafilter element. Export starts true,
	/// Editable false and Width at 0.
	/// </summary>
	[Serializable]
	public class ELOMetaFilter
	{
		#region Private Class Variables
		protected bool m_editable      = false;
		protected string m_aliasName    = string.Empty;
		protected string m_caption      = string.Empty;
		protected bool m_export         = true;
		protected string m_groupName    = string.Empty;
		protected string m_queryString  = string.Empty;
		protected string m_format       = string.Empty;
		protected int m_width;
		protected FieldType m_type;
		#endregion Private Class Variables

		#region Public Methods
		[XmlElement("alias")]
		public string AliasName
		{
			get { return m_aliasName; }
			set { m_aliasName = value; }
		}

		[XmlElement("caption")]
		public string Caption
		{
			get { return m_caption; }
			set { m_caption = value; }
		}

		[XmlElement("export")]
		public bool Export
		{
			get { return m_export; }
			set { m_export = value; }
		}

		[XmlElement("editable")]
		public bool Editable
		{
			get { return m_editable; }
			set { m_editable = value; }
		}

		[XmlElement("format")]
		public string Format
		{
			get { return m_format; }
			set { m_format = value; }
		}

		[XmlElement("groupname")]
		public string GroupName
		{
			get { return m_groupName; }
			set { m_groupName = value; }
		}

		[XmlElement("querystring")]
		public string QueryString
		{
			get { return m_queryString; }
			set { m_queryString = value; }
		}

		/// <summary>
		/// XmlSerializer writes enums such as this and QueryType by member name, so renaming a
		/// member stops files that use the old name from loading.
		/// </summary>
		[XmlElement("type")]
		public FieldType Type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		[XmlElement("width")]
		public int Width
		{
			get { return m_width; }
			set { m_width = value; }
		}
		#endregion Public Methods
	}
	#endregion ELOMetaFilter Class
}
