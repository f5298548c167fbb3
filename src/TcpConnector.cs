/*
 * Opens a TcpClient with a time limit by running the blocking connect on a background thread and
 * waiting at most Timeout milliseconds for it. The worker stores either the client or the
 * exception in shared fields, which Connect reads after the join.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

public class TcpConnector
{
	protected string Host;

	protected int Port;

	protected int Timeout;

	protected TcpClient Client;

	protected bool Connected;

	protected Exception Error;

	public TcpConnector(IPEndPoint endPoint, int timeout)
	{
		Host = endPoint.Address.ToString();
		Port = endPoint.Port;
		Timeout = timeout;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public TcpClient Connect()
	{
		Connected = false;
		Error = null;
		Thread thread = new Thread(ConnectWorker);
		thread.IsBackground = true;
		thread.Start();
		thread.Join(Timeout);
		if (Connected)
		{
			thread.Abort();
			return Client;
		}
		thread.Abort();
		if (Error != null)
		{
			throw Error;
		}
		// Reached when the worker neither connected nor failed within the timeout.
		throw new TimeoutException(string.Format(Module.bz<string>(399025515), Host, Port));
	}

	protected void ConnectWorker()
	{
		try
		{
			Client = new TcpClient(Host, Port);
			Connected = true;
		}
		catch (Exception ex)
		{
			Error = ex;
		}
	}
}
