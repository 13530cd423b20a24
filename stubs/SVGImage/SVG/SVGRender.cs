// Stand-in for SVGImage.SVG.SVGRender of the outside SVGImage library (SVG to WPF drawing), which
// no registry serves. It draws nothing: every SVG gives an empty drawing group.
using System.IO;
using System.Windows.Media;

namespace SVGImage.SVG
{
    public class SVGRender
    {
        /// <summary>
        /// Returns an empty, unfrozen drawing group for any stream.
        /// </summary>
        public DrawingGroup LoadDrawing(Stream stream)
        {
            return new DrawingGroup();
        }
    }
}
