/*
 * Passes textured-region material edits from the material tab to the owner. Texture size and
 * offset go as Distance2 values and rotation as an Angle, each in its own command.
 */
using Priteza.WP.ViewModel.Commands.Materials;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Actions {
  public class MaterialTabActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public MaterialTabActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    public void OnTexturedRegionTextureSizeChanged(Distance2 textureSize) {
      _owner.RunAndLog(new USetTexturedRegionMaterialTextureSize(textureSize));
    }

    public void OnTexturedRegionTextureOffsetChanged(Distance2 textureOffset) {
      _owner.RunAndLog(new USetTexturedRegionMaterialTextureOffset(textureOffset));
    }

    /// <summary>
    /// The rotation value is passed unchanged into a command named for the texture angle.
    /// </summary>
    public void OnTexturedRegionTextureRotationChanged(Angle textureRotation) {
      _owner.RunAndLog(new USetTexturedRegionMaterialTextureAngle(textureRotation));
    }
  }
}
