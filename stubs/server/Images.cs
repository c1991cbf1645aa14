// Stand-in for the game's HTTP backend: blank placeholder pictures (banners, thumbnails) as PNG.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;

public static class Images
{
    public static byte[] Png(int width, int height)
    {
        return Png(width, height, 200, 200, 210);
    }

    // An 8-bit RGB PNG of one flat colour.
    public static byte[] Png(int width, int height, byte red, byte green, byte blue)
    {
        int stride = width * 3 + 1;
        byte[] raw = new byte[stride * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int at = y * stride + 1 + x * 3;
                raw[at] = red;
                raw[at + 1] = green;
                raw[at + 2] = blue;
            }
        }
        MemoryStream packed = new MemoryStream();
        using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
        {
            zlib.Write(raw);
        }
        byte[] header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(0), width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8;
        header[9] = 2;
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", packed.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream output, string type, byte[] data)
    {
        byte[] head = new byte[8];
        BinaryPrimitives.WriteInt32BigEndian(head, data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
        uint crc = Crc(Crc(0xFFFFFFFF, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFF;
        byte[] tail = new byte[4];
        BinaryPrimitives.WriteUInt32BigEndian(tail, crc);
        output.Write(head);
        output.Write(data);
        output.Write(tail);
    }

    static uint Crc(uint crc, byte[] bytes, int start, int count)
    {
        for (int i = start; i < start + count; i++)
        {
            crc ^= bytes[i];
            for (int bit = 0; bit < 8; bit++)
            {
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
        }
        return crc;
    }
}
