// Stand-in for InteractiveVisual3D of the 3DTools library (outside code that NuGet does not serve).
// Only the members the project calls: a ModelVisual3D that shows a 2D Visual on both faces of a
// 3D geometry. Unlike the library it does not pass mouse input on to the 2D visual.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace _3DTools
{
    public class InteractiveVisual3D : ModelVisual3D
    {
        private Visual _visual;
        private Geometry3D _geometry;

        public Visual Visual
        {
            get { return _visual; }
            set { _visual = value; UpdateContent(); }
        }

        public Geometry3D Geometry
        {
            get { return _geometry; }
            set { _geometry = value; UpdateContent(); }
        }

        private void UpdateContent()
        {
            Material material = _visual == null ? null : new DiffuseMaterial(new VisualBrush(_visual));
            Content = new GeometryModel3D(_geometry, material) { BackMaterial = material };
        }
    }
}
