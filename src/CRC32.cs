/*
 * Computes a 32-bit checksum by the table-driven, right-shifting CRC method, either over a stream
 * read in 1024-byte blocks or over a string's characters. The constructor fills the 256-entry
 * table once; both methods start from all ones and invert the final value.
 */
using System.IO;

public class CRC32 {
	private uint[] crc32Table;
	private const int BUFFER_SIZE = 1024;
	
    public CRC32() {
        uint poly = 0xedb88320;
        crc32Table = new uint[256];
        uint temp = 0;
        
		// Each entry is its index shifted right eight times, with the polynomial XORed in whenever
		// the dropped bit was 1.
		for (uint i = 0; i < 256; ++i) {
			temp = i;
			for (uint j = 8; j > 0; --j) {
				if ((temp & 1) == 1) {
					temp = (uint)((temp >> 1) ^ poly);
				} else {
					temp >>= 1;
				}
			}
			crc32Table[i] = temp;
		}
    }

    public uint GetCrc32(Stream stream) {
        uint crc32Result = 0xffffffff;
        byte[] buffer = new byte[BUFFER_SIZE];
        int readSize = BUFFER_SIZE;
		// Reads until Read returns 0, so a stream already at its end gives the checksum of no
		// data, which is 0.
		int count = stream.Read(buffer, 0, readSize);
        
		while (count > 0) {
			for (int i = 0; i < count; i++) {
				crc32Result = ((crc32Result) >> 8) ^ crc32Table[(buffer[i]) ^ ((crc32Result) & 0x000000FF)];
			}
			count = stream.Read(buffer, 0, readSize);
		}
        
		return ~crc32Result;
    }
	
	public uint GetCrc32(string text) {
        uint crc32Result = 0xffffffff;
		
		for (int i = 0; i < text.Length; i++) {
			crc32Result = ((crc32Result) >> 8) ^ crc32Table[(text[i]) ^ ((crc32Result) & 0x000000FF)];
		}
        
		return ~crc32Result;
    }
}
