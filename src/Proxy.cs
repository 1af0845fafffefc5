/*
 * Wraps a WCF channel for service contract T at a fixed URI. It builds the channel through
 * ProxyChannelFactory and turns the channel's lifecycle events into its own Connected and
 * Disconnected events. Derived classes call ConnectProxy or Open, or their async forms, which run
 * on a thread-pool thread through delegate BeginInvoke. Open rebuilds the channel when it is
 * missing, closed or faulted. When T declares a callback contract, the derived class itself must
 * implement it and is passed as the duplex callback object.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using log4net;

namespace JalraNo.Feedsource.Model
{
	public class Proxy<T> : IDisposable where T : class
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region ServiceProviderProxyEventHandler

		public delegate void ServiceProviderProxyEventHandler(object sender, AsyncCompletedEventArgs e);

		#endregion ServiceProviderProxyEventHandler

		private readonly string _uri;
		/// <summary>
		/// The current channel, cast to IChannel wherever its state or events are used;
		/// ConnectProxy replaces it on each run.
		/// </summary>
		protected T Provider;

		public Proxy(string uri)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(String.Format("Instantiating ServiceProviderProxy<{0}>", typeof(T).Name));
			}

			_uri = uri;
		}

		/// <summary>
		/// Attempts to connect to service provider. 
		/// Raises Connected event upon success.
		/// </summary>
		private delegate void AsyncMethodCaller();
		protected void ConnectProxyAsync()
		{
			AsyncMethodCaller methodCaller = new AsyncMethodCaller(this.ConnectProxy);
			// No callback is given and EndInvoke is never called, so the caller gets no result,
			// and success shows only through the Connected event.
			methodCaller.BeginInvoke(null, null);
		}

		protected void ConnectProxy()
		{
			// Handlers come off the old channel so its later Closed or Faulted events stop raising
			// Disconnected once it is replaced.
			if (Provider != null)
			{
				if (Log.IsDebugEnabled)
				{
					Log.Debug("Unregistering IChannel event handlers");
				}

				((IChannel)Provider).Closed -= new EventHandler(this.ChannelClosed);
				((IChannel)Provider).Closing -= new EventHandler(this.ChannelClosing);
				((IChannel)Provider).Faulted -= new EventHandler(this.ChannelFaulted);
				((IChannel)Provider).Opened -= new EventHandler(this.ChannelOpened);
				((IChannel)Provider).Opening -= new EventHandler(this.ChannelOpening);
			}

			// Only the attribute declared directly on T is read, since inherit is false; its
			// CallbackContract chooses between a duplex and a plain channel.
			var serviceContractAttribute = typeof(T).GetCustomAttributes(typeof(ServiceContractAttribute), false).Cast<ServiceContractAttribute>().FirstOrDefault();

			if (serviceContractAttribute != null && serviceContractAttribute.CallbackContract != null)
			{
				var callback = serviceContractAttribute.CallbackContract;

				if (Log.IsDebugEnabled)
				{
					Log.Debug(String.Format("{0} requires CallBackContract implemented as {1}", typeof(T).Name, callback.Name));
				}

				// For example, if T's callback contract is an interface that the concrete derived
				// class implements, this instance serves as the callback; otherwise an
				// InvalidOperationException is thrown.
				if (callback.IsAssignableFrom(GetType()))
				{
					if (Log.IsDebugEnabled)
					{
						Log.Debug(String.Format("Calling ProxyChannelFactory<{0}>.GetProxyDuplexChannel({1}, {2})", typeof(T).Name, _uri, callback.Name));
					}

					Provider = ProxyChannelFactory<T>.GetProxyDuplexChannel(_uri, this);
				}
				else
				{
					throw new InvalidOperationException(String.Format("{0} does not implement required callback {1} for {2}", GetType().Name, callback.Name, typeof(T).Name));
				}
			}
			else
			{
				if (Log.IsDebugEnabled)
				{
					Log.Debug(String.Format("Calling ProxyChannelFactory<{0}>.GetProxyChannel({1})", typeof(T).Name, _uri));
				}

				Provider = ProxyChannelFactory<T>.GetProxyChannel(_uri);
			}

			if (Provider != null)
			{
				if (Log.IsDebugEnabled)
				{
					Log.Debug("Registering IChannel event handlers");
				}
				((IChannel)Provider).Closing += new EventHandler(this.ChannelClosing);
				((IChannel)Provider).Closed += new EventHandler(this.ChannelClosed);
				((IChannel)Provider).Faulted += new EventHandler(this.ChannelFaulted);
				((IChannel)Provider).Opening += new EventHandler(this.ChannelOpening);
				((IChannel)Provider).Opened += new EventHandler(this.ChannelOpened);

				try
				{
					// Open finds the new channel in the Created state and opens it. Failures are
					// logged and not rethrown, so a caller of ConnectProxy learns of success only
					// through Connected.
					this.Open();
				}
				catch (EndpointNotFoundException exception)
				{
					if (Log.IsErrorEnabled)
					{
						Log.Error(exception.Message);
					}
				}
				catch (TimeoutException exception)
				{
					if (Log.IsErrorEnabled)
					{
						Log.Error(exception.Message);
					}
				}
				catch (CommunicationException exception)
				{
					if (Log.IsErrorEnabled)
					{
						Log.Error(exception.Message);
					}
				}
				catch (Exception exception)
				{
					if (Log.IsErrorEnabled)
					{
						Log.Error(exception.Message);
					}
				}
			}
			else
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(String.Format("ProxyChannelFactory<{0}> returned null", typeof(T).Name));
				}
			}
		}

		protected void ChannelOpening(object sender, EventArgs e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("ChannelOpening");
			}
		}

		protected void ChannelOpened(object sender, EventArgs e)
		{
			try
			{
				if (Log.IsDebugEnabled)
				{
					Log.Debug("ChannelOpened");
				}

				// Raised with no error and cancelled false to signal a successful connection.
				InvokeConnected(null, false, null);
			}
			catch (CommunicationException exception)
			{
				if (Log.IsDebugEnabled)
				{
					Log.Debug(exception.Message);
				}
			}
			catch (TimeoutException exception)
			{
				if (Log.IsDebugEnabled)
				{
					Log.Debug(exception.Message);
				}
			}
			catch (Exception exception)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(exception.Message);
				}
				throw;
			}
		}

		protected void ChannelFaulted(object sender, EventArgs e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("ChannelFaulted");
			}

			// A fault and a close both raise Disconnected, each carrying a CommunicationException
			// with cancelled set to true.
			InvokeDisconnected(new CommunicationException("ChannelFaulted"), true, null);
		}

		protected void ChannelClosing(object sender, EventArgs e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("ChannelClosing");
			}
		}

		protected void ChannelClosed(object sender, EventArgs e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("ChannelClosed");
			}

			InvokeDisconnected(new CommunicationException("ChannelClosed"), true, null);
		}

		protected void OpenAsync()
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("OpenAsync()");
			}

			AsyncMethodCaller methodCaller = new AsyncMethodCaller(this.Open);
			methodCaller.BeginInvoke(null, null);
		}

		protected void Open()
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("Open()");
			}
			try
			{
				IChannel channel = (IChannel)Provider;
				if (channel == null)
				{
					if (Log.IsDebugEnabled)
					{
						Log.Debug("Channel was null");
					}

					// ConnectProxy calls Open again once it has a channel, and that inner call
					// opens the new Created channel.
					ConnectProxy();
				}
				else
				{
					if (Log.IsDebugEnabled)
					{
						Log.Debug(String.Format("Channel State is {0}", channel.State));
					}

					// The local channel still refers to the old channel afterward, so the Created
					// check below does not fire for it; the new channel is opened by the Open call
					// inside ConnectProxy.
					if (channel.State == CommunicationState.Closed || channel.State == CommunicationState.Faulted)
					{
						ConnectProxy();		// Generates a new Provider (IChannel.State defaults to Created)
					}

					if (channel.State == CommunicationState.Created)
					{
						// The open waits up to five minutes; a channel already Opening or Opened
						// is left as it is.
						channel.Open(new TimeSpan(0, 5, 0));
					}
				}
			}
			catch (Exception exception)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(exception.Message);
				}
				throw;
			}
		}

		protected void Close()
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("Close()");
			}
			try
			{
				IChannel channel = (IChannel)Provider;
				if (channel != null)
				{
					if (Log.IsDebugEnabled)
					{
						Log.Debug(String.Format("Channel State is {0}", channel.State));
					}

					// A graceful close with a one-second timeout is tried only on an opened
					// channel; a channel in any other state is aborted at once.
					if (channel.State == CommunicationState.Opened)
					{
						channel.Close(new TimeSpan(0, 0, 1));
					}
					else
					{
						channel.Abort();
					}
				}
			}
			catch (Exception exception)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(exception.Message);
				}
				// If the graceful close throws, the channel is aborted instead, and Abort logs and
				// swallows its own errors.
				Abort();
			}
		}

		protected virtual void Abort()
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("Abort()");
			}

			try
			{
				IChannel channel = (IChannel)Provider;
				if (channel != null)
				{
					channel.Abort();
				}
			}
			catch (Exception exception)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(exception.Message);
				}
			}
		}

		public event ServiceProviderProxyEventHandler Connected;
		protected void InvokeConnected(Exception error, bool cancelled, object state)
		{
			var handler = Connected;
			if (handler != null)
			{
				if (Log.IsDebugEnabled)
				{
					Log.Debug("InvokeConnected()");
				}
				// Handlers run synchronously on whichever thread raised the channel event or
				// called the method.
				handler(this, new AsyncCompletedEventArgs(error, cancelled, state));
			}
		}

		public event ServiceProviderProxyEventHandler Disconnected;
		protected void InvokeDisconnected(Exception error, bool cancelled, object state)
		{
			var handler = Disconnected;
			if (handler != null)
			{
				if (Log.IsDebugEnabled)
				{
					Log.Debug("InvokeDisconnected()");
				}
				handler(this, new AsyncCompletedEventArgs(error, cancelled, state));
			}
		}

		public void Dispose()
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("Diposing");
			}
			// Disposal only closes the channel and leaves the handlers attached, so closing an
			// opened channel can still raise Disconnected.
			Close();
		}
	}
}
