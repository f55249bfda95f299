/*
 * Builds the node list of a regular simulation grid and labels each node with a domain, from
 * either sample data or a user block model. The constructor first derives the grid spacing
 * (subblock size divided by points per subblock), the first node centre and the node counts. It
 * then fills InputModel by one of three routes chosen by Option: 0 weights nearby samples found
 * through a super-block search, 1 reads node points and domains from a CSV, and 2 splits larger
 * CSV blocks into grid-sized cells through working files. Nodes are identified by the flat index i
 * + j*Nx + k*Nx*Ny with i fastest, the layout shared by Blockcentre, CreateGridNode and IJKGslib.
 * The super-block routines share fields and must run in the order SetSbtosrParm, Setsupr, Picksup,
 * then Srchsupr for each node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;
using System.IO;
using Dranoro.Supervisor.Core.Math.Variography.Kna;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    ///<summary>parameters in simulation</summary>
    public class ModelParams
    {
        /// <summary>
        /// One-element array passed by ref to Dsortem in the companion-array slots that have
        /// nothing to carry.
        /// </summary>
        private double[] dum = new double[1];
        /// <summary>
        /// Tolerance for floating-point comparisons: added before truncating node counts, and used
        /// to accept near-zero remainders in the multiple-of-spacing checks.
        /// </summary>
        private double eps = 0.0000000001;

        //search parameter
        int ndhmax, ndmin, ndmax;

        //super grid search variables
        int[] nisb;
        /// <summary>
        /// Superblock offsets chosen by Picksup; entry n of the x, y and z arrays together form one
        /// offset that Srchsupr adds to a location's superblock.
        /// </summary>
        int[] ixsbtosr;
        int[] iysbtosr;
        int[] izsbtosr;
        /// <summary>
        /// Count of filled entries in the three offset arrays.
        /// </summary>
        int nsbtosr;
        /// <summary>
        /// Superblock counts per axis, set by SetSbtosrParm.
        /// </summary>
        int nxsup, nysup, nzsup;
        /// <summary>
        /// Centre of the first superblock on each axis, used as the origin when Getindx locates a
        /// superblock.
        /// </summary>
        double xmnsup, ymnsup, zmnsup;
        /// <summary>
        /// Superblock edge lengths: each axis's grid extent divided by its superblock count.
        /// </summary>
        double xsizsup, ysizsup, zsizsup;

        //Block kriging
        int na;
        /// <summary>
        /// Filled by Srchsupr: datclose holds the sorted positions of samples within tol of the
        /// search point, nearest first, and tmp holds their squared distances. SetDomain reads
        /// datclose right after each search.
        /// </summary>
        double[] datclose, tmp;
        /// <summary>
        /// Search radius for choosing superblocks and samples, copied from TolDistance.
        /// </summary>
        double tol;
        Point3d pointOrig, pointEnd;

        ///<summary>centroid of model</summary>
        public Point3d Centroid { get; set; }

        ///<summary>size of each node</summary>
        public Size3<double> GridSpacing { get; private set; }

        ///<summary>total number of nodes in all directions</summary>
        public Size3<int> NxNyNz { get; set; }

        ///<summary>number of userpoints in each node in all axis</summary>
        public Size3<int> NumpointInSMU { get; set; }

        ///<summary>size of subblocks or user block</summary>
        public Size3<double> Size { get; set; }

        ///<summary>seed number</summary>
        public int Seed { get; set; }

        ///<summary>whether a user's model is used</summary>
        public bool IsUsersModel { get; set; }

        ///<summary>number of simulations</summary>
        public int Numsim { get; set; }

        ///<summary>kriging type: simple kriging</summary>
        public int Ktype { get; set; }

        ///<summary>number of domains</summary>
        public int NumDomain { get; set; }

        ///<summary>create grid, use model, input additional grid</summary>
        public int Option { get; set; }

        ///<summary>name of domain</summary>
        public List<string> DomainName { get; set; }

        ///<summary> tolerance distance for generating domian</summary>
        public double TolDistance { get; set; }

        ///<summary>load user model</summary>
        public IEnumerable<KeyNode> InputModel { get; set; }

        ///<summary>user's samples</summary>
        public IEnumerable<SgsDatum> Sample { get; set; }

        ///<summary>Flag for domain</summary>
        public string[] Domain { get; set; }

        ///<summary> Base folder for the split model files if Option = 2 </summary>
        public string BasePath { get; set; }

        /// <summary>
        /// _sample must not be null. _userModel is a CSV path that only options 1 and 2 read.
        /// GridSpacing is computed before Centroid and NxNyNz because both use it. IsUsersModel is
        /// set before CalNxNyNz because it turns on that method's whole-number-of-spacings check.
        /// </summary>
        public ModelParams(int nsim,
            int seed,
            int ktype,
            Point3d origin,
            Point3d end,
            Size3<double> size,
            Size3<int> numpoint,
            double tol,
            IEnumerable<SgsDatum> _sample,
            int _option,
            string _userModel)
        {
            Numsim = nsim;
            Ktype = ktype;
            NumpointInSMU = numpoint;
            // This is a deferred ordering by domain that is re-evaluated on each enumeration, so
            // the x, y, z and domain arrays later built from it line up in the same domain order.
            Sample = _sample.OrderBy(u => u.Domain);
            Size = size;
            Seed = seed;
            TolDistance = tol;
            Option = _option;

            if (Option == 0)
            {
                IsUsersModel = false;
                GridSpacing = CalGridSpacing();
                // The first node centre sits half a spacing inside origin on each axis; e.g.
                // origin X 0 with spacing 10 gives Centroid.X 5.
                Centroid = new Point3d(origin.X + GridSpacing.InX * 0.5, origin.Y + GridSpacing.InY * 0.5, origin.Z + GridSpacing.InZ * 0.5);
                NxNyNz = CalNxNyNz(origin, end);

                // DomainName and NumDomain must be set before CreateGridNodeDfMod, which sizes its
                // signed-distance table and names nodes from them.
                DomainName = Sample.Select(v => v.Domain).Distinct().ToList();
                NumDomain = DomainName.Count;
                InputModel = CreateGridNodeDfMod().OrderBy(v => v.IJK);
            }
            if (Option == 1)
            {
                IsUsersModel = true;
                GridSpacing = CalGridSpacing();
                Centroid = new Point3d(origin.X + GridSpacing.InX * 0.5, origin.Y + GridSpacing.InY * 0.5, origin.Z + GridSpacing.InZ * 0.5);
                NxNyNz = CalNxNyNz(origin, end);
                InputModel = CreateInputModel(_userModel).OrderBy(v => v.IJK);
            }

            if (Option == 2)
            {
                IsUsersModel = true;
                GridSpacing = CalGridSpacing();
                Centroid = new Point3d(origin.X + GridSpacing.InX * 0.5, origin.Y + GridSpacing.InY * 0.5, origin.Z + GridSpacing.InZ * 0.5);
                // Validates the block sizes in the model file before any split files are written.
                CheckInputOption2(_userModel);
                NxNyNz = CalNxNyNz(origin, end);
                InputModel = SplitMod(_userModel).OrderBy(u => u.IJK);
            }

            // Runs for every option and replaces any DomainName set above.
            GetDomainName();
        }

        ///<summary>Get Domain from user model file and sample data</summary>
        private void GetDomainName()
        {
            // Intersect keeps the order in which domains first appear in the samples and drops
            // domains that lack either samples or model nodes. NumDomain is not recomputed here.
            List<string> DomainFromSamples = Sample.Select(v => v.Domain).Distinct().ToList();
            List<string> DomainFromModel = InputModel.Select(v => v.Domain).Distinct().ToList();
            DomainName = DomainFromSamples.Intersect(DomainFromModel).ToList();
        }

        ///<summary> check input in option 2 </summary>
        private void CheckInputOption2(string _userModel)
        {
            // Minimums start at 1e10 so the first row replaces them.
            double xMin = 10000000000.0;
            double yMin = 10000000000.0;
            double zMin = 10000000000.0;
            double xMax = 10000000000.0;
            double yMax = 10000000000.0;
            double zMax = 10000000000.0;
            double SizeX, SizeY, SizeZ;
            double num_point_x, num_point_y, num_point_z;

            // if input model path does not exist
            if (!File.Exists(_userModel.Trim()))
                throw new ArgumentException("Simulation file " + _userModel + " does not exist!");


            string w;
            using (StreamReader sr = new StreamReader(_userModel))
            {
                // The first line is a header and is skipped. Columns 3 to 5 of each later row are
                // read as block sizes in x, y and z, and a field that fails to parse counts as 0.
                w = sr.ReadLine();
                while ((w = sr.ReadLine()) != null)
                {
                    double X_1, Y_1, Z_1;
                    double.TryParse((w.Split(','))[3], out X_1);
                    double.TryParse((w.Split(','))[4], out Y_1);
                    double.TryParse((w.Split(','))[5], out Z_1);

                    if (xMin > X_1) xMin = X_1;
                    if (yMin > Y_1) yMin = Y_1;
                    if (zMin > Z_1) zMin = Z_1;

                    if (xMax < X_1) xMax = X_1;
                    if (yMax < Y_1) yMax = Y_1;
                    if (zMax < Z_1) zMax = Z_1;

                }
                sr.Close();


                // The remainder of the subblock size against each value read must be within eps of
                // zero or of that value on every axis, or the model is rejected.
                SizeX = Size.InX % xMin;
                SizeY = Size.InY % yMin;
                SizeZ = Size.InZ % zMin;
                if (System.Math.Min(SizeX, xMin - SizeX) > eps || System.Math.Min(SizeY, yMin - SizeY) > eps || System.Math.Min(SizeZ, zMin - SizeZ) > eps)
                {
                    throw new System.Exception("Error input number of points. Subblock size must be a multiple of corresponding grid-spacing");
                }

                // check input number of points
                num_point_x = (Size.InX / NumpointInSMU.InX);
                num_point_y = (Size.InY / NumpointInSMU.InY);
                num_point_z = (Size.InZ / NumpointInSMU.InZ);

                // num_point_* equals the grid spacing, so this requires the smallest block size to
                // be a whole number of spacings. Example: Size.InX 10 with 5 points gives spacing
                // 2; xMin 5 passes the first check (10 % 5 = 0) but fails here (5 % 2 = 1).
                double temp_x = xMin % num_point_x;
                double temp_y = yMin % num_point_y;
                double temp_z = zMin % num_point_z;
                if (System.Math.Min(temp_x, num_point_x - temp_x) > eps || System.Math.Min(temp_y, num_point_y - temp_y) > eps || System.Math.Min(temp_z, num_point_z - temp_z) > eps) throw new System.Exception("Error in input number of points");
            }
        }

        ///<summary>Create Grid Spacing</summary>
        private Size3<double> CalGridSpacing()
        {
            // Spacing per axis is the subblock size over points per subblock, e.g. 10 / 5 = 2.
            // Size and NumpointInSMU must already be set.
            return new Size3<double>(Size.InX / NumpointInSMU.InX, Size.InY / NumpointInSMU.InY, Size.InZ / NumpointInSMU.InZ);
        }

        ///<summary>Calculate number of nodes in each direction</summary>
        private Size3<int> CalNxNyNz(Point3d _origin, Point3d _end)
        {
            // Node count is extent over spacing, truncated after adding eps so a quotient like
            // 9.9999999999 still gives 10, and never below 1. Example: extent 100 with spacing 10
            // gives 10.
            int xc = System.Math.Max(1, (int)((_end.X - _origin.X) / GridSpacing.InX + eps));
            int yc = System.Math.Max(1, (int)((_end.Y - _origin.Y) / GridSpacing.InY + eps));
            int zc = System.Math.Max(1, (int)((_end.Z - _origin.Z) / GridSpacing.InZ + eps));
            // For user models the extent must be a whole number of spacings: extent 105 with
            // spacing 10 gives 10.5 against 10 nodes and throws. A shortfall is not rejected;
            // extent 5 with spacing 10 keeps one node.
            if (IsUsersModel)
            {
                // check difference must be multiple of gridsize
                double check_xc = (_end.X - _origin.X) / GridSpacing.InX;
                double check_yc = (_end.Y - _origin.Y) / GridSpacing.InY;
                double check_zc = (_end.Z - _origin.Z) / GridSpacing.InZ;
                double check_x = check_xc - xc;
                double check_y = check_yc - yc;
                double check_z = check_zc - zc;
                if ((check_x > eps) || (check_y > eps) || (check_z > eps)) throw new System.Exception("Difference of max and min coordinates must be multiple of grid sizes");
            }
            return new Size3<int>(xc, yc, zc);
        }

        ///<summary>Create nodes for simulation I</summary>
        private IEnumerable<KeyNode> CreateGridNode()
        {
            // Labels each node with the domain of its nearest sample within TolDistance, comparing
            // squared distances. Nodes with no sample that close are left out. disaux holds each
            // node's best squared distance, with -1 meaning none found yet.
            double xc, yc, zc;
            int i, j, k;
            int n = NxNyNz.InX;
            int m = NxNyNz.InY;
            int o = NxNyNz.InZ;
            int numnode = n * m * o;
            int nm = n * m;
            string[] auxarray = new string[numnode];
            double[] disaux = new double[numnode];
            //initilize array
            for (int ii = 0; ii < numnode; ii++) disaux[ii] = -1.0;


            //Define parameter
            double[] x = Sample.Select(v => v.X).ToArray();
            double[] y = Sample.Select(v => v.Y).ToArray();
            double[] z = Sample.Select(v => v.Z).ToArray();
            double[] value = Sample.Select(v => v.Value).ToArray();
            string[] domain = Sample.Select(v => v.Domain).ToArray();

            for (int ii = 0; ii < numnode; ii++)
            {
                // Decomposes the flat index with i fastest: with n 4 and m 3, ii 17 gives k 1, j
                // 1, i 1.
                k = Convert.ToInt32(ii / nm);
                j = Convert.ToInt32((ii - k * nm) / n);
                i = ii - k * nm - j * n;


                //get centriod of each node
                xc = Centroid.X + Convert.ToDouble(i) * GridSpacing.InX;
                yc = Centroid.Y + Convert.ToDouble(j) * GridSpacing.InY;
                zc = Centroid.Z + Convert.ToDouble(k) * GridSpacing.InZ;

                // Squaring the tolerance lets it be compared with squared distances without taking
                // a square root.
                double distance_tol = System.Math.Pow(TolDistance, 2.0);

                for (int jj = 0; jj < x.Length; jj++)
                {
                    double distance_cali = System.Math.Pow(xc - x[jj], 2.0) + System.Math.Pow(yc - y[jj], 2.0) + System.Math.Pow(zc - z[jj], 2.0);

                    if (distance_cali <= distance_tol)
                    {
                        if (disaux[ii] < 0)
                        {
                            auxarray[ii] = domain[jj];
                            disaux[ii] = distance_cali;
                        }
                        else
                        {
                            // Only a strictly closer sample replaces the current one, so among
                            // equally close samples the first in Sample order wins.
                            if (distance_cali < disaux[ii])
                            {
                                auxarray[ii] = domain[jj];
                                disaux[ii] = distance_cali;
                            }
                        }
                    }
                }
            }
            List<KeyNode> LKeyNode = new List<KeyNode>();
            for (int ii = 0; ii < numnode; ii++)
            {
                // Nodes still at -1 had no sample within tolerance and get no KeyNode.
                if (disaux[ii] >= 0.0)
                    LKeyNode.Add(new KeyNode(ii, auxarray[ii]));
            }
            return LKeyNode;
        }

        ///<summary> create nodes for simulation for option 1</summary>
        private IEnumerable<KeyNode> CreateInputModel(string _userModel)
        {
            // Reads a CSV with a header line, node x, y, z in columns 0 to 2 and the domain in
            // column 3, turning each point into its flat node index through IJKGslib.
            // FileShare.ReadWrite lets the file be read while another process holds it open for
            // writing.
            List<KeyNode> LKeyNode = new List<KeyNode>();
            using (FileStream st = new FileStream(_userModel, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(st))
                {

                    string w;
                    string[] c;
                    double x_, y_, z_;
                    w = sr.ReadLine();
                    while ((w = sr.ReadLine()) != null)
                    {
                        c = w.Split(',');
                        double.TryParse(c[0], out x_);
                        double.TryParse(c[1], out y_);
                        double.TryParse(c[2], out z_);
                        int d_ = IJKGslib(x_, y_, z_);
                        LKeyNode.Add(new KeyNode(d_, (c[3].Trim())));
                    }
                }
            }
            return LKeyNode;
        }

        ///<summary>Create nodes for simulation II</summary>
        private IEnumerable<KeyNode> CreateGridNodeDfMod()
        {
            // Sample domains are spread to grid nodes in two steps. First each sample gets a
            // signed distance to every domain. Then each node takes the domain whose
            // inverse-distance weighted sum over nearby samples is smallest.
            int n = NxNyNz.InX;
            int m = NxNyNz.InY;
            int o = NxNyNz.InZ;
            int numnode = n * m * o;
            //Define parameter
            double[] x = Sample.Select(v => v.X).ToArray();
            double[] y = Sample.Select(v => v.Y).ToArray();
            double[] z = Sample.Select(v => v.Z).ToArray();
            string[] domain = Sample.Select(v => v.Domain).ToArray();
            int numSamples = domain.Length;
            double dis = 1E+21;
            // vr[s, d] is negative when sample s belongs to domain d: minus the distance to the
            // nearest sample of any other domain. Otherwise it is positive: the distance to the
            // nearest sample of d. It stays 1E+21 when no such sample exists. Rows follow the
            // sample order from before Setsupr regroups the coordinates.
            double[,] vr = new double[numSamples, NumDomain];

            for (int i = 0; i < NumDomain; i++)
            {
                for (int j = 0; j < numSamples; j++)
                {
                    // Example: an ore sample whose nearest non-ore sample is 5 away gets -5 in the
                    // ore column. A waste sample 5 from the nearest ore sample gets +5 there.
                    if (domain[j].Trim() == DomainName[i].Trim())
                    {
                        dis = 1E+21;
                        for (int k = 0; k < numSamples; k++)
                        {
                            if (domain[k].Trim() != domain[j].Trim())
                                dis = System.Math.Min(dis, Distance(x[j], y[j], z[j], x[k], y[k], z[k]));
                        }
                        vr[j, i] = -1.0 * dis;
                    }
                    else
                    {
                        dis = 1E+21;
                        for (int k = 0; k < numSamples; k++)
                        {
                            if (domain[k].Trim() == DomainName[i].Trim())
                                dis = System.Math.Min(dis, Distance(x[j], y[j], z[j], x[k], y[k], z[k]));
                        }
                        vr[j, i] = dis;
                    }
                }
            }

            // create array to store key node;
            List<KeyNode> LKeyNode = new List<KeyNode>();
            // record keeps each sample's original row, so vr can still be reached after Setsupr
            // regroups the coordinate arrays by superblock.
            double[] record = new double[numSamples];
            for (int i = 0; i < numSamples; i++) record[i] = Convert.ToDouble(i);

            //Initialize for gridding functions
            InitialiseForGeneratingGrid();
            // Setup for super block grid search
            Setsupr(ref x, ref y, ref z, ref record);
            //Logic for picking up blocks for super grid search
            Picksup();
            // Each node centre is classified from the samples near it. Nodes with no usable sample
            // within tol are left out of the list.
            for (int i = 0; i < numnode; i++)
            {
                double[] block = Blockcentre(i);
                int indexDomain;
                if (SetDomain(x, y, z, vr, block, record, out indexDomain))
                {
                    string domain_point;
                    domain_point = DomainName[indexDomain];
                    LKeyNode.Add(new KeyNode(i, domain_point));
                }
            }
            return LKeyNode;
        }

        //Calculate distance
        private double Distance(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            // Straight-line (Euclidean) distance, used for the vr table. SetDomain weights by a
            // city-block distance instead.
            double dx = x1 - x2;
            double dy = y1 - y2;
            double dz = z1 - z2;

            return System.Math.Sqrt(System.Math.Pow(dx, 2.0) + System.Math.Pow(dy, 2.0) + System.Math.Pow(dz, 2.0));
        }

        //Initialization for grid
        private void InitialiseForGeneratingGrid()
        {
            // ndmax caps at 16 the number of samples SetDomain weights for one node.
            ndmin = 1;
            ndmax = 16;
            ndhmax = 0; //No maxh.
            // Picksup and Srchsupr both read tol, so it must be set before they run.
            tol = TolDistance;

            // Setup for super block grid search
            SetSbtosrParm();

        }

        //create super grid
        private void Setsupr(ref double[] x, ref double[] y, ref double[] z, ref double[] record)
        {
            // Assigns each sample to a superblock, groups the samples by superblock, and turns
            // nisb into running totals so each superblock's samples form one contiguous range.
            // SetSbtosrParm must already have sized nisb and the super grid.
            int numSamples = x.Length;
            tmp = new double[numSamples];
            datclose = new double[numSamples];

            //Count the number of samples in each block
            for (int i = 0; i < nxsup * nysup * nzsup; i++) nisb[i] = 0;
            for (int i = 0; i < numSamples; i++)
            {
                int ix = KnaGslibHelper.Getindx(nxsup, xmnsup, xsizsup, x[i]);
                int iy = KnaGslibHelper.Getindx(nysup, ymnsup, ysizsup, y[i]);
                int iz = KnaGslibHelper.Getindx(nzsup, zmnsup, zsizsup, z[i]);
                // Returns at the first sample with a negative superblock index on any axis, before
                // the sort and before the running totals.
                if (ix < 0 || iy < 0 || iz < 0) return;
                // Superblock index uses the same x-fastest layout as the nodes.
                int ii = ix + (iy * nxsup) + (iz * nxsup * nysup);
                tmp[i] = Convert.ToDouble(ii);
                nisb[ii]++;
            }

            //Sort according to the super block number we just allocated 
            int iperm = 4;
            // tmp is the sort key; x, y, z and record are passed as companion arrays, and dum
            // fills the remaining slots.
            KnaGslibHelper.Dsortem(0, numSamples - 1, ref tmp, iperm, ref x, ref y, ref z, ref record, ref dum, ref dum, ref dum);

            //Rearrange the nisb array so that it contains the cumulative number of samples in the data base. 
            for (int i = 0; i < (nxsup * nysup * nzsup - 1); i++)
                nisb[i + 1] = nisb[i] + nisb[i + 1];

        }

        //Search supper grid
        private void Srchsupr(double[] x, double[] y, double[] z, double[] xyzloc,
                        out int numberClose, out int informedCount)
        {

            // Collects every sample within tol of xyzloc from the superblocks at the offsets
            // Picksup kept. Their sorted positions go into datclose, nearest first, and
            // numberClose gets their count. A location outside the super grid returns zero matches
            // and leaves datclose as it was.
            List<double> data = new List<double>();
            List<double> dist = new List<double>();
            numberClose = 0;
            informedCount = 0;
            double d2;
            int temp2;
            int ist = 0;
            int nd;

            int ix = KnaGslibHelper.Getindx(nxsup, xmnsup, xsizsup, xyzloc[0]);
            int iy = KnaGslibHelper.Getindx(nysup, ymnsup, ysizsup, xyzloc[1]);
            int iz = KnaGslibHelper.Getindx(nzsup, zmnsup, zsizsup, xyzloc[2]);

            if (ix < 0 || iy < 0 || iz < 0) return;

            double tol2 = tol * tol;

            for (int isb = 0; isb < nsbtosr; isb++)
            {
                int jx = ix + ixsbtosr[isb];
                int jy = iy + iysbtosr[isb];
                int jz = iz + izsbtosr[isb];
                if (jx >= 0 && jx < nxsup && jy >= 0 && jy < nysup && jz >= 0 && jz < nzsup)
                {
                    nd = jx + (jy * nxsup) + (jz * nxsup * nysup);
                    if (nd == 0) ist += nisb[nd];
                    else ist += nisb[nd] - nisb[nd - 1];
                }
                else continue;
            }

            ist = 0;
            for (int isb = 0; isb < nsbtosr; isb++)
            {

                int jx = ix + ixsbtosr[isb];
                int jy = iy + iysbtosr[isb];
                int jz = iz + izsbtosr[isb];

                if (jx >= 0 && jx < nxsup && jy >= 0 && jy < nysup && jz >= 0 && jz < nzsup)
                {
                    nd = jx + (jy * nxsup) + (jz * nxsup * nysup);
                    // A superblock's samples occupy positions nisb[nd-1] to nisb[nd]-1 of the
                    // sorted arrays, or 0 to nisb[0]-1 for the first superblock. temp2 starts one
                    // before that range because it is incremented before use.
                    if (nd == 0)
                    {
                        ist = nisb[nd];
                        temp2 = -1;
                    }
                    else
                    {
                        ist = nisb[nd] - nisb[nd - 1];
                        temp2 = nisb[nd - 1] - 1;
                    }

                    for (int isd = 0; isd < ist; isd++)
                    {
                        //get index of sample
                        temp2++;

                        d2 = System.Math.Pow((double)(xyzloc[0] - x[temp2]), 2.0) + System.Math.Pow((double)(xyzloc[1] - y[temp2]), 2.0) + System.Math.Pow((double)(xyzloc[2] - z[temp2]), 2.0);

                        if (d2 <= tol2)
                        {
                            numberClose++;
                            dist.Add(d2);
                            // The sample's sorted position is stored, not its original index;
                            // SetDomain maps it through record.
                            data.Add(Convert.ToDouble(temp2));
                        }
                    }

                }
            }

            tmp = dist.ToArray();
            datclose = data.ToArray();

            //Sort the data by distance from nearest to furthest
            KnaGslibHelper.Dsortem(0, numberClose - 1, ref tmp, 1, ref datclose, ref dum, ref dum, ref dum, ref dum, ref dum, ref dum);
        }

        //picksup gridsearch superblock 
        private void Picksup()
        {
            // Chooses the superblock offsets worth searching. An offset is kept when the closest
            // pair of corners between the superblock at the origin and the offset superblock is
            // nearer than tol. The six nested ±1 loops enumerate the corner pairs, with 0.5*(j -
            // ixx) giving -1, 0 or 1 superblock widths. Needs SetSbtosrParm and tol to be set
            // first.
            int j, k, l;
            double ix1, iy1, iz1;
            double irot;
            double dist2;
            nsbtosr = 0;
            double tol2 = tol * tol;

            for (int ix = -(nxsup - 1); ix <= (nxsup - 1); ix++)
            {
                for (int iy = -(nysup - 1); iy <= (nysup - 1); iy++)
                {
                    for (int iz = -(nzsup - 1); iz <= (nzsup - 1); iz++)
                    {
                        irot = 999999999.0;
                        for (j = -1; j <= 1; j += 2)
                        {
                            for (k = -1; k <= 1; k += 2)
                            {
                                for (l = -1; l <= 1; l += 2)
                                {
                                    for (int ixx = -1; ixx <= 1; ixx += 2)
                                    {
                                        ix1 = (0.5 * (j - ixx) + ix) * xsizsup;
                                        for (int iyy = -1; iyy <= 1; iyy += 2)
                                        {
                                            iy1 = (0.5 * (k - iyy) + iy) * ysizsup;
                                            for (int izz = -1; izz <= 1; izz += 2)
                                            {
                                                iz1 = (0.5 * (l - izz) + iz) * zsizsup;
                                                dist2 = ix1 * ix1 + iy1 * iy1 + iz1 * iz1;
                                                if (dist2 < irot) irot = dist2;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Example: superblock width 10 and tol 15. Offset (2,0,0) has corners 10
                        // apart (100 < 225) and is kept; (3,0,0) at 20 is not. Offset (0,0,0) is
                        // kept whenever tol > 0.
                        if (irot < tol2)
                        {
                            // At most (2nx-1)(2ny-1)(2nz-1) offsets are kept. That fits in the
                            // 8*numBlocks entries SetSbtosrParm allocates, since no superblock
                            // count exceeds its block count.
                            ixsbtosr[nsbtosr] = ix;
                            iysbtosr[nsbtosr] = iy;
                            izsbtosr[nsbtosr] = iz;
                            nsbtosr++;
                        }

                    }
                }
            }
        }

        ///<summary>Set Domian I</summary>
        private bool SetDomain(double[] x, double[] y, double[] z, double[,] vr, double[] block, double[] record, out int domainIndex)
        {
            // Picks a node's domain by inverse-distance weighting each domain's signed distance
            // over up to ndmax nearby samples and taking the smallest sum. A negative sum means
            // the weighted samples lean inside that domain. Returns false when no sample
            // qualified, and the caller then ignores domainIndex.
            bool flag = false;
            na = 0;
            int nclose, ntotal;
            int j, jj;
            int error = 1;
            double value = block[0];
            double value1 = block[1];
            double value2 = block[2];
            double dismin = 0.000001;
            double resultDistance = 0.0;
            double sumWeight = 0.0;
            double[] auxarray = new double[NumDomain];
            Srchsupr(x, y, z, block, out nclose, out ntotal);
            for (j = 0; j < nclose; j++)
            {
                // Rounding recovers the integer sorted position held as a double, and record maps
                // it back to the sample's row in vr.
                jj = Convert.ToInt32(System.Math.Floor(datclose[j] + 0.5));
                double distance;
                int iin = Convert.ToInt32(record[jj]);
                error = 1;
                // City-block (L1) distance. A sample within 1e-6 of the node is skipped, which
                // keeps 1/distance finite, so a node whose only nearby samples sit on it returns
                // false.
                distance = System.Math.Abs(x[jj] - value) + System.Math.Abs(y[jj] - value1) + System.Math.Abs(z[jj] - value2);
                if (distance < dismin) error = 0;
                if (error == 1 && na < ndmax)
                {
                    // Weights are left unnormalised; dividing every domain's sum by the same total
                    // would not change which sum is smallest.
                    resultDistance = 1.0 / distance;
                    sumWeight += resultDistance;
                    for (int i = 0; i < NumDomain; i++)
                        auxarray[i] = auxarray[i] + (vr[iin, i] * resultDistance);
                    na++;
                }
                if (na > ndmax) break;
            }
            domainIndex = 0;
            if (na > 0)
            {
                domainIndex = 0;
                resultDistance = auxarray[0];
                flag = true;
            }
            // Example: two samples with weights 1/2 and 1/4 and ore values -3 and 5 give an ore
            // sum of -0.25; waste values 3 and -5 give +0.25, so ore is chosen. On ties the lower
            // domain index wins.
            for (int i = 1; i < NumDomain; i++)
            {
                if (auxarray[i] < resultDistance)
                {
                    resultDistance = auxarray[i];
                    domainIndex = i;
                }
            }
            return flag;
        }

        ///<summary>Set super block search parameters</summary>
        private void SetSbtosrParm()
        {
            // Sizes the super grid. An axis with one node gets one superblock; otherwise it gets
            // half the node count, capped at 50. Example: 7 nodes in x give 3 superblocks, each
            // 7*spacing/3 wide.
            int ndXc;
            int ndYc;
            int ndZc;

            if (NxNyNz.InX <= 1) ndXc = 1;
            else ndXc = System.Math.Min((NxNyNz.InX) / 2, 50);

            if (NxNyNz.InY <= 1) ndYc = 1;
            else ndYc = System.Math.Min((NxNyNz.InY) / 2, 50);

            if (NxNyNz.InZ <= 1) ndZc = 1;
            else ndZc = System.Math.Min((NxNyNz.InZ) / 2, 50);

            // numbr of nodes  
            int numBlocks = ndXc * ndYc * ndZc;
            // The offset arrays get 8 entries per superblock, which leaves room for every offset
            // Picksup can keep.
            nisb = new int[numBlocks];
            ixsbtosr = new int[8 * numBlocks];
            iysbtosr = new int[8 * numBlocks];
            izsbtosr = new int[8 * numBlocks];

            nxsup = System.Math.Min(NxNyNz.InX, ndXc);
            nysup = System.Math.Min(NxNyNz.InY, ndYc);
            nzsup = System.Math.Min(NxNyNz.InZ, ndZc);

            xsizsup = System.Convert.ToDouble(NxNyNz.InX) * GridSpacing.InX / nxsup;
            ysizsup = System.Convert.ToDouble(NxNyNz.InY) * GridSpacing.InY / nysup;
            zsizsup = System.Convert.ToDouble(NxNyNz.InZ) * GridSpacing.InZ / nzsup;

            // First superblock centre: the grid's lower edge (half a spacing below Centroid) plus
            // half a superblock. Example: Centroid.X 5, spacing 10 and width 23.33 give 11.67.
            xmnsup = Centroid.X - 0.5 * GridSpacing.InX + 0.5 * xsizsup;
            ymnsup = Centroid.Y - 0.5 * GridSpacing.InY + 0.5 * ysizsup;
            zmnsup = Centroid.Z - 0.5 * GridSpacing.InZ + 0.5 * zsizsup;
        }

        ///<summary>calculate block centriod</summary>
        private double[] Blockcentre(int index)
        {
            // Inverts the node index layout used by IJKGslib. Example: Nx 4, Ny 3, index 29 gives
            // k 2, j 1, i 1, so the centre is Centroid plus (1, 1, 2) spacings.
            int nm = NxNyNz.InX * NxNyNz.InY;
            int k = index / nm;
            int j = (index - k * nm) / NxNyNz.InX;
            int i = index - k * nm - j * NxNyNz.InX;
            double xc = Centroid.X + Convert.ToDouble(i) * GridSpacing.InX;
            double yc = Centroid.Y + Convert.ToDouble(j) * GridSpacing.InY;
            double zc = Centroid.Z + Convert.ToDouble(k) * GridSpacing.InZ;
            return new double[3] { xc, yc, zc };
        }

        ///<summary>Split model</summary>
        private IEnumerable<KeyNode> SplitMod(string _userModel)
        {
            // Splits each block of a user model into grid-sized cells, one axis at a time, through
            // splitX.csv, splitY.csv and splitZ.csv in the model folder, and returns one KeyNode
            // per final cell. Input rows hold the block centre in columns 0 to 2, block sizes in
            // columns 3 to 5 and the domain in column 6; only the input file has a header line.
            double num_point, resolution, _x, _y, _z, _xSize_old, _ySize_old, _zSize_old;
            int num;

            // BasePath replaces the storage root when it is set; Modelpath is appended either way.
            string folderName = string.IsNullOrEmpty(BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.Modelpath : BasePath + SisStorageFoder.Modelpath;
            // if folder does not exist, create a new one
            if (!Directory.Exists(folderName)) Directory.CreateDirectory(folderName);
            string readSplitFile;
            string nameFolder = "splitX.csv";
            string pathFolderName = Path.Combine(folderName, nameFolder);
            readSplitFile = _userModel;
            StreamWriter sw = new StreamWriter(pathFolderName);
            resolution = GridSpacing.InX / 2.0;

            if (!File.Exists(_userModel.Trim()))
                throw new ArgumentException("Simulation file " + _userModel + " does not exist!");


            string w;
            string[] c;
            using (FileStream st = new FileStream(_userModel, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(st))
                {
                    w = sr.ReadLine();
                    while ((w = sr.ReadLine()) != null)
                    {
                        c = w.Split(',');
                        double.TryParse(c[0], out _x);
                        double.TryParse(c[1], out _y);
                        double.TryParse(c[2], out _z);
                        double.TryParse(c[3], out _xSize_old);
                        double.TryParse(c[4], out _ySize_old);
                        double.TryParse(c[5], out _zSize_old);
                        // Cells per block is block size over spacing, rounded to nearest, and the
                        // cell centres are spread evenly about the block centre. Example: x 50,
                        // size 30, spacing 10 give 3 cells at 40, 50 and 60.
                        num = Convert.ToInt32(_xSize_old / GridSpacing.InX);
                        for (int i = 0; i < num; i++)
                        {
                            num_point = _x - resolution * (num - 1) + i * GridSpacing.InX;
                            // The x size is replaced by the spacing and the domain is carried
                            // along, so the next pass sees cells one spacing wide.
                            sw.WriteLine(num_point.ToString() + "," + _y.ToString() + "," + _z.ToString() + "," + GridSpacing.InX.ToString() + "," + _ySize_old.ToString() + "," + _zSize_old.ToString() + "," + c[6].Trim());
                        }
                    }
                    sw.Close();
                }
            }

            nameFolder = "splitY.csv";
            readSplitFile = pathFolderName;
            string pathFolderName_1 = Path.Combine(folderName, nameFolder);
            sw = new StreamWriter(pathFolderName_1);
            resolution = GridSpacing.InY / 2.0;

            if (!File.Exists(pathFolderName))
                throw new ArgumentException("Simulation file " + readSplitFile + " does not exist!");

            using (StreamReader sr = new StreamReader(pathFolderName))
            {
                // The intermediate files have no header, so every line is read.
                while ((w = sr.ReadLine()) != null)
                {
                    c = w.Split(',');
                    double.TryParse(c[0], out _x);
                    double.TryParse(c[1], out _y);
                    double.TryParse(c[2], out _z);
                    double.TryParse(c[3], out _xSize_old);
                    double.TryParse(c[4], out _ySize_old);
                    double.TryParse(c[5], out _zSize_old);
                    // Same split as the x pass, now along y, using the one-spacing-wide rows from
                    // splitX.csv.
                    num = Convert.ToInt32(_ySize_old / GridSpacing.InY);
                    for (int i = 0; i < num; i++)
                    {
                        num_point = _y - resolution * (num - 1) + i * GridSpacing.InY;
                        sw.WriteLine(_x.ToString() + "," + num_point.ToString() + "," + _z.ToString() + "," + _xSize_old.ToString() + "," + GridSpacing.InY.ToString() + "," + _zSize_old.ToString() + "," + c[6].Trim());
                    }
                }
                sr.Close();
                sw.Close();
            }

            nameFolder = "splitZ.csv";
            readSplitFile = pathFolderName_1;
            string pathFolderName_2 = Path.Combine(folderName, nameFolder);
            List<KeyNode> LKeyNode = new List<KeyNode>();
            sw = new StreamWriter(pathFolderName_2);
            resolution = GridSpacing.InZ / 2.0;

            if (!File.Exists(pathFolderName_1))
                throw new ArgumentException("Simulation file " + readSplitFile + " does not exist!");


            using (StreamReader sr = new StreamReader(readSplitFile))
            {
                while ((w = sr.ReadLine()) != null)
                {
                    c = w.Split(',');
                    double.TryParse(c[0], out _x);
                    double.TryParse(c[1], out _y);
                    double.TryParse(c[2], out _z);
                    double.TryParse(c[3], out _xSize_old);
                    double.TryParse(c[4], out _ySize_old);
                    double.TryParse(c[5], out _zSize_old);
                    num = Convert.ToInt32(_zSize_old / GridSpacing.InZ);
                    for (int i = 0; i < num; i++)
                    {
                        num_point = _z - resolution * (num - 1) + i * GridSpacing.InZ;
                        // Only this last pass has each cell's final centre, so the node index and
                        // KeyNode are produced here. splitZ.csv also gets the index appended to
                        // each row.
                        int _num = IJKGslib(_x, _y, num_point);
                        LKeyNode.Add(new KeyNode(_num, (c[6].Trim())));
                        sw.WriteLine(_x.ToString() + "," + _y.ToString() + "," + num_point.ToString() + "," + _xSize_old.ToString() + "," + _ySize_old.ToString() + "," + GridSpacing.InZ.ToString() + "," + c[6].Trim() + "," + _num.ToString());

                    }
                }
                sr.Close();
                sw.Close();
            }

            // Only the X and Y working files are removed; splitZ.csv stays in the folder.
            if (File.Exists(pathFolderName))
            {
                File.Delete(pathFolderName);
            }
            if (File.Exists(pathFolderName_1))
            {
                File.Delete(pathFolderName_1);
            }

            return LKeyNode;
        }

        ///<summary>Convert matrix position to gslib position</summary>
        private int IJKGslib(double xc, double yc, double zc)
        {
            // Maps a point to the flat node index i + j*Nx + k*Nx*Ny, treating Centroid as the
            // centre of cell 0 and GridSpacing as the cell size.
            int indexX = KnaGslibHelper.Getindx(NxNyNz.InX, Centroid.X, GridSpacing.InX, xc);
            int indexY = KnaGslibHelper.Getindx(NxNyNz.InY, Centroid.Y, GridSpacing.InY, yc);
            int indexZ = KnaGslibHelper.Getindx(NxNyNz.InZ, Centroid.Z, GridSpacing.InZ, zc);
            return indexX + indexY * NxNyNz.InX + indexZ * NxNyNz.InX * NxNyNz.InY;
        }

    }
}
