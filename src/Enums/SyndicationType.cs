/*
 * Distinguishes RSS from Atom as the two syndication formats.
 */
namespace JalraNo.Feedsource.Model.Enums
{
    public enum SyndicationType
    {
        Rss,
        Atom
    }
}
