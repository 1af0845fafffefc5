using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.IO;
using JalraNo.Feedsource.Model.FileSystemEvents;

[assembly: EdmSchema]
[assembly: EdmRelationship("FileSystemEventModel", "FK_Folder_FolderItem", "Folder", RelationshipMultiplicity.One, typeof(Folder), "FolderItem", RelationshipMultiplicity.Many, typeof(FolderItem))]

namespace JalraNo.Feedsource.Model.FileSystemEvents
{
	/// <summary>
	/// The store of watched folders and their items, as set by the connection string FileSystemEventModelContainer.
	/// </summary>
	public class FileSystemEventModelContainer : ObjectContext
	{
		private ObjectSet<Folder> _Folders;

		public FileSystemEventModelContainer()
			: base("name=FileSystemEventModelContainer", "FileSystemEventModelContainer")
		{
			// A new store has no tables yet.
			using (var reader = new StreamReader(GetType().Assembly.GetManifestResourceStream("FileSystemEventModel.sql")))
			{
				ExecuteStoreCommand(reader.ReadToEnd());
			}
		}

		public ObjectSet<Folder> Folders
		{
			get
			{
				return _Folders ?? (_Folders = CreateObjectSet<Folder>("Folders"));
			}
		}

		public void AddToFolders(Folder folder)
		{
			AddObject("Folders", folder);
		}
	}
}
