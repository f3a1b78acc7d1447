/*
 * Catalog service that reports whether its databases are available and delivers SaniMuralingData
 * for a manufacturer and object id through a callback.
 */
namespace Priteza.WP.Shared.WebProtocol.RoomObjects
{
    using System;

    using Priteza.WP.DataModel.Sani;

    public interface IRoomObjectCatalogService : ICatalogService
    {
        bool DatabasesAvailable { get; }

        void GetSaniMuralingData(string manufacturerId, string objectId, Action<SaniMuralingData> onDone);
    }
}
