/*
 * On the content's first size change, runs the empty init once, with the isInit flag guarding it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.page.main.filter{
	public partial class filterImage00 : ContentView{

		bool isInit;

		public filterImage00 ()
		{
			InitializeComponent ();

			isInit = false;

			base.Content.SizeChanged += (arg1, arg2) => {
				if(isInit == false){
					init ();
					isInit = true;
				}
			};


		}

		void init(){
		}
	}
}
