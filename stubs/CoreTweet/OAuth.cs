// Stand-in for the CoreTweet package, which no registry here serves, and for Twitter's sign-in,
// which is not rebuilt here. Only the PIN-based OAuth 1 calls that snsTWLogin makes:
// Authorize gives a session whose AuthorizeUri is the page that shows the PIN; GetTokens trades
// the PIN for the access tokens. Twitter shows a 7-digit PIN; any other PIN is refused, as
// Twitter refuses a wrong one.
using System;
using System.Linq;

namespace CoreTweet
{
    public class TwitterException : Exception
    {
        public TwitterException(string message) : base(message) { }
    }

    public class Tokens
    {
        public string ConsumerKey { get; set; }
        public string AccessToken { get; set; }
        public string AccessTokenSecret { get; set; }
        public long UserId { get; set; }
        public string ScreenName { get; set; }
    }

    public static class OAuth
    {
        public class OAuthSession
        {
            public string ConsumerKey { get; set; }
            public string RequestToken { get; set; }

            public Uri AuthorizeUri
            {
                get { return new Uri("https://api.twitter.com/oauth/authorize?oauth_token=" + RequestToken); }
            }
        }

        public static OAuthSession Authorize(string consumerKey, string consumerSecret, string oauthCallback = "oob")
        {
            if (string.IsNullOrEmpty(consumerKey) || string.IsNullOrEmpty(consumerSecret))
                throw new TwitterException("consumer key and secret are required");
            return new OAuthSession { ConsumerKey = consumerKey, RequestToken = Guid.NewGuid().ToString("N") };
        }

        public static Tokens GetTokens(this OAuthSession session, string oauthVerifier)
        {
            if (oauthVerifier == null || oauthVerifier.Length != 7 || !oauthVerifier.All(char.IsDigit))
                throw new TwitterException("Invalid oauth_verifier parameter");
            return new Tokens
            {
                ConsumerKey = session.ConsumerKey,
                AccessToken = Guid.NewGuid().ToString("N"),
                AccessTokenSecret = Guid.NewGuid().ToString("N"),
                UserId = long.Parse(oauthVerifier),
                ScreenName = "user" + oauthVerifier,
            };
        }
    }
}
