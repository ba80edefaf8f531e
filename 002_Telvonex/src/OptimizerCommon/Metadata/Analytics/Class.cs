/*
 * Classification of an object: one class candidate plus a likelihood-weighted object type.
 */
namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Class
    {
        public ClassCandidate ClassCandidate { get; set; }
        public StringLikelihood<ObjectType> Type { get; set; }
    }
}
