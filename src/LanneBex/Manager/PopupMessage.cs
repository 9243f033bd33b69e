/*
 * Names each popup text with a fixed number that selects its row in the popup text table. The
 * numbers are written out, so moving an entry within the list does not change which text it
 * selects.
 */
namespace LanneBex.Manager
{
    /// <summary>
    /// Popup texts. The value is the text's id in PopupManager's table: row value + 1 of
    /// src/Resources/Common/PopupMessage.bytes (row 0 is the header).
    /// </summary>
    public enum PopupMessage
    {
        WouldQuit = 0,
        ComingSoon = 1,
        ServerConnectFail = 2,
        /// <summary>
        /// Example of the row rule: ServerConnectFail is 2, so its text is in row 3. Row 0 is the
        /// header, and rows 1 and 2 hold WouldQuit and ComingSoon.
        /// </summary>
        ServerDisconnected = 3,
        ClientVersion_Different = 4,
        AppUpdate = 5,
        AlreadyLogin = 6,
        OutInDuplicateLogin = 7,
        AccountOrPasswordIsNotValid = 8,
        LoginSkipMessage = 9,
        PleaseLogin = 10,
        PleaseNickname = 11,
        AlreadyNickname = 12,
        NicknameNotavailable = 13,
        Create_Fail = 14,
        AccountRegisterComplete = 15,
        InvalidPassword = 16,
        CheckPasswordAgain = 17,
        Password_ResetCompleted = 18,
        Please_Retry = 19,
        PleasePairing = 20,
        AlreadyPairing = 21,
        Pairing_Fail = 22,
        Reconnect_Pairing = 23,
        NoSearchLanneBex = 24,
        DisconnectLorvovan = 25,
        WouldDisconnectLorvovan = 26,
        ChangeFlightMode = 27,
        CantUseBattleInDrive = 28,
        CantUseBattleInFPV = 29,
        NotInService = 30,
        Not_allowed = 31,
        YouCannotUse = 32,
        WouldBuyItem = 33,
        WouldBuyGold = 34,
        BuySuccess = 35,
        BuyFail = 36,
        FailedToGetProduct = 37,
        PopupMessage_NONE = 38,
    }
}
