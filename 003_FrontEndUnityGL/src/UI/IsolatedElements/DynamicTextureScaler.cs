/*
 * Replaces a UITexture's image with a Lanczos-resampled copy sized for the current UI pixel scale
 * each time the component is enabled. Awake gets the frontend from the UiHelper on "UI Root", so
 * it must run before OnEnable reads the UIRoot pixel size adjustment. The source pixels are
 * converted to SColor, resampled and converted back into a new Texture2D, which replaces the
 * previously scaled texture; that older texture is destroyed.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.UI.IsolatedElements
{
    [RequireComponent(typeof(UITexture))]
    public class DynamicTextureScaler : MonoBehaviour
    {
        Frontend _frontend;
        UITexture _texture;
        Texture2D _original;
        Texture2D _scaled;

        public int ScalingMultipier = 1;
        public FilterMode TextureFilterMode = FilterMode.Trilinear;
        public void Awake()
        {
            UiHelper helper = GameObject.Find("UI Root").GetComponent<UiHelper>(); //Get this from UIHelper script
            _frontend = helper.GetFrontend();
        }

        public void OnEnable()
        {
            _texture = GetComponent<UITexture>();
            ScaleToCurrentResolution();
        }
         
        private void ScaleToCurrentResolution()
        {
            float pixelSizeAdjustment = _frontend.UiRoot.pixelSizeAdjustment;
            // Example: a 100×50 widget with pixelSizeAdjustment 0.5 and ScalingMultipier 2 gives
            // floor(100/0.5)*2 = 400 wide and floor(50/0.5)*2 = 200 high.
            int newHeight = Mathf.FloorToInt(_texture.height / pixelSizeAdjustment) * ScalingMultipier;
            int newWidth = Mathf.FloorToInt(_texture.width / pixelSizeAdjustment) * ScalingMultipier;

            // A new source is recorded only when the shown texture is not this component's own
            // result, so enabling again resamples the original and not an already scaled copy.
            if (_scaled == null || _texture.mainTexture != _scaled)
                _original = _texture.mainTexture as Texture2D;
            Texture2D tex = _original;

            var colors = GetColors(tex.GetPixels32());
            var scaleImgObj = new Scaling.ScaleImage(colors, tex.width);
            var targetColors = scaleImgObj.ScaleLanczos(newWidth, newHeight);
            var col32 = GetColors(targetColors);

            Texture2D t2D = new Texture2D(newWidth, newHeight, tex.format, false);

            t2D.SetPixels32(col32);
            t2D.wrapMode = TextureWrapMode.Clamp;
            t2D.filterMode = TextureFilterMode;
            t2D.mipMapBias = -0.5F;
            t2D.Apply(updateMipmaps: true);

            _texture.mainTexture = t2D;
            if (_scaled != null)
                Destroy(_scaled);
            _scaled = t2D;
        }

        private static Color32[] GetColors(Scaling.SColor[] colors)
        {
            Color32[] col32 = new Color32[colors.Length];
            for (int ii = 0; ii < colors.Length; ii++)
            {
                // Channels are floats in 0..1, and multiplying by 255 then casting truncates, so
                // 0.999 becomes 254.
                col32[ii] = new Color32((byte)(colors[ii].r * 255f), (byte)(colors[ii].g * 255f), (byte)(colors[ii].b * 255f), (byte)(colors[ii].a * 255f));
            }
            return col32;
        }

        private static Scaling.SColor[] GetColors(Color32[] bytes)
        {
            Scaling.SColor[] cols = new Scaling.SColor[bytes.Length];
            for (int ii = 0; ii < bytes.Length; ii++)
            {
                cols[ii] = new Scaling.SColor(bytes[ii].r / 255f, bytes[ii].g / 255f, bytes[ii].b / 255f, bytes[ii].a / 255f);
            }
            return cols;
        }
    }
}
