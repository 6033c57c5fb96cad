/*
 * Delegate types for a Twitter flow with a PIN-code step: login, cancel, PIN entry and PIN
 * failure, success carrying a token string, profile data and post results.
 */
using Xamarin.Forms;
using System;
using Newtonsoft.Json;
using System.Net.Http;
using torvemex.libs.view;
using System.Net.Http.Headers;
using torvemex.page.main.view;


namespace torvemex.page.main.view
{
    public delegate void twLogin();
    public delegate void twCancel();
    public delegate void twPincode();
    public delegate void twSucceeded( String token );
    public delegate void twFailed();
    public delegate void twProfile( String name, String id, String iconurl, Byte[] icon);
    public delegate void twPostSuccess();
    public delegate void twPostError();
    public delegate void twPincodeFailed();
    public delegate void twLogined();
}
