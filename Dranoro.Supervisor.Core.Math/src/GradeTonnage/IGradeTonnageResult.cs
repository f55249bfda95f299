namespace Dranoro.Supervisor.Core.Math.GradeTonnage
{
    /// <summary>
    /// A result from the grade tonnage function, this reports the cutoff and the total volume and tonnage found, as well as the 
    /// mean grades described by their purity
    /// </summary>
    public interface IGradeTonnageResult
    {
        double CutOff { get; }
        double Volume { get; }
        double Tonnes { get; }
        int GradeCount { get; }

        /// <summary>
        /// The position is expected to be from 0 up to, but not including, GradeCount.
        /// </summary>
        double MeanGradeAt(int position);
    }
}
