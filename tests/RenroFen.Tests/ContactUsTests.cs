/*
 * Tests of the Contact Us form, driven through the phone: a signed-in member finds the form filled
 * from their data.json record and sends it, and a guest is told of each empty field in turn and
 * then shown the server's refusal of a bad email.
 */
using Xunit;

namespace RenroFen.Tests
{
    public class ContactUsTests : AppTest
    {
        [Fact]
        public void ContactUsSendsTheMembersEnquiry()
        {
            SignIn();
            var member = Member(Aisyah);
            phone.Menu();
            phone.Tap("Contact Us");
            // Name, email and contact number come from the signed-in member's record, so only the
            // subject and message are typed.
            Assert.Contains($"<Name: {member["name"]}>", Screen);
            Assert.Contains($"<Email: {member["email"]}>", Screen);
            Assert.Contains($"<Contact No: {member["mobile"]}>", Screen);
            phone.Type("Subject", "My card");
            phone.Type("Message", "Where is my card?");
            phone.Tap("Send");
            Assert.Matches("Successfully Sent.*Thanks for contact us", Alert);
            phone.Tap("OK");
            Assert.Contains("web https://www.elredex.example/app/member-dashboard :", Screen);
        }

        [Fact]
        public void ContactUsNamesTheFirstEmptyFieldThenShowsTheRefusal()
        {
            phone.Tap("Continue");
            phone.Menu();
            phone.Tap("Contact Us");
            // Each round taps Send while this field and all later ones are empty, expects the
            // alert to name this field, then fills it, so the next round moves on to the next
            // field.
            foreach (var (field, name) in new[] { ("Name", "name"), ("Email", "email"), ("Contact No", "contact number"), ("Subject", "subject"), ("Message", "message") })
            {
                phone.Tap("Send");
                Assert.Contains($"Please enter {name} ", Alert);
                phone.Tap("OK");
                // The server trims each value, so this becomes "x" there, and the email field
                // holds it at the final Send.
                phone.Type(field, " x ");
            }
            phone.Tap("Send");
            // With every field filled, the server checks the email: "x" has no '@', so IndexOf
            // gives -1, which is below 1, and the answer is "Please enter a valid email", shown
            // under the app's failure title.
            Assert.Matches("Could not send email.*Please enter a valid email", Alert);
        }
    }
}
