/*
 * Pairs a feature with a distance, starting empty at zero.
 */
namespace PriviNia
{
	public class GridCell
	{
		public float distance;
		public Feature feature;

		public GridCell()
		{
			distance = 0;
			feature = null;
		}
	}
}
