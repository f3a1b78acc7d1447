/*
 * Runs the 3D view's bottom strip. It forwards viewpoint buttons and the field-of-view input to
 * the frontend's bottom-strip actions and keeps that input in step with the camera's field of
 * view. A screenshot renders the main camera once into an offscreen texture at quality level 2,
 * encodes it as a PNG and hands it to the Android gallery through a file; a flash panel then fades
 * out in Update. Awake must run before OnEnable, since the subscription there uses the frontend
 * Awake fetches; OnDisable drops every subscription held by Handle.
 */
using System;
using System.IO;
using Alpha;
using FrontEnd.UnityGL.UI.Containers;
using UnityEngine;
using GalmeRel.Measurements;

namespace FrontEnd.UnityGL.UI
{
    public class ThreeDBottomUI : MonoBehaviour, IWeakEventHandleOwner
    {
        #region Unity Editor Variables

        public AngleInputContainer FieldOfViewInputContainer;
        public AnimatedAlpha ScreenshotAnimPanel;

        #endregion

        private Frontend _frontend;
        private UiHelper _helper;


        /// <summary>
        /// Owns the weak event subscriptions: OnDisable clears them all and OnEnable subscribes
        /// again.
        /// </summary>
        public WeakEventHandle Handle { get; private set; }

        public void OnTopViewButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnTopViewpointButtonClick();
        }

        public void OnFrontViewButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnFrontViewpointButtonClick();
        }

        public void OnRightViewButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnRightViewpointButtonClick();
        }

        public void OnLeftViewButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnLeftViewpointButtonClick();
        }

        public void OnBackViewButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnBackViewpointButtonClick();
        }

        public void OnCenterViewButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnCenterViewpointButtonClick();
        }

        /// <summary>
        /// Set by each screenshot and never reset here. Update fades the panel while it is true.
        /// </summary>
        private bool _animateScreenshot;

        public void OnSavePictureButtonClick()
        {
            _animateScreenshot = true;
            ScreenshotAnimPanel.gameObject.SetActive(true);
            ScreenshotAnimPanel.alpha = 1;
            var cam = UiHelper.Instance.MainCamera.GetComponent<Camera>();
            int width = cam.pixelWidth;
            int height = cam.pixelHeight;

            var prevRect = cam.rect;

            int prevQualityLevel = QualityManager.Instance.Properties.CurLevel;
            // Level 2 is treated as high quality. When it is already active, the level is neither
            // changed before the capture nor restored after it.
            bool isAlreadyHighQuality = prevQualityLevel == 2;
            if (!isAlreadyHighQuality)
            {
                QualityManager.Instance.SetQualityLevel(2);
                QualityManager.Instance.Set3DViewQuality();
            }

            // The render texture has a 24-bit depth buffer. The readback texture is RGB with no
            // alpha and no mipmaps.
            var rendText = new RenderTexture(width, height, 24);
            var image = new Texture2D(width, height, TextureFormat.RGB24, false);

            cam.rect = new Rect(Vector2.zero, new Vector2(width, height));
            cam.targetTexture = rendText;
            // ReadPixels reads from the active render texture, so that texture must be set before
            // the readback.
            RenderTexture.active = rendText;
            cam.Render();
            image.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);

            // The viewport is restored right after the readback, before quality and render targets
            // are put back.
            cam.rect = prevRect;

            if (!isAlreadyHighQuality)
            {
                QualityManager.Instance.SetQualityLevel(prevQualityLevel);
                QualityManager.Instance.Set3DViewQuality();
            }

            // Detaches the texture from the camera and from the active slot before destroying it.
            cam.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rendText);

            byte[] bytes = image.EncodeToPNG();
            Destroy(image);

            // Only arguments 1 to 3 appear in the format. A 1280x720 camera gives a name of
            // ViPlan_1280x720_ followed by the local time stamp.
            var filename = string.Format("ViPlan_{1}x{2}_{3}",
                Application.dataPath,
                width,
                height,
                DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));

            // Calls the screenshot api using a Temp file, will be deleted after we are finished with it
            string screenshotFolder = Application.persistentDataPath + "/Screenshots/";
            // Creates the Screenshots folder under persistent data on first use.
            if (!Directory.Exists(screenshotFolder)) Directory.CreateDirectory(screenshotFolder);
            File.WriteAllBytes(screenshotFolder + filename + ".png", bytes);
            Prime31.EtceteraAndroid.saveImageToGallery(screenshotFolder + filename + ".png", "Screenshot");
            File.Delete(screenshotFolder + filename + ".png");
        }


        public void Update()
        {
            if (_animateScreenshot)
            {
                // Alpha drops by one per second, so the flash, which starts at 1, fades out in
                // about a second.
                ScreenshotAnimPanel.alpha -= Time.deltaTime;
                if (ScreenshotAnimPanel.alpha <= 0)
                {
                    ScreenshotAnimPanel.gameObject.SetActive(false);
                }
            }
        }

        public void Awake()
        {
            Handle = new WeakEventHandle();
            // Finds UI Root by name; Awake throws if that object or its UiHelper is absent.
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();
        }

        public void OnEnable()
        {
            _frontend.CurrentView3D.Camera.OnFieldOfViewChanged.SubscribeTo(this, OnFieldOfViewChanged);
            // Shows the camera's current field of view at once, rather than waiting for the next
            // change event.
            FieldOfViewInputContainer.SetAngle(_frontend.CurrentView3D.Camera.FieldOfView, true);
        }

        public void OnDisable()
        {
            Handle.UnsubscribeAll();
        }


        public void OnFovSubmitted()
        {
            // Only forwards the typed value; this class never sets the camera itself.
            _frontend.Proxy.Actions.BottomStrip.OnFieldOfViewChanged(FieldOfViewInputContainer.Value);
        }

        private void OnFieldOfViewChanged(Angle angle)
        {
            FieldOfViewInputContainer.SetAngle(angle, true);
        }
    }
}
