/*
 * Checks CRC32Util against the standard CRC-32 result in its string, byte-array and stream forms,
 * checks that empty input gives zero, and checks that the string form reads only the low byte of
 * each character.
 */
using System.IO;
using System.Text;
using com.hp.btb.cee.util;
using Xunit;

namespace Tests
{
    public class Crc32UtilTests
    {
        private readonly CRC32Util crc = new CRC32Util();

        [Fact]
        public void AllThreeFormsGiveTheCheckValue()
        {
            byte[] bytes = Encoding.ASCII.GetBytes("123456789");
            // 0xCBF43926 is the well-known CRC-32 check value for the nine ASCII digits
            // "123456789", so each form must agree with it exactly.
            Assert.Equal(0xCBF43926L, crc.getCRC32("123456789"));
            Assert.Equal(0xCBF43926L, crc.getCRC32(bytes));
            using (BufferedStream stream = new BufferedStream(new MemoryStream(bytes)))
            {
                Assert.Equal(0xCBF43926L, crc.getCRC32(stream));
            }
        }

        [Fact]
        public void EmptyInputGivesZero()
        {
            Assert.Equal(0L, crc.getCRC32(""));
            Assert.Equal(0L, crc.getCRC32(new byte[0]));
            Assert.Equal(0L, crc.getCRC32(new BufferedStream(new MemoryStream())));
        }

        [Fact]
        public void StringFormTakesTheLowByteOfEachCharacter()
        {
            // U+0141 has the low byte 0x41, so it counts as "A".
            Assert.Equal(crc.getCRC32(new byte[] { 0x41 }), crc.getCRC32("\u0141"));
        }
    }
}
