// Stand-in for ArcObjects' raster datasets (ArcObjects cannot be had here): Esri ASCII grids (.asc)
// in a workspace folder are read as single-band rasters, with the spatial reference of a .prj
// beside them.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Reads an ASCII grid whole when CreateDefaultRaster is called. It takes keyword and value
    /// header pairs until a token starts with a non-letter. Centre-based origins are moved down and
    /// left by half a cell. Cells are kept row by row from the top. The pixel type is integer only
    /// if no cell token has a point or exponent, and NODATA cells read as null.
    /// </summary>
    internal sealed class AsciiGridDataset : IDataset, IRasterDataset, IGeoDataset
    {
        readonly WorkspaceClass _ws;
        public AsciiGridDataset(WorkspaceClass ws, string name) { _ws = ws; Name = name; }
        public string Name { get; }
        public esriDatasetType Type => esriDatasetType.esriDTRasterDataset;
        public IEnumDataset Subsets => new EnumDataset(Enumerable.Empty<IDataset>());
        public IWorkspace Workspace => _ws;
        /// <summary>Read from the grid's .prj, as a shapefile's is; an unknown system without one.</summary>
        public ISpatialReference SpatialReference => SpatialReferences.FromPrj(Path.ChangeExtension(_ws.Store.RasterPath(Name), ".prj"));
        public void Delete() { _ws.Store.Delete(Name); }
        public IRaster CreateDefaultRaster() => new AsciiGridRaster(_ws.Store.RasterPath(Name));
    }

    internal sealed class AsciiGridRaster : IRaster, IRaster2, IRasterProps
    {
        readonly int _columns, _rows;
        readonly double _xMin, _yMax, _cell;
        readonly double? _noData;
        readonly double[] _values;
        readonly bool _integral;

        public AsciiGridRaster(string path)
        {
            var tokens = File.ReadAllText(path).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int at = 0;
            double xll = 0, yll = 0; bool center = false;
            while (at + 1 < tokens.Length && char.IsLetter(tokens[at][0]))
            {
                double value = double.Parse(tokens[at + 1], CultureInfo.InvariantCulture);
                switch (tokens[at].ToLowerInvariant())
                {
                    case "ncols": _columns = (int)value; break;
                    case "nrows": _rows = (int)value; break;
                    case "xllcorner": xll = value; break;
                    case "yllcorner": yll = value; break;
                    case "xllcenter": xll = value; center = true; break;
                    case "yllcenter": yll = value; center = true; break;
                    case "cellsize": _cell = value; break;
                    case "nodata_value": _noData = value; break;
                }
                at += 2;
            }
            if (center) { xll -= _cell / 2; yll -= _cell / 2; }
            _xMin = xll;
            _yMax = yll + _rows * _cell;
            var cells = tokens.Skip(at).Take(_columns * _rows).ToArray();
            _integral = cells.All(t => !t.Contains('.') && !t.Contains('e') && !t.Contains('E'));
            _values = cells.Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
        }

        public void MapToPixel(double xMap, double yMap, out int pColumn, out int pRow)
        {
            pColumn = (int)Math.Floor((xMap - _xMin) / _cell);
            pRow = (int)Math.Floor((_yMax - yMap) / _cell);
        }
        public object GetPixelValue(int iBand, int iColumn, int iRow)
        {
            if (iBand != 0 || iColumn < 0 || iRow < 0 || iColumn >= _columns || iRow >= _rows) throw new ArgumentOutOfRangeException(nameof(iColumn), "The pixel is outside the raster.");
            double value = _values[iRow * _columns + iColumn];
            if (_noData.HasValue && value == _noData.Value) return null;
            return _integral ? (object)(int)value : (float)value;
        }
        public rstPixelType PixelType => _integral ? rstPixelType.PT_LONG : rstPixelType.PT_FLOAT;
        public IPnt MeanCellSize() => new PntClass(_cell, _cell);
    }
}
