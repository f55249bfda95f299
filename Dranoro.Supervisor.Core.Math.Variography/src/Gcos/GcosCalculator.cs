/*
 * Runs a Gaussian change-of-support grade–tonnage calculation. The constructor validates and sorts
 * the data, trims the cut-offs and fits one HermiteModel, which every Calc method reuses.
 * CalcForPoint turns the point anamorphosis straight into a tonnage report. CalcForSmu and
 * CalcTheoreticalSmu first rescale the variogram to the sample variance, compute the block
 * variance of a discretised GcosBlock and derive the SMU anamorphosis from it. CalcTheoreticalSmu
 * then maps each sample value through both anamorphoses instead of building a report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.GradeTonnage;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Variography.Gcos
{
    public class GcosCalculator
    {
        private readonly GcosParams _parms;
        /// <summary>
        /// Sorted ascending by value, so First and Last give the sample minimum and maximum;
        /// OrderBy is deferred, so each enumeration repeats the sort.
        /// </summary>
        private readonly IEnumerable<Datum> _orderedData;
        private readonly double _sampleMin;
        private readonly double _sampleMax;
        private readonly HermiteModel _hermiteModel;

        public GcosCalculator(GcosParams parms)
        {
            _parms = parms;

            // Empty data is rejected here, before First() below could throw.
            if(!_parms.Data.Any())
            {
                throw new GradeTonnageReportException(
                    "GCoS error: data set empty: must contain at least two distinct values.");
            }

            _orderedData = StandardiseAndSortData(parms.Data);
            _sampleMin = _orderedData.First().Value;
            _sampleMax = _orderedData.Last().Value;

            // Equal minimum and maximum means every value is the same, which is rejected.
            if(_sampleMin >= _sampleMax)
            {
                throw new GradeTonnageReportException(
                    string.Format("GCoS error: data poorly conditioned: sample min ({0}) must be < sample max ({1})",
                        _sampleMin, _sampleMax));
            }

            // Overwrites the cut-offs on the passed-in params object, so the caller's instance
            // also sees the filtered list; cut-offs {0.5, 1, 2} with a sample maximum of 1.5
            // become {0.5, 1}.
            _parms.CutOffs = FindValidCutOffs(_sampleMax);
            // HermiteModel throws ArgumentException unless the weights are standardised and at
            // least two polynomials are requested.
            _hermiteModel = new HermiteModel(_orderedData, parms.NumPolynomials);
        }

        public GcosResult CalcForSmu()
        {
            if(_parms.Variogram == null || _parms.Variogram.StructureCount < 1)
            {
                throw new GradeTonnageReportException("GCoS error: invalid variogram");
            }

            GcosBlock sel = new GcosBlock(
                _parms.BlockSize.InX, _parms.BlockSize.InY, _parms.BlockSize.InZ,
                _parms.Discretisation.InX, _parms.Discretisation.InY, _parms.Discretisation.InZ);

            // Rescales the sills so the total sill equals the sample variance, which puts the
            // block variance and sill below in the data's units.
            var scaledVariogram = _parms.Variogram.Scale(_parms.SampleVariance);

            double variance = sel.CalcVariance(scaledVariogram);
            // The SMU table depends on the ratio of block variance to total sill, through the
            // support coefficient.
            AnamorphosisModel anaModel = _hermiteModel.CalcSmuAnaModel(variance, scaledVariogram.TotalSill);

            var calc = new TonnageCalculator();
            var report = calc.CalcSmuTonnage(_parms.CutOffs, _sampleMin, _sampleMax, _parms.TotalTonnage, anaModel.YTab, anaModel.ZTab);
            return new GcosResult()
            {
                PointVarianceFromData = _parms.SampleVariance,
                PointVarianceFromPsi = _hermiteModel.PointVariance,
                Report = report
            };
        }

        public GcosResult CalcForPoint()
        {
            GcosResult result = new GcosResult();

            // Point support needs no variogram, so none is checked here.
            AnamorphosisModel anaModel = _hermiteModel.CalcPointAnaModel();
            var calc = new TonnageCalculator();
            var report = calc.CalcPointTonnage(_parms.CutOffs, _sampleMin, _sampleMax, _parms.TotalTonnage, anaModel.YTab, anaModel.ZTab);
            result.PointVarianceFromData = _parms.SampleVariance;
            result.PointVarianceFromPsi = _hermiteModel.PointVariance;
            result.Report = report;
            return result;
        }

        public TheoreticalSmuResult CalcTheoreticalSmu()
        {
            if(_parms.Variogram == null || _parms.Variogram.StructureCount < 1)
            {
                throw new GradeTonnageReportException("GCoS error: invalid variogram");
            }

            AnamorphosisModel anaPointModel = _hermiteModel.CalcPointAnaModel();
            GcosBlock sel = new GcosBlock(
                _parms.BlockSize.InX, _parms.BlockSize.InY, _parms.BlockSize.InZ,
                _parms.Discretisation.InX, _parms.Discretisation.InY, _parms.Discretisation.InZ);

            var scaledVariogram = _parms.Variogram.Scale(_parms.SampleVariance);

            double variance = sel.CalcVariance(scaledVariogram);
            AnamorphosisModel anaModel = _hermiteModel.CalcSmuAnaModel(variance, scaledVariogram.TotalSill);
            // Returns one SMU value per sample, in the same ascending order as the sample values
            // passed alongside.
            double[] smuC = _hermiteModel.CalcTheoreticalSmu(anaPointModel, anaModel);

            return new TheoreticalSmuResult(
                sample: _orderedData.Select(d => d.Value),
                smu: smuC);
        }

        private IEnumerable<Datum> StandardiseAndSortData(IEnumerable<Datum> data)
        {
            return data.StandardiseWeights().OrderBy(d => d.Value);
        }

        private IEnumerable<double> FindValidCutOffs(double sampleMax)
        {
            // for discrete grade selection, cut-offs outside the sampled range shouldn't be calculated
            return _parms.CutOffs.Where(co => co <= sampleMax);
        }
    }
}
