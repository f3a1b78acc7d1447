/*
 * Grout pairs a colour with metadata naming the product and manufacturer; the metadata also
 * supplies preview information through GetInfo.
 */
using Alpha;
using GalmeRel;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Shared.DataModel
{
	public class Grout : ICloneable<Grout>
	{
		public readonly Float4 Color;
		public readonly GroutMetadata Metadata;

		/// <summary>
		/// Builds a new instance on every read, so changing one default grout's Description never
		/// reaches another.
		/// </summary>
		public static Grout DefaultGrout
		{
			get { return new Grout(new GroutMetadata("priteza", "-1", new MultilingualContainer<string>("Default"), "PriteZa", "Default"), new Float4(0.4f, 0.4f, 0.4f, 1)); }
		}

		public Grout(GroutMetadata metadata, Float4 groutColor)
		{
			Color = groutColor;
			Metadata = metadata;
		}

		public Grout Clone()
		{
			// Description is not passed on, so the clone's metadata starts with Description unset.
			return new Grout(new GroutMetadata(Metadata.ManufacturerId, Metadata.ObjectID, Metadata.Name, Metadata.ManufacturerName, Metadata.OrderNumber), Color);
		}

		public class GroutMetadata : IPreviewableMetadata, IPrevievableItem
		{
			public readonly MultilingualContainer<string> Name;
			public readonly string ManufacturerId;
			public readonly string ObjectID;

			/// <summary>
			/// Reading Name through the interface gives the container's ToString text.
			/// </summary>
			string IPreviewableMetadata.Name => Name.ToString();

			public string Description { get; set; }
			public string OrderNumber { get; }
			public string ManufacturerName { get; }

			public GroutMetadata(string manufacturerId, string groutId, MultilingualContainer<string> name, string manufacturerName, string orderNumber)
			{
				Name = name;
				ObjectID = groutId;
				OrderNumber = orderNumber;
				ManufacturerId = manufacturerId;
				ManufacturerName = manufacturerName;
			}

			/// <summary>
			/// Preview lookup pairs the object ID with the manufacturer ID.
			/// </summary>
			public PrevievableItemInfo GetInfo() => new PrevievableItemInfo(ObjectID, ManufacturerId);
		}
	}
}
