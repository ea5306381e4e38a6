/*
 * Computes the standard reflected CRC-32 checksum of a stream, string or byte array. The
 * constructor builds a 256-entry lookup table once. Each getCRC32 overload starts the register at
 * all ones, passes the bytes one at a time to CalcCrc32, which uses that table, and returns the
 * inverted register.
 */
using System;

namespace com.hp.btb.cee.util
{
    public class CRC32Util
    {
        /// <summary>
        /// Entry i holds the CRC remainder of the single byte i, so each input byte costs one
        /// lookup instead of eight bit steps.
        /// </summary>
        protected uint[] tableCRC32_;

        public CRC32Util()
        {

            tableCRC32_ = new uint[256];
            uint ui_crc32_tmp;

            // ポリノミアル
            uint ui_crc32_poliy = 0xedb88320; 

            // CRCテーブルを生成する
            for (int i = 0; i < 256; i++)
            {
                ui_crc32_tmp = (uint)i;

                // Each of the eight passes consumes one bit, XORing in the polynomial when the low
                // bit is set.
                for (int j = 8; j > 0; j--)
                {
                    if ((ui_crc32_tmp & 1) == 1)
                    {
                        ui_crc32_tmp = (ui_crc32_tmp >> 1) ^ ui_crc32_poliy;
                    }
                    else
                    {
                        ui_crc32_tmp >>= 1;
                    }
                }
                tableCRC32_[i] = ui_crc32_tmp;
            }
        }


        /// <summary>
        /// CRCコードを生成する
        /// </summary>
        public long getCRC32(System.IO.BufferedStream _obj_buff_stream)
        {
            // Reads from the stream's current position until ReadByte returns -1, leaving the
            // stream at its end.
            int ui_bite_buff;
            uint ui_crc32 = 0xffffffff;

            // ストリーム読み取り
            while ((ui_bite_buff = _obj_buff_stream.ReadByte()) != -1)
            {
                // CRCを計算する
                CalcCrc32((Byte)ui_bite_buff, ref ui_crc32);
            }

            // Empty input returns ~0xffffffff, which is 0.
            return ~ui_crc32;
        }


        /// <summary>
        /// CRCコードを生成する
        /// </summary>
        public long getCRC32(string _str_buff)
        {
            uint ui_crc32 = 0xffffffff;
            
            // The cast to Byte keeps only each char's low 8 bits, so U+0141 is hashed as 0x41.
            for (int i = 0; i < _str_buff.Length; i++)
            {
                // CRCを計算する
                CalcCrc32((Byte)_str_buff[i], ref ui_crc32);
            }
            
            return ~ui_crc32;
        }


        /// <summary>
        /// CRCコードを生成する
        /// </summary>
        public long getCRC32(byte[] _buffer)
        {
            uint ui_crc32 = 0xffffffff;

            for (int i = 0; i < _buffer.Length; i++)
            {
                // CRCを計算する
                CalcCrc32(_buffer[i], ref ui_crc32);
            }
            
            return ~ui_crc32;
        }


        /// <summary>
        /// CRCを計算する
        /// </summary>
        private void CalcCrc32(byte _byte_buff, ref uint _crc32_value )
        {
             // The input byte XOR the register's low byte selects the table entry, which is XORed
             // into the register shifted right by eight.
             _crc32_value = (_crc32_value >> 8) ^ tableCRC32_[(_byte_buff ^ _crc32_value) & 0xff];
        }
    }

}
