/*
 * A 16×16 non-interactive icon: a Viewbox scales an 18×18 canvas holding one stroked Path, whose
 * geometry is looked up in UiIcons.Paths by Kind.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BaseGeoDataOnline.UI
{
    public sealed class UiIcon : Viewbox
    {
        private readonly Path _path = new Path
        {
            StrokeThickness = 1.5,
            StrokeStartLineCap = PenLineCap.Round,
            StrokeEndLineCap = PenLineCap.Round,
            StrokeLineJoin = PenLineJoin.Round
        };
        private string _kind;

        public UiIcon()
        {
            Width = 16;
            Height = 16;
            // Hit testing is off, so clicks fall through to the element hosting the icon.
            IsHitTestVisible = false;
            VerticalAlignment = VerticalAlignment.Center;
            var canvas = new Canvas { Width = 18, Height = 18 };
            canvas.Children.Add(_path);
            Child = canvas;
            Stroke = new SolidColorBrush(Color.FromRgb(0x15, 0x73, 0x5D));
            // Setting Kind here gives the path geometry from the start, so a new icon never draws
            // empty.
            Kind = "Info";
        }

        public Brush Stroke
        {
            get { return _path.Stroke; }
            set { _path.Stroke = value; }
        }

        public string Kind
        {
            get { return _kind; }
            set
            {
                _kind = value;
                string data;
                // Null or unknown kinds draw the Info shape, but _kind still stores the value
                // given, so Kind reads back what was set.
                if (!UiIcons.Paths.TryGetValue(value ?? "", out data))
                    data = UiIcons.Paths["Info"];
                _path.Data = Geometry.Parse(data);
            }
        }
    }
}
