namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    using Dranoro.Supervisor.Core.Math.Utils;

    /// <summary>
    /// Holds the block size used to re-block simulated values.
    /// </summary>
    public class SimReblockParams
    {
        public SimReblockParams(Size3<double> reblock_size)
        {
            this.ReblockSize = reblock_size;
        }

        /// <summary>
        /// The size of the re-block block.
        /// </summary>
        public Size3<double> ReblockSize { get; set; }
    }
}
