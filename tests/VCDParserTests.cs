/*
 * Runs the VCD parser over a fixed header declaring clk and en as one-bit wires and data as a
 * two-bit wire, followed by each test's value changes, and checks the per-time values stored in
 * each Signal. Parse writes the text to a temp file and calls Tokenize, Parse and FlattenSignals
 * in that order. A last test covers MyUtil.GetBitsFromBitString.
 */
using System.IO;
using Xunit;

namespace ZalnoRia.CPROVER_Plugin.Tests
{
    public class VCDParserTests
    {
        /// <summary>
        /// The identifiers are !, " and #, so 1! sets clk and b10 # sets data.
        /// </summary>
        const string Header =
            "$scope module top $end\n" +
            "$var wire 1 ! clk $end\n" +
            "$var wire 1 \" en $end\n" +
            "$var wire 2 # data $end\n" +
            "$upscope $end\n" +
            "$enddefinitions $end\n";

        static VCDParser Parse(string changes)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Header + changes);
            VCDParser parser = new VCDParser(file);
            parser.Tokenize();
            parser.Parse();
            parser.FlattenSignals();
            return parser;
        }

        [Fact]
        public void DumpGivesEachSignalPartItsValueAtEachTime()
        {
            VCDParser parser = Parse("#0\n0!\n1\"\nb10 #\n#5\n1!\nb01 #\n");

            // Flattening splits data into data::0 and data::1 and keeps the declaration order.
            Assert.Equal(new[] { "clk", "en", "data::0", "data::1" }, parser.Flat_Signals.Keys);
            Assert.Equal(5, parser.global_last_time_stamp);
            Signal clk = parser.Flat_Signals["clk"], bit0 = parser.Flat_Signals["data::0"], bit1 = parser.Flat_Signals["data::1"];
            Assert.Equal(0, clk.values[0]);
            Assert.Equal(1, clk.values[5]);
            Assert.Equal(1, parser.Flat_Signals["en"].values[0]);
            // b10 gives data::0 the value 1 and data::1 the value 0, so part 0 takes the first
            // character of the bit string.
            Assert.Equal(1, bit0.values[0]);
            Assert.Equal(0, bit0.values[5]);
            Assert.Equal(0, bit1.values[0]);
            Assert.Equal(1, bit1.values[5]);
        }

        [Fact]
        public void VectorGoesToAOneBitSignalItselfAndIsPaddedWithZerosToTheParts()
        {
            VCDParser parser = Parse("#3\nb1 !\nb1 #\n#4\nb11 #\n");

            Signal data = parser.Signals["data"];
            Assert.Equal(1, parser.Signals["clk"].values[3]);
            Assert.False(data.values.ContainsKey(3));
            Assert.False(data.values.ContainsKey(4));
            // b1 for the two-bit data is padded to 01, giving part 0 the value 0 and part 1 the
            // value 1, while the vector itself stores no value at that time.
            Assert.Equal(0, data.signals[0].values[3]);
            Assert.Equal(1, data.signals[1].values[3]);
            Assert.Equal(1, data.signals[0].values[4]);
            Assert.Equal(1, data.signals[1].values[4]);
        }

        [Fact]
        public void VectorNotStartingWithABitIsDropped()
        {
            VCDParser parser = Parse("#2\nbx1 #\n1!\n");

            Assert.False(parser.Signals["data"].signals[1].values.ContainsKey(2));
            Assert.Equal(1, parser.Signals["clk"].values[2]);
        }

        [Fact]
        public void BitStringOfOtherCharactersIsNull()
        {
            Assert.Equal(new[] { 1, 0, 1 }, MyUtil.GetBitsFromBitString("101"));
            Assert.Null(MyUtil.GetBitsFromBitString("10x"));
        }
    }
}
