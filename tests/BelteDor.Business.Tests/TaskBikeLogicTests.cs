using BelteDor.Business.Master;
using BelteDor.DataAccess;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class TaskBikeLogicTests
    {
        [Theory]
        [InlineData("1กข 1234", "1กข", " 1234")]
        [InlineData("1234", "", "1234")]
        [InlineData(null, "", "")]
        public void SplitCarRegisSplitsAfterTheLastThaiConsonant(string plate, string front, string back)
        {
            var parts = new TaskBikeLogic((MyContext)null).SplitCarRegisToCarRegisFrontAndCarRegisBack(plate);

            Assert.Equal(new[] { front, back }, parts);
        }
    }
}
