namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// Draws the mesh of the object's GeometryFilterComponent with its MaterialComponent.
    /// </summary>
    [MandatoryComponent(typeof(GeometryFilterComponent))]
    public class GeometryRendererComponent : ComponentBase
    {
        public enum RenderingMode
        {
            /// <summary>Drawn normally, casting and receiving shadows.</summary>
            Surface,
            /// <summary>Drawn without casting shadows (previews, highlights, manipulators).</summary>
            NoShadows,
            /// <summary>Nothing is drawn until a tool sets another mode.</summary>
            None,
            /// <summary>Switched off: the view hides the object.</summary>
            Off
        }

        private RenderingMode _mode = RenderingMode.Surface;
        private bool _receiveShadows = true;
        private bool _renderWithReflection;

        public RenderingMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                Touch();
            }
        }

        public bool ReceiveShadows
        {
            get { return _receiveShadows; }
            set
            {
                _receiveShadows = value;
                Touch();
            }
        }

        public bool RenderWithReflection
        {
            get { return _renderWithReflection; }
            set
            {
                _renderWithReflection = value;
                Touch();
            }
        }

        public override void Accept(IComponentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
