namespace Dranoro.Supervisor.Core.Math.Utils
{
    /// <summary>
    /// An axis-aligned box. A box made without limits is empty until a limit is set: its limits
    /// and ranges read 0, it contains and intersects nothing, and expanding it copies the other
    /// box.
    /// </summary>
    public class BoundingBox
    {
        private double _minX, _maxX, _minY, _maxY, _minZ, _maxZ;
        private bool _isEmpty = true;

        public BoundingBox()
        {
        }

        public BoundingBox(BoundingBox other)
        {
            CopyFrom(other);
        }

        public BoundingBox(double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
        {
            SetLimits(minX, maxX, minY, maxY, minZ, maxZ);
        }

        public double MinX { get { return _minX; } set { _minX = value; _isEmpty = false; } }
        public double MaxX { get { return _maxX; } set { _maxX = value; _isEmpty = false; } }
        public double MinY { get { return _minY; } set { _minY = value; _isEmpty = false; } }
        public double MaxY { get { return _maxY; } set { _maxY = value; _isEmpty = false; } }
        public double MinZ { get { return _minZ; } set { _minZ = value; _isEmpty = false; } }
        public double MaxZ { get { return _maxZ; } set { _maxZ = value; _isEmpty = false; } }

        public double RangeX { get { return Range(_minX, _maxX); } }
        public double RangeY { get { return Range(_minY, _maxY); } }
        public double RangeZ { get { return Range(_minZ, _maxZ); } }

        /// <summary>
        /// Both limits are included, so a point on a face shared by two boxes lies in both.
        /// </summary>
        public bool Contains(double x, double y, double z)
        {
            return !_isEmpty
                && x >= _minX && x <= _maxX
                && y >= _minY && y <= _maxY
                && z >= _minZ && z <= _maxZ;
        }

        /// <summary>
        /// True only when the boxes share a volume; boxes that just touch at a face do not
        /// intersect.
        /// </summary>
        public bool Intersects(BoundingBox other)
        {
            return !_isEmpty && !other._isEmpty
                && _minX < other._maxX && other._minX < _maxX
                && _minY < other._maxY && other._minY < _maxY
                && _minZ < other._maxZ && other._minZ < _maxZ;
        }

        /// <summary>
        /// Clips this box to the part it shares with the other; with no shared volume it becomes
        /// empty.
        /// </summary>
        public void IntersectWith(BoundingBox other)
        {
            if (!Intersects(other))
            {
                CopyFrom(new BoundingBox());
                return;
            }

            SetLimits(System.Math.Max(_minX, other._minX), System.Math.Min(_maxX, other._maxX),
                      System.Math.Max(_minY, other._minY), System.Math.Min(_maxY, other._maxY),
                      System.Math.Max(_minZ, other._minZ), System.Math.Min(_maxZ, other._maxZ));
        }

        /// <summary>
        /// Grows this box to cover the other as well. An empty box adds nothing.
        /// </summary>
        public void ExpandBy(BoundingBox other)
        {
            if (other._isEmpty)
            {
                return;
            }

            if (_isEmpty)
            {
                CopyFrom(other);
                return;
            }

            SetLimits(System.Math.Min(_minX, other._minX), System.Math.Max(_maxX, other._maxX),
                      System.Math.Min(_minY, other._minY), System.Math.Max(_maxY, other._maxY),
                      System.Math.Min(_minZ, other._minZ), System.Math.Max(_maxZ, other._maxZ));
        }

        private double Range(double min, double max)
        {
            return _isEmpty ? 0 : System.Math.Max(0, max - min);
        }

        private void SetLimits(double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
        {
            _minX = minX;
            _maxX = maxX;
            _minY = minY;
            _maxY = maxY;
            _minZ = minZ;
            _maxZ = maxZ;
            _isEmpty = false;
        }

        private void CopyFrom(BoundingBox other)
        {
            SetLimits(other._minX, other._maxX, other._minY, other._maxY, other._minZ, other._maxZ);
            _isEmpty = other._isEmpty;
        }
    }
}
