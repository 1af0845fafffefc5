/*
 * Runs the service end to end: each test opens a new store, hands it to
 * SyndicationServiceProvider, hosts it over the named pipe and talks to it through
 * SyndicationServiceConsumer; Dispose closes the host. Because the provider serves the same
 * manager the test holds, events added straight to _manager show up in the consumer's answers. The
 * tests cover adding, updating and removing folders, licence answers, a consumer with no host
 * listening, disconnection on Dispose, and a real watcher reporting file changes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using JalraNo.Feedsource.Model.Entities;
using JalraNo.Feedsource.Model.FileSystemEvents;
using Xunit;

namespace JalraNo.Feedsource.Model.Tests
{
	public class SyndicationServiceTests : IDisposable
	{
		private readonly string _root = Store.NewDirectory();
		private readonly FileSystemEventManager _manager = Store.Open();
		private readonly ServiceHost _host;

		public SyndicationServiceTests()
		{
			// Must come before the host opens, so the first session already finds a manager.
			SyndicationServiceProvider.Open(_manager);
			_host = ServiceHostFactory.GetServiceHost<SyndicationServiceProvider, ISyndicationServiceProvider>(ProxyUri.FeedsourceUriBase, ProxyUri.FeedsourceEndpoint);
			_host.Open();
		}

		public void Dispose()
		{
			_host.Close();
		}

		[Fact]
		public void UpdatedFolderComesBackWithANewIdItsSettingsAndItsItems()
		{
			using (var consumer = new SyndicationServiceConsumer())
			{
				// A new wrapper carries no stored id; the server assigns one, and the default
				// filter comes back with it.
				consumer.UpdateFolder(new SyndicatedFolderWrapper(_root, false) { RecentItems = 7 });
				var folder = consumer.GetFolders(false).Single();
				Assert.NotEqual(Guid.Empty, folder.Id);
				Assert.Equal(_root, folder.Path);
				Assert.Equal(7, folder.RecentItems);
				Assert.Equal("thumbs.db;desktop.ini", folder.Filter);

				_manager.AddFileSystemEvent(Store.Created(_root, "a.txt"));
				_manager.Save();
				Assert.Equal(Path.Combine(_root, "a.txt"), consumer.GetFolder(folder.Id).FolderItems.Single().Path);

				folder.RecentItems = 9;
				folder.Filter = "*.log";
				// The folder now has a stored id, so this updates it in place instead of adding a
				// second one.
				consumer.UpdateFolder(folder);
				var updated = consumer.GetFolders(false).Single();
				Assert.Equal(folder.Id, updated.Id);
				Assert.Equal(9, updated.RecentItems);
				Assert.Equal("*.log", updated.Filter);
			}
		}

		[Fact]
		public void RemovedFolderIsGone()
		{
			using (var consumer = new SyndicationServiceConsumer())
			{
				consumer.UpdateFolder(new SyndicatedFolderWrapper(_root, false));
				var id = consumer.GetFolders(false).Single().Id;
				consumer.RemoveFolder(id);
				Assert.Empty(consumer.GetFolders(false));
				Assert.Null(consumer.GetFolder(id));
			}
		}

		[Fact]
		public void LicenceIsRefused()
		{
			using (var consumer = new SyndicationServiceConsumer())
			{
				Assert.NotNull(consumer.GetFolders(false));
				Assert.False(consumer.IsLicenseValid());
				Assert.Equal(DateTime.MinValue, consumer.GetLicenseExpiry());
			}
		}

		[Fact]
		public void WithNoServiceListeningCallsAnswerAtOnce()
		{
			// With the host closed, reads come back as null, false or DateTime.MinValue instead of
			// throwing, while UpdateFolder throws; the time bound checks that no call waits for a
			// pipe. Dispose closes the host a second time, which only disposes any pipes left.
			_host.Close();
			var watch = Stopwatch.StartNew();
			using (var consumer = new SyndicationServiceConsumer())
			{
				Assert.Null(consumer.GetFolders(false));
				Assert.Null(consumer.GetFolder(Guid.NewGuid()));
				Assert.False(consumer.IsLicenseValid());
				Assert.Equal(DateTime.MinValue, consumer.GetLicenseExpiry());
				Assert.Throws<CommunicationException>(() => consumer.UpdateFolder(new SyndicatedFolderWrapper(_root, false)));
			}
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5));
		}

		[Fact]
		public void DisposingTheConsumerDisconnectsIt()
		{
			var consumer = new SyndicationServiceConsumer();
			var disconnected = false;
			consumer.Disconnected += (sender, e) => disconnected = true;
			consumer.Dispose();
			Assert.True(disconnected);
		}

		[Fact]
		public void WatchedFolderRecordsCreatedFilesButNotDeletedOnes()
		{
			using (var consumer = new SyndicationServiceConsumer())
			{
				consumer.UpdateFolder(new SyndicatedFolderWrapper(_root, false) { Enabled = true });
				var id = consumer.GetFolders(false).Single().Id;
				var file = Path.Combine(_root, "a.txt");
				File.WriteAllText(file, "a");
				// Polls up to 100 times at 100 ms, ten seconds in all, until the created file is
				// recorded.
				for (var wait = 0; wait < 100 && consumer.GetFolder(id).FolderItems.Count == 0; wait++)
				{
					Thread.Sleep(100);
				}
				File.Delete(file);
				// Gives a Deleted event two seconds to arrive; Single then shows that neither it
				// nor any other event of the write was recorded.
				Thread.Sleep(2000);

				var item = consumer.GetFolder(id).FolderItems.Single();
				Assert.Equal(WatcherChangeTypes.Created, item.Type);
				Assert.Equal(file, item.Path);
			}
		}
	}
}
