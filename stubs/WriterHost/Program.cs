// Stand-in for the blog editor that loads this plug-in: it does the host's part and no more. It
// reads the plug-in's attributes and icon, shows its menu entry, and calls CreateContent, or with
// the argument "options" its Options button's EditOptions.
using System;
using System.Drawing;
using System.Windows.Forms;
using WindowsLive.Writer.Api;

namespace WriterHost
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Type type = typeof(DeliciousBookmarkPlugin.DeliciousBookmarkPlugin);
            WriterPluginAttribute plugin = (WriterPluginAttribute)Attribute.GetCustomAttribute(type, typeof(WriterPluginAttribute));
            InsertableContentSourceAttribute insertable = (InsertableContentSourceAttribute)Attribute.GetCustomAttribute(type, typeof(InsertableContentSourceAttribute));
            Bitmap icon = new Bitmap(type, plugin.ImagePath);
            Console.WriteLine("Plug-in: " + plugin.Name + " (icon " + icon.Width + "x" + icon.Height + ")");
            Console.WriteLine("Description: " + plugin.Description);
            Console.WriteLine("Insert menu: " + insertable.MenuText);
            ContentSource source = (ContentSource)Activator.CreateInstance(type);
            if (args.Length > 0 && args[0] == "options")
            {
                if (plugin.HasEditableOptions)
                    source.EditOptions(null);
                return;
            }
            string content = "";
            if (source.CreateContent(null, ref content) == DialogResult.OK)
                Console.WriteLine(content);
            else
                Console.WriteLine("Cancelled");
        }
    }
}
