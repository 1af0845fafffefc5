using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using JalraNo.Feedsource.Model.FileSystemEvents;

namespace JalraNo.Feedsource.Model.Entities
{
	[DataContract]
	public class SyndicatedFolderWrapper : System.ComponentModel.INotifyPropertyChanged
	{
		public SyndicatedFolderWrapper()
        {
        }

		public SyndicatedFolderWrapper(Folder folder) : this(folder, true)
		{
		}

		public SyndicatedFolderWrapper(Folder folder, bool populateFolderItems)
		{
			Id = folder.FolderId;
			Path = folder.Path;
			Enabled = folder.Enabled;
			RecentItems = folder.RecentItems;
			Filter = folder.Filter;
			FilterExcludeMatches = folder.FilterExcludeMatches;
			IncludeChanged = folder.IncludeChanged;
			IncludeCreated = folder.IncludeCreated;
			IncludeDeleted = folder.IncludeDeleted;
			IncludeRenamed = folder.IncludeRenamed;
			IncludeSubfolders = folder.IncludeSubfolders;
			LastUpdated = folder.LastUpdated;

			if (populateFolderItems)
			{
				FolderItems = folder.FolderItemsAsList.Select(i => new SyndicatedFolderItemWrapper(i)).ToList();
			}
			else
			{
				FolderItems = new List<SyndicatedFolderItemWrapper>();
			}
		}

		public SyndicatedFolderWrapper(SharedFolderWrapper folder, bool populateFolderItems) : this(folder.Path, populateFolderItems)
		{
		}

		public SyndicatedFolderWrapper(string path, bool populateFolderItems)
		{
			Id = Guid.Empty;
			Path = path;
			Enabled = false;
			RecentItems = 50;
			Filter = "thumbs.db;desktop.ini";
			FilterExcludeMatches = true;
			IncludeChanged = false;
			IncludeCreated = true;
			IncludeDeleted = false;
			IncludeRenamed = true;
			IncludeSubfolders = true;
			LastUpdated = DateTime.Now;

			if (populateFolderItems)
			{
				FolderItems = new List<SyndicatedFolderItemWrapper>();
			}
		}

		private Guid _id;
		[DataMember]
		public Guid Id
		{
			get
			{
				return _id;
			}
			set
			{
				if (_id != value)
				{
					_id = value;
					InvokePropertyChanged("Id");
				}
			}
		}

		private string _path;
		[DataMember]
		public string Path
		{
			get
			{
				return _path;
			}
			set
			{
				if (_path != value)
				{
					_path = value;
					InvokePropertyChanged("Path");
				}
			}
		}

		/// <summary>
		/// Syndicates file system events for this folder in an RSS format.
		/// </summary>
		private bool _enabled;
		[DataMember]
		public bool Enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				if (_enabled != value)
				{
					_enabled = value;
					InvokePropertyChanged("Enabled");
				}
			}
		}

		private int _recentItems;
		[DataMember]
		public int RecentItems
		{
			get
			{
				return _recentItems;
			}
			set
			{
				if (_recentItems != value)
				{
					_recentItems = value;
					InvokePropertyChanged("RecentItems");
				}
			}
		}

		/// <summary>
		/// Include subfolders in the feed.
		/// </summary>
		private bool _includeSubfolders;
		[DataMember]
		public bool IncludeSubfolders
		{
			get
			{
				return _includeSubfolders;
			}
			set
			{
				if (_includeSubfolders != value)
				{
					_includeSubfolders = value;
					InvokePropertyChanged("IncludeSubfolders");
				}
			}
		}

		/// <summary>
		/// If this is set to false, rename file system events should be excluded from the generated feed.
		/// </summary>
		private bool _includeDeleted;
		[DataMember]
		public bool IncludeRenamed
		{
			get
			{
				return _includeRenamed;
			}
			set
			{
				if (_includeRenamed != value)
				{
					_includeRenamed = value;
					InvokePropertyChanged("IncludeRenamed");
				}
			}
		}

		/// <summary>
		/// If this is set to false, deleted file system events should be excluded from the generated feed.
		/// </summary>
		private bool _includeRenamed;
		[DataMember]
		public bool IncludeDeleted
		{
			get
			{
				return _includeDeleted;
			}
			set
			{
				if (_includeDeleted != value)
				{
					_includeDeleted = value;
					InvokePropertyChanged("IncludeDeleted");
				}
			}
		}

		/// <summary>
		/// If this is set to false, created file system events should be excluded from the generated feed.
		/// </summary>
		private bool _includeCreated;
		[DataMember]
		public bool IncludeCreated
		{
			get
			{
				return _includeCreated;
			}
			set
			{
				if (_includeCreated != value)
				{
					_includeCreated = value;
					InvokePropertyChanged("IncludeCreated");
				}
			}
		}

		/// <summary>
		/// If this is set to false, changed file system events should be excluded from the generated feed.
		/// </summary>
		private bool _includeChanged;
		[DataMember]
		public bool IncludeChanged
		{
			get
			{
				return _includeChanged;
			}
			set
			{
				if (_includeChanged != value)
				{
					_includeChanged = value;
					InvokePropertyChanged("IncludeChanged");
				}
			}
		}

		/// <summary>
		/// Only file system events leveraging this filter will be included in the feed.
		/// </summary>
		private string _filter;
		[DataMember]
		public string Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				if (_filter != value)
				{
					_filter = value;
					InvokePropertyChanged("Filter");
				}
			}
		}

		/// <summary>
		/// If this is set to true, file system events will an match of Filter will be excluded from the feed.
		/// </summary>
		private bool _filterExcludeMatches;
		[DataMember]
		public bool FilterExcludeMatches
		{
			get
			{
				return _filterExcludeMatches;
			}
			set
			{
				if (_filterExcludeMatches != value)
				{
					_filterExcludeMatches = value;
					InvokePropertyChanged("FilterExcludeMatches");
				}
			}
		}

		private DateTime _lastUpdated;
		[DataMember]
		public DateTime LastUpdated
		{
			get
			{
				return _lastUpdated;
			}
			set
			{
				if (_lastUpdated != value)
				{
					_lastUpdated = value;
					InvokePropertyChanged("LastUpdated");
				}
			}
		}

		private List<SyndicatedFolderItemWrapper> _folderItems;
		[DataMember]
		public List<SyndicatedFolderItemWrapper> FolderItems
		{
			get
			{
				return _folderItems;
			}
			set
			{
				if (_folderItems != value)
				{
					_folderItems = value;
					InvokePropertyChanged("FolderItems");
				}
			}
		}

		private bool _isChanged;
		[DataMember]
		public bool IsChanged
		{
			get
			{
				return _isChanged;
			}
			set
			{
				if (_isChanged != value)
				{
					_isChanged = value;
					InvokePropertyChanged("IsChanged");
				}
			}
		}

        private bool _isCustom;
		[DataMember]
        public bool IsCustom
        {
            get
            {
                return _isCustom;
            }
            set
            {
                if (_isCustom != value)
                {
                    _isCustom = value;
                    InvokePropertyChanged("IsCustom");
                }
            }
        }

		// Implement INotifyPropertyChanged interface.
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		private void InvokePropertyChanged(string property)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(property));
			}
		}
	}
}
