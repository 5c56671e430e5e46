// Stand-in for ArcMap's object library: esriSystem, ADF and SystemUI, with only the members
// that the plug-in and the host stand-in call.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ESRI.ArcGIS.esriSystem
{
	public interface UID
	{
		string Value { get; set; }
	}

	public class UIDClass : UID
	{
		public string Value { get; set; }
	}

	public enum esriExtensionState { esriESDisabled, esriESEnabled }

	public interface IExtension
	{
		string Name { get; }
		void Startup(ref object initializationData);
		void Shutdown();
	}

	public interface IExtensionConfig
	{
		string ProductName { get; }
		string Description { get; }
		esriExtensionState State { get; set; }
	}

	public interface ITrackCancel
	{
		bool Continue();
	}

	// The console has no Cancel button, so the work always goes on.
	public class CancelTrackerClass : ITrackCancel
	{
		public bool Continue()
		{
			return true;
		}
	}

	public interface IStepProgressor
	{
		int MinRange { set; }
		int MaxRange { set; }
		int StepValue { set; }
		void Step();
	}
}

namespace ESRI.ArcGIS.ADF.CATIDs
{
	/// <summary>
	/// A component category: the class IDs that registration has put in it.
	/// </summary>
	public abstract class ComponentCategory<T>
	{
		public static readonly HashSet<Guid> Classes = new HashSet<Guid>();

		// regKey is "HKEY_CLASSES_ROOT\CLSID\{GUID}", as regasm hands it in.
		public static void Register(string regKey)
		{
			Classes.Add(new Guid(regKey.Substring(regKey.LastIndexOf('\\') + 1)));
		}

		public static void Unregister(string regKey)
		{
			Classes.Remove(new Guid(regKey.Substring(regKey.LastIndexOf('\\') + 1)));
		}
	}

	public sealed class MxCommands : ComponentCategory<MxCommands> { }
	public sealed class MxCommandBars : ComponentCategory<MxCommandBars> { }
	public sealed class MxExtension : ComponentCategory<MxExtension> { }
}

namespace ESRI.ArcGIS.ADF.BaseClasses
{
	public abstract class BaseCommand
	{
		protected string m_name;
		protected string m_caption;
		protected string m_toolTip;
		protected string m_message;
		protected string m_category;
		protected Bitmap m_bitmap;

		public abstract void OnCreate(object hook);
		public abstract bool Enabled { get; }
		public abstract void OnClick();

		public virtual string Caption
		{
			get { return m_caption; }
		}

		public virtual Bitmap Bitmap
		{
			get { return m_bitmap; }
		}
	}
}

namespace ESRI.ArcGIS.SystemUI
{
	public interface IItemDef
	{
		string ID { get; set; }
		bool Group { get; set; }
	}

	public interface IToolBarDef
	{
		void GetItemInfo(int pos, IItemDef itemDef);
		string Caption { get; }
		string Name { get; }
		int ItemCount { get; }
	}
}
