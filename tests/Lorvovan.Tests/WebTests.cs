/*
 * Drives the sign-up and password-reset views from start to finish against a local WebServer, then
 * checks both the screen and the account the server stored. xUnit creates a new instance of the
 * class for each test. The constructor gives each instance its own temp data folder, starts the
 * app there and points the app's web host address at the server's port. Dispose undoes each of
 * those steps. For sign-up, RequestCode must run before TypeAndCreate, because the code only
 * exists in the server's mailbox after the request is sent.
 */
using System;
using System.IO;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Web sign-up (ViewRegister) and password reset (ViewResetPassword) over WWW against the web
    /// server stand-in: the user fills the inputs, presses the buttons and types the code the server mailed.
    /// </summary>
    [Collection("Engine")]
    public class WebTests : IDisposable
    {
        /// <summary>
        /// The one address used for typing, for the mailbox lookup and for the password checks on
        /// the server.
        /// </summary>
        const string Email = "pilot@example.com";

        readonly WebServer server = new WebServer();
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance gets a
        /// separate folder and no data is shared between tests.
        /// </summary>
        readonly string dataFolder = Path.Combine(Path.GetTempPath(), "lorvovan-web-" + Guid.NewGuid().ToString("N"));

        public WebTests()
        {
            // The folder has to exist before StartApp is pointed at it.
            Directory.CreateDirectory(dataFolder);
            StateTests.StartApp(dataFolder);
            // Maps the address the app calls to the local server's port, so the views' WWW
            // requests reach this server.
            EngineHost.HostMap["203.0.113.10"] = "127.0.0.1:" + server.Port;
        }

        public void Dispose()
        {
            // The server is shut down first, then the host map is reset, then the folder and
            // everything in it is deleted.
            server.Dispose();
            EngineHost.Reset();
            Directory.Delete(dataFolder, true);
        }

        // The sign-up view with what its scene gives it, run until its text table is on the labels.
        static ViewRegister OpenRegister()
        {
            ViewRegister view = new GameObject("View Register").AddComponent<ViewRegister>();
            GameObject t = view.gameObject;
            view.labelButtonVerification = TestScene.Child(t, "Label Verification Button").AddComponent<UILabel>();
            view.labelButtonCreate = TestScene.Child(t, "Label Create Button").AddComponent<UILabel>();
            view.labelButtonCancel = TestScene.Child(t, "Label Cancel Button").AddComponent<UILabel>();
            view.btnVerification = TestScene.Child(t, "Button Verification").AddComponent<UIButton>();
            view.btnCreate = TestScene.Child(t, "Button Create").AddComponent<UIButton>();
            view.labelMessage = TestScene.Child(t, "Label Message").AddComponent<UILabel>();
            view.inputID = TestScene.Child(t, "Input ID").AddComponent<UIInput>();
            view.inputPassword = TestScene.Child(t, "Input Password").AddComponent<UIInput>();
            view.inputPasswordAgain = TestScene.Child(t, "Input Password Again").AddComponent<UIInput>();
            view.inputVerification = TestScene.Child(t, "Input Verification").AddComponent<UIInput>();
            view.labalID = TestScene.Child(t, "Label ID").AddComponent<UILabel>();
            view.labelPassword = TestScene.Child(t, "Label Password").AddComponent<UILabel>();
            view.labelPasswordAgain = TestScene.Child(t, "Label Password Again").AddComponent<UILabel>();
            view.labelVerification = TestScene.Child(t, "Label Verification").AddComponent<UILabel>();
            view.labelVerificationTitle = TestScene.Child(t, "Label Verification Title").AddComponent<UILabel>();
            // A non-empty message label is the sign that the view has applied its text. If
            // RunUntil gives up, the test fails here rather than later on empty labels.
            Assert.True(TestScene.RunUntil(() => view.labelMessage.text.Length > 0));
            return view;
        }

        // E-mail typed, code requested; the code the server mailed comes back from the mailbox.
        string RequestCode(ViewRegister view)
        {
            // Each field is pressed before its value is set, as a user would focus it. Once an
            // address is typed, the Verification button must be usable.
            view.PressEmail();
            view.inputID.value = Email;
            Assert.True(view.btnVerification.isEnabled);
            view.ButtonVerification();
            // The Create button becoming enabled is how the test knows the server answered the
            // code request.
            Assert.True(TestScene.RunUntil(() => view.btnCreate.isEnabled));
            Assert.Equal("A code was sent to your e-mail.", view.labelMessage.text);
            // This is null if nothing was mailed, which is why the first test asserts NotNull.
            return server.CodeMailedTo(Email);
        }

        void TypeAndCreate(ViewRegister view, string password, string code)
        {
            view.PressPassword();
            view.inputPassword.value = password;
            view.PressPasswordAgain();
            view.inputPasswordAgain.value = password;
            view.PressVerificationCode();
            view.inputVerification.value = code;
            view.ButtonCreate();
            // Create is disabled as soon as it is pressed, while the request is pending. Callers
            // then wait for the outcome.
            Assert.False(view.btnCreate.isEnabled);
        }

        [Fact]
        public void SignUpWithTheMailedCodeCreatesTheAccount()
        {
            ViewRegister view = OpenRegister();
            string code = RequestCode(view);
            Assert.NotNull(code);

            TypeAndCreate(view, "wings123", code);
            Assert.True(TestScene.RunUntil(() => view.labelMessage.text == "Your account was created."));

            Assert.Equal("wings123", server.PasswordOf(Email));
            // After a successful sign-up both buttons stay disabled, and only the relabelled
            // Cancel button remains.
            Assert.False(view.btnVerification.isEnabled);
            Assert.False(view.btnCreate.isEnabled);
            Assert.Equal("Close", view.labelButtonCancel.text);
        }

        [Fact]
        public void AWrongCodeIsRefusedAndTheScreenSaysSo()
        {
            ViewRegister view = OpenRegister();
            string code = RequestCode(view);

            // Picks a six-digit code that cannot match the mailed one. If the server sent 123456,
            // the test types 654321, otherwise it types 123456.
            TypeAndCreate(view, "wings123", code == "123456" ? "654321" : "123456");
            // The Create button coming back on after a refusal lets the user try again.
            Assert.True(TestScene.RunUntil(() => view.btnCreate.isEnabled));

            Assert.Equal("Wrong code.", view.labelMessage.text);
            // A null password means no account was created for the address.
            Assert.Null(server.PasswordOf(Email));
        }

        [Fact]
        public void ResetWithTheMailedCodeSetsTheNewPassword()
        {
            server.AddAccount(Email, "wings123", "us");
            ViewResetPassword view = new GameObject("View Reset Password").AddComponent<ViewResetPassword>();
            GameObject t = view.gameObject;
            view.labelTitle = TestScene.Child(t, "Label Title").AddComponent<UILabel>();
            view.labelInformation = TestScene.Child(t, "Label Information").AddComponent<UILabel>();
            view.labelHelp = TestScene.Child(t, "Label Help").AddComponent<UILabel>();
            view.btnSend = TestScene.Child(t, "Button Send").AddComponent<UIButton>();
            view.btnDone = TestScene.Child(t, "Button Done").AddComponent<UIButton>();
            view.labelSend = TestScene.Child(t, "Label Send").AddComponent<UILabel>();
            view.labelDone = TestScene.Child(t, "Label Done").AddComponent<UILabel>();
            view.labelEmail = TestScene.Child(t, "Label Email").AddComponent<UILabel>();
            view.inputEmail = TestScene.Child(t, "Input Email").AddComponent<UIInput>();
            view.spriteInput = TestScene.Child(t, "Sprite Input");
            // Lets two frames run so the view's startup code runs before the first press.
            EngineHost.RunFrames(2);

            // One input field for the three steps: e-mail, then the mailed code, then the new password.
            foreach (string typed in new[] { Email, null, "rotor456" })
            {
                // In every step the Send button must be showing before the press and hidden right
                // after it. Done appears once the server has replied.
                Assert.True(view.btnSend.gameObject.activeSelf);
                view.PressInputField();
                // The null entry is replaced only at this point, because the code exists only
                // after the first step has been sent.
                view.inputEmail.value = typed ?? server.CodeMailedTo(Email);
                view.ButtonSend();
                Assert.False(view.btnSend.gameObject.activeSelf);
                Assert.True(TestScene.RunUntil(() => view.btnDone.gameObject.activeSelf));
            }

            Assert.Equal("Password reset complete.", view.labelInformation.text);
            Assert.False(view.btnSend.gameObject.activeSelf);
            // The new password reached the server, replacing the one the account was created with.
            Assert.Equal("rotor456", server.PasswordOf(Email));
        }
    }
}
