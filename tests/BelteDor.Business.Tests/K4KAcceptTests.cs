/*
 * Tests the two-party K4K accept flow through the K4K helpers. In each party array, [0] is the
 * account id and [2] the token. After one side accepts, no task is found for that token yet. After
 * both accept, each side has its own task carrying a "K4K-" notice, the two tasks point at each
 * other's tokens, each task has a single process log, and each insurer address receives two mails.
 * A repeat acceptance answers with the existing task, an aged token gets "408", and an unknown
 * token gets "404".
 */
using System;
using System.Linq;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using Xunit;

namespace BelteDor.Business.Tests
{
    // Task ids come from one counter that two callers at once can read alike (GenerateID), so the
    // tests run one at a time (TestData.cs).
    public class K4KAcceptTests
    {
        [Fact]
        public void BothAcceptingMakesTwoTasksWithNoticesAndMailsTheInsurer()
        {
            var emails = new[] { TestData.Unique("k4k-") + "@ins.test", TestData.Unique("k4k-") + "@ins.test" };
            var pair = K4K.Pair(K4K.Insurer(emails), false);
            var a = pair[0];
            var b = pair[1];

            var first = K4K.Accept(a);
            Assert.True(first.StatusCode == "200", first.SystemErrorMessage);
            // Only one side has accepted at this point, so looking up a task by that side's token
            // still answers "404".
            Assert.Equal("404", K4K.Logic().GetTaskByOwnerTokenId(a[2]).StatusCode);
            var second = K4K.Accept(b);
            Assert.True(second.StatusCode == "200", second.SystemErrorMessage);

            foreach (var party in pair)
            {
                var taskId = K4K.TaskOf(party);
                var detail = K4K.Logic().GetTaskK4KDetail(party[0], taskId);
                Assert.True(detail.StatusCode == "200", detail.SystemErrorMessage);
                Assert.StartsWith("K4K-", detail.Result.NoticeCode);
                Assert.Equal(party[2], detail.Result.CarOwner.TokenId);
                // Each task's CarParties must hold the token of the other side of the pair.
                Assert.Equal((party == a ? b : a)[2], detail.Result.CarParties.TokenId);
                // The task's only process log entry is 1009.
                Assert.Equal(new[] { 1009 }, new MyContext().Set<TaskProcessLog>().Where(l => l.TaskId == taskId).Select(l => l.TaskProcessId).ToArray());
            }
            // Both addresses set on the insurer receive two messages each.
            Assert.All(emails, e => Assert.Equal(2, Mailbox.MessagesTo(e).Length));
        }

        [Fact]
        public void AcceptingAgainAnswersTheTaskAndAnOldOrUnknownTokenIsRefused()
        {
            var a = K4K.Pair(K4K.Insurer(TestData.Unique("k4k-") + "@ins.test"), true)[0];

            // The first party had already accepted, so accepting again returns the task it already
            // has.
            Assert.Equal(K4K.TaskOf(a), K4K.Accept(a).Result.TaskId);
            var late = K4K.Party(K4K.Spot());
            // The token is aged by 61 through K4K.Age, and the accept is then refused with "408".
            K4K.Age(late[2], 61);
            Assert.Equal("408", K4K.Accept(late).StatusCode);
            // A random Guid matches no token, so the accept answers "404".
            Assert.Equal("404", K4K.Accept(new[] { late[0], "", Guid.NewGuid().ToString() }).StatusCode);
        }
    }
}
