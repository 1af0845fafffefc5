/*
 * Builds a WCF ServiceHost for TImplementation at a base URI, without opening it, and exposes
 * TServiceContract over a named-pipe binding at the given endpoint address.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using log4net;

namespace JalraNo.Feedsource.Model
{
    public class ServiceHostFactory
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static ServiceHost GetServiceHost<TImplementation, TServiceContract>(string baseUri, string endpoint)
            where TImplementation : TServiceContract
            where TServiceContract : class
        {
            try
            {
                if (String.IsNullOrEmpty(baseUri))
                {
                    // Empty strings are rejected just like null, and the exception is caught
                    // below, so the caller gets null rather than the exception.
                    throw new ArgumentNullException("baseUri");
                }

                if (String.IsNullOrEmpty(endpoint))
                {
                    throw new ArgumentNullException("endpoint");
                }

                var serviceHost = new ServiceHost(typeof(TImplementation), new Uri(baseUri));
                // A ReceiveTimeout of TimeSpan.MaxValue keeps idle connections from being closed
                // by the receive timeout.
                serviceHost.AddServiceEndpoint(typeof(TServiceContract),
                    new NetNamedPipeBinding { ReceiveTimeout = TimeSpan.MaxValue },
                    endpoint);

                return serviceHost;
            }
            catch (Exception exception)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error(String.Format("Error in GetServiceHost for {0} with endpoint {1}", baseUri, endpoint), exception);
                }
            }

            // Reached only after a failure, such as an invalid URI, which has been logged but not
            // rethrown.
            return null;
        }
    }
}
