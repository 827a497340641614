using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DeliciousBookmarkPlugin;
using WindowsLive.Writer.Api;
using Xunit;

// Goes through the plug-in as the editor does, each test in a fresh working folder; the dialog is
// answered from Application.Idle once it is open.
public class PluginTests
{
    string _shown;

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
}
