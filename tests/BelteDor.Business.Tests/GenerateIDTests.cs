/*
 * Tests GenerateID.GetNewID against Running counter rows that each test adds under a random type
 * number, so every test owns its counter. The tests check that the tokens in the format are
 * filled, that the number is zero-padded to LengthNumber, that the counter is saved advanced, that
 * date tokens stay literal when IsYear is false, and that a caller blocked behind another open
 * transaction receives the next number.
 */
using System;
using System.Linq;
using System.Threading;
using BelteDor.Business.Utility;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class GenerateIDTests
    {
        /// <summary>
        /// The type is drawn from 1000 up to 1000999 so it will not hit an existing counter. With
        /// the defaults (counter 41, five digits), the next id ends in 00042.
        /// </summary>
        private static int AddRunning(string format, bool isYear, int runningNo = 41, int lengthNumber = 5, string prefix = "P")
        {
            var type = 1000 + new Random().Next(1000000);
            var repo = new Repository<Running>(new MyContext());
            repo.Add(new Running { Running_type = type, Running_format = format, Prefix = prefix, RunningNo = runningNo, LengthNumber = lengthNumber, IsYear = isYear, IsActive = true, UpdateDate = DateTime.Now });
            repo.SaveChanges();
            return type;
        }

        [Fact]
        public void NewIdFillsEveryTokenPadsTheNumberAndAdvancesTheCounter()
        {
            var type = AddRunning("[P]-[C]-[T]-[YY]-[YYYY][MM][DD]-[N]", true);

            var id = new GenerateID(new MyContext()).GetNewID(type, "CO", "NA");

            // Worked example: 41 + 1 = 42, padded to five digits gives 00042; [P] becomes "P", [C]
            // becomes "CO", [T] becomes "NA", and each date token becomes today's value.
            Assert.Equal("P-CO-NA-" + DateTime.Now.ToString("yy") + "-" + DateTime.Now.ToString("yyyyMMdd") + "-00042", id);
            Assert.Equal(42, new MyContext().Set<Running>().Single(r => r.Running_type == type).RunningNo);
        }

        [Fact]
        public void DateTokensStayWithoutIsYearANullPrefixIsDroppedAndALongNumberIsNotCut()
        {
            var type = AddRunning("[P][T][YYYY][N]", false, 12345, 2, null);

            // Because the prefix is null, [P] yields nothing. Because IsYear is false, [YYYY]
            // stays as written. The number 12345 + 1 = 12346 keeps all five digits even though
            // LengthNumber is 2.
            Assert.Equal("ISP[YYYY]12346", new GenerateID(new MyContext()).GetNewID(type, "", "ISP"));
        }

        [Fact]
        public void ACallerThatReadsWhileAnotherTransactionHoldsTheCounterGetsTheNextNumber()
        {
            var type = AddRunning("[N]", false);
            var first = new MyContext();
            var transaction = first.Database.BeginTransaction();
            var firstId = new GenerateID(first).GetNewID(type);

            string secondId = null;
            // The second caller uses its own context, so it has to wait for the first
            // transaction's lock on the counter.
            var second = new Thread(() => secondId = new GenerateID(new MyContext()).GetNewID(type));
            second.Start();
            // The sleep gives the second thread time to reach the counter before the commit; the
            // test then expects 00042 for the first caller and 00043 for the second.
            Thread.Sleep(500);
            transaction.Commit();
            second.Join();

            Assert.Equal(new[] { "00042", "00043" }, new[] { firstId, secondId });
        }

        [Fact]
        public void NoActiveCounterGivesAnEmptyId()
        {
            // No Running row has type -1, so there is no active counter to read.
            Assert.Equal("", new GenerateID(new MyContext()).GetNewID(-1));
        }
    }
}
