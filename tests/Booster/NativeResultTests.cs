using MelraZo.Services.Booster;
using Xunit;

namespace MelraZo.Tests.Booster
{
    /// <summary>
    /// The codes the native booster libraries return, as the services read them.
    /// </summary>
    public class NativeResultTests
    {
        [Theory]
        [InlineData(0, NativeOperateResult.Success)]
        [InlineData(2, NativeOperateResult.Unknown)]
        [InlineData(3, NativeOperateResult.Busy)]
        [InlineData(5, NativeOperateResult.True)]
        [InlineData(6, NativeOperateResult.False)]
        [InlineData(12, NativeOperateResult.InvalidDir)]
        [InlineData(17, NativeOperateResult.ErrorInvalidFileFormat)]
        [InlineData(20, NativeOperateResult.BufferTooSmall)]
        [InlineData(30, NativeOperateResult.GameAlreadyAdded)]
        [InlineData(91, NativeOperateResult.CrypteNotFind)]
        public void StatusCodes_MapToTheirResults(int code, NativeOperateResult expected)
        {
            Assert.Equal(expected, UtilityHelper.ConvertToStatusCode(code));
        }

        [Fact]
        public void AnUnknownCode_IsKeptAsItsNumber()
        {
            Assert.Equal(99, (int)UtilityHelper.ConvertToStatusCode(99));
        }

        [Fact]
        public void BoostStates_Combine()
        {
            Assert.Equal(NativeBoostState.Normal | NativeBoostState.Boosted, UtilityHelper.ConvertToBoostState(3));
        }
    }
}
