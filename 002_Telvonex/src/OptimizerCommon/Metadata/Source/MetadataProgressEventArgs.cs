using System;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// The share of a read that is done, from 0 to 1.
    /// </summary>
    internal class MetadataProgressEventArgs : EventArgs
    {
        public MetadataProgressEventArgs(double progress)
        {
            Progress = progress;
        }

        public double Progress { get; }
    }
}
