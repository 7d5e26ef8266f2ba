/*
 * Tests of the member inbox against data.json. They cover the list and its order, opening a
 * message, cancelling and confirming a delete, and a message that can't be deleted. They also
 * check that the popup shows at start until closed, and the unread count on the Inbox toolbar
 * item, with or without a Rewards item beside it.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xunit;

namespace RenroFen.Tests
{
    public class InboxTests : AppTest
    {
        /// <summary>
        /// Mirrors the server's listing: a message without a type counts as inbox, and the newest
        /// created_at comes first by plain string order.
        /// </summary>
        static JsonObject[] Messages(string type) => Data["messages"].AsArray().Select(m => m.AsObject())
            .Where(m => (int)m["member"] == (int)Member(Aisyah)["id"] && ((string)m["type"] ?? "inbox") == type)
            .OrderByDescending(m => (string)m["created_at"]).ToArray();

        static string Row(JsonObject message) => $"- {message["title"]} | {message["created_at"]}";

        [Fact]
        public void InboxListsOpensAndDeletesMessages()
        {
            SignIn();
            phone.Tap("Inbox");
            var inbox = Messages("inbox");
            Assert.Equal(inbox.Select(Row), Rows);
            // A missing allow_delete counts as deletable, since the server's MessageJson defaults
            // it to true.
            var message = inbox.First(m => (bool?)m["allow_delete"] != false);
            phone.Tap((string)message["title"]);
            // The page text is expected to be the content with every tag removed by a non-greedy
            // match.
            Assert.Contains($"web (html) : {Regex.Replace((string)message["content"], "<.*?>", "")}", Screen);
            phone.Tap("Delete");
            phone.Tap("Cancel");
            Assert.Contains($"== {message["title"]} ==", Screen);
            phone.Tap("Delete");
            // Cancel left the message open; Confirm deletes it and returns to the list without it.
            phone.Tap("Confirm");
            Assert.Equal(inbox.Where(m => m != message).Select(Row), Rows);
            // Needs a message with allow_delete false; its page shows no Delete on the toolbar
            // line.
            phone.Tap((string)inbox.First(m => (bool?)m["allow_delete"] == false)["title"]);
            Assert.DoesNotContain("Delete", Lines[0]);
        }

        [Fact]
        public void PopupNotificationsShowAtStartUntilClosed()
        {
            SignIn();
            // The popup shows only at start, so the app is relaunched after signing in; Single
            // needs exactly one unread popup in the data.
            Relaunch();
            var popup = (string)Messages("popup").Single(m => !(bool)m["is_read"])["title"];
            Assert.Contains($"*{popup}*", Screen);
            phone.Tap("Close");
            Assert.DoesNotContain(popup, Screen);
            // The server's Popup Visual filter leaves out read messages, so the popup's absence
            // after relaunch shows that closing it marked it read.
            Relaunch();
            Assert.DoesNotContain(popup, Screen);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UnreadBadgeSitsOnInboxWithOrWithoutRewards(bool rewards)
        {
            SignIn();
            var home = (HomePage)phone.CurrentPage;
            // Whether Rewards shows depends on the date, so the item is added or removed here to
            // test both cases on any day.
            phone.Run(() =>
            {
                var item = home.ToolbarItems.FirstOrDefault(i => i.Text == "Rewards");
                if (rewards && item == null)
                    home.ToolbarItems.Add(new ToolbarItem { Text = "Rewards", Priority = 0 });
                if (!rewards && item != null)
                    home.ToolbarItems.Remove(item);
            });
            phone.Tap("Inbox");
            var unread = Messages("inbox").Where(m => !(bool)m["is_read"]).ToArray();
            phone.Tap((string)unread[0]["title"]);
            phone.Back();
            // Reading one unread message lowers the count by one: with 3 unread, the top line
            // shows Inbox (2).
            Assert.Contains($"Inbox ({unread.Length - 1})", Lines[0]);
        }
    }
}
