using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Drawing.Serialization
{

}
