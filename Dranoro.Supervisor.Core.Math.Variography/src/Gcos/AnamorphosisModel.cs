/*
 * Holds a paired lookup table between grades (ZTab) and Gaussian values (YTab). HermiteModel fills
 * it in place, and the tonnage and SMU calculations read it.
 */
using System;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.Gcos
{
    public class AnamorphosisModel
    {
        private double [] _zTab;
        private double [] _yTab;

        /// <summary>
        /// Both properties return the arrays themselves, so writes through them change this model.
        /// </summary>
        public double [] YTab { get { return _yTab; } }
        public double [] ZTab { get { return _zTab; } }
        public int Length { get { return ZTab.Length; } }

        /// <summary>
        /// Both arrays get the same size and start as zeros; entry i of ZTab pairs with entry i of
        /// YTab.
        /// </summary>
        public AnamorphosisModel(int size)
        {
            _zTab = new double[size];
            _yTab = new double[size];
        }

    }
}
