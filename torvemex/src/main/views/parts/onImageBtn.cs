/*
 * Click-style handler type that adds an integer tag to the sender and args.
 */
using System;

using Xamarin.Forms;
using torvemex.libs.view;


namespace torvemex.src.main.views.parts
{
    public delegate void onImageBtn( object sender, EventArgs args, int tag );

}
