using System.Text.RegularExpressions;

namespace JalraNo.Feedsource.Model.FileSystemEvents
{
	/// <summary>
	/// A file-name wildcard, * for any run of characters and ? for one, matching the whole name.
	/// </summary>
	public class Wildcard : Regex
	{
		public Wildcard(string pattern, RegexOptions options)
			: base("^" + Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", options)
		{
		}
	}
}
