/*
 * Builds a batch or rolling processor from an op set, adding each definition in the set's
 * enumeration order. The rolling variant throws DatumOpProcessingException on the first op that
 * cannot roll.
 */
namespace Dranoro.Supervisor.Core.Math.Processing
{
    public class DatumOpProcessorFactory
    {
        public static IDatumOpProcessor Create(DatumOpSet opSet)
        {
            DatumOpProcessor processor = new DatumOpProcessor();
            foreach(var opInfo in opSet)
            {
                processor.Add(opInfo.OpType, opInfo.Type);
            }
            return processor;
        }

        public static IRollingDatumOpProcessor CreateRolling(DatumOpSet opSet)
        {
            RollingDatumOpProcessor processor = new RollingDatumOpProcessor();
            foreach (var opInfo in opSet)
            {
                processor.Add(opInfo.OpType, opInfo.Type);
            }
            return processor;
        }
    }
}
