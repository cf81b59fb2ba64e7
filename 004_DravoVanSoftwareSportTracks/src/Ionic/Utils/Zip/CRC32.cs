using System;
using System.IO;

namespace Ionic.Utils.Zip
{
    // Dependencies:
    //   - Stream
    //
    /// <summary>
    /// virtually a direct port of the zlib CRC32 implementation. 
    /// </summary>
    public class CRC32 
    {
        private const int BUFFER_SIZE = 8192;

        /// <summary>
        /// Calculates the CRC (checksum) for the given stream. 
        /// </summary>
        /// <remarks>
        /// The stream is read fully, from beginning to end, as the
        /// <c>GetCrc32</c> method executes. 
        /// </remarks>
        /// <param name="input">The stream to calculate the CRC for.</param>
        /// <returns>The calculated CRC.</returns>
        public UInt32 GetCrc32(Stream input)
        {
            return GetCrc32AndCopy(input, null);
        }

        /// <summary>
        /// Calculates the CRC32 for the given stream, and writes out the given
        /// stream as it is read. 
        /// </summary>
        /// <remarks>
        /// The stream is read fully, from beginning to end, as the
        /// <c>GetCrc32</c> method executes. 
        /// </remarks>
        /// <param name="input">
        /// The input stream to calculate the CRC32 for.
        /// </param>
        ///
        /// <param name="output">
        /// A stream to which the contents of the input stream are written, as
        /// they are read.  The output stream is neither closed nor flushed by
        /// this method; the caller is responsible for doing so if necessary.
        /// </param>
        ///
        /// <returns>The CRC32 calculated for the stream.</returns>
        public UInt32 GetCrc32AndCopy(Stream input, Stream output)
        {
            UInt32 crc32Result;
            // The register starts at all ones and is inverted on return. An empty stream never
            // enters the loop, so the result is ~0xFFFFFFFF = 0.
            crc32Result = 0xFFFFFFFF;
            byte[] buffer = new byte[BUFFER_SIZE];
            int readSize = BUFFER_SIZE;
    
            _TotalBytesRead = 0;
            // Stream.Read returns 0 only at end of stream, so the loop runs until the input is
            // fully consumed. Short reads are handled by using count rather than the buffer size.
            int count = input.Read(buffer, 0, readSize);
            // The copy sees exactly the bytes read, including the final zero-length write at end
            // of stream.
            if (output != null) output.Write(buffer,0,count);
            _TotalBytesRead += count;
            while (count > 0)
            {
                UInt32 rsize =(UInt32) count;
    
                for (UInt32 i = 0; i < rsize; i++)
                {
                    // Reflected table-driven step: the low byte of the register XOR the input byte
                    // picks a table entry, which is XORed into the register shifted right by 8.
                    crc32Result = ((crc32Result) >> 8) ^ crc32Table[(buffer[i]) ^ ((crc32Result) & 0x000000FF)];
                }
                count = input.Read(buffer, 0, readSize);
                if (output != null) output.Write(buffer,0,count);
                _TotalBytesRead += count;
            }
            
            return ~crc32Result;
        }

        /// <summary>
        /// Create an instance of the CRC32 class, pre-initializing the table
        /// that allows for rapid calculation of CRC-32 checksums. 
        /// </summary>
        public CRC32()
        {
            // 0xEDB88320 is the bit-reversed form of the standard CRC-32 polynomial 0x04C11DB7,
            // matching the right-shifting update loop.
            UInt32 dwPolynomial = 0xEDB88320;
            UInt32 i, j;

            crc32Table = new UInt32[256];

            UInt32 dwCrc;
            for (i = 0; i < 256; i++)
            {
                dwCrc = i;
                // Each entry is the byte value run through eight shift steps. For example, 128
                // shifts down to 1 in seven even steps, and the eighth step gives 0 ^ 0xEDB88320,
                // so entry 128 is 0xEDB88320.
                for (j = 8; j > 0; j--)
                {
                    if ((dwCrc & 1)==1)
                    {
                        dwCrc = (dwCrc >> 1) ^ dwPolynomial;
                    }
                    else
                    {
                        dwCrc >>= 1;
                    }
                }
                crc32Table[i] = dwCrc;
            }
        }

        // private member vars
        private UInt32[] crc32Table;

        /// <summary>
        /// Reset at the start of each GetCrc32AndCopy call, so it reports only the most recent
        /// stream.
        /// </summary>
        private Int32 _TotalBytesRead;
        /// <summary>
        /// Returns the total number of bytes read from the input stream, upon calling GetCrc32().
        /// </summary>
        public Int32 TotalBytesRead
        {
            get
            {
                return _TotalBytesRead;
            }
        }
    }
}
