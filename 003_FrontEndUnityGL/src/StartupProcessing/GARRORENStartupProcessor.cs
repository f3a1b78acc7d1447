/*
 * Keeps the app's bundled data files current on the device and then opens the next scene. Loading
 * of scene index 1 starts at once, but it is held back from activating until the work is done.
 * Four vendor-list steps run first, then four per-manufacturer database steps. Each step copies a
 * bundled TextAsset into a folder under persistentDataPath when the device copy is missing,
 * unreadable or has a lower version. Each of the eight steps adds its share of 1/8 to the progress
 * bar.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Priteza.WP.Serialization.Readers;
using Priteza.WP.Shared.WebProtocol;
using static Priteza.WP.Shared.WebProtocol.GARROREN;
using Object = UnityEngine.Object;

namespace FrontEnd.UnityGL.StartupProcessing
{
    public class GARRORENStartupProcessor : MonoBehaviour
    {
        private AsyncOperation _sceneLoad;
        /// <summary>
        /// Matches the eight steps run in GlobalWaitCoroutine, and each step owns 1/8 of the
        /// progress bar.
        /// </summary>
        private const int STEP_COUNT = 8;
        private float _stepProgressAmount;
        public UIProgressBar ProgressBar;

        public void Start()
        {
            // The cast forces float division, which gives 0.125. Plain 1 / 8 would be integer
            // division and give 0.
            _stepProgressAmount = (float) 1 / STEP_COUNT;
            StartCoroutine(GlobalWaitCoroutine());
        }

        public void OnDestroy()
        {
            // Releases the assets loaded through Resources.Load during processing once this
            // component is destroyed.
            Resources.UnloadUnusedAssets();
        }

        private IEnumerator GlobalWaitCoroutine()
        {
            // Scene loading runs in the background while the files are processed. With
            // allowSceneActivation false the scene cannot switch in before the data is ready.
            _sceneLoad = SceneManager.LoadSceneAsync(1);
            _sceneLoad.allowSceneActivation = false;

            // Vendor steps must come first. The database steps read the vendors .data file from
            // persistentDataPath, and ProcessVendorFile is what creates that folder and file.
            yield return CheckAndUpdateSaniVendorFile();
            yield return CheckAndUpdateTileVendorFile();
            yield return CheckAndUpdateGroutVendorFile();
            yield return CheckAndUpdateMaterialVendorFile();

            yield return CheckAndUpdateSaniBuiltInDatabases();
            yield return CheckAndUpdateTileBuiltInDatabases();
            yield return CheckAndUpdateGroutBuiltInDatabases();
            yield return CheckAndUpdateMaterialBuiltInDatabases();

            // Sets the bar to full so it ends complete, whatever fractions the steps added.
            ProgressBar.value = 1;
            _sceneLoad.allowSceneActivation = true;
        }
        
        /// <summary>
        /// These wrappers hand back the enumerator unchanged, so the caller's yield runs it.
        /// </summary>
        private IEnumerator CheckAndUpdateSaniVendorFile()
        {
            return ProcessVendorFile("Sani", "sani_vendors");
        }

        private IEnumerator CheckAndUpdateTileVendorFile()
        {
            return ProcessVendorFile("Tile", "tile_vendors");
        }

        private IEnumerator CheckAndUpdateGroutVendorFile()
        {
            return ProcessVendorFile("Grout", "grout_vendors");
        }

        private IEnumerator CheckAndUpdateMaterialVendorFile()
        {
            return ProcessVendorFile("Material", "material_vendors");
        }

        private IEnumerator CheckAndUpdateSaniBuiltInDatabases()
        {
            return ProcessDatabaseFile("Sani", "sani_vendors");
        }

        private IEnumerator CheckAndUpdateTileBuiltInDatabases()
        {
            return ProcessDatabaseFile("Tile", "tile_vendors");
        }

        private IEnumerator CheckAndUpdateGroutBuiltInDatabases()
        {
            // Yielding a nested enumerator makes Unity run it to completion before continuing.
            yield return ProcessDatabaseFile("Grout", "grout_vendors");

            // This extra resource is written on every start, with no validity or version check.
            var offlineResource = Resources.Load<TextAsset>("Grout/priteza");
            var garrorenFilePath = Application.persistentDataPath + "/Grout/priteza.garroren";
            File.WriteAllBytes(garrorenFilePath, offlineResource.bytes);
            yield return null;
        }

        private IEnumerator CheckAndUpdateMaterialBuiltInDatabases()
        {
            // This method has no yield, so the categories file is written as soon as the method is
            // called. That happens before the returned database enumerator runs.
            if (Resources.Load<TextAsset>("Material/categories") != null)
            {
                File.WriteAllBytes(
                    Application.persistentDataPath + "/Material/categories.data",
                    Resources.Load<TextAsset>("Material/categories").bytes);
            }

            return ProcessDatabaseFile("Material", "material_vendors");
        }

        /// <summary>
        /// Reads the device's compressed vendor list and turns its "vendors" array into
        /// manufacturer items. For each manufacturer with a bundled resource, it writes that
        /// resource when the device file is absent or fails Reader.IsValid. Otherwise it overwrites
        /// only when the bundled package.data has a higher DatabaseVersion.
        /// </summary>
        private IEnumerator ProcessDatabaseFile(string targetFolderName, 
            string vendorDataFileName)
        {
            var dataPath = Application.persistentDataPath + "/" + targetFolderName + "/";
            var data = JObject.Parse(
                StringCompressor.Decompress(
                    File.ReadAllBytes(dataPath + vendorDataFileName+".data")));
            yield return null;

            var availableManufacturersArray = data["vendors"].ToObject<JArray>();
            var allowedManufacturers = availableManufacturersArray
                .Select(JSONReader.ParseSidebrowserManufacturerItem)
                .ToList();

            // One slice is added up front and two per manufacturer, so all slices together make
            // one step. Example: 3 manufacturers gives 0.125 / 7 ≈ 0.0179 per slice.
            var detailedStepAmount = _stepProgressAmount / (allowedManufacturers.Count * 2 + 1);
            ProgressBar.value += detailedStepAmount;
            yield return null;

            foreach (var sidebrowserManufacturerItem in allowedManufacturers)
            {
                var offlineResource = Resources.Load<TextAsset>(
                    targetFolderName + "/" + sidebrowserManufacturerItem.ManufacturerId);
                ProgressBar.value += detailedStepAmount;

                if (offlineResource != null)
                {
                    var garrorenFilePath = dataPath + sidebrowserManufacturerItem.ManufacturerId + ".garroren";

                    // Because of short-circuiting, IsValid is only called on a file that exists.
                    if (!File.Exists(garrorenFilePath) || !Reader.IsValid(garrorenFilePath))
                    {
                        File.WriteAllBytes(garrorenFilePath, offlineResource.bytes);
                        yield return null;
                    }
                    else
                    {
                        var deviceStream = File.OpenRead(garrorenFilePath);
                        var deviceGarroren = new Reader(deviceStream);
                        yield return null;

                        var devicePackageInfo = JObject.Parse(deviceGarroren.ReadFile("package.data"));
                        yield return null;

                        var builtInStream = new MemoryStream(offlineResource.bytes);
                        var builtInGarroren = new Reader(builtInStream);
                        yield return null;

                        var builtInPackageInfo = JObject.Parse(builtInGarroren.ReadFile("package.data"));

                        // Both streams are closed before the comparison, so the device file is no
                        // longer held open when it may be overwritten below.
                        builtInStream.Close();
                        deviceStream.Close();

                        builtInStream.Dispose();
                        deviceStream.Dispose();

                        // Only a strictly higher bundled version replaces the device file. Bundled
                        // 5 against device 4 rewrites it, while equal versions keep the device
                        // copy.
                        if (builtInPackageInfo["DatabaseVersion"].ToObject<long>() > 
                            devicePackageInfo["DatabaseVersion"].ToObject<long>())
                        {
                            File.WriteAllBytes(garrorenFilePath, offlineResource.bytes);
                            yield return null;
                        }
                    }
                }

                // Frees the TextAsset loaded for this manufacturer before the next one is loaded.
                Resources.UnloadUnusedAssets();
                ProgressBar.value += detailedStepAmount;
                yield return null;
            }
        }
        
        /// <summary>
        /// Ensures the folder exists and that the vendor list in it is current. A missing file, or
        /// one that fails to decompress or parse, is replaced by the bundled copy and counts as the
        /// whole step. Otherwise the step is split into thirds around a "version" comparison.
        /// </summary>
        private IEnumerator ProcessVendorFile(string targetFolderName, string vendorDataFileName)
        {
            var dataPath = Application.persistentDataPath + "/" + targetFolderName + "/";
            var vendorsPath = dataPath + vendorDataFileName + ".data";

            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }

            if (!File.Exists(vendorsPath))
            {
                File.WriteAllBytes(vendorsPath, Resources.Load<TextAsset>(vendorDataFileName).bytes);
                ProgressBar.value += _stepProgressAmount;
                yield break;
            }

            // Each third is 0.125 / 3 ≈ 0.0417.
            var detailedStepAmount = _stepProgressAmount / 3;

            // This is a trial parse: the result is discarded, and the file is read again below
            // only if this succeeds.
            try
            {
                var vendors = JObject.Parse(
                    StringCompressor.Decompress(
                        File.ReadAllBytes(vendorsPath)));
            }
            catch (System.Exception)
            {
                File.WriteAllBytes(vendorsPath, Resources.Load<TextAsset>(vendorDataFileName).bytes);
                ProgressBar.value += _stepProgressAmount;
                yield break;
            }

            var deviceVendors = JObject.Parse(
                StringCompressor.Decompress(
                    File.ReadAllBytes(vendorsPath)));
            ProgressBar.value += detailedStepAmount;         
            yield return null;

            var builtInVendors = JObject.Parse(
                StringCompressor.Decompress(
                    Resources.Load<TextAsset>(vendorDataFileName).bytes));
            ProgressBar.value += detailedStepAmount;
            yield return null;

            // Versions are compared as doubles. Bundled 1.2 against device 1.1 overwrites, and
            // equal values keep the device copy.
            if (builtInVendors["version"].ToObject<double>() > 
                deviceVendors["version"].ToObject<double>())
            {
                File.WriteAllBytes(vendorsPath, 
                    Resources.Load<TextAsset>(vendorDataFileName).bytes);
                yield return null;
            }

            // The last third is added whether or not the file was replaced.
            ProgressBar.value += detailedStepAmount;
        }
    }
}
