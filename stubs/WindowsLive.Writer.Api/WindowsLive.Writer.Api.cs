// Stand-in for the blog editor's plug-in API, which no registry serves: only the attributes and
// the base class that this plug-in uses, so that it builds and a host can load and call it.
using System;
using System.Windows.Forms;

namespace WindowsLive.Writer.Api
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WriterPluginAttribute : Attribute
    {
        public WriterPluginAttribute(string id, string name)
        {
            Name = name;
        }
        public string Name { get; private set; }
        public string PublisherUrl { get; set; }
        public string Description { get; set; }
        public bool HasEditableOptions { get; set; }
        public string ImagePath { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InsertableContentSourceAttribute : Attribute
    {
        public InsertableContentSourceAttribute(string menuText)
        {
            MenuText = menuText;
        }
        public string MenuText { get; private set; }
    }

    public abstract class ContentSource
    {
        public abstract DialogResult CreateContent(IWin32Window dialogOwner, ref string newContent);
        public virtual void EditOptions(IWin32Window dialogOwner)
        {
        }
    }
}
