/*
 * Adds an ArcMap command that downloads USGS NWIS site inventory records for the area shown in the
 * current map view and writes them as points to a new shapefile. OnClick asks for the output
 * shapefile and projects the view extent to NAD 1983 geographic coordinates. mkqueryarray, dotile
 * and getWebSite then split large areas into half-degree columns and quarter-degree rows, with one
 * URL per tile. Each URL is fetched with the shared WebClient and parsed as XML, and each site
 * element goes through addSite, which fills the fields built by mkFields and converts dates with
 * mkDtString. The finished shapefile is added to the map as a layer whose hotlinks open each
 * site's web page.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Windows.Forms;	
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;

namespace NWISWebExtension
{
    [Guid("AA493E42-4AB8-4378-A4A6-DA61D6435580")]
    [ClassInterface(ClassInterfaceType.None)]
	public class GetNWISSites : BaseCommand
	{
		#region COM Registration Function(s)
		/// <summary>
		/// COM registration calls these hooks to put the command into ArcMap's command category so
		/// it can be found in the Customize dialog; unregistering removes it.
		/// </summary>
		[ComRegisterFunction()]
		[ComVisible(false)]
		static void RegisterFunction(string regKey)
		{
			MxCommands.Register(regKey);
		}

		[ComUnregisterFunction()]
		[ComVisible(false)]
		static void UnregisterFunction(string regKey)
		{
			MxCommands.Unregister(regKey);
		}
		#endregion
        /// <summary>
        /// One WebClient is kept for the life of the command and reused for every tile request in
        /// OnClick.
        /// </summary>
        private System.Net.WebClient webClient1 = new System.Net.WebClient();

        /// <summary>
        /// Set in OnCreate only when the hook is an ArcMap application; Enabled and OnClick
        /// dereference it without a null check, so they rely on that.
        /// </summary>
        private IApplication m_app;

		public GetNWISSites()
		{
			base.m_name = "Get NWIS Sites";
			base.m_caption = "GetNWISSites";   
			base.m_toolTip="Get NWIS Sites";
			base.m_message = "Gets USGS NWIS sites from NWISWeb";  //localizable text
			base.m_category = "USGS";  //localizable text
			// The toolbar image is read from a resource named USGSSites.bmp embedded beside this
			// type.
			base.m_bitmap = new Bitmap(GetType(),"USGSSites.bmp");
		}

		public override void OnCreate(object hook)
		{
			if (hook != null)
			{
				if (hook is IMxApplication)
				{
					m_app = (IApplication)hook;
				}
			}
		}
		/// <summary>
		/// Available only when the focus map has a spatial reference whose name is not "Unknown"
		/// and has at least one layer, since OnClick projects the view extent into NAD 1983 and
		/// needs a defined source system to do so.
		/// </summary>
		public override bool Enabled
		{
			get
			{
				IMxDocument mdoc = (IMxDocument)m_app.Document;
				IMap themap = mdoc.FocusMap;
				ISpatialReference srs;
				srs = themap.SpatialReference;
                // enabled if the spatial reference has been set and there is at least 1 layer.
                if (srs == null || srs.Name.CompareTo("Unknown") == 0 || themap.LayerCount == 0)
                    return false;
                else
                    return true;
			}
		}
		public override void OnClick()
		{
			// The save dialog is limited to shapefiles and supplies the folder (pathname) and new
			// shapefile name (filename) later passed to mkShapeFC; cancelling it ends the command
			// before anything is created.
			IGxDialog mdsave = new GxDialogClass ();
			mdsave.AllowMultiSelect = false;
			mdsave.ButtonCaption = "Save";
			mdsave.Title = "NWISWeb site";
			IGxObjectFilter seltype = new GxFilterShapefilesClass ();
			mdsave.ObjectFilter = seltype;
			if (!mdsave.DoModalSave(0)) 
                return;
			IGxObject fcpath = mdsave.FinalLocation;
			string pathname = fcpath.FullName;
			string filename = mdsave.Name;
  
			// cancelTracker is shared with the progress dialog; its Continue method is polled
			// between stages and between sites, so a cancel click stops work at the next check.
			ITrackCancel cancelTracker = new CancelTrackerClass ();
			IProgressDialogFactory pdiag = new ProgressDialogFactoryClass ();
            IProgressDialog2 progressDialog2 = (IProgressDialog2)pdiag.Create(cancelTracker, m_app.hWnd);
            progressDialog2.CancelEnabled = true;
            progressDialog2.Title = "Getting sites";
            progressDialog2.Description = "Processing extent.";
            progressDialog2.Animation = esriProgressAnimationTypes.esriDownloadFile;
            progressDialog2.CancelEnabled = true;
			IStepProgressor stepProgSteps = (IStepProgressor)progressDialog2;
			// Step is called twice per tile, before the download and before parsing, and once more
			// after all tiles are done.
			stepProgSteps.MinRange = 0;
			stepProgSteps.MaxRange = 3;
			stepProgSteps.StepValue = 1;

			ISpatialReferenceFactory3  SRFactory = new SpatialReferenceEnvironmentClass();
			IGeographicCoordinateSystem ptSR = SRFactory.CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_NAD1983);

			IMxDocument mxDoc = (IMxDocument)m_app.Document;
			IMap pMap = mxDoc.FocusMap;
			// The corners of the visible extent are projected in place into NAD 1983
			// latitude/longitude, so south and west come from the lower-left corner and north and
			// east from the upper-right.
			IPoint projectedPt = mxDoc.ActiveView.Extent.LowerLeft;
                projectedPt.Project(ptSR);
			double south = projectedPt.Y;
			double west = projectedPt.X;
			IPoint projectedPt2 = mxDoc.ActiveView.Extent.UpperRight;
                projectedPt2.Project(ptSR);
			double east = projectedPt2.X;
			double north = projectedPt2.Y;
            //values are stored on server as West Longitude, so flip the sign.
			east *= -1;
			west *= -1;			
			if (!cancelTracker.Continue())
			{
				progressDialog2.HideDialog();
				progressDialog2 = null;
				cancelTracker = null;
				return;
			}
			// After the sign flip, west is larger than east for a view in the western hemisphere,
			// e.g. longitudes -90.7 and -89.2 become west 90.7 and east 89.2, which is the order
			// mkqueryarray assumes when stepping from east up to west.
			ArrayList sites = mkqueryarray(north, south, east, west);			
			if (!cancelTracker.Continue())
			{
				progressDialog2.HideDialog();
				progressDialog2 = null;
				cancelTracker = null;
				return;
			}			
			try
			{
				IFeatureClass outfc = mkShapeFC(pathname, filename);
				XmlDocument xmldoc = new XmlDocument();
				// Clearing XmlResolver keeps Load from fetching external DTDs or entities
				// referenced in the downloaded XML. The same XmlDocument is reused, and each Load
				// replaces the previous tile's content.
				xmldoc.XmlResolver = null;
				// i starts at 1 so the progress text can show "tile i of n"; the list itself is
				// read at i-1.
				for (int i = 1; i<=sites.Count; i++)
				{
					stepProgSteps.Step();
					progressDialog2.Description = "Getting sites for tile " + i.ToString() + " of " + sites.Count.ToString();
					progressDialog2.Animation = esriProgressAnimationTypes.esriDownloadFile;
					// The request is opened before the cancel check; on cancel the stream is
					// closed by hand because the using block below is never reached.
					System.IO.Stream tmpStream = webClient1.OpenRead((string)sites[i-1]);
					if (!cancelTracker.Continue())
					{
						tmpStream.Close();
						progressDialog2.HideDialog();
						progressDialog2 = null;
						cancelTracker = null;
						return;
					}
					stepProgSteps.Step();
					using (tmpStream)
						xmldoc.Load(tmpStream);
					XmlElement root = xmldoc.DocumentElement; 
					// When the root's first child is named "error" the tile is taken to have no
					// sites; otherwise every child of the root is passed to addSite as one site.
					XmlNode error = root.ChildNodes.Item(0);
					if (error.Name.CompareTo("error") == 0)
					{
						progressDialog2.Description =  "No sites in this tile.";
					}
					else
					{ 
						progressDialog2.Description =  "Found " + root.ChildNodes.Count + " sites.  Processing data. (" + i.ToString() + " of " + sites.Count.ToString() + ")";
						progressDialog2.Animation = esriProgressAnimationTypes.esriProgressSpiral;
						for (int j = 0; j < root.ChildNodes.Count; j++)
						{
							addSite(root.ChildNodes.Item(j), outfc);
							// A cancel here keeps the sites already stored in the shapefile but
							// skips adding the layer to the map.
							if (!cancelTracker.Continue())
							{
								progressDialog2.HideDialog();
								progressDialog2 = null;
								cancelTracker = null;
								return;
							}
						}	
					}					
				}
				stepProgSteps.Step();
				IQueryFilter qflt = new QueryFilterClass();
				// A new QueryFilter with no clause counts all rows; the layer is added only when
				// at least one site was written, though the shapefile exists either way.
				if (outfc.FeatureCount(qflt) > 0)
				{
					progressDialog2.Description = "Total of " + outfc.FeatureCount(qflt).ToString() + " sites found.  Loading shapefile";
					IFeatureLayer ftlayer = new FeatureLayerClass();
					ftlayer.FeatureClass = outfc;
					ftlayer.Name = "NWIS Sites (" + filename + ")";
                    // Hotlinks on the layer use the WebLink field that addSite fills with each
                    // site's inventory URL.
                    IHotlinkContainer pFeatLayerHotlinks = (IHotlinkContainer)ftlayer;
                    pFeatLayerHotlinks.HotlinkField = "WebLink";
                    pFeatLayerHotlinks.HotlinkType = ESRI.ArcGIS.Carto.esriHyperlinkType.esriHyperlinkTypeURL;
                    
					pMap.AddLayer(ftlayer);
					mxDoc.ActiveView.Refresh();
				}
				else
				{
					MessageBox.Show("No sites found.");
				}
				progressDialog2.HideDialog();
				progressDialog2 = null;
				cancelTracker = null;
			} 
            catch (System.Net.WebException we)
			{
                // Network failures get a short warning, and any other exception shows its message
                // and stack trace; both paths close the progress dialog.
                MessageBox.Show(we.Message, "Connection error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                progressDialog2.HideDialog();
                progressDialog2 = null;
                cancelTracker = null;
			}
			catch (Exception x)
			{
				MessageBox.Show(x.Message + "\n" + x.StackTrace);
				progressDialog2.HideDialog();
				progressDialog2 = null;
				cancelTracker = null;
			}
		}
		
		/// <summary>
		/// Converts the passed in values into a url string for query against the NWISWeb services.
		/// </summary>
		private string getWebSite(double north, double south, double east, double west)
		{
			// Coordinates are written with the invariant culture so the decimal separator is a
			// period whatever the user's locale. The corner parameters take the sign-flipped
			// longitudes from OnClick. Each column_name asks the service for one element that
			// addSite maps by name to a shapefile field.
			string siteUrl;
			siteUrl = "http://waterdata.usgs.gov/nwis/inventory?" +
                        "nw_longitude_va=" + west.ToString(CultureInfo.InvariantCulture) +
                        "&nw_latitude_va=" + north.ToString(CultureInfo.InvariantCulture) +
                        "&se_longitude_va=" + east.ToString(CultureInfo.InvariantCulture) +
                        "&se_latitude_va=" + south.ToString(CultureInfo.InvariantCulture) + "&" +
						"coordinate_format=decimal_degrees&sort_key=site_no&" +
						"group_key=NONE&format=sitefile_output&sitefile_output_format=xml" +
						"&column_name=agency_cd" +
						"&column_name=site_no" +
						"&column_name=station_nm" +
						"&column_name=lat_va" +
						"&column_name=long_va" +									
						"&column_name=dec_lat_va" +
						"&column_name=dec_long_va" +
						"&column_name=rt_bol" +
						"&column_name=discharge_begin_date" +
						"&column_name=discharge_end_date" +
						"&column_name=discharge_count_nu" +
						"&column_name=peak_begin_date" +
						"&column_name=peak_end_date" +
						"&column_name=peak_count_nu" +
						"&column_name=qw_begin_date" +
						"&column_name=qw_end_date" +
						"&column_name=qw_count_nu" +
						"&column_name=gw_begin_date" +
						"&column_name=gw_end_date" +
						"&column_name=gw_count_nu" +
						"&begin_date=" +
						"&end_date=" +
						"&date_format=YYYY-MM-DD" +
						"&rdb_compression=file" +
						"&list_of_search_criteria=lat_long_bounding_box";
			return siteUrl;
		}
		
		/// <summary>
		/// Append node to featureclass with geometry.
		/// </summary>
		private void addSite(XmlNode sitenode, IFeatureClass outfc)
		{
			// The feature is created before any values are read, so every site node yields one
			// stored row even when its coordinates are missing.
			IFeature frow = outfc.CreateFeature();
			double lon = 0;
            double lat = 0;
            string URLstr = "";
            string fieldname = "";
            // Each child element is one column; names without a case leave fieldname empty and are
            // skipped, as are columns with no text child.
            for (int i = 0; i < sitenode.ChildNodes.Count; i++)
            {
                fieldname = "";
                XmlNode sitecol = sitenode.ChildNodes.Item(i);
                switch (sitecol.Name)
                {
				    case "agency_cd":
						fieldname = "Agency";
						break;
					case "site_no":
						fieldname = "SiteIdNo";
                        // The inventory page link is built here but written to WebLink only when
                        // the site gets a point below.
                        URLstr = "http://waterdata.usgs.gov/nwis/inventory/?site_no=" + sitecol.ChildNodes.Item(0).Value;
						break;
					// Shapefile field names are limited to ten characters, so the fields defined
					// in mkFields as "StationName" and "RealTimeCode" are looked up here as
					// "StationNam" and "RealTimeCo".
					case "station_nm":
						fieldname = "StationNam";
						break;
					case "lat_va":
						fieldname = "Latitude";
						break;
					case "long_va":
						fieldname = "Longitude";
						break;
					case "coord_acy_cd":
						fieldname = "LLAccCode";
						break;
                    case "lat_long_datum_cd":
						fieldname = "LLDatum";
						break;
					case "dec_lat_va":
						fieldname = "DDLat";
						// The decimal coordinates are kept aside for the point geometry as well as
						// written to their own fields.
						if (sitecol.HasChildNodes)
							lat = System.Convert.ToDouble(sitecol.ChildNodes.Item(0).Value, CultureInfo.InvariantCulture);
						break;
					case "dec_long_va":
						fieldname = "DDLong";
						if (sitecol.HasChildNodes)
							lon = System.Convert.ToDouble(sitecol.ChildNodes.Item(0).Value, CultureInfo.InvariantCulture);
						break;
					case "dec_lat_long_datum_cd":
						fieldname = "DDDatum";
						break;
					case "rt_bol":
						fieldname = "RealTimeCo";
						break;
					case "discharge_begin_date":
						fieldname = "DischBegin";
						break;
					case "discharge_end_date":
						fieldname = "DischEnd";
						break;
					case "discharge_count_nu":
						fieldname = "DischCount";
						break;
					case "peak_begin_date":
						fieldname = "PeakBegin";
						break;
					case "peak_end_date":
						fieldname = "PeakEnd";
						break;
					case "peak_count_nu":
						fieldname = "PeakCount";
						break;
					case "qw_begin_date":
						fieldname = "QWBegin";
						break;
					case "qw_end_date":
						fieldname = "QWEnd";
						break;
					case "qw_count_nu":
						fieldname = "QWCount";
						break;
					case "gw_begin_date":
						fieldname = "GWBegin";
						break;
					case "gw_end_date":
						fieldname = "GWEnd";
						break;
					case "gw_count_nu":
						fieldname = "GWCount";
						break;
						
                }
				// The field's declared type decides the conversion: text is stored as is, integers
				// and doubles are parsed, and dates go through mkDtString and stay unset when it
				// returns an empty string. Only the element's first child, its text, is read.
				if (fieldname.Length > 0 && sitecol.HasChildNodes)
				{
					int myIndex = frow.Fields.FindField(fieldname);
					switch (frow.Fields.get_Field(myIndex).Type)
					{
						case ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeString:
							frow.set_Value(myIndex, sitecol.ChildNodes.Item(0).Value) ;
							break;
						case ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeInteger:
							frow.set_Value(myIndex, System.Convert.ToInt32(sitecol.ChildNodes.Item(0).Value)) ;
							break;
						case ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeDouble:
							frow.set_Value(myIndex, System.Convert.ToDouble(sitecol.ChildNodes.Item(0).Value, CultureInfo.InvariantCulture)) ;
							break;
						case ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeDate:
							string tmpDate = mkDtString(sitecol.ChildNodes.Item(0).Value);
							if (tmpDate.Length > 0)
							{
								frow.set_Value(myIndex, tmpDate);
							}
							break;
					}
				}				
			}
			// A site whose decimal latitude or longitude is missing or exactly zero gets no shape
			// and no WebLink, yet its attributes are still saved by Store below.
			if (lon != 0 && lat != 0)
			{
				IPoint inPoint = new PointClass ();
				inPoint.X = lon;
				inPoint.Y = lat;
				frow.Shape = inPoint;
				int myIndex;
				myIndex = frow.Fields.FindField("WebLink");
				frow.set_Value(myIndex, URLstr);
			}
			frow.Store();
		}
		
		/// <summary>
		/// Creates an arcmap date from the webservice format
		/// </summary>
		private string mkDtString(string instr)
		{
			// Expects at least ten characters in YYYY-MM-DD form, the date_format requested by
			// getWebSite; shorter input makes Substring throw. A zero day or month becomes 1 and a
			// zero year gives an empty string, e.g. "1985-00-00" gives "1/1/1985", "2001-05-17"
			// gives "05/17/2001", and "0000-00-00" gives "".
			string tmpstr1 = instr.Substring(0,4); //YYYY
			string tmpstr2 = instr.Substring(5,2); //MM
			string tmpstr3 = instr.Substring(8,2); //DD
			if (System.Convert.ToInt32(tmpstr3) == 0)
				tmpstr3 = "1";
			if (System.Convert.ToInt32(tmpstr2) == 0)
				tmpstr2 = "1";

			string tmpstr = tmpstr2 + "/" + tmpstr3 + "/" + tmpstr1;
			if (System.Convert.ToInt32(tmpstr1) == 0)
			{
				tmpstr = "";
			}
			return tmpstr;
		}
		
		/// <summary>
		/// Creates the shapfile to hold results of query.
		/// </summary>
		private IFeatureClass mkShapeFC(string pathname, string filename)
		{
			// The chosen folder is opened as a shapefile workspace, and a new point feature class
			// named after the dialog's file name is created there with the mkFields schema and
			// "Shape" as its geometry field.
			IWorkspaceFactory wFact = new ShapefileWorkspaceFactoryClass();
			IFeatureWorkspace fWksp = (IFeatureWorkspace)wFact.OpenFromFile(pathname, 0);
		
			IFields fields = mkFields();
		
			IFeatureClass fClass = fWksp.CreateFeatureClass
				(filename, fields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
			return fClass;			
		}
		
		/// <summary>
		/// Scratch workspace temp feature class to hold results of query.
		/// </summary>
		private IFeatureClass mkTempFC()
		{
			// Builds the same schema as mkShapeFC inside the current scratch workspace, under a
			// random name from TmpName.
			IScratchWorkspaceFactory2 scrFact = new ScratchWorkspaceFactoryClass();
			IWorkspace scrWK = scrFact.CurrentScratchWorkspace;
			IFeatureWorkspace fWksp = (IFeatureWorkspace)scrWK;
		
			IFields fields = mkFields();
		
			IFeatureClass fClass = fWksp.CreateFeatureClass
				(TmpName(), fields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
			return fClass;	
		}
		
		/// <summary>
		/// Woudl be better to check the workspace for overwitting but rarely occurs.
		/// </summary>
		private string TmpName()
		{		
			// The name is "TMP" plus five characters; each Next(35) gives 0 to 34, which TmpChar
			// maps to a letter or digit. A new Random is created on each call, seeded from the
			// clock.
			Random rndNum = new Random();  
			string outName;
			outName = "TMP" + TmpChar(rndNum.Next(35)) + TmpChar(rndNum.Next(35)) + TmpChar(rndNum.Next(35)) + TmpChar(rndNum.Next(35)) + TmpChar(rndNum.Next(35));
			return outName;			
		}
		
		private string TmpChar(int inum)
		{
			string outstr;
			// Values 0 to 25 become letters A to Z through their character codes (e.g. 3 + 65 =
			// 68, which is 'D'), and 26 to 34 become the digits 0 to 8 (e.g. 30 gives "4").
			if (inum >= 26)
			{
				inum = inum - 26;
				outstr = inum.ToString();
			}
			else
			{
				inum = inum + 65;
				outstr =  ((char)inum).ToString();
			}
			return outstr;
		}
		
		/// <summary>
		/// Creates an arraylist of queries broken into 1/2 degree chunks to reduce timeout errors.
		/// </summary>
		private ArrayList mkqueryarray(double north, double south, double east, double west)
		{
			ArrayList outqrys = new ArrayList();
			// Tiling happens only when the box is at least half a degree tall or more than one
			// degree wide; smaller boxes go out as one query. Columns run from east to west,
			// breaking at each half-degree line, e.g. east 89.2 and west 90.7 give 89.2–89.5,
			// 89.5–90.0, 90.0–90.5 and 90.5–90.7, each split into rows by dotile.
			if ((north - south) >= .5 || (west - east) > 1)
			{
				double stepd = .5;
				// The cast truncates toward zero, so for positive values it gives the whole degree
				// at or below east; adding one half step, plus a second if that is still below
				// east, reaches the next half-degree line not below east.
				int flrnum = (int)east;
				double stepn = flrnum + stepd;
				if (stepn < east)
					stepn = stepn + stepd;
				// Math.Min clamps the first column to west when west lies before the first
				// half-degree line.
				outqrys.AddRange(dotile(north, south, east, Math.Min(stepn, west)));
				stepn = stepn + stepd;
				while (stepn < west)
				{
					outqrys.AddRange(dotile(north, south, stepn - stepd, stepn));
					stepn = stepn + stepd;
				}
				// Adds the last partial column between the final half-degree line and west, when
				// one remains.
				if (stepn - stepd < west)
					outqrys.AddRange(dotile(north, south, stepn - stepd, west));
			}
			else
			{
				outqrys.Add(getWebSite(north, south, east, west));
			}
			return outqrys;
		}
		
		/// <summary>
		/// Rows are aligned to quarter-degree lines in latitude. With south 35.1 and north 35.6,
		/// the rows are 35.1–35.25, 35.25–35.5 and 35.5–35.6. A column that lies within one row
		/// yields one URL.
		/// </summary>
		private ArrayList dotile(double north, double south, double east, double west)
		{
			ArrayList outqrys = new ArrayList();
			double stepd = .25;
			// Rows follow the same scheme with a quarter-degree step, and a while loop moves the
			// first line up to south; every row reuses the column's east and west.
			int flrnum = (int)south;
			double stepn = flrnum + stepd;
			while (stepn < south)
				stepn = stepn + stepd;
			outqrys.Add(getWebSite(Math.Min(stepn, north), south, east, west));
			stepn = stepn + stepd;
			while (stepn < north)
			{
				outqrys.Add(getWebSite(stepn, stepn - stepd, east, west));
				stepn = stepn + stepd;
			}
			if (stepn - stepd < north)
				outqrys.Add(getWebSite(north, stepn - stepd, east, west));
			return outqrys;
		}
		
		/// <summary>
		/// Defines table fields and builds the attribute table for the returned features.
		/// </summary>
		private IFields mkFields()
		{
			IFieldsEdit outFields = new FieldsClass();
			IFieldEdit oFlds;
			ISpatialReferenceFactory3  SRFactory = new SpatialReferenceEnvironmentClass();
			IGeographicCoordinateSystem ptSR = SRFactory.CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_NAD1983);
		
			IGeometryDefEdit geometryDef;

			// geometry field
			geometryDef = new GeometryDefClass();
			// One point geometry with no Z or M values, in NAD 1983 geographic coordinates to
			// match the latitude and longitude written by addSite, with a single spatial index
			// grid of size 1000.
			geometryDef.GeometryType_2 = esriGeometryType.esriGeometryPoint;
			geometryDef.GridCount_2 = 1;
			geometryDef.HasM_2 = false;
			geometryDef.HasZ_2 = false;
			geometryDef.set_GridSize(0, 1000);
			geometryDef.SpatialReference_2 = ptSR;
		

			//OID and geometry required for a shapefile
			oFlds = new FieldClass();
			// Beyond the OID and geometry fields a shapefile needs, the remaining fields hold the
			// site columns that addSite maps by name.
			oFlds.Name_2 = "OID";
			oFlds.Type_2 = esriFieldType.esriFieldTypeOID;
			outFields.AddField(oFlds);

			oFlds = new FieldClass();
			oFlds.Name_2 = "Shape";
			oFlds.Type_2 = esriFieldType.esriFieldTypeGeometry;
			oFlds.GeometryDef_2 = geometryDef;
			outFields.AddField(oFlds);

			oFlds = new FieldClass();
			oFlds.Name_2 = "Agency";
			oFlds.Type_2 = esriFieldType.esriFieldTypeString;
			// The lengths set on text fields bound what each one can hold.
			oFlds.Length_2 = 5;
			outFields.AddField(oFlds);
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "SiteIdNo";
			oFlds.Type_2 = esriFieldType.esriFieldTypeString;
			oFlds.Length_2 = 15;
			outFields.AddField(oFlds);
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "StationName";
			oFlds.Type_2 = esriFieldType.esriFieldTypeString;
			oFlds.Length_2 = 50;
			outFields.AddField(oFlds);
	
			oFlds = new FieldClass();
			oFlds.Name_2 = "Latitude";
			oFlds.Type_2 = esriFieldType.esriFieldTypeString;
			oFlds.Length_2 = 10;
			outFields.AddField(oFlds);			
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "Longitude";
			oFlds.Type_2 = esriFieldType.esriFieldTypeString;
			oFlds.Length_2 = 10;
			outFields.AddField(oFlds);
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "LLAccCode";
			oFlds.Type_2 = esriFieldType.esriFieldTypeString;
			oFlds.Length_2 = 1;
			outFields.AddField(oFlds);

			oFlds = new FieldClass();
			oFlds.Name_2 = "LLDatum";
			oFlds.Type_2 = esriFieldType.esriFieldTypeString;
			oFlds.Length_2 = 10;
			outFields.AddField(oFlds);
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "DDLat";
			oFlds.Type_2 = esriFieldType.esriFieldTypeDouble;
			outFields.AddField(oFlds);
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "DDLong";
			oFlds.Type_2 = esriFieldType.esriFieldTypeDouble;
			outFields.AddField(oFlds);
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "DDDatum";
			oFlds.Type_2 = esriFieldType.esriFieldTypeString;
			oFlds.Length_2 = 10;
			outFields.AddField(oFlds);
			
			oFlds = new FieldClass();
			oFlds.Name_2 = "RealTimeCode";
			oFlds.Type_2 = esriFieldType.esriFieldTypeString;
			oFlds.Length_2 = 1;
			outFields.AddField(oFlds);		
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "DischBegin";
			oFlds.Type_2 = esriFieldType.esriFieldTypeDate;
			outFields.AddField(oFlds);		
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "DischEnd";
			oFlds.Type_2 = esriFieldType.esriFieldTypeDate;
			outFields.AddField(oFlds);		
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "DischCount";
			oFlds.Type_2 = esriFieldType.esriFieldTypeInteger;
			outFields.AddField(oFlds);
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "PeakBegin";
			oFlds.Type_2 = esriFieldType.esriFieldTypeDate;
			outFields.AddField(oFlds);		
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "PeakEnd";
			oFlds.Type_2 = esriFieldType.esriFieldTypeDate;
			outFields.AddField(oFlds);		
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "PeakCount";
			oFlds.Type_2 = esriFieldType.esriFieldTypeInteger;
			outFields.AddField(oFlds);	
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "QWBegin";
			oFlds.Type_2 = esriFieldType.esriFieldTypeDate;
			outFields.AddField(oFlds);		
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "QWEnd";
			oFlds.Type_2 = esriFieldType.esriFieldTypeDate;
			outFields.AddField(oFlds);		
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "QWCount";
			oFlds.Type_2 = esriFieldType.esriFieldTypeInteger;
			outFields.AddField(oFlds);	
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "GWBegin";
			oFlds.Type_2 = esriFieldType.esriFieldTypeDate;
			outFields.AddField(oFlds);		
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "GWEnd";
			oFlds.Type_2 = esriFieldType.esriFieldTypeDate;
			outFields.AddField(oFlds);		
		
			oFlds = new FieldClass();
			oFlds.Name_2 = "GWCount";
			oFlds.Type_2 = esriFieldType.esriFieldTypeInteger;
			outFields.AddField(oFlds);
			
			//add a link fot the site
			oFlds = new FieldClass();
			// At 80 characters, WebLink holds the site URL built in addSite and used as the
			// layer's hotlink field.
			oFlds.Name_2 = "WebLink";
			oFlds.Type_2 = esriFieldType.esriFieldTypeString;
            oFlds.Length_2 = 80;
			outFields.AddField(oFlds);
			
			return outFields;
		}
	
	}
}
