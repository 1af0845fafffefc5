/*
 * Checks FileSystemEventManager against a fresh store: saved folders and events survive into a new
 * manager, events are filtered and assigned to their folder, old items are trimmed past
 * RecentItems, and removed folders take their items with them. xUnit makes a new instance per
 * test, so each test gets its own temp directory and store from the field initializers.
 * Persistence is checked by opening a second FileSystemEventManager, and row counts by querying
 * FolderItems directly, past the manager. The last tests cover Folder's filter and length rules,
 * OldFullPath and DispatchedObservableCollection.
 */
using System;
using System.IO;
using System.Linq;
using JalraNo.Feedsource.Model.Entities;
using JalraNo.Feedsource.Model.FileSystemEvents;
using Xunit;

namespace JalraNo.Feedsource.Model.Tests
{
	public class FileSystemEventManagerTests
	{
		private readonly string _root = Store.NewDirectory();
		private readonly FileSystemEventManager _manager = Store.Open();

		private static Folder NewFolder(string path, string filter, bool filterExcludeMatches = true, int recentItems = 50)
		{
			// Every boolean argument besides filterExcludeMatches is true.
			return Folder.CreateFolder(Guid.NewGuid(), path, true, true, true, true, true, filter, recentItems, true, DateTime.Now, filterExcludeMatches);
		}

		private static long StoredItems()
		{
			using (var container = new FileSystemEventModelContainer())
			{
				// Counts rows in the table itself, so items dropped from a folder but left in the
				// store would still show.
				return container.ExecuteStoreQuery<long>("SELECT COUNT(*) FROM FolderItems").Single();
			}
		}

		[Fact]
		public void SavedFolderAndItsEventsAreThereForANewManager()
		{
			_manager.AddFolder(NewFolder(_root, ""));
			_manager.Save();
			_manager.AddFileSystemEvent(Store.Created(_root, "a.txt"));
			_manager.Save();
			_manager.Close();

			var folder = new FileSystemEventManager().Folders.Single();
			Assert.Equal(_root, folder.Path);
			Assert.Equal(Path.Combine(_root, "a.txt"), folder.FolderItemsAsList.Single().Path);
		}

		[Fact]
		public void EventIsRecordedUnderItsRootFolderWhenTheFilterLetsItThrough()
		{
			var elsewhere = Store.NewDirectory();
			_manager.AddFolder(NewFolder(_root, "*.tmp"));
			_manager.Save();
			// With filter "*.tmp" excluding matches, the rename to b.txt does not match and is
			// kept, c.tmp matches and is dropped, and d.txt lies under no stored folder, so
			// exactly one row is stored.
			_manager.AddFileSystemEvent(Store.Event(_root, new RenamedEventArgs(WatcherChangeTypes.Renamed, _root, "b.txt", "a.txt")));
			_manager.AddFileSystemEvent(Store.Created(_root, "c.tmp"));
			_manager.AddFileSystemEvent(Store.Created(elsewhere, "d.txt"));
			_manager.Save();

			var item = new FileSystemEventManager().Folders.Single().FolderItemsAsList.Single();
			Assert.Equal((int)WatcherChangeTypes.Renamed, item.Type);
			Assert.Equal(Path.Combine(_root, "b.txt"), item.Path);
			Assert.Equal(Path.Combine(_root, "a.txt"), item.OldPath);
			// An event with no known user is stored with an empty User, not null.
			Assert.Equal(string.Empty, item.User);
			Assert.Equal(1, StoredItems());
		}

		[Fact]
		public void PastRecentItemsTheOldestItemsGo()
		{
			_manager.AddFolder(NewFolder(_root, "", recentItems: 2));
			_manager.Save();
			foreach (var name in new[] { "1", "2", "3" })
			{
				_manager.AddFileSystemEvent(Store.Created(_root, name));
			}
			_manager.Save();

			var items = new FileSystemEventManager().Folders.Single().FolderItemsAsList;
			// With RecentItems 2 and three events, item 1 is dropped and the rest come back newest
			// first; the count shows the dropped row left the store too.
			Assert.Equal(new[] { "3", "2" }, items.Select(i => Path.GetFileName(i.Path)));
			Assert.Equal(2, StoredItems());
		}

