using System;

/// <summary>
/// Body of a packet to the server: the UTF-8 JSON text followed by the packet end "\n\0".
/// ServerConnection puts the length and type header in front of it.
/// </summary>
public static class PacketCodec
{
    private static readonly byte[] END_BYTES = { (byte)'\n', 0 };

    /// <summary>
    /// Writes the body and the end into outBuffer and returns the number of bytes written.
    /// </summary>
    public static int _Encode_ToServer(int length, byte[] body, byte[] outBuffer)
    {
        if (length + END_BYTES.Length > outBuffer.Length)
        {
            throw new ArgumentException("Packet too long: " + length);
        }
        Buffer.BlockCopy(body, 0, outBuffer, 0, length);
        Buffer.BlockCopy(END_BYTES, 0, outBuffer, length, END_BYTES.Length);
        return length + END_BYTES.Length;
    }
}
