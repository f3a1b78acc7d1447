/*
 * Holds a box's location, rotation and scale, with value equality over all three fields. Clone and
 * Assign copy the same three fields. The SetScale methods change one size and shift Location by
 * half that change along the rotated axis, so resizing moves the box's position too.
 */
using System;
using Alpha;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
	public class BoxObjectPositionInfo : ICloneable<BoxObjectPositionInfo>
	{
		public Distance3 Location;
		public Angle Rotation;
		public Distance3 Scale;

		public BoxObjectPositionInfo()
		{
			// A new instance starts at Distance3.FromCM(10) scale, with Location and Rotation left
			// at their defaults.
			Scale = Distance3.FromCM(10);
		}

		public void Assign(BoxObjectPositionInfo info)
		{
			Location = info.Location;
			Rotation = info.Rotation;
			Scale = info.Scale;
		}

		public static bool operator ==(BoxObjectPositionInfo left, BoxObjectPositionInfo right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(BoxObjectPositionInfo left, BoxObjectPositionInfo right)
		{
			return !Equals(left, right);
		}

		public BoxObjectPositionInfo Clone()
		{
			return new BoxObjectPositionInfo
			{
				Location = Location,
				Rotation = Rotation,
				Scale = Scale
			};
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) { return false; }
			if (ReferenceEquals(this, obj)) { return true; }
			// The exact-type check keeps a subclass instance from comparing equal to a base
			// instance.
			if (obj.GetType() != GetType()) { return false; }
			return Equals((BoxObjectPositionInfo) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = Scale.GetHashCode();
				hashCode = (hashCode*397) ^ Location.GetHashCode();
				hashCode = (hashCode*397) ^ Rotation.GetHashCode();
				return hashCode;
			}
		}


		public bool Equals(BoxObjectPositionInfo other)
		{
			return Scale.Equals(other.Scale) && Location.Equals(other.Location) && Rotation.Equals(other.Rotation);
		}

		public void SetScaleX(Distance v)
		{
			// Example: going from 10 cm to 14 cm gives d = 4 cm, so Location moves 2 cm along the
			// X axis rotated by Rotation.
			var d = v - Scale.X;
			Scale = new Distance3(v, Scale.Y, Scale.Z);
			var l = new Distance2(d/2, Distance.Zero).RotateAround(Distance2.Zero, Rotation);
			Location = new Distance3(Location.XY() + l, Location.Z);
		}

		public void SetScaleY(Distance v)
		{
			var d = v - Scale.Y;
			Scale = new Distance3(Scale.X, v, Scale.Z);
			var l = new Distance2(Distance.Zero, d/2).RotateAround(Distance2.Zero, Rotation);
			Location = new Distance3(Location.XY() + l, Location.Z);
		}

		public void SetScaleZ(Distance v)
		{
			var d = v - Scale.Z;
			Scale = new Distance3(Scale.X, Scale.Y, v);
			// Rotation only turns the XY plane, so the half-change is added to Z directly.
			Location = new Distance3(Location.XY(), Location.Z + d/2);
		}

		public void SetScale(Distance3 scale)
		{
			// Each call shifts Location by its own axis's half-change, so one call moves the box
			// on up to three axes.
			SetScaleX(scale.X);
			SetScaleY(scale.Y);
			SetScaleZ(scale.Z);
		}
	}
}
