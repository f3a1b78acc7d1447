namespace Priteza.WP.Commands.Updates
{
    /// <summary>
    ///     Contains information about a model item whose view should be updated.
    /// </summary>
    public interface IBindingChildUpdater
    {
        /// <summary>
        ///     The target data model item.
        /// </summary>
        object DataModelTarget
        {
            // The model object whose view representation this updater keeps in sync.
            get;
        }

        /// <summary>
        ///     Gets an update request from the target.
        /// </summary>
        /// <param name="updateInfo">
        ///     A return value that indicates what should be updated.
        /// </param>
        /// <param name="updatesManager">The update managaer</param>
        void UpdateBinding(BindingUpdateInfo updateInfo, IUpdatesManager updatesManager);

        /// <summary>
        ///     Gets the requested updates.
        /// </summary>
        /// <param name="updateInfo">
        ///     A value that contains what should be updated.
        /// </param>
        /// <param name="updatesManager">The update managaer</param>
        void UpdateTarget(BindingUpdateInfo updateInfo, IUpdatesManager updatesManager);
    }

    /// <summary>
    ///     Contains information about a view element whose data model should be updated.
    /// </summary>
    public interface IBindingParentUpdater
    {
        /// <summary>
        ///     Gets the data that caused the update request.
        /// </summary>
        /// <returns>The data that caused the update request.</returns>
        BindingUpdateInfo GetUpdateInfo();

        /// <summary>
        ///     Gets the data model item of the view element.
        /// </summary>
        /// <value>The data model item of the view element.</value>
        object Target
        {
            // The model object behind the view element.
            get;
        }
    }
}
