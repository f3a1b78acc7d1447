/*
 * Starts loading a room object's geometry through the resources provider and hands the caller
 * geometry to show at each stage. A result that is already downloaded is delivered at once.
 * Otherwise the caller first gets a box-shaped placeholder sized from the object's dimensions,
 * then either the downloaded geometry or a magenta error box, whichever token event fires first.
 */
using System;
using Priteza.WP.Annotations;
using Priteza.WP.Resources;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.Geometry.Triangulation;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class GeometryLoaderHelper
    {
        /// <summary>
        /// Shared by every instance; unlike the loading material, it gets no extra flags from the
        /// static constructor.
        /// </summary>
        static readonly Material DefaultErrorMaterial    = new Material(Colors.Magenta);
        static readonly Material DefaultLoadingMaterial  = new Material(Colors.Yellow);

        static GeometryLoaderHelper()
        {
            DefaultLoadingMaterial.Boolean["core_material"] = true;
            DefaultLoadingMaterial.String["preset"] = "LOADING_DEFAULT";
        }

        readonly IResourcesProvider _geometryLoader;
        readonly Material           _loadingMaterial;

        /// <summary>
        /// A null material falls back to the shared yellow default loading material.
        /// </summary>
        public GeometryLoaderHelper(IResourcesProvider geometryLoader, [CanBeNull] Material material)
        {
            _geometryLoader  = geometryLoader;

            _loadingMaterial = material ?? DefaultLoadingMaterial;
        }

        /// <summary>
        /// onDownloadSuccess runs only after real geometry is delivered, never after the error
        /// placeholder.
        /// </summary>
        public IDownloadToken LoadRoomObject(RoomObject roomObject, Action<IGeometry> geometryLoadAction, Action onDownloadSuccess)
        {
            var geometryDownloadToken = _geometryLoader.StartLoadingGeometry(roomObject);

            if (geometryDownloadToken.IsDownloaded)
            {
                geometryLoadAction((IGeometry)geometryDownloadToken.Result);
                onDownloadSuccess();
            }
            else
            {
                // Both handlers are declared as null first so each lambda can refer to itself and
                // to the other when unsubscribing; whichever event fires removes both, so at most
                // one of them acts.
                Action downloadFinished = null;
                Action<Exception> downloadError = null;

                downloadFinished = () =>
                {
                    geometryLoadAction((IGeometry)geometryDownloadToken.Result);
                    onDownloadSuccess();

                    geometryDownloadToken.DownloadFinished -= downloadFinished;
                    geometryDownloadToken.DownloadError    -= downloadError;
                };
                geometryDownloadToken.DownloadFinished += downloadFinished;

                downloadError = _ =>
                {
                    geometryLoadAction(MakeErrorRoomObjectMesh(roomObject));

                    geometryDownloadToken.DownloadError    -= downloadError;
                    geometryDownloadToken.DownloadFinished -= downloadFinished;
                };
                geometryDownloadToken.DownloadError += downloadError;

                // The placeholder is delivered after both handlers are attached and stays shown
                // until one of them replaces it.
                geometryLoadAction(MakeLoadingRoomObjectMesh(roomObject));
            }

            return geometryDownloadToken;
        }

        /// <summary>
        /// The error and loading placeholders are the same cuboid, built from the dimensions
        /// converted to native units; only the material differs.
        /// </summary>
        IGeometry MakeErrorRoomObjectMesh(RoomObject roomObject)
        {
            var dimensions = roomObject.GetDimensions();

            var mesh = MeshBuilder.BuildCuboid(
                dimensions.X.ToNativeUnits(),
                dimensions.Y.ToNativeUnits(),
                dimensions.Z.ToNativeUnits()
            );

            return new MaterialObject(mesh, DefaultErrorMaterial);
        }

        IGeometry MakeLoadingRoomObjectMesh(RoomObject roomObject)
        {
            var dimensions = roomObject.GetDimensions();

            var mesh = MeshBuilder.BuildCuboid(
                dimensions.X.ToNativeUnits(),
                dimensions.Y.ToNativeUnits(),
                dimensions.Z.ToNativeUnits()
            );

            return new MaterialObject(mesh, _loadingMaterial);
        }
    }
}
