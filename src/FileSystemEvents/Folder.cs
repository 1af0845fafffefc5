using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects.DataClasses;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using log4net;
using JalraNo.Feedsource.Model.Enums;

// Separate namespace for the classes under the same csdl entity namespace, by convention.
namespace JalraNo.Feedsource.Model.FileSystemEvents
{
	[Serializable]
	[DataContract(IsReference = true)]
	[EdmEntityType(NamespaceName = "FileSystemEventModel", Name = "Folder")]
	public class Folder : EntityObject
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


		public const int MaximumFeedLength = 1000;

		public const int MinimumFeedLength = 1;


		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private Guid _FolderId;

		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private string _Path;

		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private bool _IncludeSubfolders;

		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private bool _IncludeChanged;

		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private bool _IncludeCreated;

		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private bool _IncludeDeleted;

		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private bool _IncludeRenamed;

		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private string _Filter;

		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private int _RecentItems;

		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private bool _Enabled;

		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private DateTime _LastUpdated;

		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		private bool _FilterExcludeMatches;


		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public static Folder CreateFolder(Guid folderId, string path, bool includeSubfolders, bool includeChanged, bool includeCreated, bool includeDeleted, bool includeRenamed, string filter, int recentItems, bool enabled, DateTime lastUpdated, bool filterExcludeMatches)
		{
			return new Folder
			{
				FolderId = folderId,
				Path = path,
				IncludeSubfolders = includeSubfolders,
				IncludeChanged = includeChanged,
				IncludeCreated = includeCreated,
				IncludeDeleted = includeDeleted,
				IncludeRenamed = includeRenamed,
				Filter = filter,
				RecentItems = recentItems,
				Enabled = enabled,
				LastUpdated = lastUpdated,
				FilterExcludeMatches = filterExcludeMatches
			};
		}


		[EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public Guid FolderId
		{
			get
			{
				return _FolderId;
			}
			set
			{
				ReportPropertyChanging("FolderId");
				_FolderId = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("FolderId");
			}
		}

		[EdmScalarProperty(IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public string Path
		{
			get
			{
				return _Path;
			}
			set
			{
				ReportPropertyChanging("Path");
				_Path = StructuralObject.SetValidValue(value, false);
				ReportPropertyChanged("Path");
			}
		}

		[EdmScalarProperty(IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public bool IncludeSubfolders
		{
			get
			{
				return _IncludeSubfolders;
			}
			set
			{
				ReportPropertyChanging("IncludeSubfolders");
				_IncludeSubfolders = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("IncludeSubfolders");
			}
		}

		[EdmScalarProperty(IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public bool IncludeChanged
		{
			get
			{
				return _IncludeChanged;
			}
			set
			{
				ReportPropertyChanging("IncludeChanged");
				_IncludeChanged = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("IncludeChanged");
			}
		}

		[EdmScalarProperty(IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public bool IncludeCreated
		{
			get
			{
				return _IncludeCreated;
			}
			set
			{
				ReportPropertyChanging("IncludeCreated");
				_IncludeCreated = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("IncludeCreated");
			}
		}

		[EdmScalarProperty(IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public bool IncludeDeleted
		{
			get
			{
				return _IncludeDeleted;
			}
			set
			{
				ReportPropertyChanging("IncludeDeleted");
				_IncludeDeleted = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("IncludeDeleted");
			}
		}

		[EdmScalarProperty(IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public bool IncludeRenamed
		{
			get
			{
				return _IncludeRenamed;
			}
			set
			{
				ReportPropertyChanging("IncludeRenamed");
				_IncludeRenamed = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("IncludeRenamed");
			}
		}

		[EdmScalarProperty(IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public string Filter
		{
			get
			{
				return _Filter;
			}
			set
			{
				ReportPropertyChanging("Filter");
				_Filter = StructuralObject.SetValidValue(value, false);
				ReportPropertyChanged("Filter");
			}
		}

		[EdmScalarProperty(IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public int RecentItems
		{
			get
			{
				return _RecentItems;
			}
			set
			{
				ReportPropertyChanging("RecentItems");
				_RecentItems = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("RecentItems");
			}
		}

		[EdmScalarProperty(IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public bool Enabled
		{
			get
			{
				return _Enabled;
			}
			set
			{
				ReportPropertyChanging("Enabled");
				_Enabled = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("Enabled");
			}
		}

		[EdmScalarProperty(IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public DateTime LastUpdated
		{
			get
			{
				return _LastUpdated;
			}
			set
			{
				ReportPropertyChanging("LastUpdated");
				_LastUpdated = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("LastUpdated");
			}
		}

		[EdmScalarProperty(IsNullable = false)]
		[DataMember]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public bool FilterExcludeMatches
		{
			get
			{
				return _FilterExcludeMatches;
			}
			set
			{
				ReportPropertyChanging("FilterExcludeMatches");
				_FilterExcludeMatches = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("FilterExcludeMatches");
			}
		}

		[EdmRelationshipNavigationProperty("FileSystemEventModel", "FK_Folder_FolderItem", "FolderItem")]
		[DataMember]
		[XmlIgnore]
		[SoapIgnore]
		[GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
		public EntityCollection<FolderItem> FolderItems
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<FolderItem>("FileSystemEventModel.FK_Folder_FolderItem", "FolderItem");
			}
			set
			{
				if (value != null)
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<FolderItem>("FileSystemEventModel.FK_Folder_FolderItem", "FolderItem", value);
				}
			}
		}


		//
		// Convenience
		//
		public List<FolderItem> FolderItemsAsList
		{
			get
			{
				// Force load
				if (!FolderItems.IsLoaded)
				{
					FolderItems.Load();
				}

				return FolderItems.OrderByDescending(i => i.Time).Take(FolderItemsLength).ToList();
			}
		}

		public int FolderItemsLength
		{
			get
			{
				return Math.Max(MinimumFeedLength, Math.Min(RecentItems, MaximumFeedLength));
			}
		}


		// Following on from the underlying storage, the includes are logically inverted.
		public bool IncludeFileSystemEvent(string filePath)
		{
			return string.IsNullOrEmpty(Filter) || !(FilterExcludeMatches == FileMatchesFilter(filePath));
		}

		public bool FileMatchesFilter(string filePath)
		{
			if (!string.IsNullOrEmpty(Filter))
			{
				var fileName = System.IO.Path.GetFileName(filePath);

				if (!string.IsNullOrEmpty(fileName))
				{
					try
					{
						return Filter.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries)
							.Select(pattern => new Wildcard(pattern, RegexOptions.IgnoreCase))
							.Any(wildcard => wildcard.Match(fileName).Success);
					}
					catch (Exception e)
					{
						if (Log.IsDebugEnabled)
						{
							Log.Debug(string.Format("Error filtering {0} on {1}", filePath, Filter), e);
						}
					}
				}
			}

			return false;
		}
	}
}
