// Stand-in for WCF's net.pipe transport (System.ServiceModel), which does not work under Mono: only the
// members that the back end calls. A channel is one session over a local named pipe (System.IO.Pipes)
// named from its address; a call carries the operation's name and arguments, and its reply the result,
// each serialized by DataContractSerializer. One-way calls get no reply. The host makes one instance of
// the service a session and answers its calls in order. Duplex callbacks are not carried: no contract of
// the back end declares one.
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.Threading;

namespace System.ServiceModel
{
	[AttributeUsage(AttributeTargets.Interface)]
	public sealed class ServiceContractAttribute : Attribute
	{
		public Type CallbackContract { get; set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class OperationContractAttribute : Attribute
	{
		public bool IsOneWay { get; set; }
	}

	public enum CommunicationState
	{
		Created,
		Opening,
		Opened,
		Closing,
		Closed,
		Faulted
	}

	[Serializable]
	public class CommunicationException : Exception
	{
		public CommunicationException(string message, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}

	[Serializable]
	public class EndpointNotFoundException : CommunicationException
	{
		public EndpointNotFoundException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class NetNamedPipeBinding
	{
		public TimeSpan ReceiveTimeout { get; set; }

		public long MaxReceivedMessageSize { get; set; }
	}

	public class EndpointAddress
	{
		public EndpointAddress(string uri)
		{
			Uri = new Uri(uri);
		}

		public Uri Uri { get; private set; }
	}

	public class ChannelFactory<TChannel>
	{
		/// <summary>
		/// The binding is ignored, so its ReceiveTimeout and MaxReceivedMessageSize have no effect
		/// here, unlike WCF, which applies them to the channel.
		/// </summary>
		public ChannelFactory(NetNamedPipeBinding binding)
		{
		}

		public TChannel CreateChannel(EndpointAddress address)
		{
			return (TChannel)new PipeChannel(typeof(TChannel), address.Uri).GetTransparentProxy();
		}
	}

	public class DuplexChannelFactory<TChannel> : ChannelFactory<TChannel>
	{
		public DuplexChannelFactory(object callbackObject, NetNamedPipeBinding binding)
			: base(binding)
		{
		}
	}

	public class ServiceHost
	{
		private readonly Type _serviceType;
		private readonly Uri _baseAddress;
		private readonly Dictionary<string, Type> _endpoints = new Dictionary<string, Type>();
		private readonly List<NamedPipeServerStream> _pipes = new List<NamedPipeServerStream>();
		private bool _closed;

		/// <summary>
		/// Only the first base address is used, whereas WCF keeps them all.
		/// </summary>
		public ServiceHost(Type serviceType, params Uri[] baseAddresses)
		{
			_serviceType = serviceType;
			_baseAddress = baseAddresses[0];
		}

		public void AddServiceEndpoint(Type implementedContract, NetNamedPipeBinding binding, string address)
		{
			_endpoints.Add(PipeMessage.PipeName(new Uri(_baseAddress.AbsoluteUri.TrimEnd('/') + "/" + address)), implementedContract);
		}

		public void Open()
		{
			foreach (var endpoint in _endpoints)
			{
				Listen(endpoint.Key, endpoint.Value);
			}
		}

		public void Close()
		{
			lock (_pipes)
			{
				_closed = true;
				_pipes.ForEach(pipe => pipe.Dispose());
			}
		}

		// The pipe listens once it is made; the session it accepts starts the next listener, then is served.
		private void Listen(string pipeName, Type contract)
		{
			NamedPipeServerStream pipe;
			lock (_pipes)
			{
				if (_closed)
				{
					return;
				}
				pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
				_pipes.Add(pipe);
			}
			new Thread(() =>
			{
				try
				{
					pipe.WaitForConnection();
					Listen(pipeName, contract);
					Serve(pipe, contract, Activator.CreateInstance(_serviceType));
				}
				catch (Exception)
				{
					// The host was closed, or the client went away.
				}
				lock (_pipes)
				{
					_pipes.Remove(pipe);
				}
				pipe.Dispose();
			}) { IsBackground = true }.Start();
		}

		private static void Serve(Stream pipe, Type contract, object service)
		{
			var reader = new BinaryReader(pipe);
			var writer = new BinaryWriter(pipe);
			while (true)
			{
				var operation = contract.GetMethod(reader.ReadString());
				var args = operation.GetParameters().Select(parameter => PipeMessage.Read(reader, parameter.ParameterType)).ToArray();
				var oneWay = PipeMessage.IsOneWay(operation);
				try
				{
					var result = operation.Invoke(service, args);
					if (!oneWay)
					{
						writer.Write(true);
						PipeMessage.Write(writer, operation.ReturnType, result);
					}
				}
				catch (TargetInvocationException exception)
				{
					// The service exception's message goes back to the client, which raises it as
					// a CommunicationException; WCF by default sends a FaultException that
					// withholds the message unless exception details are included in faults.
					if (!oneWay)
					{
						writer.Write(false);
						writer.Write(exception.InnerException.Message);
					}
				}
				writer.Flush();
			}
		}
	}

	internal class PipeChannel : RealProxy, IRemotingTypeInfo, IChannel
	{
		private readonly Uri _address;
		private NamedPipeClientStream _pipe;

		public PipeChannel(Type contract, Uri address)
			: base(contract)
		{
			_address = address;
		}

		public event EventHandler Opening;
		public event EventHandler Opened;
		public event EventHandler Closing;
		public event EventHandler Closed;
		public event EventHandler Faulted;

		public CommunicationState State { get; private set; }

		public string TypeName { get; set; }

		public bool CanCastTo(Type fromType, object o)
		{
			return fromType.IsAssignableFrom(GetProxiedType()) || fromType.IsInstanceOfType(this);
		}

		public void Open(TimeSpan timeout)
		{
			Change(CommunicationState.Opening, Opening);
			try
			{
				_pipe = new NamedPipeClientStream(".", PipeMessage.PipeName(_address), PipeDirection.InOut);
				// Connect(0) fails at once when no server instance is waiting, and the timeout
				// argument is ignored, unlike WCF, which keeps trying until the timeout.
				_pipe.Connect(0);
			}
			catch (Exception exception)
			{
				Change(CommunicationState.Faulted, Faulted);
				throw new EndpointNotFoundException(string.Format("There was no endpoint listening at {0}.", _address), exception);
			}
			Change(CommunicationState.Opened, Opened);
		}

		public void Close(TimeSpan timeout)
		{
			// Close is the same as Abort here, with none of WCF's orderly close.
			Abort();
		}

		public void Abort()
		{
			if (State == CommunicationState.Closed)
			{
				return;
			}
			Change(CommunicationState.Closing, Closing);
			if (_pipe != null)
			{
				_pipe.Dispose();
			}
			Change(CommunicationState.Closed, Closed);
		}

		public override IMessage Invoke(IMessage message)
		{
			var call = (IMethodCallMessage)message;
			try
			{
				var result = call.MethodBase.DeclaringType.IsInstanceOfType(this)
					? call.MethodBase.Invoke(this, call.Args)
					: Call((MethodInfo)call.MethodBase, call.Args);
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
			catch (TargetInvocationException exception)
			{
				return new ReturnMessage(exception.InnerException, call);
			}
			catch (Exception exception)
			{
				return new ReturnMessage(exception, call);
			}
		}

		private object Call(MethodInfo operation, object[] args)
		{
			lock (this)
			{
				if (State != CommunicationState.Opened)
				{
					throw new CommunicationException(string.Format("The channel to {0} is {1}.", _address, State));
				}
				try
				{
					var writer = new BinaryWriter(_pipe);
					writer.Write(operation.Name);
					var parameters = operation.GetParameters();
					for (var i = 0; i < parameters.Length; i++)
					{
						PipeMessage.Write(writer, parameters[i].ParameterType, args[i]);
					}
					writer.Flush();
					if (PipeMessage.IsOneWay(operation))
					{
						return null;
					}
					var reader = new BinaryReader(_pipe);
					if (!reader.ReadBoolean())
					{
						throw new CommunicationException(reader.ReadString());
					}
					return PipeMessage.Read(reader, operation.ReturnType);
				}
				catch (IOException exception)
				{
					Change(CommunicationState.Faulted, Faulted);
					throw new CommunicationException(exception.Message, exception);
				}
			}
		}

		private void Change(CommunicationState state, EventHandler handler)
		{
			State = state;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}

	internal static class PipeMessage
	{
		public static string PipeName(Uri address)
		{
			return address.AbsolutePath.Trim('/').Replace('/', '.');
		}

		public static bool IsOneWay(MethodInfo operation)
		{
			return operation.GetCustomAttributes(typeof(OperationContractAttribute), false).Cast<OperationContractAttribute>().Any(contract => contract.IsOneWay);
		}

		public static void Write(BinaryWriter writer, Type type, object value)
		{
			var stream = new MemoryStream();
			new DataContractSerializer(type).WriteObject(stream, value);
			writer.Write((int)stream.Length);
			writer.Write(stream.ToArray());
		}

		public static object Read(BinaryReader reader, Type type)
		{
			var data = reader.ReadBytes(reader.ReadInt32());
			return new DataContractSerializer(type).ReadObject(new MemoryStream(data));
		}
	}
}

namespace System.ServiceModel.Channels
{
	public interface IChannel
	{
		event EventHandler Opening;
		event EventHandler Opened;
		event EventHandler Closing;
		event EventHandler Closed;
		event EventHandler Faulted;

		CommunicationState State { get; }

		void Open(TimeSpan timeout);

		void Close(TimeSpan timeout);

		void Abort();
	}
}
