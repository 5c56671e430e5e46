// Stand-in for ArcMap's object library: Framework, ArcMapUI, Catalog and CatalogUI. Windows that
// ArcMap would show are written to and read from the console.
using System;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Framework
{
	public interface IApplication
	{
		IDocument Document { get; }
		int hWnd { get; }
		IExtension FindExtensionByCLSID(UID extensionCLSID);
	}

	public interface IDocument
	{
		ICommandBars CommandBars { get; }
	}

	public interface ICommandBars
	{
		ICommandItem Find(UID identifier, bool noRecurse, bool noCreate);
	}

	public interface ICommandItem { }

	public interface ICommandBar
	{
		void Dock(esriDockFlags dockFlags, ICommandBar referenceBar);
	}

	public enum esriDockFlags { esriDockShow, esriDockHidden }

	public enum esriProgressAnimationTypes { esriProgressSpiral, esriDownloadFile }

	public interface IProgressDialog2
	{
		bool CancelEnabled { set; }
		string Title { set; }
		string Description { set; }
		esriProgressAnimationTypes Animation { set; }
		void HideDialog();
	}

	public interface IProgressDialogFactory
	{
		IStepProgressor Create(ITrackCancel trackCancel, int hWnd);
	}

	public class ProgressDialogFactoryClass : IProgressDialogFactory
	{
		public IStepProgressor Create(ITrackCancel trackCancel, int hWnd)
		{
			// Both arguments are ignored here. ArcMap's factory makes a dialog owned by the hWnd
			// window whose Cancel button reports through trackCancel.
			return new ProgressDialog();
		}
	}

	public class ProgressDialog : IProgressDialog2, IStepProgressor
	{
		public bool CancelEnabled { get; set; }
		public esriProgressAnimationTypes Animation { get; set; }
		public int MinRange { get; set; }
		public int MaxRange { get; set; }
		public int StepValue { get; set; }
		public int Position { get; private set; }

		public string Title
		{
			// Title and Description go to the console instead of into a shown dialog.
			set { Console.WriteLine(value); }
		}

		public string Description
		{
			set { Console.WriteLine(value); }
		}

		public void Step()
		{
			Position += StepValue;
		}

		/// <summary>
		/// The body is empty because nothing is shown, unlike ArcMap, where HideDialog closes the
		/// progress window.
		/// </summary>
		public void HideDialog() { }
	}
}

namespace ESRI.ArcGIS.ArcMapUI
{
	public interface IMxApplication { }

	public interface IMxDocument
	{
		IMap FocusMap { get; }
		IActiveView ActiveView { get; }
	}

	public delegate void IDocumentEvents_OpenDocumentEventHandler();
	public delegate void IDocumentEvents_NewDocumentEventHandler();

	public interface IDocumentEvents_Event
	{
		event IDocumentEvents_OpenDocumentEventHandler OpenDocument;
		event IDocumentEvents_NewDocumentEventHandler NewDocument;
	}
}

namespace ESRI.ArcGIS.Catalog
{
	public interface IGxObject
	{
		string FullName { get; }
	}

	public interface IGxObjectFilter { }

	public class GxFilterShapefilesClass : IGxObjectFilter { }

	public class GxFolder : IGxObject
	{
		public string FullName { get; set; }
	}
}

namespace ESRI.ArcGIS.CatalogUI
{
	public interface IGxDialog
	{
		bool AllowMultiSelect { set; }
		string ButtonCaption { set; }
		string Title { set; }
		IGxObjectFilter ObjectFilter { set; }
		bool DoModalSave(int parentWindow);
		IGxObject FinalLocation { get; }
		string Name { get; }
	}

	/// <summary>
	/// The save dialog: one line of standard input is the new shapefile's path, and an empty line
	/// or the end of input is Cancel.
	/// </summary>
	public class GxDialogClass : IGxDialog
	{
		public bool AllowMultiSelect { get; set; }
		public string ButtonCaption { get; set; }
		public string Title { get; set; }
		public IGxObjectFilter ObjectFilter { get; set; }
		public IGxObject FinalLocation { get; private set; }
		public string Name { get; private set; }

		public bool DoModalSave(int parentWindow)
		{
			// parentWindow, ObjectFilter, ButtonCaption and AllowMultiSelect are not used here.
			// ArcGIS's dialog applies them to the window it shows.
			Console.WriteLine(Title);
			string line = Console.ReadLine();
			if (string.IsNullOrEmpty(line))
				return false;
			string path = Path.GetFullPath(line);
			FinalLocation = new GxFolder { FullName = Path.GetDirectoryName(path) };
			Name = Path.GetFileName(path);
			if (Name.EndsWith(".shp"))
				Name = Name.Substring(0, Name.Length - 4);
			return true;
		}
	}
}
