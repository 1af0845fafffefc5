/*
 * Copies one FolderItem event record into a data contract object whose six members all serialize,
 * turning the stored change type into the WatcherChangeTypes enum.
 */
using System;
using System.Runtime.Serialization;

namespace JalraNo.Feedsource.Model.Entities
{
    [DataContract]
	public class SyndicatedFolderItemWrapper
	{
        public SyndicatedFolderItemWrapper(FileSystemEvents.FolderItem item)
        {
            Id = item.FolderItemId;
            Time = item.Time;
            // The cast keeps whatever number is stored, with no check that it names a
            // WatcherChangeTypes member.
            Type = (System.IO.WatcherChangeTypes)item.Type;
            Path = item.Path;
            OldPath = item.OldPath;
            User = item.User;
        }

        [DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public DateTime Time { get; set; }

		[DataMember]
        public System.IO.WatcherChangeTypes Type { get; set; }

		[DataMember]
		public string Path { get; set; }

		[DataMember]
		public string OldPath { get; set; }

		[DataMember]
		public string User { get; set; }
	}
}
