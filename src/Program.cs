using System;
using System.Reflection;
using JalraNo.Feedsource.Model.FileSystemEvents;
using log4net;
using log4net.Config;
using Mono.Unix;
using Mono.Unix.Native;

namespace JalraNo.Feedsource.Model
{
	/// <summary>
	/// The back end: records the events of the stored folders and serves them over the named pipe until Ctrl+C.
	/// </summary>
	public class Program
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static void Main()
		{
			XmlConfigurator.Configure();
			var manager = new FileSystemEventManager();
			SyndicationServiceProvider.Open(manager);
			var host = ServiceHostFactory.GetServiceHost<SyndicationServiceProvider, ISyndicationServiceProvider>(ProxyUri.FeedsourceUriBase, ProxyUri.FeedsourceEndpoint);
			host.Open();
			if (Log.IsInfoEnabled)
			{
				Log.Info(String.Format("Serving {0} until Ctrl+C", ProxyUri.FeedsourceUri));
			}

			new UnixSignal(Signum.SIGINT).WaitOne();
			host.Close();
			manager.Save();
			manager.Close();
		}
	}
}
