// Stand-in for the game's patch server (the PatchServer of ConnectSetting), part of the stand-in program: over HTTP on
// 127.0.0.1 it gives the update list that ResourceWebPathMgr.LoadAllResourcePath reads (<platform>/UpdateList.xml), built
// from the files of assets/Resources/Assetbundles, and serves each file as the bundle that the list names
// (<platform>/<folder>/<Dir>/<name>.assetbundle). It computes no game rules.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace GameServer
{
    public sealed class PatchServer : IDisposable
    {
        readonly string m_Root;
        readonly int m_Port;
        readonly Action<string, string> m_Log;
        readonly HttpListener m_Listener = new HttpListener();

        public PatchServer(string root, int port, Action<string, string> log)
        {
            m_Root = root;
            m_Port = port;
            m_Log = log;
            m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            m_Listener.Start();
            _ = Serve();
            m_Log("patch", "listening on 127.0.0.1:" + m_Port);
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        async Task Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext c;
                try { c = await m_Listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                string[] path = c.Request.Url.AbsolutePath.Trim('/').Split('/');
                byte[] body = path.Length == 2 && path[1] == "UpdateList.xml" ? Encoding.UTF8.GetBytes(UpdateList())
                    : path.Length == 4 ? Bundle(path[1], path[3]) : null;
                m_Log("patch", "get " + c.Request.Url.AbsolutePath + (body == null ? " not found" : ""));
                c.Response.StatusCode = body == null ? 404 : 200;
                if (body != null) c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
        }

        // A node for each folder, named as the client's resource types name theirs (dbf, language), with an F for each file:
        // its bundle's name, its download folder Dir (the version: the file's time to the hour, yyyy-MM-dd-HH, which the
        // client reads as the number yyyyMMddHH) and its time.
        string UpdateList()
        {
            return new XElement("UpdateList", Directory.GetDirectories(m_Root).Select(dir => new XElement(Path.GetFileName(dir).ToLowerInvariant(),
                Directory.GetFiles(dir).Select(f => new XElement("F", new XAttribute("Name", BundleName(f)),
                    new XAttribute("Dir", File.GetLastWriteTimeUtc(f).ToString("yyyy-MM-dd-HH")),
                    new XAttribute("Time", File.GetLastWriteTimeUtc(f).ToString("yyyy/MM/dd HH:mm:ss"))))))).ToString();
        }

        static string BundleName(string file) => Path.GetFileNameWithoutExtension(file).ToLowerInvariant() + ".assetbundle";

        byte[] Bundle(string folder, string name)
        {
            string dir = Directory.GetDirectories(m_Root).FirstOrDefault(d => Path.GetFileName(d).ToLowerInvariant() == folder);
            string file = dir == null ? null : Directory.GetFiles(dir).FirstOrDefault(f => BundleName(f) == name);
            return file == null ? null : File.ReadAllBytes(file);
        }
    }
}
