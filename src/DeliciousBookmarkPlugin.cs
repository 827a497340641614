/*
 * Inserts a user's del.icio.us bookmarks into a Writer post as HTML, listing only those added
 * since the last insert. CreateContent reads the saved username and last insert time through
 * LoadConfig, asks for the username, has Parse fetch the user's RSS feed and build the HTML, and
 * then records the current time with SaveConfig. EditOptions runs the same load and dialog but
 * saves only the username. LoadConfig must run before SaveConfig, because it creates the XML
 * settings file that SaveConfig loads and edits in place.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WindowsLive.Writer.Api;
using System.Windows.Forms;
using System.Xml.XPath;
using System.IO;
using System.Net;
using System.Xml;

namespace DeliciousBookmarkPlugin
{
    [WriterPlugin("366dd060-9c12-43e4-9367-2e6a06486fee", "Delecious Bookmarks",
        PublisherUrl = "http://publisher.example",
        Description = "Insert your up-to-date del.icio.us bookmarks",
        HasEditableOptions = true,
        ImagePath = "delicious24.png")]
    [InsertableContentSource("del.icio.us bookmarks")]
    public class DeliciousBookmarkPlugin : ContentSource
    {
        /// <summary>
        /// A relative name, so the settings file is read and written in the process's current
        /// directory.
        /// </summary>
        string _configFileName = "dbpconfig.xml";
        public DeliciousBookmarkPlugin()
        {
        }
        public override DialogResult CreateContent(
            IWin32Window dialogOwner, ref string newContent)
        {
            string username;
            DateTime lastPostTime;
            // Read before anything is saved, so Parse filters against the previous insert's time
            // rather than this one's.
            LoadConfig(_configFileName, out lastPostTime, out username);
            // Provide the form with the username it should display
            DeliciousUsernameForm form = new DeliciousUsernameForm();
            form.Username = username;
            // Display the form and retrieve the results
            DialogResult result = form.ShowDialog();
            // See if the user clicked "Cancel" or "OK"
            if (result == DialogResult.OK)
            {
                // Retrieve the username from the form
                username = form.Username;
                // Return the HTML to display
                newContent = Parse(form.Username, lastPostTime);
                // Runs only after Parse returns, so a failed fetch or parse leaves the stored time
                // unchanged.
                SaveConfig(_configFileName, DateTime.Now, username);
            }
            form.Dispose();
            // Inform the caller that the content
            // was successfully created (DialogResult.OK)
            // or that the operation was cancelled
            // (DialogResult.Cancel)
            return result;
        }

        // The Options button: change the saved username; the last post's date stays.
        public override void EditOptions(IWin32Window dialogOwner)
        {
            string username;
            DateTime lastPostTime;
            LoadConfig(_configFileName, out lastPostTime, out username);
            DeliciousUsernameForm form = new DeliciousUsernameForm();
            form.Username = username;
            if (form.ShowDialog() == DialogResult.OK)
                SaveConfig(_configFileName, lastPostTime, form.Username);
            form.Dispose();
        }

        string Parse(string username, DateTime lastPostTime)
        {
            string content = "";
            string delURL = "http://del.icio.us/rss/" + username;
            // The five lists are parallel: index i in each describes the same feed item.
            List<string> title =
                new List<string>(0);
            List<string> href =
                new List<string>(0);
            List<string> description =
                new List<string>(0);
            List<DateTime> date =
                new List<DateTime>(0);
            List<string> subject =
                new List<string>(0);

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            XPathDocument d;
            // The whole feed is read into memory with any DTD skipped, then walked with a
            // navigator.
            using (XmlReader reader = XmlReader.Create(delURL, settings))
                d = new XPathDocument(reader);
            XPathNavigator nav = d.CreateNavigator();
            nav.MoveToRoot();
            nav.MoveToFirstChild();
            // The path goes from the root to the document element and then to its first child, the
            // channel; items are read as the channel's following siblings.
            nav.MoveToFirstChild();     // nav at the channel node
            if (nav.MoveToNext())       // none for a user with no bookmarks
            do 
            {
                // Children are read by position, so each item must list title, link, description,
                // creator, date and subject in that order.
                nav.MoveToFirstChild();
                title.Add(nav.Value);      // title

                nav.MoveToNext();
                href.Add(nav.Value);       // link, the bookmark's url

                nav.MoveToNext();
                description.Add(nav.Value);  // description

                nav.MoveToNext();          // skip creator
                nav.MoveToNext();
                string s = nav.Value;
                // The fixed offsets expect a four-digit year, then two digits each for month, day,
                // hour, minute and second at offsets 5, 8, 11, 14 and 17; anything after the
                // seconds, such as a zone, is ignored.
                int year = Convert.ToInt16(s.Substring(0, 4));
                int month = Convert.ToInt16(s.Substring(5, 2));
                int day = Convert.ToInt16(s.Substring(8, 2));
                int hour = Convert.ToInt16(s.Substring(11, 2));
                int min = Convert.ToInt16(s.Substring(14, 2));
                int sec = Convert.ToInt16(s.Substring(17, 2));
                date.Add(new DateTime(year, month, day, hour, min, sec));
                nav.MoveToNext();
                subject.Add(nav.Value);
                // Returning to the item lets the loop's MoveToNext step to the next sibling item.
                nav.MoveToParent();
            } while (nav.MoveToNext()); // each item

            int size = title.Count;
            int i;
            int count = 0;
            DateTime now = DateTime.Now;
            string encodedUsername = WebUtility.HtmlEncode(username);

            // Year 1900 is the marker LoadConfig returns when it has just created the file, so the
            // header then shows only today's date.
            if (lastPostTime.Year == 1900)      // first post
            content = content + "<p> " + encodedUsername +
                "'s del.icio.us Bookmarks: " +
                now.ToLongDateString() + "</p>";
            else
            content = content + "<p> " + encodedUsername +
                "'s del.icio.us Bookmarks: " +
                lastPostTime.ToLongDateString() + " to " +
                now.ToLongDateString() + "</p>";

            for (i = 0; i < size; i++)        // parse content
            { 
                // Strictly later only.
                if (date[i] > lastPostTime)
                {
                    content = content + "<h1>" + "<a href=\"" + WebUtility.HtmlEncode(href[i]) + "\">" + WebUtility.HtmlEncode(title[i]) + "</a></h1>";
                    // Tags are split on single spaces, so an empty subject yields one empty tag
                    // link and a double space adds an empty one in between.
                    string[] tag = subject[i].Split(' ');
                    content += "<p>tags: ";
                    for (int j = 0; j < tag.Length; j++)
                    {
                        // Each tag is URL-escaped for the path and then HTML-encoded for the
                        // attribute; a tag "c#" becomes "c%23" in the link.
                        content = content + "<a href = \"http://del.icio.us/tag/" + WebUtility.HtmlEncode(Uri.EscapeDataString(tag[j])) + "\">" + WebUtility.HtmlEncode(tag[j]) + "</a> ";
                    }
                    content += "</p>";
                    count++;
                }
            }
            // This runs when no item is later than the stored time, which includes an empty feed.
            if(count == 0) content += "<h1> No new bookmarks till now </h1>" ;
            content += "<p>Auto parsed by <a href = \"http://publisher.example\"><strong>del.icio.us bookmark plugin</strong></a></p>";
            return content;
        }

        // Load the configuration file
        void LoadConfig(string configFileName, out DateTime lastPostTime, out string username)
        {
            // Values come from the first attribute of the first matching element, so the position
            // of the attribute counts, not its name.
            if (File.Exists(configFileName))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(configFileName);
                XmlNodeList lastTimeEle = doc.GetElementsByTagName("lastposttime");
                string s = lastTimeEle[0].Attributes[0].InnerText;
                lastPostTime = Convert.ToDateTime(s);
                XmlNodeList userNameEle = doc.GetElementsByTagName("username");
                username = userNameEle[0].Attributes[0].InnerText;
            }
            else
            {
                // With no file, one is written holding today's date and a placeholder username.
                XmlTextWriter writer = new XmlTextWriter(configFileName, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("config");
                writer.WriteStartElement("lastposttime");
                DateTime time = DateTime.Now;
                string t = time.Year + "/" +
                            time.Month + "/" +
                            time.Day;
                writer.WriteAttributeString("time", t);
                writer.WriteEndElement();  // close the element

                writer.WriteStartElement("username");
                username = "sampleuser";
                writer.WriteAttributeString("name", username);
                writer.WriteEndElement();  // close the element

                writer.WriteEndElement();  // close config

                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();
                // The caller gets the 1900 marker instead of the date just written, so the first
                // insert lists every bookmark; if that dialog is cancelled, the next load reads
                // the stored date, which parses as midnight of that day.
                lastPostTime = new DateTime(1900, 1, 1);
            }
        }
        void SaveConfig(string configFileName, DateTime lastPostTime, string username)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(configFileName);
            XmlNodeList lastTimeEle = doc.GetElementsByTagName("lastposttime");
            // Fields are written without padding and stop at whole seconds; hour 9, minute 5 and
            // second 7 become "9:5:7", which Convert.ToDateTime in LoadConfig reads back. An item
            // stamped in the same second as the stored time is then not strictly later and is
            // skipped.
            string t =
                    lastPostTime.Year + "/" +
                    lastPostTime.Month + "/" +
                    lastPostTime.Day + " " +
                    lastPostTime.Hour + ":" + lastPostTime.Minute + ":" + lastPostTime.Second;
            lastTimeEle[0].Attributes[0].InnerText = t;
            XmlNodeList userNameEle = doc.GetElementsByTagName("username");
            userNameEle[0].Attributes[0].InnerText = username;
            // The whole document is saved back, and it must already exist, since Load above reads
            // it first.
            doc.Save(configFileName);
        }
    }
}
