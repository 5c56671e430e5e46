// Stand-in for ArcMap's object library: Geodatabase, DataSourcesFile and DataSourcesGDB. A feature
// class is a point shapefile on disk, written with NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.Features;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using IFeature = ESRI.ArcGIS.Geodatabase.IFeature;
using Point = NetTopologySuite.Geometries.Point;

namespace ESRI.ArcGIS.Geodatabase
{
	public enum esriFieldType { esriFieldTypeInteger, esriFieldTypeDouble, esriFieldTypeString, esriFieldTypeDate, esriFieldTypeOID, esriFieldTypeGeometry }

	public enum esriFeatureType { esriFTSimple }

	public interface IGeometryDefEdit
	{
		esriGeometryType GeometryType_2 { set; }
		int GridCount_2 { set; }
		bool HasM_2 { set; }
		bool HasZ_2 { set; }
		ISpatialReference SpatialReference_2 { set; }
		void set_GridSize(int index, double size);
	}

	// The shapefile writer takes no spatial index grid, so the grid sizes are not kept.
	public class GeometryDefClass : IGeometryDefEdit
	{
		public esriGeometryType GeometryType_2 { get; set; }
		public int GridCount_2 { get; set; }
		public bool HasM_2 { get; set; }
		public bool HasZ_2 { get; set; }
		public ISpatialReference SpatialReference_2 { get; set; }
		public void set_GridSize(int index, double size) { }
	}

	public interface IField
	{
		string Name { get; }
		esriFieldType Type { get; }
		int Length { get; }
	}

	public interface IFieldEdit : IField
	{
		string Name_2 { set; }
		esriFieldType Type_2 { set; }
		int Length_2 { set; }
		IGeometryDefEdit GeometryDef_2 { set; }
	}

	public class FieldClass : IFieldEdit
	{
		public string Name { get; set; }
		public esriFieldType Type { get; set; }
		public int Length { get; set; }
		public IGeometryDefEdit GeometryDef_2 { get; set; }

		public string Name_2
		{
			set { Name = value; }
		}

		public esriFieldType Type_2
		{
			set { Type = value; }
		}

		public int Length_2
		{
			set { Length = value; }
		}
	}

	public interface IFields
	{
		int FieldCount { get; }
		int FindField(string name);
		IField get_Field(int index);
	}

	public interface IFieldsEdit : IFields
	{
		void AddField(IField field);
	}

	public class FieldsClass : IFieldsEdit
	{
		private readonly List<IField> fields = new List<IField>();

		public int FieldCount
		{
			get { return fields.Count; }
		}

		public int FindField(string name)
		{
			return fields.FindIndex(field => field.Name == name);
		}

		public IField get_Field(int index)
		{
			return fields[index];
		}

		public void AddField(IField field)
		{
			fields.Add(field);
		}
	}

	public interface IQueryFilter { }

	public class QueryFilterClass : IQueryFilter { }

	public interface IFeature
	{
		IFields Fields { get; }
		IGeometry Shape { get; set; }
		void set_Value(int index, object value);
		void Store();
	}

	public interface IFeatureClass
	{
		IFeature CreateFeature();
		int FeatureCount(IQueryFilter queryFilter);
	}

	public interface IWorkspace { }

	public interface IFeatureWorkspace
	{
		IFeatureClass CreateFeatureClass(string name, IFields fields, UID CLSID, UID EXTCLSID, esriFeatureType featureType, string shapeFieldName, string configKeyword);
	}

	public interface IWorkspaceFactory
	{
		IWorkspace OpenFromFile(string fileName, int hWnd);
	}

	public interface IScratchWorkspaceFactory2
	{
		IWorkspace CurrentScratchWorkspace { get; }
	}
}

namespace ESRI.ArcGIS.DataSourcesFile
{
	public class ShapefileWorkspaceFactoryClass : IWorkspaceFactory
	{
		public IWorkspace OpenFromFile(string fileName, int hWnd)
		{
			return new ShapefileWorkspace(fileName);
		}
	}

	/// <summary>
	/// A folder of shapefiles. As in any shapefile, field names are cut to ten characters.
	/// </summary>
	public class ShapefileWorkspace : IWorkspace, IFeatureWorkspace
	{
		private readonly string folder;

		public ShapefileWorkspace(string folder)
		{
			this.folder = folder;
		}