		[Fact]
		public void RemovedFolderLeavesTheStoreWithItsItemsLoadedOrNot()
		{
			var other = Store.NewDirectory();
			_manager.AddFolder(NewFolder(_root, ""));
			_manager.AddFolder(NewFolder(other, ""));
			_manager.Save();
			_manager.AddFileSystemEvent(Store.Created(_root, "a.txt"));
			_manager.AddFileSystemEvent(Store.Created(other, "b.txt"));
			_manager.Save();
			_manager.Close();

			var manager = new FileSystemEventManager();
			// One folder gets an unsaved event in this manager before removal and the other none;
			// the count of 0 afterwards shows neither left rows behind.
			manager.AddFileSystemEvent(Store.Created(_root, "c.txt"));
			foreach (var folder in manager.Folders)
			{
				manager.RemoveFolder(folder);
			}
			manager.Save();
			manager.AddFolder(NewFolder(Store.NewDirectory(), ""));
			manager.Save();

			Assert.Single(new FileSystemEventManager().Folders);
			Assert.Equal(0, StoredItems());
		}

		/// <summary>
		/// Patterns are split on ';' and match whole names regardless of case: "old.thumbs.db" is
		/// not "thumbs.db" and stays, "THUMBS.DB" is excluded, "a.tmp.txt" misses "*.tmp", and "?"
		/// stands for exactly one character, so file10.txt misses.
		/// </summary>
		[Theory]
		[InlineData("", true, "a.txt", true)]
		[InlineData("*.tmp;thumbs.db", true, "old.thumbs.db", true)]
		[InlineData("*.tmp;thumbs.db", true, "THUMBS.DB", false)]
		[InlineData("*.tmp;thumbs.db", false, "a.tmp", true)]
		[InlineData("*.tmp;thumbs.db", false, "a.tmp.txt", false)]
		[InlineData("file?.txt", false, "file1.txt", true)]
		[InlineData("file?.txt", false, "file10.txt", false)]
		public void FilterIncludesOrExcludesItsMatches(string filter, bool filterExcludeMatches, string fileName, bool included)
		{
			var folder = NewFolder(_root, filter, filterExcludeMatches);
			Assert.Equal(included, folder.IncludeFileSystemEvent(Path.Combine(_root, fileName)));
		}

		[Theory]
		[InlineData(0, 1)]
		[InlineData(50, 50)]
		[InlineData(5000, 1000)]
		public void FolderItemsLengthStaysWithinItsBounds(int recentItems, int length)
		{
			// The cases show RecentItems 0 raised to a length of 1, 50 kept, and 5000 cut to 1000.
			Assert.Equal(length, NewFolder(_root, "", recentItems: recentItems).FolderItemsLength);
		}

		[Fact]
		public void OnlyARenameKeepsAnOldPath()
		{
			// A non-rename event gives an empty OldFullPath rather than null.
			Assert.Equal(string.Empty, Store.Created(_root, "a.txt").OldFullPath);
			var renamed = Store.Event(_root, new RenamedEventArgs(WatcherChangeTypes.Renamed, _root, "b.txt", "a.txt"));
			Assert.Equal(Path.Combine(_root, "a.txt"), renamed.OldFullPath);
		}

		[Fact]
		public void CollectionChangeReachesAHandlerOnTheSameThread()
		{
			var collection = new DispatchedObservableCollection<string>();
			var changes = 0;
			collection.CollectionChanged += (sender, e) =>
			{
				Assert.Same(collection, sender);
				changes++;
			};
			collection.Add("a");
			collection.Remove("a");
			// Add and Remove each reached the handler once before returning.
			Assert.Equal(2, changes);
		}
	}
}
