/*
 * Checks two mappings of the user library that reach no database. One turns segment codes into
 * mapped segment ids, giving "0" for a code the map lacks. The other turns integer product masks
 * into lists of product codes, one entry for each set bit.
 */
using System.Collections.Generic;
using LORVETRO.UserBL;
using Xunit;

namespace UserBL.Tests
{
    /// <summary>
    /// Jobs that need no server.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void ConvertToMappedSegmentId_MapsListedCodesAndFallsBackForUnknown()
        {
            Assert.Equal("1", Common.ConvertToMappedSegmentId("1"));
            Assert.Equal("8", Common.ConvertToMappedSegmentId("3"));
            Assert.Equal("0", Common.ConvertToMappedSegmentId("99"));
            Assert.Equal("0", Common.ConvertToMappedSegmentId("x"));
        }

        [Fact]
        public void ProductMasks_GiveOneProductPerBit()
        {
            // The mask 2 | 8 = 10 has two bits set, so two codes come back, in ascending order.
            Assert.Equal(new List<string> { "2", "5" }, User.GetProductsAllowed(2 | 8));
            Assert.Equal(new List<string> { "2", "3", "7" }, User.GetConfiguredProductsAllowed(2 | 4 | 8, false, false));
        }
    }
}
