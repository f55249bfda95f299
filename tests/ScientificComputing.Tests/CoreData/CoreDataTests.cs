/*
 * Checks two core data types: the weight standardisation applied to Datum sequences, and the
 * tonnes a BlockInfo derives from its volume and density.
 */
using System.Linq;
using Dranoro.Supervisor.Core.Data;
using Xunit;

namespace ScientificComputing.Tests.CoreData
{
    public class CoreDataTests
    {
        [Fact]
        public void StandardiseWeights_ScalesWeightedDataAndEqualisesUnweighted()
        {
            // Weights 2 and 6 sum to 8, giving 2/8 = 0.25 and 6/8 = 0.75; the values are left
            // unchanged.
            var weighted = new[] { new Datum(10, 2), new Datum(20, 6) }.StandardiseWeights().ToList();
            Assert.Equal(new[] { 0.25, 0.75 }, weighted.Select(d => d.Weight));
            Assert.Equal(new[] { 10.0, 20.0 }, weighted.Select(d => d.Value));

            // Unweighted data becomes weighted with equal shares, 1/4 each for four values.
            var unweighted = new[] { 1.0, 2.0, 3.0, 4.0 }.Select(v => new Datum(v)).StandardiseWeights().ToList();
            Assert.All(unweighted, d => Assert.True(d.IsWeighted));
            Assert.All(unweighted, d => Assert.Equal(0.25, d.Weight));
        }

        [Fact]
        public void BlockInfo_TonnesFromVolumeAndDensity_DefaultDensityWhenNoneGiven()
        {
            var dense = new BlockInfo(10, 2.5);
            Assert.Equal(25, dense.Tonnes);
            Assert.True(dense.HasDensity);

            // Without a density, tonnes equal the volume (10 for 10), as if the density were 1.
            var plain = new BlockInfo(10);
            Assert.Equal(10, plain.Tonnes);
            Assert.False(plain.HasDensity);
        }
    }
}
