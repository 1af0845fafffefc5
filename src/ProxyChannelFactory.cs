using log4net;
using System;
using System.Linq;
using System.Management;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Reflection;
namespace JalraNo.Feedsource.Model
{
    public class ProxyChannelFactory<T> where T : class
    {
        private static readonly log4net.ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly ChannelFactory<T> ChannelFactory = new ChannelFactory<T>(new NetNamedPipeBinding()
        {
            ReceiveTimeout = TimeSpan.MaxValue,
            MaxReceivedMessageSize = 655360
        });

        public static T GetProxyChannel(string uri)
        {
            try
            {
                // Ensure the uri is a listening endpoint
                if (IsEndpointListening(uri))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(String.Format("Endpoint {0} is listening", uri));
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(String.Format("Creating channel for {0}", typeof(T).Name));
                    }
                    return ChannelFactory.CreateChannel(new EndpointAddress(uri));
                }
            }

            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Error in GetProxyChannel()", e);
                }
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(String.Format("Endpoint {0} is not listening", uri));
            }
            return null;
        }

        public static T GetProxyDuplexChannel(string uri, object callback)
        {
            try
            {
                // Ensure the uri is a listening endpoint
                if (IsEndpointListening(uri))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(String.Format("Endpoint {0} is listening", uri));
                    }

                    // Instantiate and open the DuplexChannelFactory
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(String.Format("Creating duplex channel for {0}", typeof(T).Name));
                    }

                    var duplexChannelFactory = new DuplexChannelFactory<T>(callback, new NetNamedPipeBinding()
                    {
                        ReceiveTimeout = TimeSpan.MaxValue,
                        MaxReceivedMessageSize = 655360
                    });

                    return duplexChannelFactory.CreateChannel(new EndpointAddress(uri));
                }
            }

            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Error in GetProxyDuplexChannel()", e);
                }
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(String.Format("Endpoint {0} is not listening", uri));
            }
            return null;
        }

        /// <summary>
        /// Determines whether the endpoint of a particular uri is listening.
        /// </summary>
        /// <param name="uri">The URI to check.</param>
        /// <returns>
        /// <c>true</c> if [is endpoint listening] [the specified URI]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsEndpointListening(string uri)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(String.Format("IsEndpointListening({0})", uri));
            }

            var connectionOptions = new ConnectionOptions() { Impersonation = ImpersonationLevel.Impersonate, Authentication = AuthenticationLevel.Default };
            var managementScope = new ManagementScope(@"\\.\ROOT\ServiceModel", connectionOptions);
            var objectQuery = new ObjectQuery("SELECT * FROM Endpoint");

            try
            {
                managementScope.Connect();

                var managementObjectSearcher = new ManagementObjectSearcher(managementScope, objectQuery);
                var listeners = managementObjectSearcher.Get();

                return listeners.Cast<ManagementObject>().Any(managementObject => String.Compare(managementObject["ListenUri"].ToString(), uri, StringComparison.OrdinalIgnoreCase) == 0);
            }
            catch (ManagementException)
            {
                return true;
            }
        }
    }
}
