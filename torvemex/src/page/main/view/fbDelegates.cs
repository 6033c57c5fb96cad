/*
 * Parameterless delegate types for Facebook login, cancel, failure, post results and logged-in
 * state, plus fbProfile carrying a name, id, icon URL and icon bytes.
 */
using Xamarin.Forms;
using System;
using Newtonsoft.Json;
using System.Net.Http;
using torvemex.libs.view;
using torvemex.page.main.view;
using System.Net.Http.Headers;

namespace torvemex.page.main.view
{
    public delegate void fbLogin();
    public delegate void fbCancel();
    public delegate void fbFailed();
    public delegate void fbProfile( String name, String id, String iconurl, Byte[] icon);
    public delegate void fbPostSuccess();
    public delegate void fbPostError();
    public delegate void fbLogined();
    public delegate void fbSuccesded();
}
