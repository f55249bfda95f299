/*
 * Runs one sequential Gaussian simulation realisation over a grid domain, working in normal-score
 * space inside a sim array with one slot per node. Sgsim draws a random node order with
 * PathGeneration and hands it to model.BinaryStorePath, places the samples on their nodes with
 * AssignDataToNode, then reads the path file back and kriges each uninformed node through
 * SgsKrigingHelper before drawing a value. When samples are searched directly, their values are
 * written back with AssignDataToSim. Every informed node is then back transformed through
 * SgsGaussianTransform, and the realisation is stored together with its Gaussian mean and
 * variance.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Variography.Kna;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
	using Math = System.Math;

	public class SgsCalculator
	{
		#region Private Fields

		private static double[] dum = new double[1];
		/// <summary>
		/// Marks a node with no value yet; tests use a 1e-6 tolerance above it, and the flag -990
		/// (below twice this value) marks a node that holds a sample.
		/// </summary>
		private const  double unEstimated = -99.0;
		/// <summary>
		/// Manhattan distance below which a sample counts as lying on a node centre.
		/// </summary>
		private const  double tiny        = 0.0001;

		private const double EPSILON = 1.0e-6;

		#endregion

		#region Public Methods

		/// <summary>
		/// Runs one sequential Gaussian simulation for a domain:
		/// the grid nodes are visited along a random path, each node is kriged from the closest data
		/// and previously simulated nodes found by the search, a normal deviate is drawn from the
		/// kriging mean and standard deviation, and the realisation is back transformed and stored.
		/// </summary>
		public static void Sgsim(int isim, Data data, SgsModelHelper model, SgsSearchHelper search, SgsKrigingHelper krige,
			SgsGaussianTransform trans, string domain)
		{
			var nxyz = model.irockKJI.Length;
			double[] sim = new double[nxyz];
			double[] sd;
			int nXYZ, Nm, MinIfInformed;
			int[] icr;
			double[] cxde, cyde, czde, cvde;
			// The first 100 draws are discarded, and the path and every deviate then come from the
			// rest of this seeded sequence, so one seed always reproduces one realisation.
			Random rnd = new Random(model.SimSeed[isim]);
			for (int k = 0; k < 100; k++)
				rnd.NextDouble();
			// The path must be drawn first, because PathGeneration ends by resetting every slot of
			// sim to unEstimated and would erase the sample placement.
			PathGeneration(domain, isim, ref sim, model, search, ref rnd);
			AssignDataToNode(ref sim, data.x, data.y, data.z, data.vr, model, search);
			double[] result = new double[2];
			int[] _Ixyz = new int[3];
			double[] center = new double[3];
			var sdResult = new ConcurrentBag<double[]>();
			string binFolder;
			if (string.IsNullOrEmpty(model.BasePath))
				binFolder = SgsStorageFoder.BasePath + SgsStorageFoder.TempSimFolderPath;
			else
				binFolder = model.BasePath + SgsStorageFoder.TempSimFolderPath;
			string fileName   = "PathDom" + domain + "sim" + Convert.ToString(isim);
			string pathInName = Path.Combine(binFolder, fileName);
			BinaryReader pathFileStream =
				new BinaryReader(File.Open(pathInName, FileMode.Open));

			int idgetNode;
			for (int ir = 0; ir < nxyz; ir++)
			{


				// Node numbers are kept as doubles in the path file, so each one is rounded to the
				// nearest integer: 41.9999 becomes 42.
				idgetNode = Convert.ToInt32(Math.Floor(pathFileStream.ReadDouble() + 0.5f));
				var ind = idgetNode;
				//sim is already assigned if it is a data, so this is to avoid assigning again
				if (sim[ind] > unEstimated + 0.000001 || sim[ind] < 2 * unEstimated)
					continue;
				//calculate _Ixyz from irockKJI
				_Ixyz = IxyzBlock(Convert.ToInt32(model.irockKJI[idgetNode]), model);
				center = new double[] { model.Xc[idgetNode], model.Yc[idgetNode], model.Zc[idgetNode] };
				// The node is reset before the search, so it stays at -99 and is skipped by later
				// steps if too few neighbours are found.
				sim[ind] = unEstimated;
				// SetCloseData returns the sample indices (sd, nXYZ of them), the informed octant
				// count Nm, the previously simulated nodes (icr and the c*de arrays) and the
				// number of nodes found.
				krige.SetCloseData(_Ixyz, center, sim, data.x, data.y, data.z, data.vr, out sd, out nXYZ, out Nm, out icr, out cxde, out cyde, out czde, out cvde, out MinIfInformed);
				// With sstrat above 0 the samples already sit on nodes, so only the count of nodes
				// found is tested against ndmin; otherwise both the sample count and the octant
				// count must reach their minimums.
				if (search.sstrat > 0)
				{
					if (MinIfInformed >= search.ndmin)
					{
						// result[0] is the kriging mean and result[1] the standard deviation; with
						// mean 0.3, sd 0.8 and a draw of 0.5, Gauinv gives 0 and the node gets
						// 0.3.
						result = krige.KrigeKSOLSIM(_Ixyz, data.x, data.y, data.z, data.vr, center, sd, nXYZ, icr, cxde, cyde, czde, cvde);
						var rand = rnd.NextDouble();
						sim[ind] = result[1] * GslibUtils.Gauinv(rand) + result[0];
					}

				}
				else
				{
					if (nXYZ >= search.ndmin && Nm >= search.minoctInform)
					{
						result = krige.KrigeKSOLSIM(_Ixyz, data.x, data.y, data.z, data.vr, center, sd, nXYZ, icr, cxde, cyde, czde, cvde);
						var rand = rnd.NextDouble();
						sim[ind] = result[1] * GslibUtils.Gauinv(rand) + result[0];
					}
				}
			}
			pathFileStream.Close();
			File.Delete(pathInName);
			// With direct sample search the sample nodes still hold the -990 flag, so their
			// normal-score values are written back before the statistics.
			if (search.sstrat < 1)
			{
				AssignDataToSim(ref sim, data.x, data.y, data.z, data.vr, model);
			}
			double sum = 0;
			double mean = 0.0, variance = 0.0;
			int informedNodes = 0;
			// Sums and squares are taken in Gaussian space before each value is back transformed
			// in place; nodes left at -99 or -990 are excluded.
			for (int ind = 0; ind < nxyz; ind++)
			{
				if (sim[ind] > unEstimated + 0.000001)
				{
					informedNodes++;
					sum += sim[ind];
					variance += sim[ind] * sim[ind];
					sim[ind] = trans.BackTrans(sim[ind]);

				}
			}
			// Max(count, 1) keeps an empty domain at mean 0 and variance 0; for values 1 and -1
			// the sum is 0, the squares give 2, so mean 0 and variance 1.
			mean = sum / Math.Max(informedNodes, 1);
			variance = variance / Math.Max(informedNodes, 1) - mean * mean;
			model.MeanVarianceWriter.WriteLine(domain + "," + isim.ToString() + "," + mean.ToString() + "," + variance.ToString() + "," + informedNodes.ToString());
			model.BinaryStoreSim(isim, sim, domain);
		}

		/// <summary>
		/// Finds each sample's node by bisection of dataIndex[ip, 3] in irockKJI, so irockKJI must
		/// be in ascending order. With sstrat 0 a coinciding sample only flags its node; with
		/// sstrat above 0 the node temporarily stores the index of its closest sample, ties going
		/// to the later one, and the indices are turned into values at the end.
		/// </summary>
		public static void AssignDataToNode(ref double[] sim, double[] x, double[] y, double[] z, double[] vr, SgsModelHelper model, SgsSearchHelper search)
		{
			var nxyz = model.irockKJI.Length;
			for (int ip = 0; ip < vr.Length; ip++)
			{

				int id = GslibUtils.Locate(model.irockKJI, nxyz, 0, nxyz - 1, model.dataIndex[ip, 3]);
				double distance = Math.Abs(model.Xc[id] - x[ip]) + Math.Abs(model.Yc[id] - y[ip]) + Math.Abs(model.Zc[id] - z[ip]);
				if (search.sstrat == 0 && distance < tiny)
					sim[id] = -990; //this is just a flag
				if (search.sstrat > 0)
				{
					if (sim[id] >= 0)
					{
						int index2 = Convert.ToInt32(Math.Floor(sim[id] + 0.5f));
						double distance2 = Math.Abs(model.Xc[id] - x[index2]) + Math.Abs(model.Yc[id] - y[index2]) + Math.Abs(model.Zc[id] - z[index2]);
						if (distance <= distance2)
							sim[id] = ip;
					}
					else
					{
						sim[id] = ip;
					}
				}
			}
			if (search.sstrat > 0)
				for (int i = 0; i < sim.Length; i++)
				{
					// Slots still at -99 round to -99 and are skipped, so only stored sample
					// indices (0 and up) are replaced by values.
					var id = Convert.ToInt32(Math.Floor(sim[i] + 0.5f));
					if (id >= 0)
						sim[i] = vr[id];
				}
		}

		private static void AssignDataToSim(ref double[] sim, double[] x, double[] y, double[] z, double[] vr, SgsModelHelper model)
		{
			int nxyz = sim.Length;
			for (int ip = 0; ip < x.Length; ip++)
			{
				// Row ip of IJKCoor is compared with sample ip, and only a sample within tiny of
				// it is written into its node.
				double distance = Math.Abs(model.IJKCoor[ip, 0] - x[ip]) + Math.Abs(model.IJKCoor[ip, 1] - y[ip]) + Math.Abs(model.IJKCoor[ip, 2] - z[ip]);
				int id = GslibUtils.Locate(model.irockKJI, nxyz, 0, nxyz - 1, model.dataIndex[ip, 3]);
				if (distance < tiny)
					sim[id] = vr[ip];
			}
		}

		/// <summary>
		/// Gives each node a uniform draw and sorts the draws while carrying the node numbers
		/// along, so indices becomes a random permutation of 0..nxyz-1 that serves as the visiting
		/// order.
		/// </summary>
		private static void PathGeneration(string domain, int isim, ref double[] sim, SgsModelHelper model, SgsSearchHelper search, ref Random rnd)
		{
			double[] values = new double[1];
			var nxyz = sim.Length;
			double[] indices = new double[nxyz];
			for (int inode = 0; inode < nxyz; inode++)
			{
				sim[inode] = rnd.NextDouble();
				indices[inode] = inode;
			}
			KnaGslibHelper.Dsortem(0, nxyz - 1, ref sim, 1, ref indices, ref values, ref values, ref values, ref values, ref values, ref values);
			for (int inode = 0; inode < nxyz; inode++)
			{
				sim[inode] = unEstimated;
			}
			model.BinaryStorePath(isim, indices, domain);
			indices = null;
		}
		private static int[] IxyzSample(int id, double[] x, double[] y, double[] z, SgsModelHelper model)
		{
			int[] _Ixyz = new int[3];
			_Ixyz[0] = Convert.ToInt32(KnaGslibHelper.Getindx(model.nx, model.xmn, model.xsiz, x[id]));
			_Ixyz[1] = Convert.ToInt32(KnaGslibHelper.Getindx(model.ny, model.ymn, model.ysiz, y[id]));
			_Ixyz[2] = Convert.ToInt32(KnaGslibHelper.Getindx(model.nz, model.zmn, model.zsiz, z[id]));
			return _Ixyz;
		}
		/// <summary>
		/// Splits a linear block number into i, j, k with i running fastest: with nx 10 and nxy
		/// 100, block 234 gives k 2, j 3, i 4.
		/// </summary>
		private static int[] IxyzBlock(int ibloc, SgsModelHelper model)
		{
			int k = Convert.ToInt32(ibloc / model.nxy);
			int j = Convert.ToInt32((ibloc - k * model.nxy) / model.nx);
			int i = ibloc - k * model.nxy - j * model.nx;
			return new[] { i, j, k };
		}
		/// <summary>
		/// Returns the grid coordinates xmn + i*xsiz and the matching y and z values for a node
		/// index.
		/// </summary>
		private static double[] XcYcZc(int[] _Ixyz, SgsModelHelper model)
		{
			return new[] { model.xmn + Convert.ToDouble(_Ixyz[0]) * model.xsiz, model.ymn + Convert.ToDouble(_Ixyz[1]) * model.ysiz, model.zmn + Convert.ToDouble(_Ixyz[2]) * model.zsiz };
		}
		#endregion
	}
}
