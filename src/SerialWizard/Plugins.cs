/*
 * Loads frame parsers from every .dll file in one folder and adds each one to a menu. For each
 * file it picks a parser type, builds it with its parameterless constructor, and initializes it
 * with the shared frame view. AddMenu then either wires the click handler to the parser's own item
 * or, for parsers with flavors, to one subitem per flavor. The handler can tell the choice apart
 * by the clicked item's Tag. If loading or building fails for one file, that file is skipped
 * silently.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using SerialWizard.Frames;

namespace SerialWizard
{
	class Plugins
	{
        public static void LoadPlugins(string basePath, ToolStripMenuItem menu, IFrameView view, EventHandler evtHandler)
        {
            // Only the top level of basePath is searched. This call sits outside the try block, so
            // a missing folder throws to the caller.
            var files = Directory.GetFiles(basePath, "*.dll");
            for (var i = 0; i < files.Length; i++)
            {
                var probeFile = files[i];
                try
                {
                    // Only the first concrete type in each library that implements IFrameParser is
                    // used; other parser types in the same file are ignored.
                    var pluginType = GetPluginType(probeFile);
                    if (null != pluginType)
                    {
                        // GetConstructor returns null when there is no public parameterless
                        // constructor. The Invoke below then throws, and the catch skips the file.
                        var pluginConstructor = pluginType.GetConstructor(new Type[0]);

                        var plugin = pluginConstructor.Invoke(new object[0]) as IFrameParser;
                        // The parser gets the view before its menu item exists, so no click can
                        // reach a parser that has not been initialized.
                        plugin.Initialize(view);
                        AddMenu(menu, plugin, evtHandler);
                    }
                }
                catch (Exception)
                { }
            }
        }

        static void AddMenu(ToolStripMenuItem menu, IFrameParser frameParser, EventHandler eventHandler)
        {
            // Add(string) creates a ToolStripMenuItem. Its Tag keeps the parser so the menu item
            // and the parser stay linked.
            var menuItem = menu.DropDownItems.Add(frameParser.Name) as ToolStripMenuItem;
            menuItem.Tag = frameParser;

            var sff = frameParser as ISupportFrameFlavor;
            if (null != sff)
            {
                // When flavors exist, only the flavor subitems receive the handler; the parser
                // item itself just opens the submenu.
                var flavors = sff.AvaliableFlavors;
                for (var i = 0; i < flavors.Length; i++)
                {
                    var flavor = flavors[i];
                    var subitem = menuItem.DropDownItems.Add(flavor.Name);
                    subitem.Tag = flavor;
                    subitem.Click += eventHandler;
                }
            }
            else
            {
                menuItem.Click += eventHandler;
            }
        }

        static Type GetPluginType(string probeFile)
		{
            // GetTypes throws if any type in the library fails to load. The caller's catch then
            // skips the whole file.
            var dllAssembly = Assembly.LoadFile(probeFile);
            var dllTypes = dllAssembly.GetTypes();
            for (var i = 0; i < dllTypes.Length; i++)
            {
                var dllType = dllTypes[i];
                // IsAssignableFrom also matches interfaces and abstract types, which can't be
                // constructed, so those are passed over.
                if (typeof(IFrameParser).IsAssignableFrom(dllType) && !dllType.IsAbstract)
                {
                    return dllType;
                }
            }
			return null;
		}
	}
}
