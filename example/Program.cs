// Plays ArcMap's part: opens a map over the visible extent given in decimal degrees, loads the
// plug-in, enables its extension and clicks the toolbar's commands.
using System;
using System.Globalization;
using System.Reflection;
using ArcMapHost;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace Example
{
	public static class Program
	{
		/// <summary>
		/// A map in NAD83 geographic coordinates with one layer and the extent, with the plug-in
		/// installed and loaded.
		/// </summary>
		public static MxApplication Open(double west, double south, double east, double north)
		{
			MxApplication app = new MxApplication();
			// The map is fully set up before Load, because Load ends by raising OpenDocument, and
			// handlers of that event see the map as it stands then.
			Map map = app.MxDocument.Map;
			map.SpatialReference = new SpatialReferenceEnvironmentClass().CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_NAD1983);
			map.AddLayer(new FeatureLayerClass { Name = "Basemap" });
			map.Extent = new EnvelopeClass { XMin = west, YMin = south, XMax = east, YMax = north };
			Assembly plugin = Assembly.Load("NWISWebExtension");
			// Register has to come before Load. Load takes only the plug-in types whose GUIDs are
			// already in the MxExtension, MxCommandBars and MxCommands sets, and Register runs
			// each type's COM registration function with that type's CLSID key.
			MxApplication.Register(plugin, true);
			app.Load(plugin);
			return app;
		}

		static void Main(string[] args)
		{
			// Each argument is parsed with the invariant culture, so "-105.3" reads the same under
			// a comma-decimal culture. With fewer than four arguments, extent[3] throws
			// IndexOutOfRangeException.
			double[] extent = Array.ConvertAll(args, arg => double.Parse(arg, CultureInfo.InvariantCulture));
			MxApplication app = Open(extent[0], extent[1], extent[2], extent[3]);
			WriteToolbars(app);
			// The foreach casts each IExtension to IExtensionConfig, so an extension without that
			// interface throws InvalidCastException.
			foreach (IExtensionConfig extension in app.Extensions)
			{
				Console.WriteLine("Extension: " + extension.ProductName);
				Console.WriteLine(extension.Description);
				extension.State = esriExtensionState.esriESEnabled;
			}
			// The bars are listed a second time so that any change enabling the extensions made to
			// a bar's shown state appears in the output.
			WriteToolbars(app);
			foreach (CommandBar bar in app.MxDocument.Bars)
				foreach (BaseCommand command in bar.Commands)
				{
					if (command.Enabled)
						command.OnClick();
					else
						Console.WriteLine(command.Caption + " is disabled");
				}
			foreach (ILayer layer in app.MxDocument.Map.Layers)
			{
				// Both casts throw for a layer class that lacks IFeatureLayer or
				// IHotlinkContainer. The Basemap layer has no feature class, so it counts 0
				// features.
				IFeatureLayer featureLayer = (IFeatureLayer)layer;
				IHotlinkContainer hotlinks = (IHotlinkContainer)layer;
				int count = featureLayer.FeatureClass == null ? 0 : featureLayer.FeatureClass.FeatureCount(null);
				Console.WriteLine("Layer " + layer.Name + ": " + count + " features, hotlink field " + hotlinks.HotlinkField);
			}
		}

		private static void WriteToolbars(MxApplication app)
		{
			foreach (CommandBar bar in app.MxDocument.Bars)
			{
				Console.WriteLine("Toolbar " + bar.Caption + (bar.Shown ? " (shown)" : " (hidden)"));
				foreach (BaseCommand command in bar.Commands)
					Console.WriteLine("  " + command.Caption);
			}
		}
	}
}
