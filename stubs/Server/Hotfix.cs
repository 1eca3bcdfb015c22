// Stand-in for the update server: serves the hot-fix files of the folder stubs/Server/hotfix over
// HTTP on http://127.0.0.1:4180/hotfix/. "version.txt" lists them, one a line: "path group size
// hash" (the group is the file's first folder, the hash its MD5); any other path is the file itself.
// Setting hotfix-port: the port, or 0 to leave the HTTP part off (the update then cannot be reached);
// the game server runs on when the port is taken.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public partial class GameServer
{
	public int HotfixPort = 4180;
	static readonly string HotfixDir = FindHotfix();
	HttpListener http;

	partial void Started()
	{
		if (HotfixPort == 0) return;
		http = new HttpListener();
		http.Prefixes.Add("http://127.0.0.1:" + HotfixPort + "/hotfix/");
		try { http.Start(); }
		catch (Exception e) { Console.WriteLine("Hot-fix files not served: " + e.Message); http = null; return; }
		new Thread(ServeHotfix) { IsBackground = true }.Start();
		Console.WriteLine("Hot-fix files on http://127.0.0.1:" + HotfixPort + "/hotfix/ from " + HotfixDir);
	}

	static string FindHotfix()
	{
		for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
			foreach (string p in new[] { "hotfix", "stubs/Server/hotfix" })
				if (Directory.Exists(Path.Combine(d.FullName, p)))
					return Path.Combine(d.FullName, p);
		return Path.GetFullPath("hotfix");
	}

	/// <summary>The version list of the files in the hot-fix folder's group folders.</summary>
	public string VersionList()
	{
		StringBuilder sb = new StringBuilder();
		using (MD5 md5 = MD5.Create())
			foreach (string file in Directory.GetFiles(HotfixDir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				string path = file.Substring(HotfixDir.Length + 1).Replace('\\', '/');
				if (!path.Contains("/")) continue;
				byte[] bytes = File.ReadAllBytes(file);
				string hash = string.Concat(md5.ComputeHash(bytes).Select(b => b.ToString("x2")));
				sb.Append(path).Append(' ').Append(path.Split('/')[0]).Append(' ').Append(bytes.Length).Append(' ').Append(hash).Append('\n');
			}
		return sb.ToString();
	}

	void ServeHotfix()
	{
		HttpListener listener = http;
		while (true)
		{
			HttpListenerContext c;
			try { c = listener.GetContext(); }
			catch (Exception) { return; }
			string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath.Substring("/hotfix/".Length));
			string file = Path.Combine(HotfixDir, path);
			byte[] body = path == "version.txt" ? Encoding.UTF8.GetBytes(VersionList()) : File.Exists(file) ? File.ReadAllBytes(file) : null;
			Console.WriteLine("HTTP GET " + c.Request.Url.AbsolutePath + (body == null ? " 404" : " 200"));
			c.Response.StatusCode = body == null ? 404 : 200;
			if (body != null) c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		}
	}
}
