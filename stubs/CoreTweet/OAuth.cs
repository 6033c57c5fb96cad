// Stand-in for the CoreTweet package, which no registry here serves, and for Twitter's sign-in,
// which is not rebuilt here. Only the PIN-based OAuth 1 calls that snsTWLogin makes:
// Authorize gives a session whose AuthorizeUri is the page that shows the PIN (PinOf: what that
// page shows the person); GetTokens trades the PIN for the access tokens. Any other PIN is
// refused, as Twitter refuses a wrong one.
using System;
using System.Collections.Concurrent;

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
        // The PIN that Twitter's authorize page shows for each request token.
        static readonly ConcurrentDictionary<string, string> s_pins = new ConcurrentDictionary<string, string>();

        public static string PinOf(string requestToken)
        {
            return requestToken != null && s_pins.TryGetValue(requestToken, out var pin) ? pin : null;
        }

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
            var session = new OAuthSession { ConsumerKey = consumerKey, RequestToken = Guid.NewGuid().ToString("N") };
            s_pins[session.RequestToken] = new Random().Next(1000000, 10000000).ToString();
            return session;
        }

        public static Tokens GetTokens(this OAuthSession session, string oauthVerifier)
        {
            if (oauthVerifier == null || oauthVerifier != PinOf(session.RequestToken))
                throw new TwitterException("Invalid oauth_verifier parameter");
            return new Tokens
            {
                ConsumerKey = session.ConsumerKey,
                AccessToken = Guid.NewGuid().ToString("N"),
                AccessTokenSecret = Guid.NewGuid().ToString("N"),
                UserId = 4242,
                ScreenName = "twitter_user",
            };
        }
    }
}
