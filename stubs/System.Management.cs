// Stand-in for WMI (System.Management), which Mono does not implement: only the members that the back end
// calls. There is no WMI on this machine, so every connection fails with ManagementException.
using System.Collections;

namespace System.Management
{
	public enum ImpersonationLevel
	{
		Impersonate
	}

	public enum AuthenticationLevel
	{
		Default
	}

	public class ConnectionOptions
	{
		public ImpersonationLevel Impersonation { get; set; }

		public AuthenticationLevel Authentication { get; set; }
	}

	public class ManagementException : Exception
	{
		public ManagementException(string message)
			: base(message)
		{
		}
	}

	public class ManagementScope
	{
		private readonly string _path;

		public ManagementScope(string path, ConnectionOptions options)
		{
			_path = path;
		}

		public void Connect()
		{
			throw new ManagementException(string.Format("There is no WMI on this machine to connect to {0}.", _path));
		}
	}

	public class ObjectQuery
	{
		public ObjectQuery(string queryString)
		{
		}
	}

	public class ManagementObjectSearcher
	{
		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
		{
		}

		public IEnumerable Get()
		{
			throw new ManagementException("There is no WMI on this machine.");
		}
	}

	public class ManagementObject
	{
		public object this[string propertyName]
		{
			get
			{
				throw new ManagementException("There is no WMI on this machine.");
			}
		}
	}
}
