/*
 * Puts all access to one FileSystemEventModelContainer behind a single lock, so folder edits,
 * incoming events, reads, saves and disposal never overlap. An event is matched to a folder by its
 * root path and filtered by that folder. It is then appended, and the folder's items are trimmed
 * to the folder's length limit. Changes are staged in the container and only reach storage when
 * Save runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalraNo.Feedsource.Model.Entities;
using log4net;

namespace JalraNo.Feedsource.Model.FileSystemEvents
{
	public class FileSystemEventManager
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private readonly object _sync = new object();
		private readonly FileSystemEventModelContainer _container = new FileSystemEventModelContainer();

		public void AddFolder(Folder folder)
		{
			lock (_sync)
			{
				_container.AddToFolders(folder);
			}
		}

		public void RemoveFolder(Folder folder)
		{
			lock (_sync)
			{
				_container.DeleteObject(folder);
			}
		}

		public void AddFileSystemEvent(FileSystemChangedEventArgs e)
		{
			lock (_sync)
			{
				try
				{
					// Matching is exact string equality between Path and RootPath, and an event
					// for an unknown root is dropped without notice.
					var folder = _container.Folders.Where(f => f.Path == e.RootPath).FirstOrDefault();
					if (folder != null)
					{
						// if we don't care about this file system event, just return;
						if (!folder.IncludeFileSystemEvent(e.FullPath))
						{
							return;
						}

						// Make sure we have all items available
						if (!folder.FolderItems.IsLoaded)
						{
							// Loading first lets the count and the trim below see every stored
							// item, not only those already in memory.
							folder.FolderItems.Load();
						}

						// Add incoming file system events to the folder
						folder.FolderItems.Add(new FolderItem(e));

						// remove all old folder items
						if (folder.FolderItems.Count > folder.FolderItemsLength)
						{
							// For example, with a limit of 50 and 52 items after the add, the two
							// oldest by Time are deleted, and the deletes are written on the next
							// Save.
							var oldFolderItems = folder.FolderItems
								.OrderBy(i => i.Time)
								.Take(folder.FolderItems.Count - folder.FolderItemsLength)
								.ToList();
							foreach (var folderItem in oldFolderItems)
							{
								_container.DeleteObject(folderItem);
							}
						}
					}
				}
				catch (Exception exception)
				{
					// Any failure is logged and swallowed, so the caller of AddFileSystemEvent
					// never sees it.
					if (Log.IsErrorEnabled)
					{
						Log.Error(exception.Message, exception);
					}
				}
			}
		}

		public List<Folder> Folders
		{
			get
			{
				lock (_sync)
				{
					// Returns a list taken as a snapshot under the lock.
					return _container.Folders.ToList();
				}
			}
		}

		public void Save()
		{
			lock (_sync)
			{
				try
				{
					if (Log.IsDebugEnabled)
					{
						Log.Debug("Saving _container");
					}
					_container.SaveChanges();
				}
				catch (Exception exception)
				{
					if (Log.IsErrorEnabled)
					{
						Log.Error("Error saving _container", exception);
					}
				}
			}
		}

		public void Close()
		{
			lock (_sync)
			{
				try
				{
					if (Log.IsDebugEnabled)
					{
						Log.Debug("Disposing _container");
					}
					_container.Dispose();
				}
				catch (Exception exception)
				{
					if (Log.IsErrorEnabled)
					{
						Log.Error("Error closing _container", exception);
					}
				}
			}
		}
	}
}
