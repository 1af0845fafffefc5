using System;

namespace JalraNo.Feedsource.Model
{
    public class ProxyUri
    {
        public const string FeedsourceUriBase = "net.pipe://localhost/JalraNo/Feedsource";
        public const string FeedsourceEndpoint = "SyndicationProvider";
        public static string FeedsourceUri
        {
            get
            {
                return String.Format("{0}/{1}", FeedsourceUriBase, FeedsourceEndpoint);
            }
        }
    }
}
