using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ArcMapHost;
using ESRI.ArcGIS.Carto;
using Example;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NwisWeb;
using Xunit;

namespace NWISWebExtension.Tests
{
	public class GetNWISSitesTests : IDisposable
	{
		/// <summary>
		/// Port 0 lets the system pick a free port, which is read back through Port.
		/// </summary>
		private static readonly InventoryService service = new InventoryService(0);
		private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public GetNWISSitesTests()
		{
			Directory.CreateDirectory(folder);
			// The default proxy is process-wide. Resetting it in every constructor undoes the
			// closed-port proxy that the unreachable-service test sets.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + service.Port);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Clicks Get NWIS Sites with the save dialog's input, closing each message box it shows;
		/// returns the boxes' captions.
		/// </summary>
		private static List<string> Click(MxApplication app, string input)
		{
			List<string> boxes = new List<string>();
			// GxDialogClass reads one line from here: a path saves there, and an empty line or end
			// of input counts as Cancel.
			Console.SetIn(new StringReader(input));
			// This is a Windows Forms timer, so Tick runs on this thread and only while a message
			// loop pumps, such as a modal window's loop during OnClick. Every 200 ms it records
			// and closes each open form.
			using (Timer timer = new Timer { Interval = 200 })
			{
				timer.Tick += (sender, e) =>
				{
					foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
					{
						boxes.Add(box.Text);
						box.Close();
					}
				};
				timer.Start();
				app.MxDocument.Bars.Single().Commands.Single().OnClick();
			}
			return boxes;
		}

		private Dictionary<string, Feature> Sites(string name)
		{
			// The dictionary is keyed by SiteIdNo, so a site written twice makes ToDictionary
			// throw. That gives every caller a once-each check for free.
			return Shapefile.ReadAllFeatures(Path.Combine(folder, name + ".shp")).ToDictionary(site => (string)site.Attributes["SiteIdNo"]);
		}

		[Fact]
		public void TheSitesOfTheExtentBecomeALayerWithWebLinks()
		{
			MxApplication app = Program.Open(-105.3, 39.3, -104.8, 39.7);
			Assert.Empty(Click(app, Path.Combine(folder, "sites") + "\n"));
			IFeatureLayer layer = (IFeatureLayer)app.MxDocument.Map.Layers.Last();
			Assert.Equal("NWIS Sites (sites)", layer.Name);
			Assert.Equal("WebLink", ((IHotlinkContainer)layer).HotlinkField);
			// Refreshes counts Map.Refresh calls, so exactly one redraw is expected.
			Assert.Equal(1, app.MxDocument.Map.Refreshes);
			Dictionary<string, Feature> sites = Sites("sites");
			Assert.Equal(new[] { "06710305", "06710407", "06710815" }, sites.Keys.OrderBy(site => site));
			Feature cedar = sites["06710305"];
			Assert.Equal("CEDAR RUN ABOVE STONE LAKE", cedar.Attributes["StationNam"]);
			Assert.Equal(new DateTime(1952, 1, 1), cedar.Attributes["PeakBegin"]);
			Assert.Equal(8766, cedar.Attributes["DischCount"]);
			Assert.Equal(new Coordinate(-105.21, 39.41), cedar.Geometry.Coordinate);
			Assert.Equal("http://waterdata.usgs.gov/nwis/inventory/?site_no=06710305", cedar.Attributes["WebLink"]);
			Feature hazel = sites["06710815"];
			// ShapefileFeatureClass.Write stores Point.Empty for a row whose Shape is not an
			// IPoint, so this site reads back with an empty geometry.
			Assert.True(hazel.Geometry.IsEmpty);
			Assert.Null(hazel.Attributes["WebLink"]);
		}

		[Fact]
		public void ALargeExtentIsAskedTileByTileAndGivesEachSiteOnce()
		{
			MxApplication app = Program.Open(-105.95, 39.6, -104.7, 40.1);
			int asked = service.Queries.Count;
			Click(app, Path.Combine(folder, "sites") + "\n");
			// Queries is shared with earlier tests, so only the growth since this test began is
			// compared.
			Assert.Equal(9, service.Queries.Count - asked);
			Assert.Equal(new[] { "06710407", "06710509", "06710611", "06710713", "395136105041201" }, Sites("sites").Keys.OrderBy(site => site));
		}

		[Fact]
		public void TilesEndAtTheEdgesOfTheExtent()
		{
			MxApplication narrow = Program.Open(-105.3, 39.3, -105.15, 39.9);
			Click(narrow, Path.Combine(folder, "narrow") + "\n");
			Assert.Equal(new[] { "06710305" }, Sites("narrow").Keys);
			MxApplication flat = Program.Open(-105.95, 39.3, -104.7, 39.4);
			Click(flat, Path.Combine(folder, "flat") + "\n");
			Assert.Equal(new[] { "06710203" }, Sites("flat").Keys);
		}

		[Fact]
		public void ACommaDecimalCultureAsksForAndPlacesTheSitesAlike()
		{
			MxApplication app = Program.Open(-105.3, 39.3, -104.8, 39.7);
			CultureInfo culture = CultureInfo.CurrentCulture;
			// de-DE writes 39.3 as "39,3", so the same sites and coordinates under it show that
			// the numbers reach the query and the shapefile culture-independently.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Click(app, Path.Combine(folder, "sites") + "\n");
			}
			finally
			{
				// The culture is restored in finally so that a failed click does not leave de-DE
				// on this thread for later tests.
				CultureInfo.CurrentCulture = culture;
			}
			Assert.Equal(new Coordinate(-105.21, 39.41), Sites("sites")["06710305"].Geometry.Coordinate);
		}

		[Fact]
		public void NoSiteInTheExtentAddsNoLayer()
		{
			MxApplication app = Program.Open(-106.5, 39.3, -106.2, 39.6);
			// A single box with an empty caption is expected, and no layer beyond Basemap.
			Assert.Equal(new[] { "" }, Click(app, Path.Combine(folder, "sites") + "\n"));
			Assert.Single(app.MxDocument.Map.Layers);
		}

		[Fact]
		public void AnUnreachableServiceShowsTheConnectionErrorAndAddsNoLayer()
		{
			// Binding port 0 and then stopping the listener yields a local port on which
			// connections are refused.
			TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
			closed.Stop();
			MxApplication app = Program.Open(-105.3, 39.3, -104.8, 39.7);
			Assert.Equal(new[] { "Connection error" }, Click(app, Path.Combine(folder, "sites") + "\n"));
			Assert.Single(app.MxDocument.Map.Layers);
		}

		[Fact]
		public void CancelInTheSaveDialogWritesNoShapefile()
		{
			MxApplication app = Program.Open(-105.3, 39.3, -104.8, 39.7);
			// Empty input makes DoModalSave return false, so the click ends without writing
			// anything.
			Click(app, "");
			Assert.Empty(Directory.GetFiles(folder));
			Assert.Single(app.MxDocument.Map.Layers);
		}
	}
}
