// Stand-in for the maker's framework (kairo.unity.m3d4.util3d.Vector3D), written from its callers.
using System;

namespace kairo.unity.m3d4.util3d
{
	/// <summary>A 3D vector of floats whose components the callers read and write directly.</summary>
	public class Vector3D
	{
		public float x_;

		public float y_;

		public float z_;

		public Vector3D(float x, float y, float z)
		{
			x_ = x;
			y_ = y;
			z_ = z;
		}

		/// <summary>Scales the vector in place to length 1; a zero vector is left as it is.</summary>
		public void Normalize()
		{
			double length = Math.Sqrt((double) x_ * x_ + (double) y_ * y_ + (double) z_ * z_);
			if (length == 0)
			{
				return;
			}
			x_ = (float) (x_ / length);
			y_ = (float) (y_ / length);
			z_ = (float) (z_ / length);
		}
	}
}
