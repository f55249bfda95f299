/*
 * Stores a block's volume and density and derives tonnes as their product once, at construction;
 * no member changes these values afterwards.
 */
namespace Dranoro.Supervisor.Core.Data
{
    public class BlockInfo
    {
        private const double DensityDefault = 1.0;

        public double Volume { get; private set; }
        public double Tonnes { get; private set; }
        public bool HasDensity { get; private set; }
        public double Density { get; private set; }

        public BlockInfo(double volume) : this(volume, DensityDefault)
        {
            // This runs after the chained constructor has set HasDensity to true, so it ends false
            // and tonnes equal volume, e.g. volume 25 gives 25 tonnes.
            HasDensity = false;
        }

        public BlockInfo(double volume, double density)
        {
            SetVolumeAndCalcTonnes(volume, density);
            HasDensity = true;
        }

        private void SetVolumeAndCalcTonnes(double volume, double density)
        {
            this.Volume = volume;
            this.Density = density;
            this.Tonnes = volume * density;
        }
    }
}
