// Stand-in for ArcMap's object library: Geometry and Carto. Spatial references are geographic only.
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geometry
{
	public enum esriSRGeoCSType { esriSRGeoCS_NAD1983 = 4269 }

	public enum esriGeometryType { esriGeometryPoint }

	public interface ISpatialReference
	{
		string Name { get; }
	}

	public interface IGeographicCoordinateSystem : ISpatialReference { }

	public class GeographicCoordinateSystemClass : IGeographicCoordinateSystem
	{
		public string Name { get; set; }
	}

	public interface ISpatialReferenceFactory3
	{
		IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType);
	}

	public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory3
	{
		public IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType)
		{
			// Any code other than NAD83's gives a system named Unknown, whereas ArcObjects builds
			// the system that a valid code names.
			string name = gcsType == (int)esriSRGeoCSType.esriSRGeoCS_NAD1983 ? "GCS_North_American_1983" : "Unknown";
			return new GeographicCoordinateSystemClass { Name = name };
		}
	}

	public interface IGeometry { }

	public interface IPoint : IGeometry
	{
		double X { get; set; }
		double Y { get; set; }
		void Project(ISpatialReference newReferenceSystem);
	}

	public class PointClass : IPoint
	{
		public double X { get; set; }
		public double Y { get; set; }

		// Every system here is geographic, so projecting moves no coordinate.
		public void Project(ISpatialReference newReferenceSystem) { }
	}

	public interface IEnvelope
	{
		IPoint LowerLeft { get; }
		IPoint UpperRight { get; }
	}

	public class EnvelopeClass : IEnvelope
	{
		public double XMin { get; set; }
		public double YMin { get; set; }
		public double XMax { get; set; }
		public double YMax { get; set; }

		public IPoint LowerLeft
		{
			get { return new PointClass { X = XMin, Y = YMin }; }
		}

		public IPoint UpperRight
		{
			get { return new PointClass { X = XMax, Y = YMax }; }
		}
	}
}

namespace ESRI.ArcGIS.Carto
{
	public interface IMap
	{
		ISpatialReference SpatialReference { get; }
		int LayerCount { get; }
		void AddLayer(ILayer layer);
	}

	public interface IActiveView
	{
		IEnvelope Extent { get; }
		void Refresh();
	}

	public interface ILayer
	{
		string Name { get; set; }
	}

	public interface IFeatureLayer : ILayer
	{
		IFeatureClass FeatureClass { get; set; }
	}

	public enum esriHyperlinkType { esriHyperlinkTypeURL }

	public interface IHotlinkContainer
	{
		string HotlinkField { get; set; }
		esriHyperlinkType HotlinkType { get; set; }
	}

	public class FeatureLayerClass : IFeatureLayer, IHotlinkContainer
	{
		public string Name { get; set; }
		public IFeatureClass FeatureClass { get; set; }
		public string HotlinkField { get; set; }
		public esriHyperlinkType HotlinkType { get; set; }
	}
}
