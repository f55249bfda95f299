namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class KeyNode
    {
        /// <summary>
        /// Stores the given values as they are.
        /// </summary>
        public KeyNode(double ijk, string domain)
        {
            IJK = ijk;
            Domain = domain;
        }

        /// <summary>
        /// The block number of the node
        /// </summary>
        public double IJK { get; set; }

        /// <summary>
        /// The node domain
        /// </summary>
        public string Domain { get; set; }
    }
}
