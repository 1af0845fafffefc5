/*
 * Copies a FileSystemWatcher notification into a plain, settable record of watched root, change
 * type and paths; User always starts empty.
 */
using System.IO;

namespace JalraNo.Feedsource.Model.Entities
{
    public class FileSystemChangedEventArgs
    {
		public FileSystemChangedEventArgs(FileSystemWatcher watcher, FileSystemEventArgs e)
		{
			RootPath = watcher.Path;

			EventType = e.ChangeType;

			FullPath = e.FullPath;

			User = string.Empty;

			// Only rename notifications carry a previous path; every other change type gets an
			// empty string rather than null.
			if (e is RenamedEventArgs)
			{
				OldFullPath = ((RenamedEventArgs) e).OldFullPath;
			}
			else
			{
				OldFullPath = string.Empty;
			}
		}


        public string RootPath { get; set; }

        public WatcherChangeTypes EventType { get; set; }

        public string FullPath { get; set; }

        public string OldFullPath { get; set; }

        public string User { get; set; }
    }
}
