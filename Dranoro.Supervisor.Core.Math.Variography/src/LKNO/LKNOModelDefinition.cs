using System.Collections.Generic;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    /// <summary>
    /// Block model grid definition. The constructor turns the supplied origin into the centre of
    /// the first block.
    /// </summary>
    public class LKNOModelDefinition
    {
        /// <summary>
        /// Coordinate Of Centre For Estimation Block
        /// </summary>
        public Point3d Centroid { get; set; }

        /// <summary>
        /// Number Of Estimation Blocks In X,Y And Z
        /// </summary>
        public Size3<int> NxNyNz { get; private set; }

        /// <summary>
        /// Block Sies In X,Y And Z
        /// </summary>
        public Size3<double> Size { get; private set; }

        /// <summary>
        /// Discretisation Parameters In X,Y And Z Direction
        /// </summary>
        public Size3<int> Numdis { get; private set; }

        /// <summary>
        /// User Model Definition Flag: false -> Model Is Saved In GS3; true -> Model Is Loaded From Disk
        /// </summary>
        public bool IsUserModel { get; set; }

        /// <summary>
        /// Subblock FLag: True -> Subblocked; False -> Not Subblocked
        /// </summary>
        public bool IsSubBlock { get; set; }

        /// <summary>
        /// Specify The Model Is Blanked By User
        /// </summary>
        public IEnumerable<BlankCell> UserBlankModel{get;set;}


        public LKNOModelDefinition(Point3d _origin, Size3<int> _nxNyNz, Size3<double> _size, Size3<int> _numdis,bool _isUserMode, bool _isSubBlock, IEnumerable<BlankCell> _userBlankModel)
        {
            // Shifts by half a block per axis. An origin of (0,0,0) with 10 m blocks gives a
            // centroid of (5,5,5).
            this.Centroid = new Point3d(_origin.X + _size.InX / 2.0d, _origin.Y + _size.InY / 2.0d, _origin.Z + _size.InZ / 2.0d);
            this.NxNyNz = _nxNyNz;
            this.Size = _size;
            this.Numdis = _numdis;
            this.IsUserModel = _isUserMode;
            this.IsSubBlock = _isSubBlock;
            this.UserBlankModel=_userBlankModel;
        }
    }
}
