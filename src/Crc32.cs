/*
 * Computes the standard reflected CRC-32 (polynomial 0xEDB88320, with an all-ones start value and
 * final inversion), using a 256-entry table that the constructor builds once per instance.
 */
using System;
using System.Text;

public class Crc32
{
	private uint[] table;
	
	public Crc32()
	{
		uint polynomial = 0xedb88320;
		table = new uint[256];
		
		uint temp = 0;
		for (uint i = 0; i < table.Length; ++i)
		{
			temp = i;
			for (int j = 8; j > 0; --j)
			{
				if ((temp & 1) == 1) {
					temp = (temp >> 1) ^ polynomial;
				}
				else
				{
					temp >>= 1;
				}
			}
			
			table[i] = temp;
		}
	}
	
	public uint ComputeChecksum(byte[] bytes, int offset = 0)
	{
        uint crc = 0xffffffff;
        
        for (int i = offset; i < bytes.Length; ++i)
        {
			// The low byte of the running value xor the input byte picks the table entry, e.g.
			// 0xFFFFFFFF with byte 0x41 gives index 0xBE.
			byte index = (byte)(((crc) & 0xff) ^ bytes[i]);
			crc = (crc >> 8) ^ table[index];
        }
		
		return ~crc;
	}
	
	public byte[] ComputeChecksumBytes(byte[] bytes, int offset = 0)
	{
		return BitConverter.GetBytes(ComputeChecksum(bytes, offset));
	}
}
