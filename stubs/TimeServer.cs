// Stand-in for the time server that TimeManager reads, which can't be had here: it answers every
// GET on loopback with this machine's clock as "yyyy-MM-dd HH:mm:ss". TimeManager.url is pointed
// at Url.
using System;
using System.Globalization;
using System.Net;
using System.Text;

public class TimeServer
{
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;

    public TimeServer(int port)
    {
        Url = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(Url);
        listener.Start();
        listener.BeginGetContext(Answer, null);
    }

    void Answer(IAsyncResult result)
    {
        var context = listener.EndGetContext(result);
        listener.BeginGetContext(Answer, null);
        var body = Encoding.UTF8.GetBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
