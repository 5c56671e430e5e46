/*
 * Tests for the NWISWeb plugin, run against an in-process ArcMap host. They check that
 * registration adds each class to its component category and removal takes it out, and that the
 * toolbar holds one command. They also check that the toolbar's visibility follows the extension's
 * state, including on new and opened documents, and when the command is enabled.
 */
using System.Linq;
using System.Reflection;
using ArcMapHost;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using Example;
using NWISWebExtension;
using Xunit;

// The tests share standard input, the web proxy and the component categories.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NWISWebExtension.Tests
{
	public class PluginTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so this initializer opens a separate host for
		/// every test.
		/// </summary>
		private readonly MxApplication app = Program.Open(-105.3, 39.3, -104.8, 39.7);

		[Fact]
		public void InstallingPutsEachClassInItsCategoryAndUninstallingTakesItOut()
		{
			Assembly plugin = typeof(GetNWISSites).Assembly;
			// Passing true registers the plugin and false unregisters it. The category lists are
			// static and shared, which is one reason parallel runs are disabled.
			MxApplication.Register(plugin, true);
			Assert.Contains(typeof(GetNWISSites).GUID, MxCommands.Classes);
			Assert.Contains(typeof(NWISToolbar).GUID, MxCommandBars.Classes);
			Assert.Contains(typeof(NWISWebToolExtension).GUID, MxExtension.Classes);
			MxApplication.Register(plugin, false);
			Assert.DoesNotContain(typeof(GetNWISSites).GUID, MxCommands.Classes);
			Assert.DoesNotContain(typeof(NWISToolbar).GUID, MxCommandBars.Classes);
			Assert.DoesNotContain(typeof(NWISWebToolExtension).GUID, MxExtension.Classes);
		}

		[Fact]
		public void TheToolbarHoldsTheOneCommand()
		{
			CommandBar bar = app.MxDocument.Bars.Single();
			Assert.Equal("USGS NWISWeb Tools", bar.Caption);
			BaseCommand command = bar.Commands.Single();
			Assert.IsType<GetNWISSites>(command);
			Assert.Equal("GetNWISSites", command.Caption);
			// The command's bitmap is expected to be 16 pixels wide.
			Assert.Equal(16, command.Bitmap.Width);
		}

		[Fact]
		public void EnablingTheExtensionShowsTheToolbarAndDisablingHidesIt()
		{
			IExtensionConfig extension = (IExtensionConfig)app.Extensions.Single();
			CommandBar bar = app.MxDocument.Bars.Single();
			// While the extension is not enabled, the toolbar starts hidden.
			Assert.False(bar.Shown);
			extension.State = esriExtensionState.esriESEnabled;
			Assert.True(bar.Shown);
			extension.State = esriExtensionState.esriESDisabled;
			Assert.False(bar.Shown);
		}

		[Fact]
		public void ANewOrOpenedDocumentShowsTheToolbarOnlyWhileTheExtensionIsEnabled()
		{
			IExtensionConfig extension = (IExtensionConfig)app.Extensions.Single();
			CommandBar bar = app.MxDocument.Bars.Single();
			extension.State = esriExtensionState.esriESEnabled;
			// Setting the opposite visibility before raising each document event means the
			// assertion only passes if the event handler itself resets visibility from the
			// extension state.
			bar.Dock(esriDockFlags.esriDockHidden, null);
			app.MxDocument.RaiseNewDocument();
			Assert.True(bar.Shown);
			extension.State = esriExtensionState.esriESDisabled;
			bar.Dock(esriDockFlags.esriDockShow, null);
			app.MxDocument.RaiseOpenDocument();
			Assert.False(bar.Shown);
		}

		[Fact]
		public void GetNWISSitesIsEnabledOnlyWithAKnownSpatialReferenceAndALayer()
		{
			BaseCommand command = app.MxDocument.Bars.Single().Commands.Single();
			Map map = app.MxDocument.Map;
			// The starting reference is kept so it can be restored below.
			ISpatialReference nad83 = map.SpatialReference;
			Assert.True(command.Enabled);
			// The command must be disabled both for the reference built from factory code 0 and
			// for null.
			map.SpatialReference = new SpatialReferenceEnvironmentClass().CreateGeographicCoordinateSystem(0);
			Assert.False(command.Enabled);
			map.SpatialReference = null;
			Assert.False(command.Enabled);
			// Restoring the reference first ensures the last assertion tests only the
			// missing-layer case.
			map.SpatialReference = nad83;
			map.Layers.Clear();
			Assert.False(command.Enabled);
		}
	}
}