		public IFeatureClass CreateFeatureClass(string name, IFields fields, UID CLSID, UID EXTCLSID, esriFeatureType featureType, string shapeFieldName, string configKeyword)
		{
			// CLSID, EXTCLSID, featureType, shapeFieldName, configKeyword and the geometry
			// definition are ignored, so every class becomes a point shapefile, whereas ArcObjects
			// takes the shape type from the geometry field. The empty file is written before this
			// returns.
			FieldsClass columns = new FieldsClass();
			for (int i = 0; i < fields.FieldCount; i++)
			{
				IField field = fields.get_Field(i);
				string columnName = field.Name.Length > 10 ? field.Name.Substring(0, 10) : field.Name;
				columns.AddField(new FieldClass { Name = columnName, Type = field.Type, Length = field.Length });
			}
			ShapefileFeatureClass featureClass = new ShapefileFeatureClass(Path.Combine(folder, name + ".shp"), columns);
			featureClass.Write();
			return featureClass;
		}
	}

	public class ShapefileFeatureClass : IFeatureClass
	{
		private readonly string path;
		private readonly IFields fields;
		private readonly List<ShapefileFeature> rows = new List<ShapefileFeature>();

		public ShapefileFeatureClass(string path, IFields fields)
		{
			this.path = path;
			this.fields = fields;
		}

		public IFeature CreateFeature()
		{
			return new ShapefileFeature(this, fields);
		}

		public int FeatureCount(IQueryFilter queryFilter)
		{
			// The filter is ignored here and every stored row is counted. ArcObjects counts only
			// the rows the filter selects, with null selecting all of them.
			return rows.Count;
		}

		public void Store(ShapefileFeature row)
		{
			if (!rows.Contains(row))
				rows.Add(row);
			// Each Store rewrites the whole shapefile from all stored rows, unlike ArcObjects,
			// which writes just the one row.
			Write();
		}

		/// <summary>
		/// Rewrites the whole shapefile with the stored rows; OID and Shape are no .dbf columns.
		/// </summary>
		public void Write()
		{
			ShapefileWriterOptions options = new ShapefileWriterOptions(ShapeType.Point);
			List<int> columns = new List<int>();
			for (int i = 0; i < fields.FieldCount; i++)
			{
				IField field = fields.get_Field(i);
				switch (field.Type)
				{
					case esriFieldType.esriFieldTypeString:
						options.AddCharacterField(field.Name, field.Length);
						break;
					case esriFieldType.esriFieldTypeInteger:
						options.AddNumericInt32Field(field.Name);
						break;
					case esriFieldType.esriFieldTypeDouble:
						options.AddNumericDoubleField(field.Name);
						break;
					case esriFieldType.esriFieldTypeDate:
						options.AddDateField(field.Name);
						break;
					default:
						continue;
				}
				columns.Add(i);
			}
			using (ShapefileWriter writer = Shapefile.OpenWrite(path, options))
			{
				foreach (ShapefileFeature row in rows)
				{
					AttributesTable attributes = new AttributesTable();
					foreach (int i in columns)
						attributes.Add(fields.get_Field(i).Name, row.Values[i]);
					IPoint shape = row.Shape as IPoint;
					writer.Write(new Feature(shape == null ? Point.Empty : new Point(shape.X, shape.Y), attributes));
				}
			}
		}
	}

	public class ShapefileFeature : IFeature
	{
		private readonly ShapefileFeatureClass featureClass;

		public ShapefileFeature(ShapefileFeatureClass featureClass, IFields fields)
		{
			this.featureClass = featureClass;
			Fields = fields;
			Values = new object[fields.FieldCount];
		}

		public IFields Fields { get; private set; }
		public IGeometry Shape { get; set; }
		public object[] Values { get; private set; }

		// Date fields take the text that a date is given in ("M/D/YYYY").
		public void set_Value(int index, object value)
		{
			if (Fields.get_Field(index).Type == esriFieldType.esriFieldTypeDate && value is string)
				value = DateTime.ParseExact((string)value, "M/d/yyyy", CultureInfo.InvariantCulture);
			Values[index] = value;
		}

		public void Store()
		{
			featureClass.Store(this);
		}
	}
}

namespace ESRI.ArcGIS.DataSourcesGDB
{
	public class ScratchWorkspaceFactoryClass : IScratchWorkspaceFactory2
	{
		public IWorkspace CurrentScratchWorkspace
		{
			// Every read gives a new shapefile workspace on the temp folder. ArcGIS's scratch
			// workspace factory gives a scratch geodatabase instead.
			get { return new ShapefileWorkspace(Path.GetTempPath()); }
		}
	}
}
