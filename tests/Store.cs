/*
 * Gives each test a fresh temp directory, a FileSystemEventManager over a new store, and
 * FileSystemChangedEventArgs built from a watcher on a given root, as a real watcher would report
 * them.
 */
using System;
using System.IO;
using JalraNo.Feedsource.Model.Entities;
using JalraNo.Feedsource.Model.FileSystemEvents;
using Xunit;

// Every test opens a store of its own through the one AppDomain setting "DataDirectory".
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalraNo.Feedsource.Model.Tests
{
	public static class Store
	{
		public static string NewDirectory()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		}

		public static FileSystemEventManager Open()
		{
			// Set before the manager is made, so the new manager opens its store in this new
			// directory.
			AppDomain.CurrentDomain.SetData("DataDirectory", NewDirectory());
			return new FileSystemEventManager();
		}

		public static FileSystemChangedEventArgs Event(string root, FileSystemEventArgs e)
		{
			return new FileSystemChangedEventArgs(new FileSystemWatcher(root), e);
		}

		public static FileSystemChangedEventArgs Created(string root, string name)
		{
			return Event(root, new FileSystemEventArgs(WatcherChangeTypes.Created, root, name));
		}
	}
}
