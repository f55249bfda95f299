/*
 * Groups three vertices into a triangle, kept in the given order.
 */
namespace PriviNia
{
	public class Triangle3d
	{
		public Vertex3d v1;
		public Vertex3d v2;
		public Vertex3d v3;

		public Triangle3d(Vertex3d v1, Vertex3d v2, Vertex3d v3)
		{
			this.v1 = v1;
			this.v2 = v2;
			this.v3 = v3;
		}
	}
}
