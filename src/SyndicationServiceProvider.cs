/*
 * Keeps every session of the syndication service working on one shared FileSystemEventManager and
 * one FileSystemWatcher per enabled folder, all held in static fields under a single lock. Open
 * must run before any session is served: it sets the manager and starts a watcher for each stored
 * folder. UpdateFolder and RemoveFolder change the manager, save at once and restart or stop the
 * folder's watcher. Watcher threads feed each event through FileSystemChanged into the same
 * manager and save it too. Licence calls pass straight to License and take no lock.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reflection;
using JalraNo.Feedsource.Model.Entities;
using JalraNo.Feedsource.Model.FileSystemEvents;
using log4net;

namespace JalraNo.Feedsource.Model
{
	/// <summary>
	/// Serves the back end's one store; the service host makes one provider a session.
	/// </summary>
	public class SyndicationServiceProvider : ISyndicationServiceProvider
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		// Sessions and watchers share the store, whose folder items load outside the manager's own lock.
		private static readonly object Sync = new object();
		/// <summary>
		/// Keyed by FolderId; Watch and Unwatch keep at most one live watcher per folder.
		/// </summary>
		private static readonly Dictionary<Guid, FileSystemWatcher> Watchers = new Dictionary<Guid, FileSystemWatcher>();
		private static FileSystemEventManager _manager;

		/// <summary>
		/// Serves the given store from now on, and watches its folders.
		/// </summary>
		public static void Open(FileSystemEventManager manager)
		{
			lock (Sync)
			{
				_manager = manager;
				foreach (var folder in manager.Folders)
				{
					Watch(folder);
				}
			}
		}

		public List<SyndicatedFolderWrapper> GetFolders(bool populateFolderItems)
		{
			lock (Sync)
			{
				// ToList runs inside the lock, so every wrapper is built before another session or
				// a watcher thread can touch the store; populateFolderItems is passed through to
				// each wrapper.
				return _manager.Folders.Select(folder => new SyndicatedFolderWrapper(folder, populateFolderItems)).ToList();
			}
		}

		public SyndicatedFolderWrapper GetFolder(Guid id)
		{
			lock (Sync)
			{
				var folder = FindFolder(id);
				// An unknown id gives null rather than an exception.
				return folder == null ? null : new SyndicatedFolderWrapper(folder);
			}
		}

		public void UpdateFolder(SyndicatedFolderWrapper folder)
		{
			lock (Sync)
			{
				// A folder whose id is not stored is created with a fresh Guid, so the id the
				// client sent is not kept; a stored one is updated in place.
				var stored = FindFolder(folder.Id) ?? new Folder { FolderId = Guid.NewGuid() };
				stored.Path = folder.Path;
				stored.Enabled = folder.Enabled;
				stored.RecentItems = folder.RecentItems;
				stored.Filter = folder.Filter;
				stored.FilterExcludeMatches = folder.FilterExcludeMatches;
				stored.IncludeChanged = folder.IncludeChanged;
				stored.IncludeCreated = folder.IncludeCreated;
				stored.IncludeDeleted = folder.IncludeDeleted;
				stored.IncludeRenamed = folder.IncludeRenamed;
				stored.IncludeSubfolders = folder.IncludeSubfolders;
				stored.LastUpdated = folder.LastUpdated;
				// Only a new folder is still Detached and must be added; an existing one is
				// already tracked, so Save writes its changes.
				if (stored.EntityState == EntityState.Detached)
				{
					_manager.AddFolder(stored);
				}
				_manager.Save();
				// Watch runs after Save and replaces any old watcher, so a changed path, change
				// kind, subfolder flag or Enabled takes effect at once.
				Watch(stored);
			}
		}

		public void RemoveFolder(Guid id)
		{
			lock (Sync)
			{
				var folder = FindFolder(id);
				// An unknown id is ignored.
				if (folder != null)
				{
					Unwatch(id);
					_manager.RemoveFolder(folder);
					_manager.Save();
				}
			}
		}

		public bool IsLicenseValid()
		{
			return License.IsValid();
		}

		public DateTime GetLicenseExpiry()
		{
			return License.GetExpiry();
		}

		private static Folder FindFolder(Guid id)
		{
			return _manager.Folders.FirstOrDefault(folder => folder.FolderId == id);
		}

		private static void Watch(Folder folder)
		{
			// Removing first lets Watch be called again for the same folder; otherwise
			// Watchers.Add would fail on the duplicate key.
			Unwatch(folder.FolderId);
			if (!folder.Enabled)
			{
				return;
			}

			// A path that cannot be watched, such as one that does not exist, is logged and leaves
			// the folder unwatched until it is updated again.
			try
			{
				var watcher = new FileSystemWatcher(folder.Path) { IncludeSubdirectories = folder.IncludeSubfolders };
				// Only the kinds of change the folder includes are subscribed, so the others never
				// reach FileSystemChanged.
				if (folder.IncludeCreated)
				{
					watcher.Created += FileSystemChanged;
				}
				if (folder.IncludeChanged)
				{
					watcher.Changed += FileSystemChanged;
				}
				if (folder.IncludeDeleted)
				{
					watcher.Deleted += FileSystemChanged;
				}
				if (folder.IncludeRenamed)
				{
					watcher.Renamed += FileSystemChanged;
				}
				watcher.EnableRaisingEvents = true;
				Watchers.Add(folder.FolderId, watcher);
			}
			catch (Exception exception)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(String.Format("Error watching {0}", folder.Path), exception);
				}
			}
		}

		private static void Unwatch(Guid id)
		{
			FileSystemWatcher watcher;
			if (Watchers.TryGetValue(id, out watcher))
			{
				watcher.Dispose();
				Watchers.Remove(id);
			}
		}

		private static void FileSystemChanged(object sender, FileSystemEventArgs e)
		{
			// Runs on a watcher thread; the lock keeps it from interleaving with session calls,
			// and each event is saved on its own.
			lock (Sync)
			{
				_manager.AddFileSystemEvent(new FileSystemChangedEventArgs((FileSystemWatcher)sender, e));
				_manager.Save();
			}
		}
	}
}
