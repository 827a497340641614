using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml;
using Delicious;
using DeliciousBookmarkPlugin;
using WindowsLive.Writer.Api;
using Xunit;

// Goes through the plug-in as the editor does, each test in a fresh working folder; the dialog is
// answered from Application.Idle once it is open, and the feed comes from the stand-in as a proxy.
public class PluginTests
{
    string _shown;

    static PluginTests()
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        FeedServer.Listen(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bookmarks.txt"), port);
        WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
    }

    public PluginTests()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        Directory.SetCurrentDirectory(folder);
    }

    void Answer(string username, bool ok)
    {
        EventHandler handler = null;
        handler = (sender, e) =>
        {
            if (Application.OpenForms.Count == 0)
                return;
            Application.Idle -= handler;
            DeliciousUsernameForm form = (DeliciousUsernameForm)Application.OpenForms[0];
            _shown = form.Username;
            if (username != null)
                form.Username = username;
            (ok ? form.AcceptButton : form.CancelButton).PerformClick();
        };
        Application.Idle += handler;
    }

    string Insert(string username)
    {
        ContentSource plugin = new DeliciousBookmarkPlugin.DeliciousBookmarkPlugin();
        string content = "";
        Answer(username, true);
        Assert.Equal(DialogResult.OK, plugin.CreateContent(null, ref content));
        return content;
    }

    static void SaveConfig(string time, string username)
    {
        File.WriteAllText("dbpconfig.xml", "<config><lastposttime time=\"" + time + "\" /><username name=\"" + username + "\" /></config>");
    }

    static string Saved(string xpath)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load("dbpconfig.xml");
        return doc.SelectSingleNode(xpath).Value;
    }

    [Fact]
    public void CancelKeepsContentAndSavedDate()
    {
        SaveConfig("2026/11/1", "alice");
        ContentSource plugin = new DeliciousBookmarkPlugin.DeliciousBookmarkPlugin();
        string content = "before";
        Answer(null, false);
        Assert.Equal(DialogResult.Cancel, plugin.CreateContent(null, ref content));
        Assert.Equal("alice", _shown);
        Assert.Equal("before", content);
        Assert.Equal("2026/11/1", Saved("//lastposttime/@time"));
    }

    [Fact]
    public void FirstInsertListsEveryBookmarkAndSavesUserAndDate()
    {
        string content = Insert("alice");
        DateTime now = DateTime.Now;
        Assert.Equal("sampleuser", _shown);
        Assert.Contains("alice's del.icio.us Bookmarks: " + now.ToLongDateString() + "</p>", content);
        Assert.DoesNotContain(" to ", content);
        Assert.Contains("<a href=\"http://example.com/tools\">Tools &amp; Tips</a>", content);
        Assert.Contains("<a href=\"http://example.org/rss\">Reading &lt;RSS&gt;</a>", content);
        Assert.Contains("<a href=\"http://example.net/csharp\">C# notes</a>", content);
        Assert.Contains("tag/xml\">xml</a> <a href = \"http://del.icio.us/tag/rss\">rss</a>", content);
        Assert.Equal(4, content.Split(new[] { "/tag/" }, StringSplitOptions.None).Length - 1);
        Assert.Contains("Auto parsed by", content);
        Assert.Equal("alice", Saved("//username/@name"));
        Assert.StartsWith(now.Year + "/" + now.Month + "/" + now.Day + " ", Saved("//lastposttime/@time"));
    }

    [Fact]
    public void LaterInsertListsOnlyNewerBookmarks()
    {
        SaveConfig("2026/12/5", "alice");
        string content = Insert(null);
        Assert.Equal("alice", _shown);
        Assert.Contains("Bookmarks: " + new DateTime(2026, 12, 5).ToLongDateString() + " to " + DateTime.Now.ToLongDateString() + "</p>", content);
        Assert.Contains("Tools &amp; Tips", content);
        Assert.DoesNotContain("example.org", content);
        Assert.DoesNotContain("example.net", content);
        Assert.DoesNotContain("No new bookmarks", content);
        Assert.Contains("No new bookmarks till now", Insert(null));
        Assert.Contains("No new bookmarks till now", Insert("nobody"));
    }

    [Fact]
    public void OptionsChangeUsernameAndKeepDate()
    {
        SaveConfig("2026/11/1", "bob");
        Answer("carol", true);
        new DeliciousBookmarkPlugin.DeliciousBookmarkPlugin().EditOptions(null);
        Assert.Equal("bob", _shown);
        Assert.Equal("carol", Saved("//username/@name"));
        Assert.Equal("2026/11/1 0:0:0", Saved("//lastposttime/@time"));
    }
}
