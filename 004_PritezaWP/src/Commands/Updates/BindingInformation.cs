using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;

namespace Priteza.WP.Commands.Updates
{
}
