/*
 * Signs in from Settings against the simulated cloud's accounts.json and checks the documents the
 * app writes. SignInPage opens the page, and CreateAccount and LogIn fill in its forms. LoggedIn
 * puts an account in the cloud, logs in with it and returns to Settings. TypeShownPin copies the
 * PIN from Twitter's authorize page into the PIN entry. The tests cover account creation and its
 * refusals, Facebook and Twitter links, and later edits and uploads going to the signed-in
 * account.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace torvemex.Tests
{
    /// <summary>Sign-in from the Settings account icons: the sign-in page (bl), Facebook (fb), Twitter (tw).</summary>
    public class SignInTests : PhoneTest
    {
        /// <summary>
        /// The file is read again on each use, so every assert sees the current store. The read
        /// fails if the file does not exist yet, which is why the password test checks for it
        /// first.
        /// </summary>
        string Cloud => File.ReadAllText(Path.Combine(Data, "cloud", "accounts.json"));

        void SignInPage()
        {
            Settings();
            Act("tap bl");
            // Seeing the create-account button confirms that the sign-in page is open.
            See("[Torvemexアカウント作成]");
        }

        void CreateAccount(string email)
        {
            Act("tap Torvemexアカウント作成");
            Act("type EntryEmail " + email);
            Act("type EntryPW secret");
            Act("type EntryUserName Hanako");
            Act("tap アカウント作成");
        }

        void LogIn(string password)
        {
            Act("tap TORVEMEXでログイン");
            Act("type EntryEmail hanako@example.com");
            Act("type EntryPW " + password);
            Act("tap ログイン");
        }

        /// <summary>Signed in with a Torvemex account from the sign-in page, back on Settings.</summary>
        void LoggedIn()
        {
            Account("hanako@example.com", "secret", "Hanako");
            SignInPage();
            LogIn("secret");
            See("! ログイン成功");
            Act("choose OK");
            See("== settingPage");
        }

        /// <summary>The PIN that Twitter's authorize page shows, typed into the PIN entry.</summary>
        void TypeShownPin()
        {
            // See returns the screen text, and group 1 holds the digits after "PIN in the app: ".
            var pin = Regex.Match(See("enter this PIN in the app: "), @"PIN in the app: (\d+)").Groups[1].Value;
            // The authorize dialog is closed with 確認 before the PIN is typed.
            Act("choose 確認");
            Act("type PIN " + pin);
        }

        [Fact]
        public void NewAccountIsKeptInTheCloudAndTheSignInPageCloses()
        {
            SignInPage();
            CreateAccount("hanako@example.com");
            See("== settingPage");
            // The new account is stored under the key emailadress, spelled as it stands.
            Assert.Contains("\"emailadress\":\"hanako@example.com\"", Cloud);
        }

        [Fact]
        public void AnEmailAlreadyRegisteredIsRefused()
        {
            Account("hanako@example.com", "pw", "Hanako");
            SignInPage();
            CreateAccount("hanako@example.com");
            See("! アカウント登録済み");
            // A single match means the refused attempt did not add a second record.
            Assert.Single(Regex.Matches(Cloud, "hanako@example.com"));
        }

        [Fact]
        public void ANewAccountWithoutAPasswordIsRefused()
        {
            SignInPage();
            Act("tap Torvemexアカウント作成");
            Act("type EntryEmail hanako@example.com");
            Act("tap アカウント作成");
            See("! アカウント登録失敗しました");
            // accounts.json may not exist after a refusal, so a missing file counts as an empty
            // store.
            Assert.DoesNotContain("hanako@example.com", File.Exists(Path.Combine(Data, "cloud", "accounts.json")) ? Cloud : "");
        }

        [Fact]
        public void TorvemexLogInStoresTheUserAndReturnsToSettings()
        {
            LoggedIn();
            // UserId 1 is the only account here. In the last test, the account put in first takes
            // 1 and this one gets 2.
            Assert.Contains("\"UserId\":\"1\",\"UserName\":\"Hanako\"", File.ReadAllText(Docs("USER")));
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            Account("hanako@example.com", "secret", "Hanako");
            SignInPage();
            LogIn("wrong");
            See("! ログイン失敗: メールアドレス、パスワードを確認してください。");
            // A failed login writes no USER document.
            Assert.False(File.Exists(Docs("USER")));
        }

        [Fact]
        public void FacebookLogInSignsInOnFacebooksPageAndLogsIntoTheCloud()
        {
            SignInPage();
            Act("tap Facebookでログイン");
            See("Facebook: log in to continue");
            Act("signin");
            See("! ログイン成功");
            Assert.Contains("\"snstype\":\"fb\"", Cloud);
            // The fb document's Accesstoken is no longer a single space once the login has stored
            // a token.
            Assert.DoesNotContain("\"Accesstoken\":\" \"", File.ReadAllText(Docs("fb")));
            // The user icon is fetched after the Facebook login.
            Wait(() => File.Exists(Docs("USER_ICON")));
            Act("choose OK");
            See("== settingPage");
            Assert.Contains("\"UserName\":\"Facebook User\"", File.ReadAllText(Docs("USER")));
        }

        [Fact]
        public void TwitterLogInTakesThePinThatTheAuthorizePageShows()
        {
            SignInPage();
            Act("tap Twitterでログイン");
            TypeShownPin();
            See("! ログイン成功");
            Assert.Contains("\"snstype\":\"tw\"", Cloud);
            Assert.Contains("\"Name\":\"twitter_user\"", File.ReadAllText(Docs("tw")));
        }

        [Fact]
        public void AWrongTwitterPinIsRefusedAndTheNextSignInSucceeds()
        {
            SignInPage();
            Act("tap Twitterでログイン");
            See("! 連携確認");
            Act("choose 確認");
            // A wrong PIN writes no tw document, and after OK the account shows as not set up.
            Act("type PIN 0000000");
            See("! Twitter: PINコード　エラー");
            Assert.False(File.Exists(Docs("tw")));
            Act("choose OK");
            See("アカウント未設定");
            // The failed sign-in's view slides away for half a second before it is removed.
            Act("wait 1");
            Act("tap Twitterでログイン");
            TypeShownPin();
            See("! ログイン成功");
            Act("choose OK");
            See("== settingPage");
            Assert.Contains("\"UserName\":\"twitter_user\"", File.ReadAllText(Docs("USER")));
        }

        [Fact]
        public void SettingsIconsLinkFacebookAndTwitter()
        {
            Settings();
            Act("tap fb");
            See("Facebook: log in to continue");
            Act("signin");
            See("! ログイン成功");
            Act("choose OK");
            See("(image btn_fb_on) #fb");
            Act("tap tw");
            TypeShownPin();
            See("! ログイン成功");
            Act("choose OK");
            See("(image btn_tw_on) #tw");
            // Exactly two SNS link records end up in the store, one fb and one tw.
            Assert.Equal(2, Regex.Matches(Cloud, "\"snstype\":\"(fb|tw)\"").Count);
        }

        [Fact]
        public void AfterSignInANameEditAndASavedPhotoGoToThatAccount()
        {
            Account("other@example.com", "pw", "Other");
            LoggedIn();
            Act("type entryName Taro");
            Wait(() => Cloud.Contains("\"userid\":\"2\",\"emailadress\":\"hanako@example.com\",\"username\":\"Taro\""));
            Act("tap <BACK");
            See("== mainPage");
            Pull();
            Act("swipe left");
            // A photo saved after the sign-in is uploaded with the signed-in userid 2.
            Wait(() => File.ReadAllText(Path.Combine(Data, "cloud", "photos", "photo_1.json")).Contains("\"userid\":\"2\""));
        }
    }
}
