/*
 * Declares the enumerations for sub-wave creature distribution and player multiplication modes.
 */
namespace TorteNor.WaveControl
{
    public enum Distribution
    {
        Bulk,
        Groups,
        Loose
    }

    public enum PlayerMultiplicationMode
    {
        Life,
        Amount,
        Both
    }
}
