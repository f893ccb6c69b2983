namespace Prinetix.Swaperoo.MeshGeneration
{
    /// <summary>
    /// Builds a mesh one job index at a time into an IMeshStream.
    /// </summary>
    public interface IMeshGenerator
    {
        int JobLength { get; }

        void Execute<TStream>(int index, TStream stream) where TStream : struct, IMeshStream;
    }
}
