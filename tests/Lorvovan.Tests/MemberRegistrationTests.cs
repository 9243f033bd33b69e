using System;
using LanneBex.Etc;
using Lorvovan.Login;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The sign-up view of the Login scene (MemberRegistration), opened by Login's register button,
    /// with the country list from its country JSON.
    /// </summary>
    [Collection("Engine")]
    public class MemberRegistrationTests : IDisposable
    {
        readonly LoginTests login = new LoginTests();

        public void Dispose()
        {
            login.Dispose();
        }

        // Sign up, accept the terms, then the country page: OK does nothing until a country is
        // picked from the list; once one is, OK moves on to the account page.
        [Fact]
        public void PickingACountryMovesOnToTheAccountPage()
        {
            login.OpenLoginScene();
            login.login.ClickRegister();
            MemberRegistration register = login.login.viewRegister.GetComponent<MemberRegistration>();
            foreach (UILabel label in new[] { register.countryText, register.accountPwdText, register.accountConfirmPwdText })
                label.gameObject.AddComponent<TextLocalization>();
            Assert.True(TestScene.RunUntil(() => register.countryListGrid.GetComponentsInChildren<CountryList>().Length == 3));

            register.ButtonSingUp();
            register.ButtonPrivacyCheckBox();
            register.ButtonAccept();
            Assert.True(register.pageThree.activeSelf);
            register.ButtonSelectCountryOk();
            Assert.True(register.pageThree.activeSelf);

            register.ButtonSelectCountry();
            Assert.True(register.viewCountryList.activeSelf);
            register.countryListGrid.GetComponentsInChildren<CountryList>()[1].SelectCountry("List Right");
            Assert.False(register.viewCountryList.activeSelf);
            Assert.Equal("United Kingdom", register.countryText.text);
            register.ButtonSelectCountryOk();
            Assert.False(register.pageThree.activeSelf);
            Assert.True(register.pageFour.activeSelf);
        }
    }
}
