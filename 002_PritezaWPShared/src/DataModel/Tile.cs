/*
 * Pairs catalogue metadata for a tile with its width and height as Distance values. All of this
 * data lives in readonly fields that are set once in the constructors. TileMetadata also exposes
 * part of that data to preview code through IPreviewableMetadata and IPrevievableItem. Two Tile
 * instances compare equal by their metadata ObjectID alone.
 */
using System;
using Priteza.WP.Shared.WebProtocol;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
    public class Tile
    {
        /// <summary>
        /// Immutable record of catalogue data; the constructor takes the values in a different
        /// order from the field declarations, so callers must follow the parameter list.
        /// </summary>
        public class TileMetadata : IPreviewableMetadata, IPrevievableItem
        {
            public readonly string BrandID;
            public readonly string BrandName;
            public readonly string Description;
            public readonly string Format;
            public readonly string Name;
            public readonly string ObjectID;
            public readonly string OrderNumber;
            public readonly string Price;
            public readonly Tiles.PriceUnits PriceUnit;
            public readonly string SeriesID;
            public readonly string SeriesName;
            public readonly string TileType;
            public readonly int TileVariantsCount;

            public TileMetadata(
                string objectID, string name, string description,
                string brandId, string brandName, string seriesId, string seriesName,
                string orderNumber, int variantCount, string tileType, string price, Tiles.PriceUnits priceUnit, string format
                )
            {
                ObjectID = objectID;
                Name = name;
                Description = description;
                BrandID = brandId;
                BrandName = brandName;
                SeriesID = seriesId;
                OrderNumber = orderNumber;
                SeriesName = seriesName;
                TileVariantsCount = variantCount;
                Price = price;
                PriceUnit = priceUnit;
                TileType = tileType;
                Format = format;
            }


            /// <summary>
            /// Manufacturer is taken to be the brand, so this returns BrandName unchanged.
            /// </summary>
            public string ManufacturerName
            {
                get
                {
                    return BrandName;
                }
            }

            /// <summary>
            /// Builds the preview descriptor from ObjectID and BrandID only; a new instance is
            /// created on each call.
            /// </summary>
            public PrevievableItemInfo GetInfo()
            {
                return new PrevievableItemInfo(ObjectID, BrandID);
            }

            /// <summary>
            /// Explicit interface members are reachable only through an IPreviewableMetadata
            /// reference; code using TileMetadata directly reads the public fields instead.
            /// </summary>
            string IPreviewableMetadata.Description
            {
                get
                {
                    return Description;
                }
            }

            string IPreviewableMetadata.Name
            {
                get
                {
                    return OrderNumber;
                }
            }

            string IPreviewableMetadata.OrderNumber
            {
                get
                {
                    return OrderNumber;
                }
            }
        }

        public readonly Distance Height;
        public readonly TileMetadata Metadata;
        public readonly Distance Width;

        /// <summary>
        /// Defined as the negation of ==, so both operators always agree.
        /// </summary>
        public static bool operator !=(Tile first, Tile second)
        {
            return !(first == second);
        }

        public static bool operator ==(Tile first, Tile second)
        {
            // Also covers both operands being null, which counts as equal.
            if (ReferenceEquals(first, second))
            {
                return true;
            }
            // Exactly one null means unequal, and it stops before either Metadata is read.
            if (ReferenceEquals(first, null) || ReferenceEquals(second, null))
            {
                return false;
            }

            // Width and Height are ignored, so a 30x60 and a 60x60 tile with the same ObjectID
            // compare equal.
            return first.Metadata.ObjectID.Equals(second.Metadata.ObjectID, StringComparison.InvariantCulture);
        }

        public Tile(TileMetadata metadata, Distance width, Distance height)
        {
            Metadata = metadata;
            Width = width;
            Height = height;
        }
    }
}
