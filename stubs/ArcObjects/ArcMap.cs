// Stand-in for ArcMap itself: the application, its document, focus map and command bars, and the
// installing and loading of a plug-in assembly as regasm and ArcMap do them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace ArcMapHost
{
	public class MxApplication : IApplication, IMxApplication
	{
		public readonly MxDocument MxDocument = new MxDocument();
		public readonly List<IExtension> Extensions = new List<IExtension>();

		public IDocument Document
		{
			get { return MxDocument; }
		}

		public int hWnd
		{
			// ArcMap gives its main window's handle here, but this stub always gives 0.
			get { return 0; }
		}

		public IExtension FindExtensionByCLSID(UID extensionCLSID)
		{
			return Extensions.Find(extension => extension.GetType().GUID == new Guid(extensionCLSID.Value));
		}

		/// <summary>
		/// Calls each class's COM registration function, or its unregistration function to uninstall.
		/// </summary>
		public static void Register(Assembly plugin, bool install)
		{
			Type attribute = install ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
			foreach (Type type in plugin.GetTypes())
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (method.IsDefined(attribute, false))
						method.Invoke(null, new object[] { @"HKEY_CLASSES_ROOT\CLSID\{" + type.GUID.ToString().ToUpper() + "}" });
		}

		/// <summary>
		/// Starts the plug-in's registered extensions, builds its registered toolbars, then opens the document.
		/// </summary>
		public void Load(Assembly plugin)
		{
			foreach (Type type in Registered(plugin, MxExtension.Classes))
			{
				IExtension extension = (IExtension)Activator.CreateInstance(type);
				object application = this;
				extension.Startup(ref application);
				Extensions.Add(extension);
			}
			List<Type> commands = Registered(plugin, MxCommands.Classes);
			foreach (Type type in Registered(plugin, MxCommandBars.Classes))
			{
				IToolBarDef definition = (IToolBarDef)Activator.CreateInstance(type);
				CommandBar bar = new CommandBar { ClassID = type.GUID, Caption = definition.Caption };
				for (int pos = 0; pos < definition.ItemCount; pos++)
				{
					ItemDef item = new ItemDef();
					definition.GetItemInfo(pos, item);
					BaseCommand command = (BaseCommand)Activator.CreateInstance(commands.Find(t => t.FullName == item.ID));
					command.OnCreate(this);
					bar.Commands.Add(command);
				}
				MxDocument.Bars.Add(bar);
			}
			MxDocument.RaiseOpenDocument();
		}

		private static List<Type> Registered(Assembly plugin, HashSet<Guid> category)
		{
			return new List<Type>(plugin.GetTypes()).FindAll(type => category.Contains(type.GUID));
		}
	}

	public class MxDocument : IDocument, IMxDocument, IDocumentEvents_Event, ICommandBars
	{
		public readonly Map Map = new Map();
		public readonly List<CommandBar> Bars = new List<CommandBar>();

		public event IDocumentEvents_OpenDocumentEventHandler OpenDocument;
		public event IDocumentEvents_NewDocumentEventHandler NewDocument;

		public IMap FocusMap
		{
			get { return Map; }
		}

		public IActiveView ActiveView
		{
			get { return Map; }
		}

		public ICommandBars CommandBars
		{
			get { return this; }
		}

		public ICommandItem Find(UID identifier, bool noRecurse, bool noCreate)
		{
			// ArcMap's Find also finds commands. This stub matches only toolbars by class ID and
			// ignores noRecurse and noCreate.
			return Bars.Find(bar => bar.ClassID == new Guid(identifier.Value));
		}

		public void RaiseOpenDocument()
		{
			if (OpenDocument != null)
				OpenDocument();
		}

		public void RaiseNewDocument()
		{
			if (NewDocument != null)
				NewDocument();
		}
	}

	public class Map : IMap, IActiveView
	{
		public readonly List<ILayer> Layers = new List<ILayer>();
		public ISpatialReference SpatialReference { get; set; }
		public IEnvelope Extent { get; set; }
		public int Refreshes { get; private set; }

		public int LayerCount
		{
			get { return Layers.Count; }
		}

		public void AddLayer(ILayer layer)
		{
			Layers.Add(layer);
		}

		public void Refresh()
		{
			// ArcMap's Refresh redraws the view, but here it only counts the calls, which is the
			// count the tests read.
			Refreshes++;
		}
	}

	public class CommandBar : ICommandBar, ICommandItem
	{
		public readonly List<BaseCommand> Commands = new List<BaseCommand>();
		public Guid ClassID { get; set; }
		public string Caption { get; set; }
		public bool Shown { get; private set; }

		public void Dock(esriDockFlags dockFlags, ICommandBar referenceBar)
		{
			Shown = dockFlags == esriDockFlags.esriDockShow;
		}
	}

	public class ItemDef : IItemDef
	{
		public string ID { get; set; }
		public bool Group { get; set; }
	}
}
