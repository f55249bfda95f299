using System;
using System.Collections.Generic;

using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography
{
    /// <summary>
    /// Builds a regular grid of composite sample points along parallel drillholes, rotated into the
    /// plane given by azimuth and dip.
    /// </summary>
    public class DrillHoleGridGenerator
    {
        /// <summary>
        ///     Get Drillhole Coordinates
        /// </summary>
        /// <remarks>
        ///     Rotates the coordinates by the specified azimuth and dip
        /// </remarks>
        /// <param name="azimuth">
        ///     Azimuth. Local value should be specified using degrees
        /// </param>
        /// <param name="dip">
        ///     Dip. Local value should be specified using degrees
        /// </param>
        /// <param name="majorDistance">
        ///     Major distance
        /// </param>
        /// <param name="majorSpacing">
        ///     Major spacing
        /// </param>
        /// <param name="minorDistance">
        ///     Minor distance
        /// </param>
        /// <param name="minorSpacing">
        ///     Minor spacing
        /// </param>
        /// <param name="downholeSpacing">
        ///     Downhole spacing
        /// </param>
        /// <param name="compositeLength">
        ///     Composite length
        /// </param>
        /// <returns>
        ///     An enumeration of drillhole coordinates
        /// </returns>
        public static List<Point3d> GenerateDrillholes(
            double azimuth, 
            double dip, 
            double majorDistance,
            double majorSpacing,
            double minorDistance,
            double minorSpacing,
            double downholeSpacing,
            double compositeLength)
        {
            // Every spacing and distance must be positive; otherwise an empty list comes back
            // instead of an exception or a division by zero.
            List<Point3d> points = new List<Point3d>();
            // Validate spacing values
            if (majorSpacing <= 0 || minorSpacing <= 0 || compositeLength <= 0 || majorDistance <= 0 || minorDistance <= 0 || downholeSpacing <= 0)
            {
                return points;
            }

            // Transform azimuth to math coordinates
            azimuth = azimuth % 360;
            // The C# % operator keeps the sign of the dividend, so -30 % 360 is -30 and needs 360
            // added to give 330.
            if (azimuth < 0)
            {
                azimuth += 360;
            }
            // Converts a compass bearing (clockwise from north) to a math angle (counterclockwise
            // from east): 0 gives 90, 90 gives 0, 300 gives 150.
            if (azimuth <= 270)
            {
                azimuth = 90 - azimuth;
            }
            else
            {
                // Above 270, 90 - azimuth would go below -180, so 450 is used to keep the result
                // positive: 315 gives 135.
                azimuth = 450 - azimuth;
            }

            // Convert azimuth to radians
            azimuth = azimuth * (System.Math.PI / 180);

            //Adjust dip for flip
            dip = 180 + dip;

            // Convert dip to radians
            dip = dip * (System.Math.PI / 180);
            
            // Create rotation matrix
            double[,] rotMatrix = {
                                      {System.Math.Cos(azimuth), -1 * System.Math.Sin(azimuth), 0}, 
                                      {System.Math.Sin(azimuth), System.Math.Cos(azimuth), 0}, 
                                      {0, 0, 1}
                                  };

            // Determine the number of intervals we'll be creating
            int majorIntervalCount = (int)System.Math.Floor(majorDistance / majorSpacing);
            // Floor drops any partial interval, so a distance of 25 at spacing 10 gives 2
            // intervals and 3 hole lines (0, 10, 20).
            int minorIntervalCount = (int)System.Math.Floor(minorDistance / minorSpacing);
            // Samples per hole are downholeSpacing divided by compositeLength, rounded down: 10 /
            // 3 gives 3 samples.
            int downholeIntervalCount = (int)System.Math.Floor(downholeSpacing / compositeLength);

            // Generate x,y,z coordinates
            for (int h = 0; h <= minorIntervalCount; h++)
            {
                // The upper bounds are inclusive, so both ends of the major and minor distances
                // get a hole.
                for (int i = 0; i <= majorIntervalCount; i++)
                {
                    // Exclusive bound: the sample count equals the floored interval count,
                    // starting at the collar (j = 0).
                    for (int j = 0; j < downholeIntervalCount; j++)
                    {
                        // The dip has already been shifted by 180 degrees, so cos and sin have
                        // their signs flipped compared with the raw dip.
                        double x = j * compositeLength * System.Math.Cos(dip) + (i * majorSpacing);
                        double y = h * minorSpacing;
                        double z = j * compositeLength * System.Math.Sin(dip);

                         // Rotate coordinates
                        points.Add(new Point3d(
                            rotMatrix[0, 0]*x + rotMatrix[0, 1]*y + rotMatrix[0, 2]*z, 
                            rotMatrix[1, 0]*x + rotMatrix[1, 1]*y + rotMatrix[1, 2]*z, 
                            rotMatrix[2, 0]*x + rotMatrix[2, 1]*y + rotMatrix[2, 2]*z));
                    }
                }
            }

            // Points are ordered by minor line, then major line, then downhole position.
            return points;
        }
    }
}
