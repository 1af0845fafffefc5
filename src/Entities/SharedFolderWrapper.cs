/*
 * Holds one folder path, set through the constructor or the property, and nothing else.
 */
namespace JalraNo.Feedsource.Model.Entities
{
    public class SharedFolderWrapper
    {
        public SharedFolderWrapper()
        {
        }

        public SharedFolderWrapper(string path)
            : this()
        {
            Path = path;
        }

		public string Path { get; set; }
	}
}
