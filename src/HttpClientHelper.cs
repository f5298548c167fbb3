/*
 * Static wrappers over HttpWebRequest for form POSTs and GETs. PostFormEncoded and DownloadString
 * send and read text as gb2312 and return the body string. OpenResponseAllowingAnyCert and
 * PostFormData return the open HttpWebResponse, which ReadResponseText can then read as UTF-8. For
 * https URLs those two install CheckValidationResult as the ServicePointManager callback and
 * switch the request to HTTP/1.0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

public class HttpClientHelper
{
    /// <summary>
    /// isSuccess is written only on failure, so callers must set it to true beforehand. On any
    /// exception the message is printed and also returned, so the returned string alone cannot tell
    /// a reply from an error.
    /// </summary>
    public static string PostFormEncoded(string url, string data, ref bool isSuccess)
    {
        try
        {
            var httpRequest = (HttpWebRequest)WebRequest.Create(url);
            httpRequest.Method = "POST";
            httpRequest.ContentType = "application/x-www-form-urlencoded";
            // ContentLength is the gb2312 byte count, matching what the writer below emits;
            // multi-byte characters make it differ from data.Length.
            var byteCount = Encoding.GetEncoding("gb2312").GetByteCount(data);
            httpRequest.ContentLength = byteCount;
            var postStream = httpRequest.GetRequestStream();
            var streamWriter = new StreamWriter(postStream, Encoding.GetEncoding("gb2312"));
            streamWriter.Write(data);
            // Closing the writer flushes the encoded body into the request stream before
            // GetResponse is called.
            streamWriter.Close();

            var httpRes = (HttpWebResponse)httpRequest.GetResponse();
            var resStream = httpRes.GetResponseStream();
            var resReader = new StreamReader(resStream, Encoding.GetEncoding("gb2312"));
            var responseText = resReader.ReadToEnd();
            resReader.Close();
            resStream.Close();
            return responseText;
        }
        catch (Exception ex)
        {
            isSuccess = false;
            Console.Write(ex.Message);
            return ex.Message;
        }
    }

    public static string DownloadString(string url, string query)
    {
        // The '?' is added only for a non-empty query. Unlike PostFormEncoded, exceptions reach
        // the caller.
        var httpReq = (HttpWebRequest)WebRequest.Create(url + (query == "" ? "" : "?") + query);
        httpReq.Method = "GET";
        httpReq.ContentType = "application/x-www-form-urlencoded";
        var resStream = ((HttpWebResponse)httpReq.GetResponse()).GetResponseStream();
        var resReader = new StreamReader(resStream, Encoding.GetEncoding("gb2312"));
        var responseText = resReader.ReadToEnd();
        resReader.Close();
        resStream.Close();
        return responseText;
    }

    public static HttpWebResponse OpenResponseAllowingAnyCert(string url)
    {
        HttpWebRequest httpRequest = null;

        if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
        {
            // This callback is process-wide, affecting every later request, not just this one. It
            // accepts a certificate only when there are no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
            httpRequest = WebRequest.Create(url) as HttpWebRequest;
            httpRequest.ProtocolVersion = HttpVersion.Version10;
        }
        else
            httpRequest = WebRequest.Create(url) as HttpWebRequest;

        httpRequest.Method = "GET";
        return httpRequest.GetResponse() as HttpWebResponse;
    }

    public static HttpWebResponse PostFormData(string url, IDictionary<string, string> parameter)
    {
        HttpWebRequest myHttpWebRequest = null;

        var sb = new StringBuilder();
        int i = 0;

        // Same https setup as OpenResponseAllowingAnyCert, with the same process-wide effect.
        if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
        {
            ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
            myHttpWebRequest = WebRequest.Create(url) as HttpWebRequest;
            myHttpWebRequest.ProtocolVersion = HttpVersion.Version10;
        }
        else
            myHttpWebRequest = WebRequest.Create(url) as HttpWebRequest;

        myHttpWebRequest.Method = "POST";
        myHttpWebRequest.ContentType = "application/x-www-form-urlencoded";

        // A body is written only when there are parameters. {a:1, b:2} becomes "a=1&b=2". Keys and
        // values are URL-encoded from UTF-8, so the ASCII body carries '&', '=', '+', '%' and
        // non-ASCII characters intact.
        if (parameter != null && parameter.Count > 0)
        {
            foreach (var p in parameter.Keys)
            {
                if (i > 0)
                    sb.AppendFormat("&{0}={1}", WebUtility.UrlEncode(p), WebUtility.UrlEncode(parameter[p]));
                else
                    sb.AppendFormat("{0}={1}", WebUtility.UrlEncode(p), WebUtility.UrlEncode(parameter[p]));
                i++;
            }

            var data = Encoding.ASCII.GetBytes(sb.ToString());
            using (var stream = myHttpWebRequest.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
        }

        // With a null or empty dictionary no request stream is opened, so the POST goes out
        // without a body.
        return myHttpWebRequest.GetResponse() as HttpWebResponse;
    }

    public static string ReadResponseText(HttpWebResponse httpWebRes)
    {
        // Disposing the reader also closes the response stream, so the response can be read only
        // once.
        using (var cSStreamReader = new StreamReader(httpWebRes.GetResponseStream(), Encoding.UTF8))
        {
            return cSStreamReader.ReadToEnd();
        }
    }

    private static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
    {
        // Returning true only for SslPolicyErrors.None means any chain or name error still fails
        // the request.
        if (errors == System.Net.Security.SslPolicyErrors.None)
        {
            return true;
        }
        return false;
    }
}
