/*
 * Base for builders that cut the extents into equal-width slices along one axis and route data
 * into them. The constructor stores the settings and builds every slice at once through
 * CreateSlice. Derived builders then call Find with a point or a box to pick slices, and
 * DoTopCutIfRequired to cap values. Report wraps the current slices at any time. Orientation,
 * width and extents are fixed after construction, while the top-cut settings can change between
 * adds.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public abstract class ReportBuilder<SliceType> where SliceType : class, Slice
    {
        public const bool IsTopCutDefault = false;
        public const double TopCutValueDefault = 0.0;

        public ReportOrientation Orientation
        {
            get
            {
                return _orientation;
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
        }

        public BoundingBox Extents
        {
            get
            {
                return _extents;
            }
        }

        public bool IsTopCut
        {
            get;
            set;
        }

        public double TopCutValue
        {
            get;
            set;
        }

        public SlicingReport Report
        {
            get
            {
                // The slice list is copied on each read, but the slice objects are shared, so
                // values added after a report is taken still appear in its slices.
                return new SlicingReport( _orientation, _width, _extents, _slices.ConvertAll( s => ( Slice ) s ).AsReadOnly() );
            }
        }

        protected ReportBuilder( ReportOrientation orientation, double width, BoundingBox extents )
        {
            _orientation = orientation;
            _width = width;
            _extents = extents;
            _slices = new List<SliceType>();
            IsTopCut = IsTopCutDefault;
            TopCutValue = TopCutValueDefault;

            // This runs in the base constructor, before any derived constructor body, so
            // CreateSlice must not rely on fields that the derived class sets there.
            BuildSliceSet();
        }

        protected double Start
        {
            get
            {
                switch( _orientation )
                {
                    case ReportOrientation.X:
                        return _extents.MinX;
                    case ReportOrientation.Y:
                        return _extents.MinY;
                    case ReportOrientation.Z:
                        return _extents.MinZ;
                    // STRIKE, CROSS_STRIKE or any other orientation gives 0 for both Start and
                    // End, so no slices are built.
                    default:
                        return 0.0;
                }
            }
        }

        protected double End
        {
            get
            {
                switch( _orientation )
                {
                    case ReportOrientation.X:
                        return _extents.MaxX;
                    case ReportOrientation.Y:
                        return _extents.MaxY;
                    case ReportOrientation.Z:
                        return _extents.MaxZ;
                    default:
                        return 0.0;
                }
            }
        }

        /// <summary>
        /// The index is floor((coordinate − axis minimum) / Width). Example with minimum 0 and
        /// width 10: x 25 gives 2, x 10 gives 1 because a boundary goes to the higher slice, and x
        /// −1 gives −1, which returns null.
        /// </summary>
        protected SliceType Find( Point3d point )
        {
            var sliceIndex = -1;
            switch( _orientation )
            {
                case ReportOrientation.X:
                    sliceIndex = CalcSliceIndexFromLocation( point.X, _extents.MinX );
                    break;
                case ReportOrientation.Y:
                    sliceIndex = CalcSliceIndexFromLocation( point.Y, _extents.MinY );
                    break;
                case ReportOrientation.Z:
                    sliceIndex = CalcSliceIndexFromLocation( point.Z, _extents.MinZ );
                    break;
            }

            // For orientations other than X, Y and Z the index stays −1, so null is returned.
            return SliceAt( sliceIndex );
        }

        /// <summary>
        /// Scans every slice linearly. A box may match several slices, or none, in which case an
        /// empty list is returned.
        /// </summary>
        protected List<SliceType> Find( BoundingBox block )
        {
            var applicableSlices = new List<SliceType>();

            foreach( var slice in _slices )
            {
                if( block.Intersects( slice.Extents ) )
                {
                    applicableSlices.Add( slice );
                }
            }

            return applicableSlices;
        }

        protected double DoTopCutIfRequired( double value )
        {
            // Example: with top-cut on and TopCutValue 5, a value of 7 becomes 5 and a value of 3
            // stays 3.
            return IsTopCut
                ? System.Math.Min( TopCutValue, value )
                : value;
        }

        SliceType SliceAt( int index )
        {
            // Any out-of-range index, including one past the last slice, gives null instead of
            // throwing.
            return ( index >= 0 && index < _slices.Count )
                ? _slices[index]
                : default( SliceType );
        }

        BoundingBox MakeSliceExtents( double start, double end )
        {
            var extents = new BoundingBox( Extents );

            switch( _orientation )
            {
                case ReportOrientation.X:
                    extents.MinX = start;
                    extents.MaxX = end;
                    break;
                case ReportOrientation.Y:
                    extents.MinY = start;
                    extents.MaxY = end;
                    break;
                case ReportOrientation.Z:
                    extents.MinZ = start;
                    extents.MaxZ = end;
                    break;
            }

            return extents;
        }

        /// <summary>
        /// A zero or negative width builds no slices, so every later point lookup returns null.
        /// </summary>
        void BuildSliceSet()
        {
            if( _width <= 0.0 )
            {
                return;
            }

            double start = Start;
            // Example: X extents 0..25 with width 10 give slices 0..10, 10..20 and 20..30, centred
            // at 5, 15 and 25. The last slice runs past End.
            while( start < End )
            {
                double centroid = start + ( _width / 2.0 );
                BoundingBox extents = MakeSliceExtents( start, start + _width );

                _slices.Add( CreateSlice( centroid, extents ) );

                start += _width;
            }
        }

        protected abstract SliceType CreateSlice( double centroid, BoundingBox extents );

        int CalcSliceIndexFromLocation( double location, double extentsMin )
        {
            return ( int ) System.Math.Floor( ( location - extentsMin ) / Width );
        }

        readonly ReportOrientation _orientation;
        readonly double _width;
        readonly BoundingBox _extents;
        readonly List<SliceType> _slices;
    }
}
