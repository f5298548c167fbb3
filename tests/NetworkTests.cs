/*
 * Exercises HttpClientHelper and TcpConnector against real loopback endpoints. OneRequestServer
 * starts an HttpListener on a free port and answers exactly one request in a continuation,
 * capturing the request and its body. Each HTTP test calls the helper, which blocks until the
 * reply arrives, then waits on Received to inspect what the server got. The TCP tests use a bare
 * TcpListener, or a port with nothing listening, to check connecting and how errors come back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Runs alone: its blocking requests hold thread-pool threads that timing-bound tests beside it need.
[CollectionDefinition("network", DisableParallelization = true)]
public class NetworkCollection { }

[Collection("network")]
public class NetworkTests
{
    static readonly Encoding Gb2312 = Encoding.GetEncoding("gb2312");

    /// <summary>
    /// Binding to port 0 lets the OS pick an unused port, and stopping the probe at once frees that
    /// port for a server or, left unused, for a refused connection.
    /// </summary>
    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // Answers one request on 127.0.0.1 and records what arrived.
    sealed class OneRequestServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Task<Tuple<HttpListenerRequest, byte[]>> handled;
        public readonly string Url;

        public OneRequestServer(int status, byte[] reply)
        {
            Url = "http://127.0.0.1:" + FreePort() + "/p/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // The body is copied out before the response is closed, because the request stream
            // can't be read after that, and the tuple is what Received returns.
            handled = listener.GetContextAsync().ContinueWith(t =>
            {
                HttpListenerContext context = t.Result;
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                context.Response.StatusCode = status;
                // The reply always declares gb2312, whatever encoding its bytes actually use.
                context.Response.ContentType = "text/plain; charset=gb2312";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
                return Tuple.Create(context.Request, body.ToArray());
            });
        }

        public Tuple<HttpListenerRequest, byte[]> Received()
        {
            // The wait is capped at ten seconds, so a request that never arrives fails the test
            // instead of hanging it.
            Assert.True(handled.Wait(10000), "no request reached the server");
            return handled.Result;
        }

        public void Dispose() { listener.Close(); }
    }

    [Fact]
    public void PostFormEncoded_SendsGb2312FormAndReturnsReply()
    {
        using (var server = new OneRequestServer(200, Gb2312.GetBytes("收到")))
        {
            bool isSuccess = true;
            // isSuccess starts true, so the assertion below shows that success leaves it true.
            string reply = HttpClientHelper.PostFormEncoded(server.Url, "name=温度&v=1", ref isSuccess);
            var received = server.Received();
            Assert.True(isSuccess);
            Assert.Equal("收到", reply);
            Assert.Equal("POST", received.Item1.HttpMethod);
            Assert.Equal("application/x-www-form-urlencoded", received.Item1.ContentType);
            // The sent body is compared byte for byte, so it must be the gb2312 encoding of the
            // form text and not UTF-8.
            Assert.Equal(Gb2312.GetBytes("name=温度&v=1"), received.Item2);
        }
    }

    [Fact]
    public void PostFormEncoded_OnFailureClearsIsSuccessAndReturnsMessage()
    {
        using (var server = new OneRequestServer(500, new byte[0]))
        {
            bool isSuccess = true;
            // A 500 status makes the helper clear isSuccess and return text that carries the
            // status code, rather than throwing.
            string reply = HttpClientHelper.PostFormEncoded(server.Url, "a=1", ref isSuccess);
            server.Received();
            Assert.False(isSuccess);
            Assert.Contains("500", reply);
        }
    }

    [Theory]
    [InlineData("a=1&b=2", "/p/?a=1&b=2")]
    [InlineData("", "/p/")]
    public void DownloadString_AddsQueryOnlyWhenGiven(string query, string path)
    {
        using (var server = new OneRequestServer(200, Gb2312.GetBytes("温度")))
        {
            // An empty query adds no question mark, so RawUrl stays /p/.
            string reply = HttpClientHelper.DownloadString(server.Url, query);
            var received = server.Received();
            Assert.Equal("温度", reply);
            Assert.Equal("GET", received.Item1.HttpMethod);
            Assert.Equal(path, received.Item1.RawUrl);
        }
    }

    // The reply declares gb2312 but is UTF-8; ReadResponseText decodes UTF-8 regardless.
    [Fact]
    public void PostFormData_JoinsPairs_ReadResponseTextDecodesUtf8()
    {
        using (var server = new OneRequestServer(200, Encoding.UTF8.GetBytes("温度 ok")))
        {
            var parameters = new Dictionary<string, string> { { "a", "1" }, { "b", "x y&c=1+2%" } };
            // The response is disposed before Received is called, which works because the server's
            // continuation finished when it closed the response.
            using (HttpWebResponse response = HttpClientHelper.PostFormData(server.Url, parameters))
                Assert.Equal("温度 ok", HttpClientHelper.ReadResponseText(response));
            var received = server.Received();
            Assert.Equal("POST", received.Item1.HttpMethod);
            // Each value is form-encoded: a space becomes +, and &, =, + and % become %26, %3D,
            // %2B and %25, so b's value can't split into extra pairs, and the pairs are joined
            // with & in dictionary order.
            Assert.Equal("a=1&b=x+y%26c%3D1%2B2%25", Encoding.ASCII.GetString(received.Item2));
        }
    }

    [Fact]
    public void TcpConnector_ConnectsToListener()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            var endPoint = new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            using (TcpClient client = new TcpConnector(endPoint, 5000).Connect())
            {
                Assert.True(client.Connected);
                // The connection completes into the listener's backlog, so it can still be
                // accepted after Connect has returned.
                using (TcpClient accepted = listener.AcceptTcpClient())
                    Assert.True(accepted.Connected);
            }
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void TcpConnector_RefusedPortRethrowsWorkerError()
    {
        var endPoint = new IPEndPoint(IPAddress.Loopback, FreePort());
        // Assert.Throws requires the exact type, so the connector throws the SocketException
        // itself rather than wrapping it.
        var error = Assert.Throws<SocketException>(() => new TcpConnector(endPoint, 5000).Connect());
        Assert.Equal(SocketError.ConnectionRefused, error.SocketErrorCode);
    }
}
