/*
 * Holds one 100-byte block whose first ActualSize bytes carry data.
 */
namespace MotorSimulator.ViewModels;

internal class ChunkModel
{
    public byte[] Buffer;
    public int ActualSize = 100;

    public ChunkModel()
    {
        Buffer = new byte[100];
    }
}
