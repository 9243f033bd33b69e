using System;
using System.IO;
using System.Threading;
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
        const string Email = "pilot@example.com";

        readonly WebServer server = new WebServer();
        readonly string dataFolder = Path.Combine(Path.GetTempPath(), "lorvovan-web-" + Guid.NewGuid().ToString("N"));

        public WebTests()
        {
            Directory.CreateDirectory(dataFolder);
            StateTests.StartApp(dataFolder);
            EngineHost.HostMap["203.0.113.10"] = "127.0.0.1:" + server.Port;
        }

        public void Dispose()
        {
            server.Dispose();
            EngineHost.Reset();
            Directory.Delete(dataFolder, true);
        }

        static T Part<T>(Transform parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            return go.AddComponent<T>();
        }

        static bool RunUntil(Func<bool> done)
        {
            return EngineHost.RunUntil(() =>
            {
                Thread.Sleep(1);
                return done();
            }, 3000);
        }

        // The sign-up view with what its scene gives it, run until its text table is on the labels.
        static ViewRegister OpenRegister()
        {
            ViewRegister view = new GameObject("View Register").AddComponent<ViewRegister>();
            Transform t = view.transform;
            view.labelButtonVerification = Part<UILabel>(t, "Label Verification Button");
            view.labelButtonCreate = Part<UILabel>(t, "Label Create Button");
            view.labelButtonCancel = Part<UILabel>(t, "Label Cancel Button");
            view.btnVerification = Part<UIButton>(t, "Button Verification");
            view.btnCreate = Part<UIButton>(t, "Button Create");
            view.labelMessage = Part<UILabel>(t, "Label Message");
            view.inputID = Part<UIInput>(t, "Input ID");
            view.inputPassword = Part<UIInput>(t, "Input Password");
            view.inputPasswordAgain = Part<UIInput>(t, "Input Password Again");
            view.inputVerification = Part<UIInput>(t, "Input Verification");
            view.labalID = Part<UILabel>(t, "Label ID");
            view.labelPassword = Part<UILabel>(t, "Label Password");
            view.labelPasswordAgain = Part<UILabel>(t, "Label Password Again");
            view.labelVerification = Part<UILabel>(t, "Label Verification");
            view.labelVerificationTitle = Part<UILabel>(t, "Label Verification Title");
            Assert.True(RunUntil(() => view.labelMessage.text.Length > 0));
            return view;
        }

        // E-mail typed, code requested; the code the server mailed comes back from the mailbox.
        string RequestCode(ViewRegister view)
        {
            view.PressEmail();
            view.inputID.value = Email;
            Assert.True(view.btnVerification.isEnabled);
            view.ButtonVerification();
            Assert.True(RunUntil(() => view.btnCreate.isEnabled));
            Assert.Equal("A code was sent to your e-mail.", view.labelMessage.text);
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
            Assert.False(view.btnCreate.isEnabled);
        }

        [Fact]
        public void SignUpWithTheMailedCodeCreatesTheAccount()
        {
            ViewRegister view = OpenRegister();
            string code = RequestCode(view);
            Assert.NotNull(code);

            TypeAndCreate(view, "wings123", code);
            Assert.True(RunUntil(() => view.labelMessage.text == "Your account was created."));

            Assert.Equal("wings123", server.PasswordOf(Email));
            Assert.False(view.btnVerification.isEnabled);
            Assert.False(view.btnCreate.isEnabled);
            Assert.Equal("Close", view.labelButtonCancel.text);
        }

        [Fact]
        public void AWrongCodeIsRefusedAndTheScreenSaysSo()
        {
            ViewRegister view = OpenRegister();
            string code = RequestCode(view);

            TypeAndCreate(view, "wings123", code == "123456" ? "654321" : "123456");
            Assert.True(RunUntil(() => view.btnCreate.isEnabled));

            Assert.Equal("Wrong code.", view.labelMessage.text);
            Assert.Null(server.PasswordOf(Email));
        }

        [Fact]
        public void ResetWithTheMailedCodeSetsTheNewPassword()
        {
            server.AddAccount(Email, "wings123", "us");
            ViewResetPassword view = new GameObject("View Reset Password").AddComponent<ViewResetPassword>();
            Transform t = view.transform;
            view.labelTitle = Part<UILabel>(t, "Label Title");
            view.labelInformation = Part<UILabel>(t, "Label Information");
            view.labelHelp = Part<UILabel>(t, "Label Help");
            view.btnSend = Part<UIButton>(t, "Button Send");
            view.btnDone = Part<UIButton>(t, "Button Done");
            view.labelSend = Part<UILabel>(t, "Label Send");
            view.labelDone = Part<UILabel>(t, "Label Done");
            view.labelEmail = Part<UILabel>(t, "Label Email");
            view.inputEmail = Part<UIInput>(t, "Input Email");
            view.spriteInput = new GameObject("Sprite Input");
            view.spriteInput.transform.parent = t;
            EngineHost.RunFrames(2);

            // One input field for the three steps: e-mail, then the mailed code, then the new password.
            foreach (string typed in new[] { Email, null, "rotor456" })
            {
                Assert.True(view.btnSend.gameObject.activeSelf);
                view.PressInputField();
                view.inputEmail.value = typed ?? server.CodeMailedTo(Email);
                view.ButtonSend();
                Assert.False(view.btnSend.gameObject.activeSelf);
                Assert.True(RunUntil(() => view.btnDone.gameObject.activeSelf));
            }

            Assert.Equal("Password reset complete.", view.labelHelp.text);
            Assert.False(view.btnSend.gameObject.activeSelf);
            Assert.Equal("rotor456", server.PasswordOf(Email));
        }
    }
}
