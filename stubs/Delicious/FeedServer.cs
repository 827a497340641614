// Stand-in for del.icio.us's feed server: answers GET /rss/USER with an RSS 1.0 feed of that
// user's bookmarks, newest first, read at each request from a file of one bookmark a line,
// tab-separated: user, date (2026-12-10T08:42:10Z), url, title, tags, description.
// Start: mono Delicious.exe BOOKMARKS_FILE PORT, and reach it as a proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;

namespace Delicious
{
    public static class FeedServer
    {
        const string Rdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        const string Rss = "http://purl.org/rss/1.0/";
        const string Dc = "http://purl.org/dc/elements/1.1/";

        static void Main(string[] args)
        {
            Listen(args[0], int.Parse(args[1])).Join();
        }

        public static Thread Listen(string bookmarksFile, int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (true)
                    Answer(listener.GetContext(), bookmarksFile);
            });
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        static void Answer(HttpListenerContext context, string bookmarksFile)
        {
            string path = context.Request.Url.AbsolutePath;
            if (!path.StartsWith("/rss/"))
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            string user = Uri.UnescapeDataString(path.Substring(5));
            List<string[]> bookmarks = new List<string[]>();
            foreach (string line in File.ReadAllLines(bookmarksFile))
            {
                string[] fields = line.Split('\t');
                if (fields.Length == 6 && fields[0] == user)
                    bookmarks.Add(fields);
            }
            bookmarks.Sort((a, b) => string.CompareOrdinal(b[1], a[1]));
            string link = "http://del.icio.us/" + user;
            context.Response.ContentType = "application/rdf+xml";
            using (XmlWriter writer = XmlWriter.Create(context.Response.OutputStream))
            {
                writer.WriteStartElement("rdf", "RDF", Rdf);
                writer.WriteAttributeString("xmlns", Rss);
                writer.WriteAttributeString("xmlns", "dc", null, Dc);
                writer.WriteStartElement("channel", Rss);
                writer.WriteAttributeString("about", Rdf, link);
                writer.WriteElementString("title", Rss, "del.icio.us/" + user);
                writer.WriteElementString("link", Rss, link);
                writer.WriteElementString("description", Rss, "bookmarks posted by " + user);
                writer.WriteStartElement("items", Rss);
                writer.WriteStartElement("Seq", Rdf);
                foreach (string[] bookmark in bookmarks)
                {
                    writer.WriteStartElement("li", Rdf);
                    writer.WriteAttributeString("resource", Rdf, bookmark[2]);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();  // Seq
                writer.WriteEndElement();  // items
                writer.WriteEndElement();  // channel
                foreach (string[] bookmark in bookmarks)
                {
                    writer.WriteStartElement("item", Rss);
                    writer.WriteAttributeString("about", Rdf, bookmark[2]);
                    writer.WriteElementString("title", Rss, bookmark[3]);
                    writer.WriteElementString("link", Rss, bookmark[2]);
                    writer.WriteElementString("description", Rss, bookmark[5]);
                    writer.WriteElementString("creator", Dc, user);
                    writer.WriteElementString("date", Dc, bookmark[1]);
                    writer.WriteElementString("subject", Dc, bookmark[4]);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();  // RDF
            }
            context.Response.Close();
        }
    }
}
